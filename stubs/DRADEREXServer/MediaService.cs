/*
 * Part of the stand-in for the DRADEREX media server (see StandInServer.cs): the one service object
 * behind all its WCF endpoints. It checks every caller against the settings' users, answers from the
 * in-memory library (series and medium aggregates by 003's own aggregate code), changes it for real,
 * and sends the matching SNEBS event after each change. Refresh from the Internet has no service
 * here: the medium is only marked edited, and the log says so.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.ServiceModel;

using EltaTo.DRADEREX.ClientTools.Service;
using EltaTo.DRADEREX.MediaManager.AkemiServerMgmtSvc;
using EltaTo.Media.Extensions;
using EltaTo.Media.Generic;
using EltaTo.Media.Video;
using EltaTo.SNEBS;
using EltaTo.Storage;

namespace DRADEREX.Stubs
{
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, IncludeExceptionDetailInFaults = true)]
	internal class MediaService : MgrSignInContract, IVideoBrowserContract, IVideoEditorContract, IStorageContract
	{
		static readonly string[] TypeNames = { "VSeries", "VMedium", "VProgram" };
		/// <summary>Added, edited, removed (MediaAction 1-3) for series, mediums, programs (TypeNames' order).</summary>
		static readonly string[,] VideoEvents =
		{
			{ SNEBSURI.VIDEO_SERIES_ADDED, SNEBSURI.VIDEO_SERIES_EDITED, SNEBSURI.VIDEO_SERIES_REMOVED },
			{ SNEBSURI.VIDEO_MEDIUM_ADDED, SNEBSURI.VIDEO_MEDIUM_EDITED, SNEBSURI.VIDEO_MEDIUM_REMOVED },
			{ SNEBSURI.VIDEO_PROGRAM_ADDED, SNEBSURI.VIDEO_PROGRAM_EDITED, SNEBSURI.VIDEO_PROGRAM_REMOVED }
		};
		/// <summary>The same for categories, genres, participants (CGPKind's order).</summary>
		static readonly string[,] NameEvents =
		{
			{ SNEBSURI.CATEGORY_ADDED, SNEBSURI.CATEGORY_EDITED, SNEBSURI.CATEGORY_REMOVED },
			{ SNEBSURI.GENRE_ADDED, SNEBSURI.GENRE_EDITED, SNEBSURI.GENRE_REMOVED },
			{ SNEBSURI.PARTICIPANT_ADDED, SNEBSURI.PARTICIPANT_EDITED, SNEBSURI.PARTICIPANT_REMOVED }
		};

		readonly StandInServer _server;
		readonly object _lock = new object();
		readonly Dictionary<string, byte[]> _art = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);

		/// <summary>Every series, medium and program by Guid.</summary>
		internal readonly Dictionary<Guid, MediaItemWithArt> Items = new Dictionary<Guid, MediaItemWithArt>();

		public MediaService(StandInServer server)
		{
			_server = server;
		}

		internal int ItemCount
		{
			get { lock (_lock) return Items.Count; }
		}

		/// <summary>How many series, mediums and programs the library holds (for the status pages).</summary>
		internal string Counts()
		{
			lock (_lock) return string.Join(", ", TypeNames.Select(t => Items.Values.Count(i => i.GetType().Name == t) + " " + t));
		}

		#region Sign-in, checks, shared helpers

		public bool SignIn(SessionID sessionID, string userName, string password)
		{
			Check(userName, password);
			_server.Log(userName + " signed in (" + Session(sessionID) + ")");
			return true;
		}

		public void SignOut(SessionID sessionID)
		{
			_server.Log("signed out (" + Session(sessionID) + ")");
		}

		static string Session(SessionID sessionID)
		{
			return sessionID == null ? "no session" : sessionID.SwSerialNo + " " + sessionID.SvcID;
		}

		void Check(Credentials credentials)
		{
			if (credentials == null)
				throw new FaultException("No credentials.");
			Check(credentials.UserName, credentials.Password);
		}

		void Check(string userName, string password)
		{
			string known;
			if (userName == null || !_server.Users.TryGetValue(userName, out known) || known != password)
				throw new FaultException("Unknown user name or wrong password.");
		}

		static string TypeName(string itemType)
		{
			string name = (itemType ?? "").Substring((itemType ?? "").LastIndexOf('.') + 1);
			if (!TypeNames.Contains(name))
				throw new FaultException("Unknown item type \"" + itemType + "\".");
			return name;
		}

		MediaItemWithArt Find(string itemType, Guid guid)
		{
			string type = TypeName(itemType);
			MediaItemWithArt item;
			if (!Items.TryGetValue(guid, out item) || item.GetType().Name != type)
				throw new FaultException("No " + type + " " + guid + ".");
			return item;
		}

		IEnumerable<VProgram> AllPrograms
		{
			get { return Items.Values.OfType<VProgram>(); }
		}

		/// <summary>The programs of a series or medium, or the program itself.</summary>
		IEnumerable<VProgram> ProgramsOf(MediaItemWithArt item)
		{
			var medium = item as VMedium;
			if (medium != null)
				return medium.Programs.Select(g => (VProgram)Items[g]);
			if (item is VSeries)
				return AllPrograms.Where(p => p.Series == item.Guid);
			return new[] { (VProgram)item };
		}

		VMedium MediumOf(VProgram program)
		{
			return Items.Values.OfType<VMedium>().First(m => m.Programs.Contains(program.Guid));
		}

		/// <summary>A public property of the item's class or of a base class, the most derived first (so hidden read-only ones win).</summary>
		static PropertyInfo Property(object item, string name)
		{
			for (Type type = item == null ? null : item.GetType(); type != null; type = type.BaseType)
			{
				PropertyInfo property = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
				if (property != null)
					return property;
			}
			return null;
		}

		static object Value(object item, string name)
		{
			PropertyInfo property = Property(item, name);
			return property == null ? null : property.GetValue(item, null);
		}

		static VProgramAggregateInformation AggregateOf(MediaItemWithArt item)
		{
			return (VProgramAggregateInformation)Value(item, "Aggregate");
		}

		static string Title(MediaItemWithArt item, bool display)
		{
			return (string)Value(item, display ? "TitleDisplay" : item is VProgram ? "TitleSort" : "Title") ?? "";
		}

		static MediaItem Clone(MediaItemWithArt item)
		{
			var series = item as VSeries;
			if (series != null)
				return series.DeepClone();
			var medium = item as VMedium;
			if (medium != null)
				return medium.DeepClone();
			return ((VProgram)item).DeepClone();
		}

		static List<T> Page<T>(List<T> all, int offset, int count)
		{
			IEnumerable<T> rest = all.Skip(Math.Max(0, offset));
			return (count < 0 ? rest : rest.Take(count)).ToList();
		}

		internal string StoreArt(byte[] bytes)
		{
			using (MD5 md5 = MD5.Create())
			{
				string name = BitConverter.ToString(md5.ComputeHash(bytes)).Replace("-", "").ToLowerInvariant();
				_art[name] = bytes;
				return name;
			}
		}

		/// <summary>Series and medium aggregates, by 003's VSeries._Aggregate and VMediumBundle.GenerateAggregate.</summary>
		internal void Reaggregate()
		{
			List<VProgram> programs = AllPrograms.ToList();
			foreach (VSeries series in Items.Values.OfType<VSeries>())
				series._Aggregate(programs.Where(p => p.Series == series.Guid));
			foreach (VMedium medium in Items.Values.OfType<VMedium>())
				new VMediumBundle { Medium = medium, Programs = ProgramsOf(medium).ToList() }.GenerateAggregate();
		}

		void Event(MediaItemWithArt item, MediaAction action)
		{
			_server.SendEvent(VideoEvents[Array.IndexOf(TypeNames, item.GetType().Name), (int)action - 1], item.Guid.ToString());
		}

		/// <summary>A program changed: its own event, then its medium's and series' (and the series it left: their aggregates changed).</summary>
		void ProgramEvent(VProgram program, MediaAction action, Guid oldSeries = default(Guid))
		{
			Event(program, action);
			Event(MediumOf(program), MediaAction.Edited);
			SeriesEvents(new[] { program.Series, oldSeries });
		}

		void SeriesEvents(IEnumerable<Guid> seriesGuids)
		{
			foreach (Guid guid in seriesGuids.Distinct())
			{
				MediaItemWithArt series;
				if (Items.TryGetValue(guid, out series))
					Event(series, MediaAction.Edited);
			}
		}

		#endregion

		#region Browse

		public NamePage ListNames(Credentials credentials, CGPKind kind, int offset, int count)
		{
			Check(credentials);
			lock (_lock)
			{
				List<string> names = AllPrograms.SelectMany(p => NamesOf(p, kind)).Distinct(StringComparer.OrdinalIgnoreCase)
					.OrderBy(n => n, StringComparer.CurrentCultureIgnoreCase).ToList();
				return new NamePage { Names = Page(names, offset, count), Total = names.Count };
			}
		}

		static IEnumerable<string> NamesOf(VProgram program, CGPKind kind)
		{
			if (kind == CGPKind.Category)
				return program.Categories.Select(c => c.Name);
			if (kind == CGPKind.Genre)
				return program.Genres.Select(g => g.Name);
			return program.Participants.Select(p => p.Part.Name);
		}

		public VideoPage ListVideos(Credentials credentials, VideoQuery query)
		{
			Check(credentials);
			string type = TypeName(query.ItemType);
			lock (_lock)
			{
				List<MediaItemWithArt> hits = Items.Values.Where(i => i.GetType().Name == type && Matches(i, query)).ToList();
				var comparer = new KeyComparer();
				IOrderedEnumerable<MediaItemWithArt> sorted = query.Ascending
					? hits.OrderBy(i => SortKey(i, query.SortByField, true), comparer)
					: hits.OrderByDescending(i => SortKey(i, query.SortByField, false), comparer);
				List<MediaItemWithArt> all = sorted.ThenBy(i => Title(i, false), StringComparer.CurrentCultureIgnoreCase).ToList();
				return new VideoPage { Items = Page(all, query.Offset, query.Count).Select(Clone).ToList(), Total = all.Count };
			}
		}

		bool Matches(MediaItemWithArt item, VideoQuery query)
		{
			if (!query.All && (!item.Visible || (item.Expires != DateTime.MinValue && item.Expires <= DateTime.Now)))
				return false;
			if (query.SearchTerms != null && query.SearchTerms.Any(t => !string.IsNullOrWhiteSpace(t) && Title(item, true).IndexOf(t.Trim(), StringComparison.CurrentCultureIgnoreCase) < 0))
				return false;
			var program = item as VProgram;
			AudienceRating rating = program != null ? program.AudienceRating : AggregateOf(item).AudienceRating;
			if (query.RatingCeiling.HasValue && !AudienceRatingHelper.canWeWatch(rating, query.RatingCeiling.Value, true))
				return false;

			// The rest are filters on programs: a series or medium matches when one of its programs passes them all.
			var tests = new List<Func<VProgram, bool>>();
			if (!string.IsNullOrEmpty(query.Category))
				tests.Add(p => p.Categories.Contains(query.Category));
			if (!string.IsNullOrEmpty(query.Genre))
				tests.Add(p => p.Genres.Contains(query.Genre));
			for (int i = 0; query.ParticipantNames != null && i < query.ParticipantNames.Count; i++)
			{
				string name = query.ParticipantNames[i];
				ParticipantKind kind = query.ParticipantKinds != null && i < query.ParticipantKinds.Count ? query.ParticipantKinds[i] : ParticipantKind.Unknown;
				if (!string.IsNullOrEmpty(name))
					tests.Add(p => p.Participants.Contains(name, kind));
			}
			if (query.MediumGuid != Guid.Empty && item.Guid != query.MediumGuid)
				tests.Add(p => MediumOf(p).Guid == query.MediumGuid);
			if (query.SeriesGuid != Guid.Empty && item.Guid != query.SeriesGuid)
				tests.Add(p => p.Series == query.SeriesGuid);
			return tests.Count == 0 || ProgramsOf(item).Any(p => tests.All(test => test(p)));
		}

		/// <summary>
		/// The value a list is sorted by: the item's property of that name, else its aggregate's ("" = the sort
		/// title, AspectRatio = VideoAspectRatio); a field the item lacks sorts as null. Never expiring
		/// (MinValue) sorts last either way, as 003's CompareExpirationAscending/Descending do.
		/// </summary>
		static object SortKey(MediaItemWithArt item, string field, bool ascending)
		{
			if (string.IsNullOrEmpty(field))
				return Title(item, false);
			if (field == "Art")
				field = "ArtMD5";
			if (field == "AspectRatio")
				field = "VideoAspectRatio";
			object value = Value(item, field) ?? Value(AggregateOf(item), field);
			if (field == "Expires" && ascending && Equals(value, DateTime.MinValue))
				return DateTime.MaxValue;
			var date = value as ReleaseDate;
			return date == null ? value : date.Year * 10000 + date.Month * 100 + date.Day;
		}

		class KeyComparer : IComparer<object>
		{
			public int Compare(object a, object b)
			{
				if (a is string && b is string)
					return StringComparer.CurrentCultureIgnoreCase.Compare(a, b);
				return Comparer<object>.Default.Compare(a, b);
			}
		}

		public MediaItem FetchVideo(Credentials credentials, string itemType, Guid guid)
		{
			Check(credentials);
			lock (_lock)
				return Clone(Find(itemType, guid));
		}

		#endregion

		#region Edit

		public MediaItem AddVideo(Credentials credentials, string itemType, Guid mediumGuid, VideoChanges changes)
		{
			Check(credentials);
			lock (_lock)
			{
				MediaItemWithArt item;
				VMedium medium = null;
				if (TypeName(itemType) == "VSeries")
					item = new VSeries();
				else if (TypeName(itemType) == "VProgram")
				{
					medium = (VMedium)Find("VMedium", mediumGuid);
					item = new VProgram { Created = DateTime.Now };
				}
				else
					throw new FaultException("Mediums come from the server's own imports; none can be added here.");
				item.Guid = Guid.NewGuid();
				Apply(item, changes);
				Items.Add(item.Guid, item);
				if (medium != null)
				{
					medium.Programs.Add(item.Guid);
					ProgramEvent((VProgram)item, MediaAction.Added);
				}
				else
					Event(item, MediaAction.Added);
				Reaggregate();
				return Clone(item);
			}
		}

		public MediaItem EditVideos(Credentials credentials, string itemType, List<Guid> guids, VideoChanges changes)
		{
			Check(credentials);
			lock (_lock)
			{
				List<MediaItemWithArt> items = (guids ?? new List<Guid>()).Select(g => Find(itemType, g)).ToList();
				foreach (MediaItemWithArt item in items)
				{
					Guid oldSeries = item is VProgram ? ((VProgram)item).Series : Guid.Empty;
					Apply(item, changes);
					if (item is VProgram)
						ProgramEvent((VProgram)item, MediaAction.Edited, oldSeries);
					else
						Event(item, MediaAction.Edited);
				}
				Reaggregate();
				return items.Count == 0 ? null : Clone(items.Last());
			}
		}

		/// <summary>
		/// Sets the item's properties named like the non-null fields of changes (TitleSort is a series' or
		/// medium's Title, MediumKind their Kind, VdbID VDBID); fields the item lacks, or has read-only, are
		/// skipped. New art bytes are stored under their MD5, which becomes the item's ArtMD5.
		/// </summary>
		void Apply(MediaItemWithArt item, VideoChanges changes)
		{
			if (changes != null && changes.Series.HasValue && changes.Series.Value != Guid.Empty)
				Find("VSeries", changes.Series.Value);
			foreach (PropertyInfo field in changes == null ? new PropertyInfo[0] : typeof(VideoChanges).GetProperties())
			{
				object value = field.GetValue(changes, null);
				if (value == null || field.Name == "Art" || field.Name == "ArtMD5")
					continue;
				string name = field.Name == "TitleSort" && !(item is VProgram) ? "Title" : field.Name == "MediumKind" ? "Kind" : field.Name == "VdbID" ? "VDBID" : field.Name;
				PropertyInfo property = Property(item, name);
				MethodInfo setter = property == null ? null : property.GetSetMethod(true);
				if (setter != null)
					setter.Invoke(item, new[] { value });
			}
			if (changes != null && changes.Art != null)
				item.ArtMD5 = StoreArt(changes.Art);
			else if (changes != null && changes.ArtMD5 != null)
				item.ArtMD5 = changes.ArtMD5;
			item.Edited = DateTime.Now;
			var program = item as VProgram;
			if (program != null)
			{
				program.CategoriesRectify();
				program.GenresRectify();
				program.ParticipantsRectify();
			}
		}

		public void DeleteVideo(Credentials credentials, string itemType, Guid guid)
		{
			Check(credentials);
			lock (_lock)
			{
				MediaItemWithArt item = Find(itemType, guid);
				if (Equals(Value(item, "AllowDelete"), false))
					throw new FaultException(item + " may not be deleted.");
				List<VProgram> programs = ProgramsOf(item).ToList();
				if (item is VSeries)
				{
					foreach (VProgram p in programs)
						p.Series = Guid.Empty;
					Items.Remove(guid);
					Event(item, MediaAction.Removed);
					programs.ForEach(p => Event(p, MediaAction.Edited));
				}
				else
				{
					// A medium goes with its programs; a program's medium goes with its last program.
					VMedium medium = item as VMedium ?? MediumOf((VProgram)item);
					foreach (VProgram p in programs)
					{
						medium.Programs.Remove(p.Guid);
						Items.Remove(p.Guid);
						Event(p, MediaAction.Removed);
					}
					if (medium.Programs.Count == 0)
						Items.Remove(medium.Guid);
					Event(medium, medium.Programs.Count == 0 ? MediaAction.Removed : MediaAction.Edited);
					SeriesEvents(programs.Select(p => p.Series));
				}
				Reaggregate();
			}
		}

		public void ExpandSeries(Credentials credentials, Guid seriesGuid, bool moviesOnly)
		{
			Check(credentials);
			lock (_lock)
			{
				MediaItemWithArt series = Find("VSeries", seriesGuid);
				foreach (VProgram program in ProgramsOf(series).Where(p => !moviesOnly || p.Season == 0).ToList())
					OwnSeries(program);
				Event(series, MediaAction.Edited);
				Reaggregate();
			}
		}

		public void ExpandPrograms(Credentials credentials, List<Guid> programGuids)
		{
			Check(credentials);
			lock (_lock)
			{
				foreach (VProgram program in (programGuids ?? new List<Guid>()).Select(g => Find("VProgram", g)).ToList())
					OwnSeries(program);
				Reaggregate();
			}
		}

		/// <summary>Moves the program into a new series named after it.</summary>
		void OwnSeries(VProgram program)
		{
			var series = new VSeries(program.TitleSort, program.TitleDisplay)
			{
				Guid = Guid.NewGuid(),
				ArtMD5 = program.ArtMD5,
				Description = program.PlotSummary,
				DescriptionSource = program.PlotSummarySource,
				Edited = DateTime.Now
			};
			Items.Add(series.Guid, series);
			MediaItemWithArt old;
			if (Items.TryGetValue(program.Series, out old))
				Event(old, MediaAction.Edited);
			program.Series = series.Guid;
			program.Edited = DateTime.Now;
			Event(series, MediaAction.Added);
			Event(program, MediaAction.Edited);
		}

		public void RenameName(Credentials credentials, CGPKind kind, string oldName, string newName)
		{
			Check(credentials);
			if (string.IsNullOrWhiteSpace(oldName) || string.IsNullOrWhiteSpace(newName))
				throw new FaultException("A name can't be empty.");
			if (kind == CGPKind.Category && (MagicCategoryHelper.IsMagic(oldName) || MagicCategoryHelper.IsMagic(newName)))
				throw new FaultException("\"" + oldName + "\" or \"" + newName + "\" is a built-in category.");
			lock (_lock)
			{
				foreach (VProgram p in AllPrograms)
				{
					// A program that has both names keeps one.
					if (NamesOf(p, kind).Contains(newName, StringComparer.OrdinalIgnoreCase) && !string.Equals(oldName, newName, StringComparison.OrdinalIgnoreCase))
						RemoveName(p, kind, oldName);
					else if (kind == CGPKind.Category)
						p.CategoryReplace(oldName, newName);
					else if (kind == CGPKind.Genre)
						p.GenreReplace(oldName, newName);
					else
						p.ParticipantReplace(oldName, newName);
				}
				Reaggregate();
				_server.SendEvent(NameEvents[(int)kind, 1], newName);
			}
		}

		public void DeleteName(Credentials credentials, CGPKind kind, string name)
		{
			Check(credentials);
			if (kind == CGPKind.Category && MagicCategoryHelper.IsMagic(name))
				throw new FaultException("\"" + name + "\" is a built-in category.");
			lock (_lock)
			{
				foreach (VProgram p in AllPrograms)
					RemoveName(p, kind, name);
				Reaggregate();
				_server.SendEvent(NameEvents[(int)kind, 2], name);
			}
		}

		static void RemoveName(VProgram program, CGPKind kind, string name)
		{
			if (kind == CGPKind.Category)
				program.CategoryRemove(name);
			else if (kind == CGPKind.Genre)
				program.GenreRemove(name);
			else
				program.ParticipantRemove(name);
		}

		public void RefreshMedium(Credentials credentials, Guid guid, bool viaProgram)
		{
			Check(credentials);
			lock (_lock)
			{
				var medium = viaProgram ? MediumOf((VProgram)Find("VProgram", guid)) : (VMedium)Find("VMedium", guid);
				if (!medium.AllowRefresh)
					throw new FaultException(medium + " may not be refreshed.");
				medium.Edited = DateTime.Now;
				_server.Log("refresh of " + medium + ": no Internet metadata service here, so the medium is only marked edited");
				Event(medium, MediaAction.Edited);
			}
		}

		#endregion

		#region Storage and art

		public StorageLocationReport GetStorageReport(Credentials credentials)
		{
			Check(credentials);
			var entries = new List<StorageLocationReportEntry>();
			foreach (string folder in _server.StorageFolders)
			{
				string root = Path.GetFullPath(folder);
				var location = new StorageLocation { Root = root, Description = "Stand-in storage " + Path.GetFileName(root) };
				using (MD5 md5 = MD5.Create())
					location.Guid = new Guid(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(root)));
				var entry = new StorageLocationReportEntry(location) { Online = Directory.Exists(root) };
				DriveInfo drive = DriveInfo.GetDrives().Where(d => root.StartsWith(d.RootDirectory.FullName)).OrderByDescending(d => d.RootDirectory.FullName.Length).FirstOrDefault();
				if (entry.Online && drive != null)
					entry.BytesAvailable = (ulong)drive.AvailableFreeSpace;
				entries.Add(entry);
			}
			return new StorageLocationReport(entries);
		}

		public void CleanAllStorage(Credentials credentials)
		{
			Check(credentials);
			foreach (string folder in _server.StorageFolders.Where(Directory.Exists))
				Clean(new DirectoryInfo(folder));
		}

		void Clean(DirectoryInfo folder)
		{
			foreach (FileSystemInfo entry in folder.GetFileSystemInfos())
			{
				var subfolder = entry as DirectoryInfo;
				if (entry.Name.StartsWith("$$"))
				{
					if (subfolder != null)
						subfolder.Delete(true);
					else
						entry.Delete();
					_server.Log("cleaned " + entry.FullName);
				}
				else if (subfolder != null)
					Clean(subfolder);
			}
		}

		public byte[] GetCoverArt(Credentials credentials, string md5, MediaKind kind, int height, int width)
		{
			Check(credentials);
			byte[] bytes;
			lock (_lock)
			{
				if (md5 == null || !_art.TryGetValue(md5, out bytes))
					throw new FaultException("No art " + md5 + ".");
			}
			if (height <= 0 && width <= 0)
				return bytes;
			using (Image image = Image.FromStream(new MemoryStream(bytes)))
			{
				height = height > 0 ? height : image.Height * width / image.Width;
				width = width > 0 ? width : image.Width * height / image.Height;
				using (var scaled = new Bitmap(width, height))
				using (var output = new MemoryStream())
				{
					using (Graphics g = Graphics.FromImage(scaled))
					{
						g.InterpolationMode = InterpolationMode.HighQualityBicubic;
						g.DrawImage(image, 0, 0, width, height);
					}
					scaled.Save(output, ImageFormat.Jpeg);
					return output.ToArray();
				}
			}
		}

		#endregion
	}
}
