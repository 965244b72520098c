namespace Alvotor.Utilities.MediaIDServices.TheMovieDB
{
    /// <summary>
    /// The settings TmdbAPI hands to each TmdbTool request.
    /// </summary>
    public class TmdbConnection
    {
        public string ApiKey { get; set; }
        public string Language { get; set; }
        /// <summary>In msec; 0 or less picks TmdbTool's default.</summary>
        public int ConnectTimeout { get; set; }
        /// <summary>In msec; 0 or less picks TmdbTool's default.</summary>
        public int ReadTimeout { get; set; }

        public TmdbConnection()
        {
        }

        public TmdbConnection(string apiKey, string language, int connectTimeout, int readTimeout)
        {
            ApiKey = apiKey;
            Language = language;
            ConnectTimeout = connectTimeout;
            ReadTimeout = readTimeout;
        }
    }
}
