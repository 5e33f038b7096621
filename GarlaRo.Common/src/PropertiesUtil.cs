namespace GarlaRo.Common
{
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// Reads and writes a plain properties file, one key=value a line, keeping the order of the
    /// lines.
    /// </summary>
    public static class PropertiesUtil
    {
        /// <summary>
        /// The file's folder must already exist.
        /// </summary>
        public static void SavePropertiesToFile(Dictionary<string, string> properties, string filePath)
        {
            SavePropertiesToFile(properties, filePath, false);
        }

        /// <summary>
        /// With createDirectory, the file's folder is created first when it is missing.
        /// </summary>
        public static void SavePropertiesToFile(Dictionary<string, string> properties, string filePath, bool createDirectory)
        {
            if (createDirectory)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            }
            using (StreamWriter writer = File.CreateText(filePath))
            {
                foreach (KeyValuePair<string, string> property in properties)
                {
                    writer.WriteLine(property.Key + "=" + property.Value);
                }
            }
        }

        /// <summary>
        /// A file that does not exist reads as empty. The key ends at the first '=', so a value
        /// may hold '='.
        /// </summary>
        public static Dictionary<string, string> GetPropertiesFromFile(string filePath)
        {
            Dictionary<string, string> properties = new Dictionary<string, string>();
            if (!File.Exists(filePath))
            {
                return properties;
            }
            foreach (string line in File.ReadAllLines(filePath))
            {
                int pos = line.IndexOf('=');
                if (pos > 0)
                {
                    properties[line.Substring(0, pos)] = line.Substring(pos + 1);
                }
            }
            return properties;
        }
    }
}
