/*
 * Reads application settings from the shared polaris.xml file under the common application data
 * folder. GetSettings turns one named section into a list of enum-keyed on/off flags, resolving
 * the enum type by name from the entry assembly. GetSetting returns the text of one element
 * directly under the root. Both swallow every exception and return whatever they have built so
 * far, so callers see an empty collection or an empty string when the file, section or value is
 * absent or malformed.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;
using System.IO;

namespace Polaris.Utilities
{
    /// <summary>
    /// Holds one flag read from a settings section: Obj is the boxed enum member named by the
    /// element, and State is its parsed boolean text.
    /// </summary>
    public class Parameter
    {
        public object Obj;
        public bool State;
    }
    public class PolarisUtilities
    {
        public static ObservableCollection<Parameter> GetSettings(string xmlNode)
        {
            var xmlDoc = new XmlDocument();
            var asm = System.Reflection.Assembly.GetEntryAssembly();
            var sectionType = asm.GetType("PolarisApp." + xmlNode);
            var parameters = new ObservableCollection<Parameter>();
            try
            {
                var configFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Jalrotra Jallador\Polaris", @"polaris.xml");
                // Without the file the document stays empty, DocumentElement is null, and an empty
                // collection is returned.
                if (File.Exists(configFilePath))
                    xmlDoc.Load(configFilePath);

                var root = xmlDoc.DocumentElement;
                if (root != null)
                {
                    // Only the first root child whose name equals xmlNode is read, because the
                    // break ends the loop after it.
                    foreach (
                        var section in root.Cast<XmlNode>().Where(section => section.Name == xmlNode))
                    {
                        // Each child element's name must be a member of the enum "CommonData." +
                        // xmlNode in the entry assembly, and its first child's text must parse as
                        // a bool; for example <X><A>true</A></X> gives Obj = X.A and State = true.
                        // If that type is absent or is not an enum, every child is dropped. A bad
                        // name or value throws, and only the entries added before it are kept.
                        foreach (var parameter in from XmlNode type in section.ChildNodes
                                                  select new { type, enumType = asm.GetType("CommonData." + xmlNode) }
                                                      into typed
                                                      where typed.enumType != null && typed.enumType.IsEnum
                                                      select new { typed, obj = Enum.Parse(typed.enumType, typed.type.Name) }
                                                          into parsed
                                                          select new { parsed, value = parsed.typed.type.FirstChild.Value }
                                                              into withValue
                                                              select new Parameter
                                                              {
                                                                  Obj = withValue.parsed.obj,
                                                                  State = bool.Parse(withValue.value)
                                                              })
                        {
                            parameters.Add(parameter);
                        }
                        break;
                    }
                }
            }
            catch (Exception )
            {
            }
            return parameters;
        }

        public static string GetSetting(string xmlNode)
        {
            var xmlDoc = new XmlDocument();
            var asm = System.Reflection.Assembly.GetEntryAssembly();
            var sectionType = asm.GetType("PolarisApp." + xmlNode);
            var setting = string.Empty;
            try
            {
                var configFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Jalrotra Jallador\Polaris", @"polaris.xml");
                if (File.Exists(configFilePath))
                {
                    xmlDoc.Load(configFilePath);
                    var root = xmlDoc.DocumentElement;
                    if (root != null)
                    {
                        // SelectSingleNode treats xmlNode as an XPath relative to the root. If
                        // nothing matches it returns null, the InnerText access throws, and
                        // string.Empty is returned.
                        setting = root.SelectSingleNode(xmlNode).InnerText;
                    }
                }
            }
            catch (Exception )
            {
            }
            return setting;
        }

        public static string GetFennoRenFolder()
        {
            // The trailing separator is kept in the returned path.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Jalrotra Jallador\");
        }
    }
}
