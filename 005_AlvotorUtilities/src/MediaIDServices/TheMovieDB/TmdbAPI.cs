/*
 * Holds one TmdbConnection and forwards searches, lookups by id and image downloads to TmdbTool,
 * passing that connection's ApiKey, Language and timeouts on every call. Search and lookup replies
 * are parsed with TmdbMovie.ReadMovies.
 */
using System.Collections.Generic;
using System.IO;

using Alvotor.Utilities.MediaIDServices;

namespace Alvotor.Utilities.MediaIDServices.TheMovieDB
{
    public class TmdbAPI
    {
        TmdbConnection _tmdbConnection = new TmdbConnection();

        /// <summary>
        /// Never returns null: storing null makes the next read create a fresh default connection,
        /// which also covers passing null to the constructor.
        /// </summary>
        public TmdbConnection TmdbConnection
        {
            get
            {
                if (_tmdbConnection == null)
                    _tmdbConnection = new TmdbConnection();

                return _tmdbConnection;
            }
            set
            {
                _tmdbConnection = value;
            }
        }

        public TmdbAPI()
        {
        }

        public TmdbAPI(TmdbConnection tmdbConnection)
        {
            TmdbConnection = tmdbConnection;
        }

        public TmdbAPI( string apiKey, string language, int connectTimeout, int readTimeout )
        {
            TmdbConnection = new TmdbConnection( apiKey, language, connectTimeout, readTimeout );
        }

        public List<TmdbMovie> Search( string title )
        {
            return TmdbMovie.ReadMovies(TmdbTool.FetchMovieInformation_Search( title, TmdbConnection.ApiKey, TmdbConnection.Language, TmdbConnection.ConnectTimeout, TmdbConnection.ReadTimeout ));
        }

        /// <summary>
        /// Returns the first parsed movie, or null when parsing yields null or an empty list.
        /// </summary>
        public TmdbMovie GetInfo( int id )
        {
            List<TmdbMovie> movies = TmdbMovie.ReadMovies(TmdbTool.FetchMovieInformation_ByID( id, TmdbConnection.ApiKey, TmdbConnection.Language, TmdbConnection.ConnectTimeout, TmdbConnection.ReadTimeout ));
            if (movies != null && movies.Count > 0)
                return movies[0];
            else
                return null;
        }

        public MemoryStream GetJpeg( string url )
        {
            return TmdbTool.FetchArt_AsJPeg( url, TmdbConnection.ConnectTimeout, TmdbConnection.ReadTimeout );
        }
    }
}
