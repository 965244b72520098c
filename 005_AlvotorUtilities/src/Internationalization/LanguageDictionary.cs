/*
 * Holds one language's translation table, a map from source text to translated text, together with
 * its LanguageInformation, and stores it as an XML file. The file has a "language" root element
 * with "language" and "lcid" attributes, an "instructions" text for translators, and "entry"
 * elements that each hold a "key" and a "value". Write produces this layout and Read consumes it,
 * so a file written here can be read back. Lookup gives back the key itself whenever no
 * translation is held for it.
 */
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Xml;

using Alvotor.Utilities.Extensions;

namespace Alvotor.Utilities.Internationalization
{
    public class LanguageDictionary
    {
        public LanguageInformation Information
        {
            get { return _information; }
            // The setter replaces null with a fresh default LanguageInformation, so code that
            // reads Information after construction never has to check it for null.
            private set
            {
                _information = value;
                if (Information == null) _information = new LanguageInformation();
            }
        }
        LanguageInformation _information = new LanguageInformation();

        public Dictionary<string, string> Dictionary
        {
            get { return _dictionary; }
            // As with Information, assigning null stores an empty map instead, so Lookup, Write
            // and Read can use Dictionary directly.
            private set
            {
                _dictionary = value;
                if (Dictionary == null) _dictionary = new Dictionary<string, string>();
            }
        }
        Dictionary<string, string> _dictionary = new Dictionary<string, string>();

        public LanguageDictionary()
        {
        }
        public LanguageDictionary(LanguageInformation information)
        {
            Information = information;
        }
        public LanguageDictionary(Dictionary<string, string> dictionary)
        {
            Dictionary = dictionary;
        }
        /// <summary>
        /// Builds a template in which every key maps to itself, or to
        /// string.Format(modificationFormat, key) when a format is given. For example, the format
        /// "[{0}]" and the key "Save" give "[Save]". When a key appears twice in dictionaryKeys,
        /// only its first occurrence is kept.
        /// </summary>
        public LanguageDictionary(LanguageInformation information, List<string> dictionaryKeys, string modificationFormat = null)
        {
            Information = information;
            Dictionary = new Dictionary<string, string>();
            foreach (var key in dictionaryKeys) {
                if (Dictionary.ContainsKey(key)) {
                    continue;
                }
                // The explicit null test comes before the extension call. A null or blank format
                // falls through to the identity mapping.
                if (modificationFormat != null && !modificationFormat.IsNullOrReallyEmpty()) {
                    Dictionary.Add(key, string.Format(modificationFormat, key));
                } else {
                    Dictionary.Add(key, key);
                }
            }
        }
        public LanguageDictionary(LanguageInformation information, Dictionary<string, string> dictionary)
        {
            Information = information;
            Dictionary = dictionary;
        }

        /// <summary>
        /// Untranslated text falls back to the key itself rather than to an empty string. Only a
        /// null or empty key (as judged by IsNullOrReallyEmpty) yields "".
        /// </summary>
        public string Lookup(string key)
        {
            if (key.IsNullOrReallyEmpty()) return "";

            var value = key;
            if (Dictionary != null && Dictionary.ContainsKey(key)) value = Dictionary[key];
            return value;
        }

        /// <summary>
        /// Serializes the name, the LCID and every key/value pair in the layout that Read expects,
        /// and saves it to file.FullName.
        /// </summary>
        public void Write(FileInfo file)
        {
            var xmlDoc = new XmlDocument();
            xmlDoc.PreserveWhitespace = true;

            var root = xmlDoc.CreateElement("language");
            xmlDoc.AppendChild(root);
            root.SetAttribute_AsString("language", Information.Name);
            root.SetAttribute_AsInt("lcid", Information.LCID);

            var xmlInstructions = xmlDoc.CreateElement("instructions");
            root.AppendChild(xmlInstructions);
            var instructions = new System.Text.StringBuilder();
            instructions.Append("Specify the Language you are providing a translation for. ");
            instructions.Append("Include the LCID if you know it. ");
            instructions.Append("Each 'key' is in English (United States). Provide the translation in the 'value'. ");
            instructions.Append("Wherever you see a number surrounded by curly braces (i.e. {0}) this is a placeholder for something and should be left in the translation. ");
            instructions.Append("Characters preceeded by a backslash (\\) are escape characters used for formatting and should be left in the translation. ");
            instructions.Append("Hypertext markup such at <Bold> are used for formatting and should be left in the translation. ");
            xmlInstructions.SetText(instructions.ToString());

            var xmlEntries = xmlDoc.CreateElement("entries");
            root.AppendChild(xmlEntries);
            // The keys are copied to a list first, and each value is then fetched by its key.
            foreach (var key in Dictionary.Keys.ToList()) {
                var xmlEntry = xmlDoc.CreateElement("entry");
                xmlEntries.AppendChild(xmlEntry);

                var xmlKey = xmlDoc.CreateElement("key");
                xmlEntry.AppendChild(xmlKey);
                xmlKey.SetText(key);

                var xmlValue = xmlDoc.CreateElement("value");
                xmlEntry.AppendChild(xmlValue);
                xmlValue.SetText(Dictionary[key]);
            }

            xmlDoc.Save(file.FullName);
        }

        /// <summary>
        /// Sets Name and LCID from the root attributes, falling back to "default" and 0 when they
        /// are absent. File entries are then merged into the current map: a key already present
        /// takes the file's value, a new key is added, and keys the file doesn't mention are kept.
        /// An entry that lacks a key or a value child is skipped.
        /// </summary>
        public void Read(FileInfo file)
        {
            var xmlDoc = new XmlDocument();
            // With no resolver, Load does not fetch external DTDs or entities that the XML refers
            // to.
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(file.FullName);

            var root = xmlDoc.DocumentElement;
            if (root == null) throw new System.Exception("Root element missing");

            Information.Name = root.GetAttribute_AsString("language", "default");
            Information.LCID = root.GetAttribute_AsInt("lcid", 0);

            // GetElementsByTagName finds "entry" elements at any depth in the document, not only
            // those under "entries".
            var xmlEntries = xmlDoc.GetElementsByTagName("entry");
            foreach (XmlElement xmlEntry in xmlEntries) {
                XmlElement xmlKey = xmlEntry.GetChildElement("key", false);
                XmlElement xmlValue = xmlEntry.GetChildElement("value", false);

                if (xmlKey != null && xmlValue != null) {
                    var key = xmlKey.GetText();
                    var value = xmlValue.GetText();
                    if (Dictionary.ContainsKey(key)) {
                        Dictionary[key] = value;
                    } else {
                        Dictionary.Add(key, value);
                    }
                }
            }
        }

        /// <summary>
        /// Returns without doing anything when there is no file to read or it does not exist, so an
        /// instance set up without a file keeps its current contents.
        /// </summary>
        public void Read()
        {
            if (Information == null) return;
            if (Information.File == null) return;
            if (!Information.File.ReallyExists()) return;

            Read(Information.File);
        }
    }
}
