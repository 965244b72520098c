using System;
using System.Linq;

namespace Alvotor.Utilities.ConfigurationSerializer {
    /// <summary>
    /// Attribution class for marking target objects as meeting the standards of the Serializer.
    /// - Implements IRobustConfiguration
    /// - RobustConfigurationContract attribute must be used.
    /// - Must implement a public parameterless constructor (so it can be instantiated by the permanent Serializer).
    /// </summary>
    /// <seealso cref="IRobustConfiguration"/>
    /// <seealso cref="RobustConfigurationContractAttribute"/>
    /// <seealso cref="RobustConfigurationMemberAttribute"/>
    [AttributeUsage(AttributeTargets.All, AllowMultiple= false)]
    public class RobustConfigurationContractAttribute : Attribute {
        private string _name;
        public string Name {
            get { return _name; }
            set { this._name = value; }
        }
        private string _namespace = "";
        public string Namespace {
            get {
                if (String.IsNullOrWhiteSpace(_namespace)) _namespace = "";
                return _namespace;
            }
            set { _namespace = value; }
        }
    }
    
    /// <summary>
    /// Attribution class for properties or fields that contribute to configuration.
    /// </summary>
    /// <seealso cref="RobustConfigurationContractAttribute"/>
    [AttributeUsage(AttributeTargets.All, AllowMultiple=false)]
    public class RobustConfigurationMemberAttribute : Attribute {
        private string _name;
        public string Name {
            get { return _name; }
            set { this._name = value; }
        }
        private string _defaultValue;
        public string DefaultValue {
            get { return _defaultValue; }
            set { _defaultValue = value; }
        }
        private string _helpText;
        public string HelpText {
            get { return _helpText; }
            set { _helpText = value; }
        }
    }

}
