/*
 * Holds the fixed address strings that name messages or endpoints. All of them share one leading
 * path segment and then split by a system, server, player or license agent segment. The Write
 * group covers setting the clock, shutting down or rebooting the system, server or player, and
 * license and MAC address traffic. The Read group covers player and video engine changes, plus
 * additions, edits and removals in server storage. One entry is a date and time format rather than
 * a path, placed beside the time set address.
 */
namespace EltaTo.SNEBS
{
    /// <summary>
    /// Every member is a public static string field rather than a const or readonly field, so any
    /// code can assign a new value and later readers get that value. The names follow a pattern of
    /// noun segments ending in a verb or state.
    /// </summary>
    public static class SNEBSURI
    {
        #region Write

        public static string SYSTEM_TIME_SET                = "/draderex/system/time/set";
        /// <summary>
        /// This is a custom DateTime format string, not a path: a four-digit year, then two-digit
        /// month and day separated by slashes, a dash, and then hours, minutes and seconds. The
        /// uppercase HH gives 24-hour time, lowercase mm is minutes and uppercase MM is the month.
        /// </summary>
        public static string SYSTEM_TIME_FORMAT             = "yyyy/MM/dd-HH:mm:ss";

        /// <summary>
        /// The three shutdown paths, like the three reboot paths below, differ only in their second
        /// segment, which names the target: system, server or player.
        /// </summary>
        public static string SYSTEM_SHUTDOWN_NOW            = "/draderex/system/shutdown/now";
        public static string SERVER_SHUTDOWN_NOW            = "/draderex/server/shutdown/now";
        public static string PLAYER_SHUTDOWN_NOW            = "/draderex/player/shutdown/now";

        public static string SYSTEM_REBOOT_NOW              = "/draderex/system/reboot/now";
        public static string SERVER_REBOOT_NOW              = "/draderex/server/reboot/now";
        public static string PLAYER_REBOOT_NOW              = "/draderex/player/reboot/now";

        public static string LICENSEAGENT_LICENSE_AVAILABLE = "/draderex/licenseagent/license/available";
        public static string LICENSEAGENT_LICENSE_UPDATED   = "/draderex/licenseagent/license/updated";
        /// <summary>
        /// The MAC address pair breaks the verb pattern of the other names: the REQUEST field ends
        /// in get and the RESPONSE field ends in list.
        /// </summary>
        public static string LICENSEAGENT_MACADDRESS_REQUEST= "/draderex/licenseagent/macaddress/get";
        public static string LICENSEAGENT_MACADDRESS_RESPONSE = "/draderex/licenseagent/macaddress/list";

        #endregion

        #region Read

        public static string PLAYER_MODE_CHANGED            = "/draderex/player/mode/changed";
        public static string PLAYER_VIEW_CHANGED            = "/draderex/player/view/changed";
        /// <summary>
        /// Both selection paths share the prefix up to changed and add series or program as a last
        /// segment, so a prefix match on the shared part matches both.
        /// </summary>
        public static string PLAYER_VIDEO_SELECTION_CHANGED_SERIES = "/draderex/player/video/selection/changed/series";
        public static string PLAYER_VIDEO_SELECTION_CHANGED_PROGRAM = "/draderex/player/video/selection/changed/program";

        public static string PLAYER_RIP_STARTED             = "/draderex/player/rip/started";
        public static string PLAYER_RIP_PROGRESS            = "/draderex/player/rip/progress";
        public static string PLAYER_RIP_COMPLETE            = "/draderex/player/rip/complete";

        /// <summary>
        /// Engine paths nest video and engine under the player segment, while the mode and view
        /// paths above sit directly under player.
        /// </summary>
        public static string PLAYER_ENGINE_MEDIUM_CHANGED   = "/draderex/player/video/engine/medium/changed";
        public static string PLAYER_ENGINE_PROGRAM_CHANGED  = "/draderex/player/video/engine/program/changed";
        public static string PLAYER_ENGINE_TRANSPORT_CHANGED= "/draderex/player/video/engine/transport/changed";

        public static string PLAYER_ENGINE_SPEED_CHANGED    = "/draderex/player/video/engine/speed/changed";
        public static string PLAYER_ENGINE_POSITION_CHANGED = "/draderex/player/video/engine/position/changed";
        public static string PLAYER_ENGINE_DURATION_CHANGED = "/draderex/player/video/engine/duration/changed";

        public static string PLAYER_ENGINE_TITLE_CHANGED    = "/draderex/player/video/engine/title/changed";
        public static string PLAYER_ENGINE_CHAPTER_CHANGED  = "/draderex/player/video/engine/chapter/changed";
        public static string PLAYER_ENGINE_AUDIO_CHANGED    = "/draderex/player/video/engine/audio/changed";
        public static string PLAYER_ENGINE_SUBPIC_CHANGED   = "/draderex/player/video/engine/subpic/changed";

        /// <summary>
        /// Storage events sit under the server segment; scan complete is written as the single
        /// segment scancomplete.
        /// </summary>
        public static string STORAGE_LOCATION_REMOVED       = "/draderex/server/storage/location/removed";
        public static string STORAGE_SCAN_COMPLETE          = "/draderex/server/storage/scancomplete";

        /// <summary>
        /// From here on, each entity has added, edited and removed paths that differ only in the
        /// last segment: video medium, program and series, then category, genre and participant
        /// under a media segment.
        /// </summary>
        public static string VIDEO_MEDIUM_ADDED             = "/draderex/server/storage/video/medium/added";
        public static string VIDEO_MEDIUM_EDITED            = "/draderex/server/storage/video/medium/edited";
        public static string VIDEO_MEDIUM_REMOVED           = "/draderex/server/storage/video/medium/removed";

        public static string VIDEO_PROGRAM_ADDED            = "/draderex/server/storage/video/program/added";
        public static string VIDEO_PROGRAM_EDITED           = "/draderex/server/storage/video/program/edited";
        public static string VIDEO_PROGRAM_REMOVED          = "/draderex/server/storage/video/program/removed";

        public static string VIDEO_SERIES_ADDED             = "/draderex/server/storage/video/series/added";
        public static string VIDEO_SERIES_EDITED            = "/draderex/server/storage/video/series/edited";
        public static string VIDEO_SERIES_REMOVED           = "/draderex/server/storage/video/series/removed";

        public static string CATEGORY_ADDED                 = "/draderex/server/storage/media/category/added";
        public static string CATEGORY_EDITED                = "/draderex/server/storage/media/category/edited";
        public static string CATEGORY_REMOVED               = "/draderex/server/storage/media/category/removed";

        public static string GENRE_ADDED                    = "/draderex/server/storage/media/genre/added";
        public static string GENRE_EDITED                   = "/draderex/server/storage/media/genre/edited";
        public static string GENRE_REMOVED                  = "/draderex/server/storage/media/genre/removed";

        public static string PARTICIPANT_ADDED              = "/draderex/server/storage/media/participant/added";
        public static string PARTICIPANT_EDITED             = "/draderex/server/storage/media/participant/edited";
        public static string PARTICIPANT_REMOVED            = "/draderex/server/storage/media/participant/removed";

        #endregion
    }
}
