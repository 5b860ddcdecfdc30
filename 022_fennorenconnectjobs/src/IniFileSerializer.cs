/*
 * Reads and writes an object's public properties as keys of one INI section. The section is named
 * after the type with every "Settings" removed, so a type named ProxySettings maps to the section
 * Proxy.
 */
using System.Reflection;

namespace fennoren.connect.jobs
{
    public class IniFileSerializer<T> where T : new()
    {
        private readonly string _sectionName;
        private readonly System.Type _type;

        public IniFileSerializer()
        {
            _type = typeof(T);
            _sectionName = _type.Name.Replace("Settings", "");
        }
        
        public T DeserializeFromFile(string filePath)
        {
            var settings = new IniSectionSerializer(_sectionName, filePath);

            T obj = new T();

            foreach (PropertyInfo prop in _type.GetProperties())
            {
                // Every public property is assigned a string read from the file, so each one must
                // be a writable string property.
                prop.SetValue(obj, settings[prop.Name]);
            }

            return obj;
        }

        public void SerializeToFile(T obj, string filePath)
        {
            var settings = new IniSectionSerializer(_sectionName, filePath);

            foreach (PropertyInfo prop in _type.GetProperties())
            {
                settings[prop.Name] = prop.GetValue(obj) as string;
            }
        }
    }
}
