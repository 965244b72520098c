using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Net;
using System.Threading;
using Alvotor.Utilities.MediaIDServices.DVD.Microsoft;
using Alvotor.Utilities.MediaIDServices.TheMovieDB;
using DRADEREX.Stubs;
using Xunit;

namespace DRADEREX.Tests.MediaIDServices
{
    // Against the TheMovieDB stand-in (stubs/TmdbServer, data in movies.xml).
    public class TmdbTests
    {
        static TmdbServer Start()
        {
            var server = new TmdbServer();
            TmdbTool.ServiceRoot = server.ServiceRoot;
            return server;
        }

        // Job L5.21: a title search returns the movies whose titles match, and none for a title not held.
        [Fact]
        public void L5_21_SearchReturnsMatchingMovies()
        {
            using (Start())
            {
                var api = new TmdbAPI();
                Assert.Equal(new[] { "Alien", "Aliens" }, api.Search("alien").Select(m => m.Name));
                Assert.Empty(api.Search("Casablanca"));
            }
        }

        // Job L5.21: GetInfo by id fills the movie's fields; the IMDb lookup and the image listing find the same.
        [Fact]
        public void L5_21_GetInfoFillsFields()
        {
            using (Start())
            {
                TmdbMovie movie = new TmdbAPI().GetInfo(348);
                Assert.Equal(new object[] { "Alien", "tt0078748", "1979-05-25", 117, "R" }, new object[] { movie.Name, movie.ImdbId, movie.Released, movie.Runtime, movie.Certification });
                Assert.Equal(new[] { "Horror", "Science Fiction" }, movie.Categories.Select(c => c.Name));
                Assert.Equal("20th Century Fox", Assert.Single(movie.Studios).Name);
                Assert.EndsWith("/images/348/poster.jpg", movie.Images["poster/original"]);
                Assert.Equal(348, Assert.Single(TmdbMovie.ReadMovies(TmdbTool.FetchMovieInformation_ByIMDBID("tt0078748", null, null, 0, 0))).Id);
                TmdbMovie images = Assert.Single(TmdbMovie.ReadMovies(TmdbTool.FetchMovieInformation_Images(348, null, null, 0, 0)));
                Assert.Equal(movie.Images.OrderBy(i => i.Key), images.Images.OrderBy(i => i.Key));
            }
        }

        // Job L5.21: art comes back as a JPEG, a JPEG as sent and a PNG converted.
        [Fact]
        public void L5_21_ArtComesBackAsJpeg()
        {
            using (Start())
            {
                var api = new TmdbAPI();
                TmdbMovie movie = api.GetInfo(348);
                // Three in a row: each hands its connection back (a host allows two).
                for (int i = 0; i < 3; i++)
                    using (Image png = TmdbTool.FetchArt_AsImage(movie.Images["backdrop/original"], 5000, 5000))
                        Assert.Equal(ImageFormat.Png, png.RawFormat);
                foreach (string key in new[] { "poster/original", "backdrop/original" })
                    using (Image image = Image.FromStream(api.GetJpeg(movie.Images[key])))
                        Assert.Equal(ImageFormat.Jpeg, image.RawFormat);
            }
        }

        // Job L5.21: an id the service doesn't hold ends in the WebException (404) that TmdbTool lets through.
        [Fact]
        public void L5_21_UnknownIdThrows()
        {
            using (Start())
            {
                var e = Assert.Throws<WebException>(() => new TmdbAPI().GetInfo(999999));
                Assert.Equal(HttpStatusCode.NotFound, ((HttpWebResponse)e.Response).StatusCode);
            }
        }
    }

    // Against the DVD metadata stand-in (stubs/DvdServer, data in discs.xml).
    public class MicrosoftDVDTests
    {
        static MicrosoftDVDDisc Fetch(string dvdId, out Image cover, out Exception error)
        {
            using (var server = new DvdServer())
            using (var done = new ManualResetEvent(false))
            {
                MicrosoftDVDTool.MICROSOFT_SERVER_XML = MicrosoftDVDTool.MICROSOFT_SERVER_ART = server.Host;
                MicrosoftDVDDisc result = null;
                Image image = null;
                Exception failure = null;
                var agent = new MicrosoftDVDAgent();
                agent.OnComplete += (sender, disc, img, cancelled, e) => { result = disc; image = img; failure = e; done.Set(); };
                agent.Fetch(dvdId);
                Assert.True(done.WaitOne(10000), "no OnComplete");
                cover = image;
                error = failure;
                return result;
            }
        }

        // Job L5.19: a DVD ID returns the disc with its titles and chapters (sorted, positions from their times) and its cover.
        [Fact]
        public void L5_19_DvdIdReturnsDiscTitlesChaptersAndCover()
        {
            Image cover;
            Exception error;
            MicrosoftDVDDisc disc = Fetch("1A2B3C4D5E6F7081", out cover, out error);
            Assert.Null(error);
            Assert.Equal(new[] { "Twins", "19-OCT-1988", "Ivan Reitman", "n/o~10~8134~f~59~64" }, new[] { disc.Title.Trim(), disc.ReleaseDate, disc.Director, disc.ArtLocation });
            Assert.Equal(new[] { "Danny DeVito", "Arnold Schwarzenegger", "Kelly Preston" }, disc.Actors);
            Assert.Equal(new[] { "Twins", "Trailer" }, disc.Titles.Select(t => t.Title.Trim()));
            Assert.Equal(new[] { 1, 2, 3 }, disc.Titles[0].Chapters.Select(c => c.Number));
            Assert.Equal(new[] { 0, 250, 3725 }, disc.Titles[0].Chapters.Select(c => c.Position));
            Assert.Equal("Main Titles", disc.Titles[0].Chapters[0].Title.Trim());
            Assert.Equal(ImageFormat.Jpeg, cover.RawFormat);
        }

        // Job L5.19: lookups on one host keep going; each closes its replies (a host allows two connections).
        [Fact]
        public void L5_19_RepeatedLookupsOnOneHostDontStall()
        {
            using (var server = new DvdServer())
            {
                MicrosoftDVDTool.MICROSOFT_SERVER_XML = MicrosoftDVDTool.MICROSOFT_SERVER_ART = server.Host;
                for (int i = 0; i < 3; i++)
                    using (MicrosoftDVDTool.FetchArt(MicrosoftDVDTool.FetchDisc("1A2B3C4D5E6F7081", 5000, 5000).ArtLocation, 5000, 5000)) { }
            }
        }

        // Job L5.19: an unknown DVD ID completes with no disc and no cover, and reports the server's 404.
        [Fact]
        public void L5_19_UnknownDvdIdReportsTheError()
        {
            Image cover;
            Exception error;
            Assert.Null(Fetch("FFFFFFFFFFFFFFFF", out cover, out error));
            Assert.Null(cover);
            Assert.IsType<WebException>(error);
        }
    }
}
