using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Alvotor.Utilities.INI {
    /// <summary>
    /// Description:    The INIFile object allows an INI file to be read, modified then saved.
    /// </summary>
    public class INIFile {
        /// <summary>
        /// Gets or sets the INI file path.
        /// </summary>
        /// <value>The INI file path.</value>
        public System.IO.FileInfo File {
            get { return _file; }
            private set { _file = value; }
        }
        /// <summary>
        /// Gets or sets the INI file encoding.
        /// </summary>
        /// <value>The INI file encoding</value>
        public System.Text.Encoding Encode {
            get { return _encode; }
            set { _encode = value; }
        }
        /// <summary>
        /// Gets or sets a value indicating whether [encode using int].
        /// </summary>
        /// <value><c>true</c> if [encode using int]; otherwise, <c>false</c>.</value>
        public bool BoolAsInt {
            get { return _boolAsInt; }
            set { _boolAsInt = value; }
        }

        System.Text.Encoding _encode = System.Text.Encoding.Default;
        System.IO.FileInfo _file = null;

        object _locker = new object();
        Dictionary<string, Dictionary<string, string>> _data = new Dictionary<string, Dictionary<string, string>>();

        bool _boolAsInt = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="INIFile" /> class.
        /// </summary>
        /// <param name="file">The INI file path.</param>
        public INIFile(System.IO.FileInfo file) {
            File = file;

            if (File != null) {
                if (File.Exists) {
                    Read();
                }
            }
        }

        /// <summary>
        /// Saves the specified INI file path.
        /// </summary>
        public void Save(System.IO.FileInfo file = null) {
            if (file != null) File = file;
            Write();
        }

        /// <summary>
        /// Returns a list of section names in the defined INI file.
        /// </summary>
        /// <returns>Return a list of the section names</returns>
        public List<string> ListSections() {
            lock (_locker) {
                return _data.Keys.ToList();
            }
        }

        /// <summary>
        /// Return a value indicating whether the specified section exists.
        /// </summary>
        /// <param name="section">Section name whose existance is to be tested.</param>
        /// <returns>Indication of whether the section exists.</returns>
        public bool HasSection(string section) {
            lock (_locker) {
                return _data.ContainsKey(section);
            }
        }

        /// <summary>
        /// Deletes the specified section.
        /// </summary>
        /// <param name="section">The name of the section to be removed.</param>
        /// <exception cref="System.Exception">
        /// Section not found
        /// </exception>
        public void DeleteSection(string section) {
            if (string.IsNullOrEmpty(section)) throw new ArgumentNullException("section");

            lock (_locker) {
                if (!_data.ContainsKey(section)) throw new System.Exception("Section not found");
                _data.Remove(section);
            }
        }

        public List<string> ListKeys(string section) {
            if (string.IsNullOrEmpty(section)) throw new ArgumentNullException("section");
            
            lock (_locker) {
                if (!_data.ContainsKey(section)) throw new System.Exception("Section not found");
                var tmpData = _data[section];
                return tmpData.Keys.ToList();
            }
        }

        /// <summary>
        /// Determines whether the specified key exists.
        /// </summary>
        /// <param name="section">The section name.</param>
        /// <param name="key">The key name.</param>
        /// <exception cref="System.Exception">
        /// Section not found
        /// </exception>
        public bool HasKey(string section, string key) {
            if (string.IsNullOrEmpty(section)) throw new ArgumentNullException("section");

            lock (_locker) {
                if (!_data.ContainsKey(section)) throw new System.Exception("Section not found");
                var tmpData = _data[section];
                return tmpData.ContainsKey(key);
            }
        }

        /// <summary>
        /// Deletes the specified key.
        /// </summary>
        /// <param name="section">The section name.</param>
        /// <param name="key">The name of the key to be removed.</param>
        /// <exception cref="System.Exception">Key not found</exception>
        public void DeleteKey(string section, string key) {
            if (string.IsNullOrEmpty(section)) throw new ArgumentNullException("section");
            if (string.IsNullOrEmpty(key)) throw new ArgumentNullException("key");

            lock (_locker) {
                if (!_data.ContainsKey(section)) throw new System.Exception("Section not found");
                var tmpData = _data[section];
                if (!tmpData.ContainsKey(key)) throw new System.Exception("Key not found");
                tmpData.Remove(key);
            }
        }

        /// <summary>
        /// Reads the value of the specified key.
        /// </summary>
        /// <param name="section">The section name.</param>
        /// <param name="key">The key name.</param>
        /// <returns>Value of the specified key.</returns>
        /// <exception cref="System.Exception">
        /// Section not found
        ///or
        ///Key not found
        ///or
        ///Key invalid
        /// </exception>
        public string ReadString(string section, string key) {
            if (string.IsNullOrEmpty(section)) throw new ArgumentNullException("section");
            if (string.IsNullOrEmpty(key)) throw new ArgumentNullException("key");

            lock (_locker) {
                if (!_data.ContainsKey(section)) throw new System.Exception("Section not found");
                var tmpData = _data[section];
                if (!tmpData.ContainsKey(key)) throw new System.Exception("Key not found");
                var tmpValue = tmpData[key];
                if (string.IsNullOrEmpty(tmpValue)) throw new System.Exception("Key invalid");
                return tmpValue;
            }
        }

        /// <summary>
        /// Writes the specified value to the INI file as the value of the [key].
        /// </summary>
        /// <param name="section">The section name.</param>
        /// <param name="key">The key you wish to use for the name of a [key = value] pair.</param>
        /// <param name="value">The value of the [key].</param>
        /// <exception cref="System.ArgumentNullException">
        /// section
        /// or
        /// key
        /// or
        /// value
        /// </exception>
        public void WriteString(string section, string key, string value) {
            if (string.IsNullOrEmpty(section)) throw new ArgumentNullException("section");
            if (string.IsNullOrEmpty(key)) throw new ArgumentNullException("key");
            if (string.IsNullOrEmpty(value)) throw new ArgumentNullException("value");

            lock (_locker) {
                Dictionary<string, string> tmpData = null;
                if (_data.ContainsKey(section)) {
                    tmpData = _data[section];
                } else {
                    tmpData = new Dictionary<string, string>();
                    _data.Add(section, tmpData);
                }

                if (tmpData.ContainsKey(key)) {
                    tmpData[key] = value;
                } else {
                    tmpData.Add(key, value);
                }
            }
        }

        /// <summary>
        /// Writes an empty string to the INI file as the value of the [key].
        /// </summary>
        /// <param name="section">The section name.</param>
        /// <param name="key">The key you wish to use for the name of a [key = value] pair.</param>
        /// <exception cref="System.ArgumentNullException">
        /// section
        /// or
        /// key
        /// </exception>
        public void WriteEmptyString(string section, string key) {
            if (string.IsNullOrEmpty(section)) throw new ArgumentNullException("section");
            if (string.IsNullOrEmpty(key)) throw new ArgumentNullException("key");

            lock (_locker) {
                Dictionary<string, string> tmpData = null;
                if (_data.ContainsKey(section)) {
                    tmpData = _data[section];
                } else {
                    tmpData = new Dictionary<string, string>();
                    _data.Add(section, tmpData);
                }
                
                if (tmpData.ContainsKey(key)) {
                    tmpData[key] = "";
                } else {
                    tmpData.Add(key, "");
                }
            }
        }

        /// <summary>
        /// Reads a boolean
        /// </summary>
        /// <param name="section">The section.</param>
        /// <param name="key">The key.</param>
        /// <returns>The value of the key.</returns>
        public bool ReadBool(string section, string key) {
            var tmpString = ReadString(section, key);
            return tmpString.Equals("1") || tmpString.Equals("TRUE", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Writes the specified value to the INI file as the value of the [key].
        /// </summary>
        /// <param name="section">The section name.</param>
        /// <param name="key">The key you wish to use for the name of a [key = value] pair.</param>
        /// <param name="value">The value of the [key].</param>
        public void WriteBool(string section, string key, bool value) {
            if (BoolAsInt) {
                if (value) {
                    WriteString(section, key, "1");
                } else {
                    WriteString(section, key, "0");
                }
            } else {
                if (value) {
                    WriteString(section, key, "true");
                } else {
                    WriteString(section, key, "false");
                }
            }
        }

        /// <summary>
        /// Reads an Int32 value
        /// </summary>
        /// <param name="section">The section.</param>
        /// <param name="key">The key.</param>
        public int ReadInt(string section, string key) {
            var tmpString = ReadString(section, key);
            return int.Parse(tmpString);
        }

        /// <summary>
        /// Writes the int to INI file.
        /// </summary>
        /// <param name="section">The section.</param>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        public void WriteInt(string section, string key, int value) {
            WriteString(section, key, value.ToString());
        }

        /// <summary>
        /// Reads the float32 value
        /// </summary>
        /// <param name="section">The section.</param>
        /// <param name="key">The key.</param>
        public float ReadFloat(string section, string key) {
            var tmpString = ReadString(section, key);
            return float.Parse(tmpString);
        }

        /// <summary>
        /// Writes the float to INI file.
        /// </summary>
        /// <param name="section">The section.</param>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        /// <param name="format">The format.</param>
        public void WriteFloat(string section, string key, float value, string format = "0.0") {
            WriteString(section, key, value.ToString(format));
        }

        /// <summary>
        /// Reads the INI file from disk.
        /// </summary>
        private void Read() {
            if (File == null)  throw new System.Exception("File not specified");
            if (!File.Exists) throw new System.Exception("File not found");

            _encode = GetFileEncoding(_file);

            using (var reader = new System.IO.StreamReader(File.FullName, _encode)) {
                Read(reader);
            }
        }

        /// <summary>
        /// Reads the INI file from the specified reader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        private void Read(System.IO.StreamReader reader) {
            if (reader == null) throw new ArgumentNullException("reader");

            lock (_locker) {
                _data = new Dictionary<string, Dictionary<string, string>>();

                string sectionName = null;
                string line = null;

                while ((line = reader.ReadLine()) != null) {
                    // This is a section heading.
                    if (line.StartsWith("[") && line.EndsWith("]")) {
                        sectionName = line.Substring(1, line.Length - 2);
                        if (!_data.ContainsKey(sectionName)) _data.Add(sectionName, new Dictionary<string, string>());
                        continue;
                    }

                    // Data must be added to a section key
                    if (string.IsNullOrEmpty(sectionName))  continue;

                    // This is a normal line a Key = Value
                    if (line.Contains("=")) {
                        string[] parts = line.Split("=".ToCharArray(), 2);
                        if (parts.Count() == 2) {
                            _data[sectionName][parts[0].Trim()] = parts[1].Trim();
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Writes the specified INI file.
        /// </summary>
        private void Write() {
            if (File == null) throw new System.Exception("File not specified");

            // Create directory if needed
            var dir = this.File.Directory;
            if (dir != null) {
                System.IO.Directory.CreateDirectory(dir.FullName);
                dir.Refresh(); // Forces information to be re-read from disk.
            }

            // Save the file
            using (var writer = new System.IO.StreamWriter(_file.FullName, false, _encode)) {
                Write(writer);
            }
        }

        /// <summary>
        /// Writes the specified INI file.
        /// </summary>
        private void Write(System.IO.StreamWriter writer) {
            if (writer == null) throw new ArgumentNullException("writer");

            lock (_locker) {
                foreach (string sectionName in _data.Keys) {
                    Dictionary<string, string> tmpData = _data[sectionName];
                    writer.WriteLine("[" + sectionName + "]");
                    foreach (string key in tmpData.Keys) {
                        writer.WriteLine(key + "=" + tmpData[key]);
                    }
                }
            }
        }



        /// <summary>
        /// Gets the encoding of the file specified.
        /// </summary>
        /// <param name="file">The file.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException">
        /// file
        /// or
        /// File not found
        /// </exception>
        public static System.Text.Encoding GetFileEncoding(FileInfo file) {
            if (file == null) throw new ArgumentNullException("file");
            if (!file.Exists) throw new ArgumentNullException("File not found");

            return GetFileEncoding(file.FullName);
        }

        /// <summary>
        /// Gets the encoding of the file specified.
        /// </summary>
        /// <param name="srcFile">The full path to the file.</param>
        /// <returns></returns>
        public static System.Text.Encoding GetFileEncoding(string srcFile) {
            // *** Detect byte order mark if any - otherwise assume default
            var encode = System.Text.Encoding.Default;

            var buffer = new byte[5];
            using (var file = new System.IO.FileStream(srcFile, System.IO.FileMode.Open, System.IO.FileAccess.Read)) {
                file.Read(buffer, 0, 5);
            }

            if (buffer[0] == 0xef && buffer[1] == 0xbb && buffer[2] == 0xbf)
                encode = System.Text.Encoding.UTF8;
            else if (buffer[0] == 0xfe && buffer[1] == 0xff)
                encode = System.Text.Encoding.BigEndianUnicode;
            else if (buffer[0] == 0 && buffer[1] == 0 && buffer[2] == 0xfe && buffer[3] == 0xff)
                encode = new System.Text.UTF32Encoding(true, true);
            else if (buffer[0] == 0x2b && buffer[1] == 0x2f && buffer[2] == 0x76)
                encode = System.Text.Encoding.UTF7;

            return encode;
        }
    } // class INIFile
} // namespace Alvotor
