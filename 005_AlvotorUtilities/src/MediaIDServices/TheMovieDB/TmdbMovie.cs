/*
 * Parses movie data from a TheMovieDB XML reply. ReadMovies selects each movie element under a
 * movies element anywhere in the document. ReadMovie fills one object from that element's
 * children, categories, studios and images. Movies that fail IsValid are left out of the result.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Alvotor.Utilities.MediaIDServices.TheMovieDB
{
    /// <summary>
    /// One movie of a TMDB reply: a 'movie' element under 'movies'.
    /// </summary>
    public class TmdbMovie
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string OriginalName { get; set; }
        public string ImdbId { get; set; }
        public string Url { get; set; }
        public string Overview { get; set; }
        public string Released { get; set; }
        public int Runtime { get; set; }
        public string Certification { get; set; }
        public List<TmdbCategory> Categories { get; set; } = new List<TmdbCategory>();
        public List<TmdbStudio> Studios { get; set; } = new List<TmdbStudio>();
        /// <summary>Image URLs by type and size, as "type/size" (e.g. "poster/original").</summary>
        public Dictionary<string, string> Images { get; set; } = new Dictionary<string, string>();

        public bool IsValid()
        {
            // A movie without a positive Id or a name is treated as unusable.
            return Id > 0 && !string.IsNullOrEmpty(Name);
        }

        /// <summary>
        /// Returns null, not empty text, when the child is absent, so missing elements leave their
        /// properties null.
        /// </summary>
        static string Text(XmlNode node, string name)
        {
            XmlNode child = node.SelectSingleNode(name);
            return child == null ? null : child.InnerText;
        }

        static TmdbMovie ReadMovie(XmlNode xmlNode)
        {
            if (!xmlNode.Name.Equals("movie"))
                throw new Exception("Root tag (movie) missing");

            TmdbMovie movie = new TmdbMovie();
            int n;
            // A missing or non-numeric id leaves Id at 0, which IsValid rejects. Runtime likewise
            // stays 0 when it cannot be read.
            if (int.TryParse(Text(xmlNode, "id"), out n)) movie.Id = n;
            if (int.TryParse(Text(xmlNode, "runtime"), out n)) movie.Runtime = n;
            movie.Name = Text(xmlNode, "name");
            movie.OriginalName = Text(xmlNode, "original_name");
            movie.ImdbId = Text(xmlNode, "imdb_id");
            movie.Url = Text(xmlNode, "url");
            movie.Overview = Text(xmlNode, "overview");
            movie.Released = Text(xmlNode, "released");
            movie.Certification = Text(xmlNode, "certification");

            XmlNode node = xmlNode.SelectSingleNode("categories");
            // Without a categories or studios element, the lists stay empty rather than null.
            if (node != null) movie.Categories = TmdbCategory.ReadCategories(node);
            node = xmlNode.SelectSingleNode("studios");
            if (node != null) movie.Studios = TmdbStudio.ReadStudios(node);
            // Movie.getInfo lists <image type=".."/>; Movie.getImages wraps them in <poster>/<backdrop>. The first of a kind wins.
            foreach (XmlElement image in xmlNode.SelectNodes("images/image | images/*/image"))
            {
                // Example: <image type="poster" size="original"> gives "poster/original". An image
                // without a type inside <backdrop> with size w1280 gives "backdrop/w1280". A
                // missing size gives a key that ends in a slash.
                string key = (image.HasAttribute("type") ? image.GetAttribute("type") : image.ParentNode.Name) + "/" + image.GetAttribute("size");
                if (!movie.Images.ContainsKey(key))
                    movie.Images[key] = image.GetAttribute("url");
            }
            return movie;
        }

        /// <summary>Reads every valid movie of the reply; an empty list when it holds none.</summary>
        public static List<TmdbMovie> ReadMovies(XmlDocument xmlDocument)
        {
            if (xmlDocument == null)
                throw new ArgumentNullException("xmlDocument");

            List<TmdbMovie> movies = new List<TmdbMovie>();
            // The double slash matches movies elements at any depth; a document without one yields
            // an empty list.
            foreach (XmlNode mNode in xmlDocument.SelectNodes("//movies/movie"))
            {
                TmdbMovie movie = ReadMovie(mNode);
                if (movie.IsValid())
                    movies.Add(movie);
            }
            return movies;
        }
    }
}
