/*
 * Builds the folders where the programs keep their data: a shared root and a per-user root chosen
 * by whether the OS is Windows, each joined with one of the relative constants below. The
 * subfolder is appended by plain string concatenation, so every constant begins and ends with a
 * directory separator.
 */
using System.IO;

using Alvotor.Utilities.Machine;

namespace EltaTo	{
	public static class DataLocations {
		/// <summary>
		/// Shared root is the common application data folder on Windows, and usr under the
		/// filesystem root elsewhere.
		/// </summary>
		private static DirectoryInfo Common() {
				if( Platform.GetOS() == Platform.OS.Windows ) {
					return new DirectoryInfo( System.Environment.GetFolderPath( System.Environment.SpecialFolder.CommonApplicationData ) );
				}

				return new DirectoryInfo( Path.DirectorySeparatorChar + "usr" + Path.DirectorySeparatorChar );
		}

		/// <summary>
		/// Appends subFolder as is; on Windows, LOGSERVER gives the common application data path
		/// followed by that constant.
		/// </summary>
		public static DirectoryInfo Common( string subFolder ) {
			if( Platform.GetOS() == Platform.OS.Windows ) {
				return new DirectoryInfo( System.Environment.GetFolderPath( System.Environment.SpecialFolder.CommonApplicationData ) + subFolder );
			}

			return new DirectoryInfo( Path.DirectorySeparatorChar + "usr" + Path.DirectorySeparatorChar + subFolder );
		}

		/// <summary>
		/// Per-user root is the roaming application data folder on Windows, and a path made of ~
		/// and a separator elsewhere.
		/// </summary>
		private static DirectoryInfo UserSpecific() {
			if( Platform.GetOS() == Platform.OS.Windows ) {
				return new DirectoryInfo( System.Environment.GetFolderPath( System.Environment.SpecialFolder.ApplicationData ) );
			}

			return new DirectoryInfo( "~" + Path.DirectorySeparatorChar );
		}

		/// <summary>
		/// Unlike the parameterless overload, this uses the Personal special folder rather than ~
		/// on other systems.
		/// </summary>
		public static DirectoryInfo UserSpecific( string subFolder) {
			if( Platform.GetOS() == Platform.OS.Windows ) {
				return new DirectoryInfo( System.Environment.GetFolderPath( System.Environment.SpecialFolder.ApplicationData ) + subFolder );
			}

			return new DirectoryInfo( System.Environment.GetFolderPath( System.Environment.SpecialFolder.Personal ) + subFolder );
		}


		/// <summary>
		/// Kept outside BASEDATAFOLDER, so the log server's data sits one level above the other
		/// programs' folders.
		/// </summary>
		public static readonly string LOGSERVER				= Path.DirectorySeparatorChar + "Alvotor" + Path.DirectorySeparatorChar
																		+ "Logging" + Path.DirectorySeparatorChar;

		/// <summary>
		/// Static fields initialize in textual order, so this field and BASEDATAFOLDER_IWS must
		/// stay above the fields built from them. If moved below, they would still be null, and
		/// concatenation would silently drop the prefix.
		/// </summary>
		private static readonly string BASEDATAFOLDER	= Path.DirectorySeparatorChar + "Alvotor" + Path.DirectorySeparatorChar
																		+ "DRADEREX" + Path.DirectorySeparatorChar;
		public static readonly string AYANE						=	BASEDATAFOLDER + "Media Player"		+ Path.DirectorySeparatorChar;
		public static readonly string AKEMI						=	BASEDATAFOLDER + "Media Server"		+ Path.DirectorySeparatorChar;
		public static readonly string MANAGER					=	BASEDATAFOLDER + "Media Manager"	+ Path.DirectorySeparatorChar;
		public static readonly string LICENSE_AGENT		=	BASEDATAFOLDER + "License Agent"	+ Path.DirectorySeparatorChar;
		public static readonly string IMPORT_UTILITY	=	BASEDATAFOLDER + "Video Import Utility"	+ Path.DirectorySeparatorChar;
		public static readonly string VIDEO_METADATA_REQUESTOR	=	BASEDATAFOLDER + "Video Metadata Requestor"	+ Path.DirectorySeparatorChar;
		public static readonly string REMOTEMANAGEMENT_AGENT	=	BASEDATAFOLDER + "Remote Management Agent"	+ Path.DirectorySeparatorChar;

		public static readonly string MEDIA						=	BASEDATAFOLDER + "Media"			+ Path.DirectorySeparatorChar;
		
		private static readonly string BASEDATAFOLDER_IWS = BASEDATAFOLDER + "IWS" + Path.DirectorySeparatorChar;
		public static readonly string LICENSE_SERVER	= BASEDATAFOLDER_IWS + "License Server"		+ Path.DirectorySeparatorChar;
		public static readonly string LICENSE_MANAGER	= BASEDATAFOLDER_IWS + "License Manager"	+ Path.DirectorySeparatorChar;
		/// <summary>
		/// The two metadata paths add a Video level under their program folder.
		/// </summary>
		public static readonly string METADATA_SERVER_VIDEO = BASEDATAFOLDER_IWS + "Metadata Server" + Path.DirectorySeparatorChar
																													+ "Video" + Path.DirectorySeparatorChar;
		public static readonly string METADATA_MANAGER_VIDEO = BASEDATAFOLDER_IWS + "Metadata Manager" + Path.DirectorySeparatorChar
																													+ "Video" + Path.DirectorySeparatorChar;
	}
}
