/*
 * Saves and loads configuration objects with the robust configuration serializer. It keeps a .old
 * copy of the previous file to fall back on when a save fails or the main file is missing.
 */
using System;
using System.IO;

using Alvotor.Utilities.ConfigurationSerializer;

namespace EltaTo.Config {
	public static class ConfigurationTool<T> {
		/// <summary>
		/// For settings.xml, copies the current file to settings.xml.old (errors ignored),
		/// serializes to settings.xml.new, copies that over settings.xml and deletes it. If the
		/// final copy fails, the .old copy is restored and the exception rethrown.
		/// </summary>
		public static void SaveToRobustFile(FileInfo fileInfo, T item) {
			fileInfo.Directory.Create();

			FileInfo oldInfo = new FileInfo( fileInfo.FullName + ".old" );
			FileInfo tmpInfo = new FileInfo( fileInfo.FullName + ".new" );

			if( fileInfo.Exists ) {
				try { fileInfo.CopyTo( oldInfo.FullName, true ); } catch { }
			}

			using( FileStream tmpStream = new FileStream( tmpInfo.FullName, FileMode.Create ) ) {
				RobustConfigurationSerializer serializer = new RobustConfigurationSerializer( typeof( T ) );
				serializer.Serialize( tmpStream, item );
			}

			if( tmpInfo.Exists ) {
				try {
					tmpInfo.CopyTo( fileInfo.FullName, true );
				}
				catch( Exception e ) {
					if( oldInfo.Exists ) {
						oldInfo.CopyTo( fileInfo.FullName, true );
					}
					throw e;
				}
				tmpInfo.Delete();
			}
		}

		/// <summary>
		/// Reads the main file, or its .old copy only when the main file is missing, and throws
		/// ArgumentException when neither exists. The file is opened read-only and shared for
		/// reading.
		/// </summary>
		public static T LoadFromRobustFile(FileInfo fileInfo) {
			// Input
			if( fileInfo == null ) {
				throw new ArgumentNullException( "fileInfo" );
			}

			FileInfo oldInfo	= new FileInfo( fileInfo.FullName + ".old" );

			FileInfo readInfo	= fileInfo;
			if( !fileInfo.Exists ) {
				readInfo			= oldInfo;

				if( !oldInfo.Exists ) {
					throw new ArgumentException( fileInfo.FullName + " not found." );
				}
			}

			using( FileStream stream = new FileStream( readInfo.FullName, FileMode.Open, FileAccess.Read, FileShare.Read ) ) {
				RobustConfigurationSerializer serializer = new RobustConfigurationSerializer( typeof( T ) );
				return (T) serializer.Deserialize( stream );
			}
		}


		/// <summary>
		/// Serializes item to &lt;name&gt;.A.xml, reads it back, and serializes the result to
		/// &lt;name&gt;.B.xml. It does not compare the two files itself.
		/// </summary>
		public static void RoundTripTest(FileInfo fileInfo, T item) {
			fileInfo.Directory.Create();

			FileInfo file1	= new FileInfo( fileInfo.FullName + ".A.xml" );
			FileInfo file2	= new FileInfo( fileInfo.FullName + ".B.xml" );

			RobustConfigurationSerializer serializer = new RobustConfigurationSerializer( typeof( T ) );

			// Do 1st roundtrip
			using( FileStream stream = new FileStream( file1.FullName, FileMode.Create ) ) {
				serializer.Serialize( stream, item );
			}

			// Do 2nd roundtrip
			using( FileStream stream = new FileStream( file1.FullName, FileMode.Open ) ) {
				T readItem	= (T) serializer.Deserialize( stream );

				using( FileStream stream2 = new FileStream( file2.FullName, FileMode.Create ) ) {
					serializer.Serialize( stream2, readItem );
				}
			}
		}
	}
}
