using System;
using System.Text;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace EltaTo.IWS.Common.Database.Data
{
    /// <summary>Provides employee user data including the employee's permissions.</summary>
    [DataContract(Name = "EmployeeRecord", Namespace = "http://www.vendor.example/draderex/2012")]
	public class EmployeeRecord : UserRecord {
		#region Members

        /// <summary>All permission keys are contained in the "names" collection of this class.</summary>
        public static string PERMISSION_KEY_ANY_ANY               = "*/*";
        public static string PERMISSION_KEY_EMPLOYEE_ANY          = "employee/*";
        public static string PERMISSION_KEY_EMPLOYEE_MANAGE       = "employee/manage";
        public static string PERMISSION_KEY_LICENSE_ANY           = "license/*";
        public static string PERMISSION_KEY_LICENSE_MANAGE        = "license/manage";
        public static string PERMISSION_KEY_LICENSE_GENERATE_KEY  = "license/generatekey";
        public static string PERMISSION_KEY_CONFIGURATION_ANY     = "configuration/*";
        public static string PERMISSION_KEY_CONFIGURATION_MANAGE  = "configuration/manage";
        public static string PERMISSION_KEY_CHANGELOG_ANY         = "changelog/*";
        public static string PERMISSION_KEY_CHANGELOG_MANAGE      = "changelog/manage";
        public static string PERMISSION_KEY_DATA_ANY              = "data/*";
        public static string PERMISSION_KEY_DATA_VIEW             = "data/view";
        public static string PERMISSION_KEY_DATA_ADD              = "data/add";
        public static string PERMISSION_KEY_DATA_EDIT             = "data/edit";
        public static string PERMISSION_KEY_DATA_DELETE           = "data/delete";

        /// <summary>validation level</summary>
        private int _validationLevel;

        /// <summary>employee name</summary>
        private string _name = "";
        /// <summary>Contains the employee email address.</summary>
        private string _email = "";
        /// <summary>permissions granted or denied to the employee</summary>
        private Dictionary<string, bool> _permissions = new Dictionary<string, bool>();
        /// <summary>Contains the notes for this user.</summary>
        private string _notes = "";

        #endregion

		#region Properties

        /// <summary>employee name</summary>
        [DataMember]
        public string Name
        {
        	get { return _name; }
        	// Null is ignored here and in the other string setters, so these properties never
        	// return null.
        	set { if (value != null) _name = value; } 
        }

        /// <summary>employee email address</summary>
        [DataMember]
        public string EMail
        {
        	get { return _email; }
        	set { if (value != null) _email = value; } 
        }
 
        /// <summary>permissions granted or denied to the employee</summary>
        [DataMember]
        public Dictionary<string, bool> Permissions
        {
        	get { return _permissions; }
        	// The getter returns the live map. Keys written through it are not lowercased, and the
        	// getters look up only the lowercase constants, so a key such as "Data/View" is never
        	// consulted. Null assignments are ignored.
        	set { if (value != null) _permissions = value; } 
        }
 
        /// <summary>validation level</summary>
        [DataMember]
        public int ValidationLevel
        {
        	get { return _validationLevel; }
        	set { _validationLevel = value; }
        }

        /// <summary>
        /// Lowercases the key and adds it as a grant only when it is absent. An existing deny is
        /// left unchanged: if "data/edit" is false, AddPermission("data/edit") keeps it false.
        /// Setting CanEditData = true changes it to true. A null or empty key is ignored.
        /// </summary>
        public void AddPermission(string permission)
        {
            if (string.IsNullOrEmpty(permission))
                return;
            string key = permission.ToLower();

            lock (_permissions)
            {
                if (!_permissions.ContainsKey(key))
                    _permissions.Add(key, true);
            }
        }

        /// <summary>
        /// Removes the entry whether it is a grant or a deny. After removing a deny, the wildcards
        /// or the default false decide the result.
        /// </summary>
        public void RemovePermission(string permission)
        {
            if (string.IsNullOrEmpty(permission))
                return;
            string key = permission.ToLower();

            lock (_permissions)
            {
                if (_permissions.ContainsKey(key))
                    _permissions.Remove(key);
            }
        }

        public bool CanManageUsers
        {
            get
            {
                // look for deny that overrides all other permissions first
                // look for allow that overrides specific denies next
                // then check for specific allow or deny on this function
                string key;
                lock (_permissions)
                {
                    // Assigning key inside the condition means the return reads the same key that
                    // just matched.
                    if (_permissions.ContainsKey(key = PERMISSION_KEY_ANY_ANY))
                        return _permissions[key];
                    if (_permissions.ContainsKey(key = PERMISSION_KEY_EMPLOYEE_ANY))
                        return _permissions[key];
                    if (_permissions.ContainsKey(key = PERMISSION_KEY_EMPLOYEE_MANAGE))
                        return _permissions[key];
                }
                return false;
            }

            set
            {
                string key = PERMISSION_KEY_EMPLOYEE_MANAGE;
                lock (_permissions)
                {
                    // Both branches insert or overwrite the key with the given value. Setting
                    // false stores an explicit deny rather than removing the key.
                    if (value == true)
                    {
                        if (_permissions.ContainsKey(key))
                            _permissions[key] = true;
                        else
                            _permissions.Add(key, true);
                    }
                    else
                    {
                        if (_permissions.ContainsKey(key))
                            _permissions[key] = false;
                        else
                            _permissions.Add(key, false);
                    }
                }
            }
        }

        public bool CanManageConfiguration
        {
            get
            {
                // look for deny that overrides all other permissions first
                // look for allow that overrides specific denies next
                // then check for specific allow or deny on this function
                string key;
                lock (_permissions)
                {
                    if (_permissions.ContainsKey(key = PERMISSION_KEY_ANY_ANY))
                        return _permissions[key];
                    if (_permissions.ContainsKey(key = PERMISSION_KEY_CONFIGURATION_ANY))
                        return _permissions[key];
                    if (_permissions.ContainsKey(key = PERMISSION_KEY_CONFIGURATION_MANAGE))
                        return _permissions[key];
                }
                return false;
            }

            // The setter stores an explicit grant or deny under "configuration/manage" only; the
            // wildcards are not touched.
            set
            {
                string key = PERMISSION_KEY_CONFIGURATION_MANAGE;
                lock (_permissions)
                {
                    if (value == true)
                    {
                        if (_permissions.ContainsKey(key))
                            _permissions[key] = true;
                        else
                            _permissions.Add(key, true);
                    }
                    else
                    {
                        if (_permissions.ContainsKey(key))
                            _permissions[key] = false;
                        else
                            _permissions.Add(key, false);
                    }
                }
            }
        }

        public bool CanManageChangeLog
        {
            get
            {
                // look for deny that overrides all other permissions first
                // look for allow that overrides specific denies next
                // then check for specific allow or deny on this function
                string key;
                lock (_permissions)
                {
                    if (_permissions.ContainsKey(key = PERMISSION_KEY_ANY_ANY))
                        return _permissions[key];
                    if (_permissions.ContainsKey(key = PERMISSION_KEY_CHANGELOG_ANY))
                        return _permissions[key];
                    if (_permissions.ContainsKey(key = PERMISSION_KEY_CHANGELOG_MANAGE))
                        return _permissions[key];
                }
                return false;
            }

            set
            {
                string key = PERMISSION_KEY_CHANGELOG_MANAGE;
                lock (_permissions)
                {
                    if (value == true)
                    {
                        if (_permissions.ContainsKey(key))
                            _permissions[key] = true;
                        else
                            _permissions.Add(key, true);
                    }
                    else
                    {
                        if (_permissions.ContainsKey(key))
                            _permissions[key] = false;
                        else
                            _permissions.Add(key, false);
                    }
                }
            }
        }

        public bool CanManageLicenses
        {
            get
            {
                // look for deny that overrides all other permissions first
                // look for allow that overrides specific denies next
                // then check for specific allow or deny on this function
                string key;
                lock (_permissions)
                {
                    if (_permissions.ContainsKey(key = PERMISSION_KEY_ANY_ANY))
                        return _permissions[key];
                    if (_permissions.ContainsKey(key = PERMISSION_KEY_LICENSE_ANY))
                        return _permissions[key];
                    if (_permissions.ContainsKey(key = PERMISSION_KEY_LICENSE_MANAGE))
                        return _permissions[key];
                }
                return false;
            }

            set
            {
                string key = PERMISSION_KEY_LICENSE_MANAGE;
                lock (_permissions)
                {
                    if (value == true)
                    {
                        if (_permissions.ContainsKey(key))
                            _permissions[key] = true;
                        else
                            _permissions.Add(key, true);
                    }
                    else
                    {
                        if (_permissions.ContainsKey(key))
                            _permissions[key] = false;
                        else
                            _permissions.Add(key, false);
                    }
                }
            }
        }

        public bool CanGenerateLicenseKeys
        {
            get
            {
                // look for deny that overrides all other permissions first
                // look for allow that overrides specific denies next
                // then check for specific allow or deny on this function
                string key;
                lock (_permissions)
                {
                    if (_permissions.ContainsKey(key = PERMISSION_KEY_ANY_ANY))
                        return _permissions[key];
                    if (_permissions.ContainsKey(key = PERMISSION_KEY_LICENSE_ANY))
                        return _permissions[key];
                    if (_permissions.ContainsKey(key = PERMISSION_KEY_LICENSE_GENERATE_KEY))
                        return _permissions[key];
                }
                return false;
            }

            set
            {
                string key = PERMISSION_KEY_LICENSE_GENERATE_KEY;
                lock (_permissions)
                {
                    if (value == true)
                    {
                        if (_permissions.ContainsKey(key))
                            _permissions[key] = true;
                        else
                            _permissions.Add(key, true);
                    }
                    else
                    {
                        if (_permissions.ContainsKey(key))
                            _permissions[key] = false;
                        else
                            _permissions.Add(key, false);
                    }
                }
            }
        }

        public bool CanViewData
        {
            get
            {
                // look for deny that overrides all other permissions first
                // look for allow that overrides specific denies next
                // then check for specific allow or deny on this function
                string key;
                lock (_permissions)
                {
                    if (_permissions.ContainsKey(key = PERMISSION_KEY_ANY_ANY))
                        return _permissions[key];
                    if (_permissions.ContainsKey(key = PERMISSION_KEY_DATA_ANY))
                        return _permissions[key];
                    if (_permissions.ContainsKey(key = PERMISSION_KEY_DATA_VIEW))
                        return _permissions[key];
                }
                return false;
            }

            set
            {
                string key = PERMISSION_KEY_DATA_VIEW;
                lock (_permissions)
                {
                    if (value == true)
                    {
                        if (_permissions.ContainsKey(key))
                            _permissions[key] = true;
                        else
                            _permissions.Add(key, true);
                    }
                    else
                    {
                        if (_permissions.ContainsKey(key))
                            _permissions[key] = false;
                        else
                            _permissions.Add(key, false);
                    }
                }
            }
        }

        public bool CanAddData
        {
            get
            {
                // look for deny that overrides all other permissions first
                // look for allow that overrides specific denies next
                // then check for specific allow or deny on this function
                string key;
                lock (_permissions)
                {
                    if (_permissions.ContainsKey(key = PERMISSION_KEY_ANY_ANY))
                        return _permissions[key];
                    if (_permissions.ContainsKey(key = PERMISSION_KEY_DATA_ANY))
                        return _permissions[key];
                    if (_permissions.ContainsKey(key = PERMISSION_KEY_DATA_ADD))
                        return _permissions[key];
                }
                return false;
            }

            set
            {
                string key = PERMISSION_KEY_DATA_ADD;
                lock (_permissions)
                {
                    if (value == true)
                    {
                        if (_permissions.ContainsKey(key))
                            _permissions[key] = true;
                        else
                            _permissions.Add(key, true);
                    }
                    else
                    {
                        if (_permissions.ContainsKey(key))
                            _permissions[key] = false;
                        else
                            _permissions.Add(key, false);
                    }
                }
            }
        }

        public bool CanEditData
        {
            get
            {
                // look for deny that overrides all other permissions first
                // look for allow that overrides specific denies next
                // then check for specific allow or deny on this function
                string key;
                lock (_permissions)
                {
                    if (_permissions.ContainsKey(key = PERMISSION_KEY_ANY_ANY))
                        return _permissions[key];
                    if (_permissions.ContainsKey(key = PERMISSION_KEY_DATA_ANY))
                        return _permissions[key];
                    if (_permissions.ContainsKey(key = PERMISSION_KEY_DATA_EDIT))
                        return _permissions[key];
                }
                return false;
            }

            set
            {
                string key = PERMISSION_KEY_DATA_EDIT;
                lock (_permissions)
                {
                    if (value == true)
                    {
                        if (_permissions.ContainsKey(key))
                            _permissions[key] = true;
                        else
                            _permissions.Add(key, true);
                    }
                    else
                    {
                        if (_permissions.ContainsKey(key))
                            _permissions[key] = false;
                        else
                            _permissions.Add(key, false);
                    }
                }
            }
        }

        public bool CanDeleteData
        {
            get
            {
                // look for deny that overrides all other permissions first
                // look for allow that overrides specific denies next
                // then check for specific allow or deny on this function
                string key;
                lock (_permissions)
                {
                    if (_permissions.ContainsKey(key = PERMISSION_KEY_ANY_ANY))
                        return _permissions[key];
                    if (_permissions.ContainsKey(key = PERMISSION_KEY_DATA_ANY))
                        return _permissions[key];
                    if (_permissions.ContainsKey(key = PERMISSION_KEY_DATA_DELETE))
                        return _permissions[key];
                }
                return false;
            }

            set
            {
                string key = PERMISSION_KEY_DATA_DELETE;
                lock (_permissions)
                {
                    if (value == true)
                    {
                        if (_permissions.ContainsKey(key))
                            _permissions[key] = true;
                        else
                            _permissions.Add(key, true);
                    }
                    else
                    {
                        if (_permissions.ContainsKey(key))
                            _permissions[key] = false;
                        else
                            _permissions.Add(key, false);
                    }
                }
            }
        }

        /// <summary>Contains the notes for this user.</summary>
        [DataMember]
        public string Notes
        {
        	get { return _notes; }
        	set { if (value != null) _notes = value; } 
        }

		#endregion

		#region New methods

		#endregion

		#region Constructors/destructors/disposal

        /// <summary>Construct a default record.</summary>
        public EmployeeRecord() { }

        // Override so records can be displayed nicely in GUI
        public override String ToString()
        {
    	    // Id and Enabled come from UserRecord. For example, Id 7, enabled, with email "e"
    	    // gives "7   enabled (e)", and when disabled gives "7   NOT enabled (e)". The three
    	    // spaces come from the two appended after the Id plus the one leading the next word.
    	    StringBuilder s = new StringBuilder();
            s.Append(this.Id);
            s.Append("  ");
            if (!Enabled) s.Append(" NOT");
            s.Append(" enabled");
            s.Append(" (");
            s.Append(this.EMail);
            s.Append(")");
    	    return s.ToString();
    	}

		#endregion
	}
}
