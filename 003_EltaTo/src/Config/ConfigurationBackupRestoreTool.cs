/*
 * Lists the configuration and image files that make up a backup, mapping each file name to its
 * folder: four from the shared data location and four from the per-user location.
 */
using System.Collections.Generic;
using System.IO;

using Alvotor.Utilities.Extensions;

namespace EltaTo.Config
{
	public static class ConfigurationBackupRestoreTool
	{
		/// <summary>
		/// With mustExist true, only files present on disk are returned; with false, all eight are
		/// listed whether or not they exist. Keys are bare file names, so adding a file whose name
		/// is already used would make Dictionary.Add throw.
		/// </summary>
		public static Dictionary<string,DirectoryInfo> Files( bool mustExist )
		{
			Dictionary<string,DirectoryInfo> fileBaseFolder	= new Dictionary<string,DirectoryInfo>();

			FileInfo fileInfo	= DataLocations.Common( DataLocations.LOGSERVER ).GetFileInfo( "ElderaLogServerConfig.xml" );
			// Same as !mustExist || fileInfo.Exists. Every entry below uses the same test.
			if( (mustExist && fileInfo.Exists) || !mustExist ) {
				fileBaseFolder.Add( fileInfo.Name, fileInfo.Directory );
			}

			fileInfo			= DataLocations.Common( DataLocations.LICENSE_AGENT ).GetFileInfo( "IWSLicenseAgentConfig.xml" );
			if( (mustExist && fileInfo.Exists) || !mustExist ) {
				fileBaseFolder.Add( fileInfo.Name, fileInfo.Directory );
			}

			fileInfo			= DataLocations.Common( DataLocations.AKEMI ).GetFileInfo( "DRADEREXServerConfig.xml" );
			if( (mustExist && fileInfo.Exists) || !mustExist ) {
				fileBaseFolder.Add( fileInfo.Name, fileInfo.Directory );
			}

			fileInfo			= DataLocations.Common( DataLocations.AYANE ).GetFileInfo( "DRADEREXAudioWizardConfig.xml" );
			if( (mustExist && fileInfo.Exists) || !mustExist ) {
				fileBaseFolder.Add( fileInfo.Name, fileInfo.Directory );
			}

			fileInfo			= DataLocations.UserSpecific( DataLocations.AYANE ).GetFileInfo( "DRADEREXAyaneConfig.xml" );
			if( (mustExist && fileInfo.Exists) || !mustExist ) {
				fileBaseFolder.Add( fileInfo.Name, fileInfo.Directory );
			}

			fileInfo			= DataLocations.UserSpecific( DataLocations.AYANE ).GetFileInfo( "Startup.jpg" );
			if( (mustExist && fileInfo.Exists) || !mustExist ) {
				fileBaseFolder.Add( fileInfo.Name, fileInfo.Directory );
			}

			fileInfo			= DataLocations.UserSpecific( DataLocations.AYANE ).GetFileInfo( "Curtain.jpg" );
			if( (mustExist && fileInfo.Exists) || !mustExist ) {
				fileBaseFolder.Add( fileInfo.Name, fileInfo.Directory );
			}

			fileInfo			= DataLocations.UserSpecific( DataLocations.AYANE ).GetFileInfo( "Wallpaper.jpg" );
			if( (mustExist && fileInfo.Exists) || !mustExist ) {
				fileBaseFolder.Add( fileInfo.Name, fileInfo.Directory );
			}

			return fileBaseFolder;
		}
	}
}
