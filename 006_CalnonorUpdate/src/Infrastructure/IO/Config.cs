/*
 * Copies the values of selected settings from one XML config file into a second one and saves the
 * second file. Each name in the ConfigItems setting is looked up as a child of the root Config
 * element in both files.
 */
using System.IO;
using System.Xml;

namespace Calnonor.Update.Infrastructure.IO
{
    public class Config
    {
        private string SourceFilePath { get; }
        private string DestFilePath { get; }

        public Config(string src, string dest)
        {
            SourceFilePath = src;
            DestFilePath = dest;
        }

        public void CopyConfigXml()
        {
            // If either file is missing, neither file is read or written.
            if (!File.Exists(SourceFilePath) || !File.Exists(DestFilePath))
            {
                return;
            }

            var currentConfigDoc = new XmlDocument();
            var copyConfigDoc = new XmlDocument();

            currentConfigDoc.Load(SourceFilePath);
            copyConfigDoc.Load(DestFilePath);

            var collection = Calnonor.Update.Properties.Settings.Default.ConfigItems;
            foreach (string configItem in collection)
            {
                var current = currentConfigDoc.SelectNodes("/Config/" + configItem);
                var copy = copyConfigDoc.SelectNodes("/Config/" + configItem);

                // A value is copied only when the element appears exactly once in each file. A
                // missing or repeated element is left untouched.
                if (current.Count == 1 && copy.Count == 1 && current[0].InnerText != copy[0].InnerText)
                {
                    copy[0].InnerText = current[0].InnerText;
                }
            }
            // The destination is rewritten even when no value changed.
            copyConfigDoc.Save(DestFilePath);
        }
    }
}
