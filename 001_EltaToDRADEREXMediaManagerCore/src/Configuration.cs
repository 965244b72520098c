/*
 * Holds the cover-art cache location as a serializable setting and saves or loads the whole object
 * through ConfigurationTool's robust file methods. The instance save hands itself to the static
 * save, so both paths write the same way.
 */
using EltaTo.Config;
using Alvotor.Utilities.ConfigurationSerializer;
using System.Runtime.Serialization;
using System.IO;

namespace EltaTo.DRADEREX.MediaManager.Core
{
    [DataContract(Namespace = "http://www.mediasoft.example/draderex/2012", Name = "Configuration")]
    [RobustConfigurationContract(Namespace = "http://www.mediasoft.example/draderex/2012", Name = "Configuration")]
    public class Configuration : ConfigurationBase
    {
        /// <summary>
        /// Backing field for CoverArtCacheLocation; it stays null until it is set or loaded.
        /// </summary>
        private string _coverArtCacheLocation;

        [DataMember()]
        [RobustConfigurationMember()]
        public string CoverArtCacheLocation
        {
          get { return _coverArtCacheLocation; }
          set { _coverArtCacheLocation = value; }
        }

        public Configuration()
        {
        }

        /// <summary>
        /// The new modifier only hides the base method, so a call through a ConfigurationBase
        /// reference runs the base SaveToFile instead of this one.
        /// </summary>
        public new void SaveToFile(FileInfo fileInfo)
        {
          Configuration.SaveToFile(fileInfo, this);
        }

        public static void SaveToFile(FileInfo fileInfo, Configuration item)
        {
          EltaTo.Config.ConfigurationTool<Configuration>.SaveToRobustFile(fileInfo, item);
        }

        public static Configuration LoadFromFile(FileInfo fileInfo)
        {
          return EltaTo.Config.ConfigurationTool<Configuration>.LoadFromRobustFile(fileInfo);
        }
    }
}
