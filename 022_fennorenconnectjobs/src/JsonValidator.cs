using System;
using System.IO;
using Newtonsoft.Json.Linq;

namespace fennoren.connect.jobs
{
    /// <summary>
    /// Cheap JSON checks used before loading a file.
    /// </summary>
    public static class JsonValidator
    {
        /// <summary>
        /// Check that the file contains valid JSON
        /// </summary>
        /// <param name="file">Path to file</param>
        /// <returns>True if valid</returns>
        public static bool ValidateJsonFile(string file)
        {
            // An empty file is invalid and is never read.
            if (new FileInfo(file).Length == 0) return false;

            var json = File.ReadAllText(file);

            return ValidateJsonString(json);
        }

        /// <summary>
        /// Check that a JSON object or array string is valid
        /// </summary>
        /// <param name="strInput">JSON string to check</param>
        /// <returns>True if valid</returns>
        public static bool ValidateJsonString(string strInput)
        {
            strInput = strInput.Trim();

            // Only an object or array is accepted, optionally followed by one trailing comma.
            if (!(strInput.StartsWith("{") && strInput.EndsWith("}")) &&
                !(strInput.StartsWith("{") && strInput.EndsWith("},")) &&
                !(strInput.StartsWith("[") && strInput.EndsWith("]")) &&
                !(strInput.StartsWith("[") && strInput.EndsWith("],"))) 
            {
                return false;
            }

            //Remove last extra comma in given json string.
            if(strInput.EndsWith("},") || strInput.EndsWith("],"))
            {
               strInput=strInput.TrimEnd( new Char[] { ',' } );
            }

            try
            {
                JToken.Parse(strInput);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
