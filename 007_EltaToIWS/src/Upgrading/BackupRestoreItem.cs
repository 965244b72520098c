#region ================== Namespaces ==================

using Alvotor.Utilities.ConfigurationSerializer;

#endregion

namespace EltaTo.IWS.Upgrading
{
	/// <summary>
	/// Item that keeps track of file/directory information to do backup or restores.
	/// </summary>
	[RobustConfigurationContract(Name = "BackupRestoreItem", Namespace = "http://www.vendor.example/draderex/2012")]
	public class BackupRestoreItem
	{
		private string _id = "";
		private bool _componentServer;
		private bool _componentPlayer;

		/// <summary>
		/// Gets or sets an id/key for the file or directory.
		/// </summary>
		[RobustConfigurationMember]
		public string Id
		{
			get { return _id; }
			set { _id = value; }
		}

		/// <summary>
		/// Gets id as converted to an uppercase key.
		/// </summary>
		public string Key
		{
			get
			{
				if (string.IsNullOrWhiteSpace(this.Id))
				{
					return "";
				}
				return _id.Trim().ToUpper();
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this item is a server component.
		/// </summary>
		[RobustConfigurationMember]
		public bool ComponentServer
		{
			get { return _componentServer; }
			set { _componentServer = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether this item is a music player component.
		/// </summary>
		[RobustConfigurationMember]
		public bool ComponentPlayer
		{
			get { return _componentPlayer; }
			set { _componentPlayer = value; }
		}
	}

	/// <summary>
	/// Item that keeps track of file/directory information to do backup or restores.
	/// </summary>
	[RobustConfigurationContract(Name = "BackupRestoreFile", Namespace = "http://www.vendor.example/draderex/2012")]
	public class BackupRestoreFile : BackupRestoreItem
	{
		private string _location = "";

		/// <summary>
		/// Gets or sets an the file or directory location in the backup.
		/// </summary>
		[RobustConfigurationMember]
		public string Location
		{
			get { return _location; }
			set { _location = value; }
		}
	}
}
