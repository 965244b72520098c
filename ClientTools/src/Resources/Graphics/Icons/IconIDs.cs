/*
 * Holds string constants that name icon images. Each constant's value is its own name without the
 * ICON_ prefix, in lower case, and begins with a size number, 256 or 32.
 */
namespace EltaTo.DRADEREX.ClientTools.Resources.Graphics.Icons
{
    /// <summary>
    /// Icon ids for ResourceTool.GetURI: each names an image file in this folder (without ".png").
    /// The images are blank placeholders.
    /// </summary>
    public static class IconIDs
    {
        /// <summary>
        /// Most icons come as a pair, with a _disabled variant next to the normal one; new
        /// constants should keep the same naming pattern.
        /// </summary>
        public const string ICON_256_AGT_RELOAD = "256_agt_reload";
        public const string ICON_256_AGT_RELOAD_DISABLED = "256_agt_reload_disabled";
        public const string ICON_256_AGT_STOP = "256_agt_stop";
        public const string ICON_256_AGT_WEB = "256_agt_web";
        public const string ICON_256_AGT_WEB_DISABLED = "256_agt_web_disabled";
        public const string ICON_256_AKTION = "256_aktion";
        public const string ICON_256_AKTION_DISABLED = "256_aktion_disabled";
        public const string ICON_256_CANCEL = "256_cancel";
        public const string ICON_256_CANCEL_DISABLED = "256_cancel_disabled";
        public const string ICON_256_DEMO = "256_demo";
        public const string ICON_256_DEMO_DISABLED = "256_demo_disabled";
        public const string ICON_256_KBEMUSEDSRV = "256_kbemusedsrv";
        public const string ICON_256_KBEMUSEDSRV_DISABLED = "256_kbemusedsrv_disabled";
        public const string ICON_256_KEDIT = "256_kedit";
        public const string ICON_256_KEDIT_DISABLED = "256_kedit_disabled";
        public const string ICON_256_LPHOTO = "256_lphoto";
        public const string ICON_256_LPHOTO_DISABLED = "256_lphoto_disabled";
        public const string ICON_256_SERVICE_MANAGER = "256_service_manager";
        public const string ICON_256_SERVICE_MANAGER_DISABLED = "256_service_manager_disabled";
        public const string ICON_256_SORT = "256_sort";
        public const string ICON_256_SORT_DISABLED = "256_sort_disabled";
        /// <summary>
        /// This is the only 32-size icon, and it has no disabled variant.
        /// </summary>
        public const string ICON_32_FUSION_1 = "32_fusion_1";
    }
}
