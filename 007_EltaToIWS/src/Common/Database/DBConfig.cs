/*
 * Holds the settings for a PostgreSQL connection: address, port, user name, password and database
 * name. It is a serializable data contract, and each value is set through the constructors or by
 * deserialization. The setters normalize input and the getters replace null with a default, so
 * readers always get a usable value. IsValid checks that every field a connection needs is
 * present. ConnectionString joins the fields into semicolon-separated Key=value pairs and quotes
 * the user name and password when needed.
 */
using System;
using System.Runtime.Serialization;
using System.Net;          // => IPAddress


namespace EltaTo.IWS.Common.Database
{
    [DataContract(Name = "DBConfig", Namespace = "http://www.alvotor.com/draderex/2012")]
    [Alvotor.Utilities.ConfigurationSerializer.RobustConfigurationContract(Name = "DBConfig", Namespace = "http://www.alvotor.com/draderex/2012")]
	public class DBConfig
	{

        // ---------- address

        private IPAddress _address = IPAddress.Parse("127.0.0.1");
        [Alvotor.Utilities.ConfigurationSerializer.RobustConfigurationMember]
        [DataMember]
        public IPAddress Address
        {
            get
            {
                if (_address == null)
                {
                    return IPAddress.Parse("127.0.0.1");
                }
                else
                {
                    return _address;
                }
            }
            // The setter is private, so outside code cannot change a value after construction.
            private set
            {
                _address = value;
            }
        }

        // ---------- port

        private int _port = 5432;
        [Alvotor.Utilities.ConfigurationSerializer.RobustConfigurationMember]
        [DataMember]
        public int Port
        {
            get
            {
                return _port;
            }
            private set
            {
                // Zero or negative ports are ignored, not stored, so _port keeps its value. For
                // example, passing 0 to the five-argument constructor leaves 5432.
                if (value > 0)
                {
                    _port = value;
                }
            }
        }

        // ---------- userName

        private String _userName = "";
        [Alvotor.Utilities.ConfigurationSerializer.RobustConfigurationMember]
        [DataMember]
        public String UserName
        {
            get
            {
                if (String.IsNullOrEmpty(_userName))
                {
                    return "";
                }
                else
                {
                    return _userName;
                }
            }
            private set
            {
                // Non-empty values are trimmed, so "  dbuser " becomes "dbuser" and a
                // whitespace-only value becomes "", which IsValid rejects. Null is stored as is
                // and the getter turns it into "".
                if (!String.IsNullOrEmpty(value))
                {
                    _userName = value.Trim();
                }
                else
                {
                    _userName = value;
                }
            }
        }

        // ---------- password

        private String _password = "";
        [Alvotor.Utilities.ConfigurationSerializer.RobustConfigurationMember]
        [DataMember]
        public String Password
        {
            get
            {
                if (String.IsNullOrEmpty(_password))
                {
                    return "";
                }
                else
                {
                    return _password;
                }
            }
            private set
            {
                // Trims the same way as UserName, so surrounding spaces never reach the connection
                // string.
                if (!String.IsNullOrEmpty(value))
                {
                    _password = value.Trim();
                }
                else
                {
                    _password = value;
                }
            }
        }

        // ---------- database (PostgreSQL database)

        private String _database = "";
        [Alvotor.Utilities.ConfigurationSerializer.RobustConfigurationMember]
        [DataMember]
        public String Database
        {
            get
            {
                if (String.IsNullOrEmpty(_database))
                {
                    return "";
                }
                else
                {
                    return _database;
                }
            }
            private set
            {
                // Stored without trimming, unlike the user name and password.
                _database = value;
            }
        }

        // ---------- constructor (private for deserialization)

        private DBConfig()
        {
        }

        public DBConfig(String database, IPAddress address, int tcpPort, String userName, String password)
        {

            Database = database;
            Address = address;
            Port = tcpPort;
            UserName = userName;
            Password = password;

        }

        public DBConfig(String database, String userName, String password)
        {

            Database = database;
            UserName = userName;
            Password = password;

        }

        // ----------

        public Boolean IsValid()
        {

            // Returns false at the first missing field. An empty user name or password counts as
            // missing, the same as an empty database name.
            if (Address == null)
            {
                return false;
            }

            if (Port <= 0)
            {
                return false;
            }

            if (String.IsNullOrEmpty(Database))
            {
                return false;
            }

            if (String.IsNullOrEmpty(UserName))
            {
                return false;
            }

            if (String.IsNullOrEmpty(Password))
            {
                return false;
            }

            return true;
        }

        // ----------

        public String ConnectionString()
        {

            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            sb.Append("Server=");
            sb.Append(Address);
            sb.Append(";");
            sb.Append("Port=");
            sb.Append(Port);
            sb.Append(";");
            sb.Append("User ID=");
            sb.Append(QuoteValue(UserName));
            sb.Append(";");
            sb.Append("Password=");
            sb.Append(QuoteValue(Password));
            sb.Append(";");
            sb.Append("Database=");
            sb.Append(Database);
            sb.Append(";");

            return sb.ToString();
        }

        /// <summary>
        /// Returns the value unchanged unless it holds ';', '=', a quote or leading or trailing
        /// whitespace. In that case it wraps the value in double quotes and doubles any inner
        /// double quote, so a;b becomes "a;b" and x"y becomes "x""y". The getters never return
        /// null, so value is never null here.
        /// </summary>
        private static String QuoteValue(String value)
        {
            if (value.IndexOfAny(new char[] { ';', '=', '\'', '"' }) < 0 && value.Trim() == value)
            {
                return value;
            }
            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }
    }

}
