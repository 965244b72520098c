/*
 * Holds shared definitions. A static helper converts SNEBSClientState values to and from strings
 * and integers, and falls back to Stopped when the input matches no defined state. SNEBSConstants
 * carries the date format, the legacy service names, the service class and ID strings, and a port
 * value. All data lives in static read-only fields, so the members can be called in any order from
 * any thread.
 */
using System;


namespace EltaTo.SNEBS
{
	/// <summary>
	/// SNEBS Client and Service states
	/// </summary>
	public static class SNEBSClientStateHelper
	{
		/// <summary>
		/// Convert string to SNEBSClientState.
		/// </summary>
		/// <param name="state">The string to convert.</param>
		/// <returns>The matching SNEBSClientState; if no match found it will return SNEBSClientState.Stopped</returns>
		public static SNEBSClientState Parse(string state)
		{
			// Delegates to the shared enum extension and passes Stopped as the value the summary
			// names as the result when the text matches no state.
			return Alvotor.Utilities.Extensions.EnumExtensions.TryParse(state, SNEBSClientState.Stopped, true);
		}


		/// <summary>
		/// Convert an integer value to SNEBSClientState.
		/// </summary>
		/// <param name="state">The integer to convert.</param>
		/// <returns>The matching SNEBSClientState; if no match found it will return SNEBSClientState.Stopped</returns>
		public static SNEBSClientState Parse(int state)
		{
			// Enum.IsDefined checks the number against the declared members. A number that no
			// member declares falls through to Stopped instead of being cast into an undefined
			// enum value.
			if (Enum.IsDefined(typeof(SNEBSClientState), state))
			{
				return (SNEBSClientState)state;
			}

			return SNEBSClientState.Stopped;
		}


		/// <summary>
		/// Convert SNEBSClientState to its integer value.
		/// </summary>
		/// <param name="state">The SNEBSClientState to convert.</param>
		/// <returns>The interger value for the SNEBSClientState.</returns>
		public static int ToInteger(SNEBSClientState state)
		{
			// This is a plain cast and the inverse of Parse(int). Any value, including one outside
			// the declared members, comes back unchanged as its number.
			return (int)state;
		}


		/// <summary>
		/// Convert SNEBSClientState to its string value.
		/// </summary>
		/// <param name="state">The SNEBSClientState to convert.</param>
		/// <returns>The string value for the SNEBSClientState.</returns>
		public static string ToString(SNEBSClientState state)
		{
			// Enum.GetName returns the declared member name. For a value that no member declares
			// it returns null rather than a number string.
			return Enum.GetName(typeof(SNEBSClientState), state);
		}
	}


	/// <summary>
	/// SNEBSConstants define all the constants globally used by SNEBS.
	/// </summary>
	public class SNEBSConstants
	{
		/// <summary>
		/// Date/Time format for all Software components.
		/// </summary>
		public static readonly string SDFormat = "yyyy-MM-dd HH:mm:ss.fff";

		#region Legacy Support

		/// <summary>
		/// Legacy service names use underscores where the current service IDs below use spaces.
		/// They are distinct strings and compare unequal to the newer IDs.
		/// </summary>
		public static readonly string SNEBS_LEGACY_SVC_AKEMI_STORAGE = "Akemi_Storage";
		public static readonly string SNEBS_LEGACY_SVC_AKEMI_AUDIO_SERVER = "Akemi_Audio_Server";
		public static readonly string SNEBS_LEGACY_SVC_VIDEO_SERVER = "Akemi_Video_Server";
		public static readonly string SNEBS_LEGACY_SVC_AKEMI_VIDEO_MANAGER = "Akemi_Video_Manager";
		public static readonly string SNEBS_LEGACY_SVC_AIONI_VIDEO_PLAYER = "Aioni_Video_Player";
		public static readonly string SNEBS_LEGACY_SVC_AIONI_PLAYER_BOOTLOADER = "Aioni_Player_BootLoader";
		public static readonly string SNEBS_LEGACY_SVC_AKEMI_RIPSTATION = "Akemi_RipStation";

		#endregion


		#region Service Class and ID

		/// <summary>
		/// Service Class of SNEBS Client.
		/// </summary>
		public static readonly string SNEBS_SERVICE_CLASS_SNEBS = "SNEBS";

