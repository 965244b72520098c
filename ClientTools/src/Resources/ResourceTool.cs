using System;

namespace EltaTo.DRADEREX.ClientTools.Resources
{
    /// <summary>
    /// Locates the images embedded as WPF resources in this assembly.
    /// </summary>
    public static class ResourceTool
    {
        private const string IconBase = "pack://application:,,,/EltaTo.DRADEREX.ClientTools;component/Resources/Graphics/Icons/";

        /// <summary>
        /// The pack URI of an icon; iconId is one of Graphics.Icons.IconIDs.
        /// </summary>
        public static Uri GetURI(string iconId)
        {
            if (string.IsNullOrEmpty(iconId)) throw new ArgumentNullException("iconId");
            return new Uri(IconBase + iconId + ".png", UriKind.Absolute);
        }
    }
}
