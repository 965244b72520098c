using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using Alvotor.Sockets;
using Alvotor.Utilities;
using DRADEREX.Stubs;
using DRADEREX.Tests.Sockets;
using EltaTo.DRADEREX.ClientTools.Agent.Storage;
using EltaTo.DRADEREX.ClientTools.Agent.Video.Editor;
using EltaTo.DRADEREX.MediaManager.Core;
using EltaTo.DRADEREX.MediaManager.Core.ExportTools;
using EltaTo.Media.Generic;
using EltaTo.Media.Video;
using EltaTo.SNEBS;
using EltaTo.SNEBS.DNS;
using EltaTo.Storage;
using Xunit;

namespace DRADEREX.Tests.Client
{
    /// <summary>The one ManagerCore of the run (a singleton), on temporary folders.</summary>
    public class CoreFixture : IDisposable
    {
        public readonly DirectoryInfo Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "drdx-client-" + Guid.NewGuid().ToString("N")));
        public readonly ManagerCore Core;

        public CoreFixture()
        {
            Core = ManagerCore.GetInstance(Folder.CreateSubdirectory("common"), Folder.CreateSubdirectory("user"));
        }

        public void Dispose()
        {
            Core.Dispose();
            try { Folder.Delete(true); } catch { }
        }
    }

    /// <summary>Each test runs ManagerCore's agents against a fresh stand-in media server (library.xml).</summary>
    public class ClientTests : IClassFixture<CoreFixture>, IDisposable
    {
        static readonly Guid S1 = new Guid("5e000001-0000-0000-0000-000000000001"), S2 = new Guid("5e000001-0000-0000-0000-000000000002"),
            S3 = new Guid("5e000001-0000-0000-0000-000000000003"), M1 = new Guid("ed000001-0000-0000-0000-000000000001"),
            M3 = new Guid("ed000001-0000-0000-0000-000000000003"), M4 = new Guid("ed000001-0000-0000-0000-000000000004");
        static Guid P(int n) { return new Guid("90000001-0000-0000-0000-00000000000" + n); }

        readonly CoreFixture fixture;
        readonly ManagerCore core;
        readonly StandInServer server;
        readonly DirectoryInfo storage;

        public ClientTests(CoreFixture fixture)
        {
            this.fixture = fixture;
            core = fixture.Core;
            storage = fixture.Folder.CreateSubdirectory("storage-" + Guid.NewGuid().ToString("N"));
            server = new StandInServer(null, "127.0.0.1", 0) { StorageFolders = new List<string> { storage.FullName } };
            server.Start();
        }

        public void Dispose()
        {
            core.Close();
            core.OnConnected -= null;
            core.OnDisconnected -= null;
            core.OnSNEBSEvent -= null;
            server.Dispose();
        }

        void Connect()
        {
            core.Connect("127.0.0.1", server.Port, "admin", "draderex");
        }

        /// <summary>Starts an agent with context current, and waits for the value its completion hands to set.</summary>
        static T Await<T>(Action<Action<T>> start, SynchronizationContext context = null)
        {
            T result = default(T);
            var done = new ManualResetEventSlim();
            SynchronizationContext old = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(context);
            try { start(r => { result = r; done.Set(); }); }
            finally { SynchronizationContext.SetSynchronizationContext(old); }
            Assert.True(done.Wait(20000), "no answer");
            return result;
        }

        List<U> List<U>(int pageSize, string category, Guid medium, string sort, bool ascending, List<int> percents = null) where U : MediaItem
        {
            return Await<List<U>>(set =>
            {
                var agent = core.GetAgent_VideoList<U>(pageSize);
                agent.OnProgress += (s, percent, items, total) => { if (percents != null) percents.Add(percent); };
                agent.OnComplete += (s, items, total, cancelled, error, pfs) => set(items);
                agent.Start(0, -1, category, null, null, null, medium, Guid.Empty, Guid.Empty, AudienceRating.NotRated, null, sort, ascending, 0);
            });
        }

        List<string> Categories(SynchronizationContext context = null)
        {
            return Await<List<string>>(set =>
            {
                var agent = core.GetAgent_CategoryList(0);
                agent.OnComplete += (s, items, total, cancelled, error) => set(items);
                agent.Start(0, -1, null, ParticipantKind.Unknown, AudienceRating.NotRated, null, true);
            }, context);
        }

        U Fetch<U>(Guid guid) where U : MediaItem
        {
            return Await<U>(set =>
            {
                var agent = core.GetAgent_FetchVideo<U>();
                agent.OnComplete += (s, item, cancelled, error) => set(item);
                agent.Start(guid, false);
            });
        }

        object Edit<U>(Action<EditVideoAgent<U>> start) where U : MediaItem
        {
            object result = Await<object>(set =>
            {
                var agent = core.GetAgent_EditVideo<U>();
                agent.OnComplete += (cancelled, error, saved) => set(error ?? saved);
                start(agent);
            });
            Assert.False(result is Exception, Convert.ToString(result));
            return result;
        }

        class CountingContext : SynchronizationContext
        {
            public int Posts;
            public override void Post(SendOrPostCallback callback, object state) { Interlocked.Increment(ref Posts); base.Post(callback, state); }
        }

        // Job P1 (core part): start-up made the cover-art cache and the configuration file; a saved setting reads back.
        [Fact]
        public void StartUpKeepsConfigurationAndCache()
        {
            Assert.True(Directory.Exists(Path.Combine(fixture.Folder.FullName, "common", "CoverArtCache")));
            core.Config.CoverArtCacheLocation = "elsewhere";
            Assert.True(core.SaveConfiguration());
            FileInfo file = new DirectoryInfo(Path.Combine(fixture.Folder.FullName, "user")).GetFiles("*DRADEREXManagerConfig.xml").Single();
            Assert.Equal("elsewhere", Configuration.LoadFromFile(file).CoverArtCacheLocation);
        }

        // Job P2: good credentials sign in, raise OnConnected with the address, and the core is connected.
        [Fact]
        public void ConnectRaisesOnConnected()
        {
            string seen = null;
            core.OnConnected += address => seen = address.IPAddress + ":" + address.Port;
            Connect();
            Assert.True(core.IsConnected());
            Assert.Equal("127.0.0.1:" + server.Port, seen);
        }

        // Job P2: a wrong password throws and leaves the core disconnected, even from a connected one.
        [Fact]
        public void WrongPasswordThrowsAndDisconnects()
        {
            Connect();
            Assert.ThrowsAny<Exception>(() => core.Connect("127.0.0.1", server.Port, "admin", "wrong"));
            Assert.False(core.IsConnected());
        }

        // Job P3: Close signs out (OnDisconnected follows only a successful sign-out) and disconnects.
        [Fact]
        public void CloseSignsOut()
        {
            bool left = false;
            core.OnDisconnected += () => left = true;
            Connect();
            core.Close();
            Assert.True(left);
            Assert.False(core.IsConnected());
        }

        // Job P6: the category list arrives, raised through the SynchronizationContext of the starting thread.
        [Fact]
        public void CategoryListArrivesOnStartersContext()
        {
            Connect();
            var context = new CountingContext();
            Assert.Equal(new[] { "3D", "Bluray", "DVD", "Family", "Favourites", "Kids" }, Categories(context));
            Assert.True(context.Posts > 0);
        }

        // Jobs P7/P8: a series list filtered by a category and sorted by title arrives page by page with its percent.
        [Fact]
        public void SeriesFilteredByCategorySortedByTitle()
        {
            Connect();
            var percents = new List<int>();
            List<VSeries> series = List<VSeries>(1, "Favourites", Guid.Empty, "TitleDisplay", false, percents);
            Assert.Equal(new[] { "The Long Voyage", "Classic Comedies" }, series.Select(s => s.TitleDisplay));
            Assert.Equal(new[] { 50, 100 }, percents);
        }

        // Job P9: a program list scoped to one medium (page size 0: one request), by sort title.
        [Fact]
        public void ProgramListScopedToMedium()
        {
            Connect();
            Assert.Equal(new[] { P(7), P(5), P(6) }, List<VProgram>(0, null, M4, "", true).Select(p => p.Guid));
        }

        // Job P7 (and the dialogs' series names): FetchVideoAgent returns one program by its Guid.
        [Fact]
        public void FetchReturnsOneProgram()
        {
            Connect();
            VProgram program = Fetch<VProgram>(P(1));
            Assert.Equal(P(1), program.Guid);
            Assert.Equal("Launch", program.TitleDisplay);
        }

        // Job P20: an edited program title is saved and reads back; the fields not sent stay.
        [Fact]
        public void EditProgramTitleReadsBack()
        {
            Connect();
            var saved = (VProgram)Edit<VProgram>(a => a.StartEdit(new List<Guid> { P(1) }, null, null, false, titleDisplay: "Lift-off"));
            Assert.Equal("Lift-off", saved.TitleDisplay);
            VProgram back = Fetch<VProgram>(P(1));
            Assert.Equal("Lift-off", back.TitleDisplay);
            Assert.Equal("Space Patrol 1.01 Launch", back.TitleSort);
            Assert.Equal(22, back.RunningTime);
        }

        // Job P23: a bulk edit sets one field on two programs and leaves their other fields and the others alone.
        [Fact]
        public void BulkEditSetsOneField()
        {
            Connect();
            Edit<VProgram>(a => a.StartEdit(new List<Guid> { P(1), P(2) }, null, null, false, starRating: 1));
            Assert.Equal(new[] { 1, 1, 5 }, new[] { P(1), P(2), P(3) }.Select(g => Fetch<VProgram>(g).StarRating));
            Assert.Equal("Drift", Fetch<VProgram>(P(2)).TitleDisplay);
        }

        // Jobs P22/P17: deleting the last program of a medium deletes the medium.
        [Fact]
        public void DeletingLastProgramDeletesMedium()
        {
            Connect();
            Edit<VProgram>(a => a.StartDelete(P(4)));
            Assert.Null(Fetch<VMedium>(M3));
            Assert.DoesNotContain(M3, List<VMedium>(100, null, Guid.Empty, "", true).Select(m => m.Guid));
        }

        // Job P19: a program added with the dialog's full record lists under its medium, in its series.
        [Fact]
        public void AddedProgramListsUnderItsMedium()
        {
            Connect();
            var added = (VProgram)Edit<VProgram>(a => a.StartAdd(M3, null, null, true, DateTime.MinValue, true, true, true, null,
                "Long Voyage, The (Extras)", "Extras", "", AspectRatio.Widescreen, AspectRatio.Widescreen, AudienceRating.PG, AudienceRating.PG,
                new ReleaseDate(2009, 6, 5), 30, false, 0, 0, 0, "Harbour Pictures", null, "Behind the scenes.", "", null, true, ZoomMode.BestFit, 100,
                new List<CategoryInSomething>(), new List<GenreInSomething>(), new List<ParticipantInSomething>(), S2));
            Assert.Equal(new[] { P(4), added.Guid }, List<VProgram>(0, null, M3, "", true).Select(p => p.Guid));
            Assert.Equal(S2, Fetch<VProgram>(added.Guid).Series);
        }

        // Job P14: expanding a series moves each movie (season 0) into a series of its own; the episode stays.
        [Fact]
        public void ExpandSeriesMovesMoviesOut()
        {
            Connect();
            Edit<VSeries>(a => a.StartExpandSeries(S3, true));
            Dictionary<Guid, Guid> series = List<VProgram>(0, null, M4, "", true).ToDictionary(p => p.Guid, p => p.Series);
            Assert.Equal(S3, series[P(7)]);
            Assert.Equal(3, new[] { S3, series[P(5)], series[P(6)] }.Distinct().Count());
        }

        // Job P18: a refresh via a program is acknowledged and marks its medium edited; a refused one throws.
        [Fact]
        public void RefreshMediumAcknowledgedOrThrows()
        {
            Connect();
            var agent = core.GetAgent_IwsCredential();
            DateTime before = Fetch<VMedium>(M1).Edited;
            agent.RefreshMediumViaProgram(P(1));
            Assert.True(Fetch<VMedium>(M1).Edited > before);
            Assert.ThrowsAny<Exception>(() => agent.RefreshMedium(Guid.NewGuid()));
        }

        // Job P27: a renamed category shows under its new name in the category list.
        [Fact]
        public void RenamedCategoryListed()
        {
            Connect();
            object outcome = Await<object>(set =>
            {
                var agent = core.GetAgent_EditVideoCGP();
                agent.OnComplete += (cancelled, error) => set(error ?? (object)"done");
                agent.StartEditCategory("Kids", "Children");
            });
            Assert.Equal("done", outcome);
            List<string> names = Categories();
            Assert.Contains("Children", names);
            Assert.DoesNotContain("Kids", names);
        }

        // Job P28: the storage report names the stand-in's folder, online, with its free bytes.
        [Fact]
        public void StorageReportNamesFolderWithFreeBytes()
        {
            Connect();
            StorageLocationReport report = Await<StorageLocationReport>(set =>
            {
                var agent = new StorageAgent(core.ServerAddress);
                agent.OnReportAvailable += (s, r) => set(r);
                agent.FetchReport();
            });
            StorageLocationReportEntry entry = report.Entries.Single();
            Assert.Equal(storage.FullName.TrimEnd('/'), entry.Root.TrimEnd('/'));
            Assert.True(entry.Online);
            Assert.True(entry.BytesAvailable > 0);
        }

        // Job P29: Clean All Storage deletes the "$$" files and folders and keeps the rest.
        [Fact]
        public void CleanRemovesTemporaryFilesOnly()
        {
            Connect();
            string temp = Path.Combine(storage.FullName, "$$part.tmp"), folder = Path.Combine(storage.FullName, "$$work"), keep = Path.Combine(storage.FullName, "keep.mkv");
            File.WriteAllText(temp, "x");
            Directory.CreateDirectory(folder);
            File.WriteAllText(keep, "x");
            new StorageAgent(core.ServerAddress).CleanAllStorage();
            Assert.True(Net.WaitFor(() => !File.Exists(temp) && !Directory.Exists(folder), 10000));
            Assert.True(File.Exists(keep));
        }

        // Job P26: uploaded art comes back scaled to the 57x40 thumbnail, announced by OnCoverArtAvailable, and
        // Export writes it as <md5>_57x40.jpg.
        [Fact]
        public void UploadedArtComesBackScaledAndExported()
        {
            Connect();
            var png = new MemoryStream();
            using (var bitmap = new Bitmap(200, 300)) bitmap.Save(png, ImageFormat.Png);
            png.Position = 0;
            var series = (VSeries)Edit<VSeries>(a => a.StartEdit(new List<Guid> { S1 }, null, png, true, null, null, null, null, null, null, null));
            Assert.False(png.CanRead);
            FileInfo announced = Await<FileInfo>(set =>
            {
                core.CoverArtCache.OnCoverArtAvailable += (s, md5, kind, height, width, file) => set(file);
                Assert.Null(core.GetVideoCoverArt(series.ArtMD5, 57, 40));
            });
            core.CoverArtCache.OnCoverArtAvailable -= null;
            Assert.Equal(announced.FullName, core.GetVideoCoverArt(series.ArtMD5, 57, 40).FullName);
            using (Image image = Image.FromFile(announced.FullName)) Assert.Equal(new Size(40, 57), image.Size);
            DirectoryInfo target = fixture.Folder.CreateSubdirectory("art-" + server.Port);
            core.CoverArtCache.Export(MediaKind.Video, target);
            Assert.True(File.Exists(Path.Combine(target.FullName, series.ArtMD5 + "_57x40.jpg")));
        }

        // Job P11: the HTML page of two fetched series names both and links their exported thumbnails.
        [Fact]
        public void HtmlExportNamesSeriesAndLinksExportedArt()
        {
            Connect();
            List<VSeries> series = new[] { S1, S2 }.Select(g => Fetch<VSeries>(g)).ToList();
            foreach (VSeries s in series) Assert.True(Net.WaitFor(() => core.GetVideoCoverArt(s.ArtMD5, 57, 40) != null, 10000));
            DirectoryInfo target = fixture.Folder.CreateSubdirectory("html-" + server.Port + "_files");
            core.CoverArtCache.Export(MediaKind.Video, target);
            string html = HTMLExportTool.VSeries_List(target.Name, series);
            foreach (VSeries s in series)
            {
                Assert.Contains(s.TitleDisplay, html);
                Assert.Contains(target.Name + "\\" + s.ArtMD5 + "_57x40.jpg", html);
                Assert.True(File.Exists(Path.Combine(target.FullName, s.ArtMD5 + "_57x40.jpg")));
            }
        }

        // Job P5: a change on the server reaches ManagerCore.OnSNEBSEvent over SNEBS with the item's Guid.
        [Fact]
        public void ServerChangeRaisesOnSNEBSEvent()
        {
            Assert.True(NicTool.GetAllUnicastIPAddressesIPv4(true, true, true).Any(ip => ip.ToString() == "10.99.0.1"),
                "SNEBS tests run only inside the network namespace of run-tests.sh");
            core.Start();
            Connect();
            Assert.True(Net.WaitFor(() => core.SnebsClient.FindPeer(server.SwSerialNo) != null, 8000), "server seen");
            var heard = new List<string>();
            core.OnSNEBSEvent += (message, guid) => { if (message.From != null) lock (heard) heard.Add(message.URI + " " + guid); };
            Edit<VProgram>(a => a.StartEdit(new List<Guid> { P(3) }, null, null, false, visible: false));
            Assert.True(Net.WaitFor(() => { lock (heard) return heard.Contains(SNEBSURI.VIDEO_PROGRAM_EDITED + " " + P(3)); }, 5000));
        }

        // Job P30: Manage Components, through ManagerCore's SNEBSClient as the dialog uses it, lists the stand-in's License
        // Agent, finds the media server of the same serial, and each one's status page answers on its service port + 1.
        [Fact]
        public void ManageComponentsListsLicenseAgentAndOpensStatusPages()
        {
            Assert.True(NicTool.GetAllUnicastIPAddressesIPv4(true, true, true).Any(ip => ip.ToString() == "10.99.0.1"),
                "SNEBS tests run only inside the network namespace of run-tests.sh");
            core.Start();
            SNEBSClient snebs = core.SnebsClient;
            Assert.True(Net.WaitFor(() => snebs.FindPeers(SNEBSConstants.SNEBS_SERVICE_ID_LICENSEAGENT).Any(p => p.SwSerialNo == server.SwSerialNo)
                && snebs.FindPeer(server.SwSerialNo, SNEBSConstants.SNEBS_SERVICE_ID_AKEMISERVER) != null, 15000));
            SNEBSPeer agent = snebs.FindPeer(server.SwSerialNo, SNEBSConstants.SNEBS_SERVICE_ID_LICENSEAGENT);
            SNEBSPeer media = snebs.FindPeer(server.SwSerialNo, SNEBSConstants.SNEBS_SERVICE_ID_AKEMISERVER);
            foreach (SNEBSPeer peer in new[] { agent, media })
                using (var web = new WebClient())
                    Assert.Contains(server.SwSerialNo, web.DownloadString("http://" + peer.IPAddress + ":" + (peer.SvcPort + 1) + "/"));
        }

        // Jobs P5/P16/P20/P22 (the lists hear of local changes): each simulated medium and program event carries its own kind's URI.
        [Fact]
        public void SimulatedEventsCarryTheirKindsURI()
        {
            var heard = new List<string>();
            core.OnSNEBSEvent += (message, guid) => { if (message.From == null) heard.Add(message.URI); };
            Guid g = Guid.NewGuid();
            core.SimulateSNEBSEvent_AddMedium(g);
            core.SimulateSNEBSEvent_EditMedium(g);
            core.SimulateSNEBSEvent_DeleteMedium(g);
            core.SimulateSNEBSEvent_AddProgram(g);
            core.SimulateSNEBSEvent_EditProgram(g);
            core.SimulateSNEBSEvent_DeleteProgram(g);
            Assert.Equal(new[] { SNEBSURI.VIDEO_MEDIUM_ADDED, SNEBSURI.VIDEO_MEDIUM_EDITED, SNEBSURI.VIDEO_MEDIUM_REMOVED,
                SNEBSURI.VIDEO_PROGRAM_ADDED, SNEBSURI.VIDEO_PROGRAM_EDITED, SNEBSURI.VIDEO_PROGRAM_REMOVED }, heard);
        }

        // Agent rule (the dialogs close on it): Cancel ends a run with OnComplete(cancelled) and no page follows;
        // removing a null handler removes them all.
        [Fact]
        public void CancelEndsRunWithCancelledCompletionOnly()
        {
            Connect();
            var events = new List<string>();
            var agent = core.GetAgent_VideoList<VProgram>(1);
            agent.OnComplete += (s, items, total, cancelled, error, pfs) => events.Add("removed");
            agent.OnComplete -= null;
            agent.OnProgress += (s, percent, items, total) => { lock (events) events.Add("page"); };
            agent.OnComplete += (s, items, total, cancelled, error, pfs) => { lock (events) events.Add("complete " + cancelled); };
            agent.Start(0, -1, null, null, null, null, Guid.Empty, Guid.Empty, Guid.Empty, AudienceRating.NotRated, new SynchronizationContext(), "", true, 300);
            agent.Cancel();
            Net.WaitFor(() => { lock (events) return events.Count > 0; }, 15000);
            Thread.Sleep(1000);
            lock (events) Assert.Equal(new[] { "complete True" }, events);
        }
    }

    public class ProgramAssemblyTests
    {
        // Job P4: the About dialog shows the program assembly's title, product, copyright and version (issue 11).
        [Fact]
        public void AboutDialogFindsTheProgramsTitleAndVersion()
        {
            var about = new AssemblyTool(Assembly.Load("EltaTo.DRADEREX.MediaManager"));
            Assert.Equal(new[] { "Media Manager", "Media Manager", "1.0.0.0" }, new[] { about.Title, about.Product, about.Version });
            Assert.Contains("Alvotor, LLC.", about.Copyright);
        }
    }
}