		/// <summary>
		/// Service ID for SNEBS Client.
		/// </summary>
		public static readonly string SNEBS_SERVICE_ID_SNEBSCLIENT = "SNEBS Client";


		/// <summary>
		/// Service Class for Logging.
		/// </summary>
		public static readonly string SNEBS_SERVICE_CLASS_LOGGING = "Logging";

		/// <summary>
		/// Service ID for Log Server.
		/// </summary>
		public static readonly string SNEBS_SERVICE_ID_LOGSERVER = "Log Server";


		/// <summary>
		/// Service Class for Licensing.
		/// </summary>
		public static readonly string SNEBS_SERVICE_CLASS_LICENSING = "Licensing";

		/// <summary>
		/// Service ID for License Agent.
		/// </summary>
		public static readonly string SNEBS_SERVICE_ID_LICENSEAGENT = "License Agent";

		/// <summary>
		/// Service ID for License Fabricator.
		/// </summary>
		public static readonly string SNEBS_SERVICE_ID_LICENSEFABRICATOR = "License Fabricator";


		/// <summary>
		/// Service Class for Management.
		/// </summary>
		public static readonly string SNEBS_SERVICE_CLASS_MANAGEMENT = "Management";

		/// <summary>
		/// Service ID for Remote Management Agent.
		/// </summary>
		public static readonly string SNEBS_SERVICE_ID_REMOTEMANAGEMENTAGENT = "Remote Management Agent";


		/// <summary>
		/// Service Class for Storage Server.
		/// </summary>
		public static readonly string SNEBS_SERVICE_CLASS_STORAGESERVER = "Storage Server";

		/// <summary>
		/// Service ID for Akemi Storage.
		/// </summary>
		public static readonly string SNEBS_SERVICE_ID_AKEMISTOR = "Akemi Storage";


		/// <summary>
		/// Service Class for Media Server.
		/// </summary>
		public static readonly string SNEBS_SERVICE_CLASS_MEDIASERVER = "Media Server";

		/// <summary>
		/// Service ID for Akemi Server.
		/// </summary>
		public static readonly string SNEBS_SERVICE_ID_AKEMISERVER = "Akemi Server";


		/// <summary>
		/// Service Class for Audio Renderer.
		/// </summary>
		public static readonly string SNEBS_SERVICE_CLASS_AUDIORENDERER = "Audio Renderer";


		/// <summary>
		/// Service Class for Video Renderer.
		/// </summary>
		public static readonly string SNEBS_SERVICE_CLASS_VIDEORENDERER = "Video Renderer";

		/// <summary>
		/// Service ID for Ayane Video Player.
		/// </summary>
		public static readonly string SNEBS_SERVICE_ID_AYANEVIDEORENDERER = "Ayane Video Player";

		/// <summary>
		/// Service ID for Ayane Video Engine.
		/// </summary>
		public static readonly string SNEBS_SERVICE_ID_AYANEVIDEOENGINE = "Ayane Video Engine";


		/// <summary>
		/// Service Class for Media Manager.
		/// </summary>
		public static readonly string SNEBS_SERVICE_CLASS_MEDIAMANAGER = "Media Manager";

		/// <summary>
		/// Service ID for Akemi Manager.
		/// </summary>
		public static readonly string SNEBS_SERVICE_ID_AKEMIMANAGER = "Akemi Manager";


		/// <summary>
		/// Service Class for Media Importer.
		/// </summary>
		public static readonly string SNEBS_SERVICE_CLASS_MEDIAIMPORTER = "Media Importer";

		/// <summary>
		/// Service ID for Video Importer.
		/// </summary>
		public static readonly string SNEBS_SERVICE_ID_VIDEOIMPORTER = "Video Importer";

		#endregion

		#region Service Default Listening Port

		/// <summary>
		/// Zero marks that no listening port is available. It is also the value
		/// SNEBSPeerCore.SvcPort stores when it is given a negative port.
		/// </summary>
		public static readonly int SNEBS_SERVICE_PORT_NONEAVAILABLE = 0;

		#endregion


		/// <summary>
		/// Every member is static, so an instance carries no data; this constructor only allows the
		/// class to be instantiated.
		/// </summary>
		public SNEBSConstants()
		{
		}
	}
}
