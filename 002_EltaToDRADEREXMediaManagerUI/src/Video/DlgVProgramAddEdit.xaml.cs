/*
 * Runs a modal WPF window that either creates a new video program record or edits an existing one,
 * with the two entry points differing mainly in which agent call is made on OK. Both entry points
 * set Program first and then call Display, which binds text boxes and check boxes straight to the
 * program and sets the list and combo controls. From then on, the selection and button handlers
 * write every change back into that same object. On OK the whole program, plus any new cover
 * image, is handed to an edit agent that runs without blocking. When that agent completes it
 * restores the UI, raises a simulated add or edit event on the core, and sets DialogResult, which
 * ends ShowDialog. The window also listens on the manager model for cover-art arrivals and program
 * deletions, and unsubscribes from both when it closes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using EltaTo.DRADEREX.ClientTools.Agent.Video.Browser.Fetch;
using EltaTo.DRADEREX.ClientTools.Agent.Video.Editor;
using static EltaTo.DRADEREX.ClientTools.CoverArtCache;
using EltaTo.DRADEREX.MediaManager.Components;
using EltaTo.DRADEREX.MediaManager.Core;
using EltaTo.DRADEREX.MediaManager.UI.Components;
using EltaTo.DRADEREX.MediaManager.UI.Dialogs;
using EltaTo.DRADEREX.MediaManager.UI.Tools;
using EltaTo.DRADEREX.MediaManager.UI.Video.Dialogs;
using EltaTo.DRADEREX.MediaManager.UI.ValueConverters;
using EltaTo.Media.Generic;
using EltaTo.Media.Video;
using EltaTo.Media.Video.Bookmarks;
using EltaTo.Storage;

#pragma warning disable 1591

namespace EltaTo.DRADEREX.MediaManager.UI.Video
{
	public partial class DlgVProgramAddEdit : System.Windows.Window
	{
		#region Declarations

		/// <summary>
		/// Add or Edit chooses which agent call StartAgent makes and which wording the error boxes
		/// use; None is the value before either Execute method runs.
		/// </summary>
		protected enum Operation { None, Add, Edit }
		private Operation _op;
		protected Operation Op
		{
			get { return _op; }
			private set { _op = value; }
		}

		private ManagerModel _mgrmodel = null;
		public ManagerModel MgrModel
		{
			get { return _mgrmodel; }
			private set { _mgrmodel = value; }
		}

		/// <summary>
		/// The running save agent, or null when none is running. Reads and writes go through
		/// _agentLocker so that CancelAgent and StartAgent do not act on it at the same time.
		/// </summary>
		private EditVideoAgent<VProgram> _agent;

		public VProgram Program { get; private set; }
		/// <summary>
		/// Created in code rather than XAML and placed in the cover-art tab. It asks this window
		/// for its image through the two OnNeedImage callbacks.
		/// </summary>
		private CoverArtViewer coverArtViewer;
		/// <summary>
		/// Kept in a field so that Window_Closed removes the exact delegate Window_Loaded added.
		/// </summary>
		private CoverArtAvailableDelegate _handlerCoverArtAvailable;

		#endregion

		#region Constructor

		/// <summary> Standard class constructor. </summary>
		public DlgVProgramAddEdit(ManagerModel mgrmodel)
		{
			InitializeComponent();
			WindowStartupLocation = WindowStartupLocation.CenterScreen;

			MgrModel = mgrmodel;
			// The deletion subscription is only made when a model is supplied; Window_Closed
			// removes it again.
			if (MgrModel != null)
				MgrModel.OnVProgramDeleted += MgrModel_OnVProgramDeleted;

			coverArtViewer = new CoverArtViewer();
			coverArtViewer.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
			coverArtViewer.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
			// The viewer pulls its image through these callbacks, so it shows whatever cover art
			// matches Program.ArtMD5 at the moment it asks.
			coverArtViewer.OnNeedImageFile += new CoverArtViewer.NeedImageFileDelegate(coverArtViewer_OnNeedImageFile);
			coverArtViewer.OnNeedImageStream += new CoverArtViewer.NeedImageDelegateStream(coverArtViewer_OnNeedImageStream);
			coverArtViewer.AddThumb(imageThumb);

			tabCoverArt.Content = coverArtViewer;
		}

		/// <summary>
		/// Closes this dialog when the program it is showing is deleted elsewhere, so the user
		/// cannot go on editing a record that no longer exists.
		/// </summary>
		private void MgrModel_OnVProgramDeleted(Guid guid)
		{
			if (Program == null) return;
			if (Program.Guid.Equals(guid)) Close();
		}

		#endregion

        #region Public Methods

		/// <summary>
		/// Builds a fresh VProgram from the supplied defaults, shows the dialog modally, and
		/// returns the saved program on success or null on cancel. The returned object may be the
		/// one the agent produced rather than the one built here, because the completion handler
		/// replaces Program with the agent's result.
		/// </summary>
		public VProgram ExecuteAdd
		(
			Guid mediumGuid,

			string artmd5,

			AspectRatio discAspectRatio,
			AspectRatio videoAspectRatio,
			AudienceRating audienceRating,
			AudienceRating audienceRatingUser,
			ReleaseDate releaseDate,
			int runningTime,
			double season,
			double episode,
			List<CategoryInSomething> categories,
			List<GenreInSomething> genres,
			List<ParticipantInSomething> participants,
			Guid seriesGuid
		)
		{
			Op = Operation.Add;
			Title = "Add Video Program";

			Program = new VProgram();

			// The new program takes the guid passed as mediumGuid; StartAgent later refuses to run
			// if this guid is empty.
			Program.Guid = mediumGuid;

			Program.Created = DateTime.Now;
			Program.Edited = DateTime.Now;
			// DateTime.MinValue means "never expires"; both Display and btnExpires_Click show it
			// as "Never".
			Program.Expires = DateTime.MinValue;
			Program.Visible = true;
			Program.AllowDelete = true;
			Program.AllowRefresh = true;
			Program.VDBID = 0;
			Program.ArtMD5 = artmd5;

			Program.TitleSort = "";
			Program.TitleDisplay = "";
			Program.TitleCutName = "";

			Program.DiscAspectRatio = discAspectRatio;
			Program.VideoAspectRatio = videoAspectRatio;
			Program.AudienceRating = audienceRating;
			Program.AudienceRatingUser = audienceRatingUser;
			Program.ReleaseDate = releaseDate;
			Program.RunningTime = runningTime;
			Program.ThreeD = false;
			Program.Season = season;
			Program.Episode = episode;
			Program.StarRating = 0;
			Program.Plot = "";
			Program.PlotSummary = "";
			Program.PlotSummarySource = "";
			Program.Review = "";
			Program.Bonus = false;
			Program.ZoomMode = ZoomMode.BestFit;
			Program.ZoomLevel = 100;

			// Only the names (and participant kinds) are carried over from the supplied lists,
			// each added with 0 as the second or third argument. ParticipantsRectify is then run
			// over the combined participant list.
			foreach (var item in categories) Program.CategoryAdd(item.Name, 0);
			foreach (var item in genres) Program.GenreAdd(item.Name, 0);
			foreach (var item in participants) Program.ParticipantAdd(item.Part.Name, item.Kind, 0);
			Program.ParticipantsRectify();
			Program.Series = seriesGuid;

			// Program must already be assigned here, because setting the combo selections inside
			// Display fires the SelectionChanged handlers, and those write into Program.
			Display(Program);
			btnOK.Content = "Create";
			// Both titles start empty, so Create stays disabled until the title TextChanged
			// handlers see a non-blank sort title and display title.
			btnOK.IsEnabled = false;

			// ShowDialog returns true only when DialogResult was set to true, which happens in the
			// agent completion handler.
			if (ShowDialog() == true)	return Program;
			return null;
		}

		/// <summary>
		/// Edits the given program object in place and returns the ShowDialog result. It returns
		/// null without opening the window when program is null.
		/// </summary>
		public bool? ExecuteEdit(VProgram program)
		{
			if (program == null) return null;

			Op = Operation.Edit;
			Title = "Edit Video Program";

			Program = program;

			Display(program);
			btnOK.Content = "Update";
			btnOK.IsEnabled = true;

			// The OK button starts enabled here because an existing program is expected to already
			// have both titles.
			return ShowDialog();
		}

		#endregion

        #region Event Handlers

		/// <summary>
		/// The cover-art subscription is made on load instead of in the constructor, and uses
		/// MgrModel without a null check.
		/// </summary>
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			_handlerCoverArtAvailable = CoverArtCache_OnCoverArtAvailable;
			MgrModel.OnCoverArtAvailable += _handlerCoverArtAvailable;
		}

		/// <summary>
		/// Removes both model subscriptions and cancels any running save agent, so no completion
		/// callback touches this window after it has closed.
		/// </summary>
		private void Window_Closed(object sender, EventArgs e)
		{
			MgrModel.OnCoverArtAvailable -= _handlerCoverArtAvailable;
			MgrModel.OnVProgramDeleted -= MgrModel_OnVProgramDeleted;
			CancelAgent();
		}

		void CoverArtCache_OnCoverArtAvailable
		(
			object sender,
			string md5,
			MediaKind kind,
			int height,
			int width,
			FileInfo location
		)
		{
			// Any cover-art arrival triggers a refresh, whatever its md5; the viewer then asks
			// again through the OnNeedImage callbacks.
			coverArtViewer.Refresh();
		}

		/// <summary>
		/// Opens the cached cover-art file for Program.ArtMD5 for reading. Setting ownsStream to
		/// true passes responsibility for the stream to the viewer. If there is no program or no
		/// cached file, both ref values are left untouched.
		/// </summary>
		void coverArtViewer_OnNeedImageStream(ref Stream imageStream, ref bool ownsStream)
		{
			if (Program == null) return;
			var loc = ManagerCore.GetInstance().GetVideoCoverArt(Program.ArtMD5, 0, 0);
			if (loc == null) return;

			// Opened read-only, so the viewer can read the cached file without changing it.
			imageStream = new FileStream(loc.FullName, System.IO.FileMode.Open, FileAccess.Read);
			ownsStream = true;
		}

		/// <summary>
		/// Supplies the cached cover-art file; this can set imageFile to null when nothing is
		/// cached for the current ArtMD5.
		/// </summary>
		void coverArtViewer_OnNeedImageFile(ref FileInfo imageFile)
		{
			if (Program == null) return;
			imageFile = ManagerCore.GetInstance().GetVideoCoverArt(Program.ArtMD5, 0, 0);
		}

		/// <summary>
		/// OK is enabled only while both the display title and the sort title contain
		/// non-whitespace text; the same test appears in the other two title handlers.
		/// </summary>
		private void txtTitleDisplay_TextChanged(object sender, TextChangedEventArgs e)
		{
			btnOK.IsEnabled = !string.IsNullOrWhiteSpace(txtTitleSort.Text) &&
				!string.IsNullOrWhiteSpace(txtTitleDisplay.Text);
		}

		/// <summary>
		/// When the display title loses focus and the sort title is still blank, the sort title is
		/// filled from the display title. A sort title the user already typed is never overwritten.
		/// </summary>
		private void txtTitleDisplay_LostFocus(object sender, RoutedEventArgs e)
		{
			if (string.IsNullOrWhiteSpace(txtTitleSort.Text))
			{
				// Assigning Text here also raises txtTitleSort_TextChanged; the explicit enable
				// check that follows gives the same result.
				txtTitleSort.Text = TitlingTool.StrU_ForSortingPurposes(txtTitleDisplay.Text);
				btnOK.IsEnabled = !string.IsNullOrWhiteSpace(txtTitleSort.Text) &&
					!string.IsNullOrWhiteSpace(txtTitleDisplay.Text);
			}
		}

		private void btnCopyGUID_Click(object sender, RoutedEventArgs e)
		{
			System.Windows.Clipboard.SetText((string)lblGuid.Content);
		}

		private void txtTitleSort_TextChanged(object sender, TextChangedEventArgs e)
		{
			btnOK.IsEnabled = !string.IsNullOrWhiteSpace(txtTitleSort.Text) &&
				!string.IsNullOrWhiteSpace(txtTitleDisplay.Text);
		}

		/// <summary>
		/// Opens the expiry editor and applies its result only when the dialog returns a value. For
		/// example, returning DateTime.MinValue shows "Never", while a real date shows as
		/// yyyy/MM/dd.
		/// </summary>
		private void btnExpires_Click(object sender, RoutedEventArgs e)
		{
			if (Program == null) return;
			var dlg = new DlgEditExpiresEx { Owner = this };
			var ne = dlg.Execute(Program.Expires);
			if (ne != null)
			{
				Program.Expires = ne.Value;
				if (Program.Expires == DateTime.MinValue) btnExpires.Content = "Never";
				else btnExpires.Content = Program.Expires.ToString("yyyy/MM/dd");
			}
		}

		/// <summary>
		/// A null result means the dialog was cancelled, and RunningTime is left unchanged.
		/// </summary>
		private void btnRunningTime_Click(object sender, RoutedEventArgs e)
		{
			if (Program == null) return;
			var dlg = new DlgEditRunningTime { Owner = this };
			var nrt = dlg.Execute(Program.RunningTime);
			if (nrt != null)
			{
				Program.RunningTime = (int)nrt;
				btnRunningTime.Content = Program.RunningTime.ToString();
			}
		}

		private void btnReleaseDate_Click(object sender, RoutedEventArgs e)
		{
			if (Program == null) return;
			var dlg = new DlgEditReleaseDate { Owner = this };
			var nrd = dlg.Execute(Program.ReleaseDate);
			// A release date is applied only if the dialog returned one and it passes IsValid;
			// otherwise the previous date and caption stay.
			if ((nrd != null) && (nrd.IsValid()))
			{
				Program.ReleaseDate = nrd;
				btnReleaseDate.Content = Program.ReleaseDate.ToString();
			}
		}

		/// <summary>
		/// Season values of zero or below are shown as "Movie". For example, 0 gives "Movie" and 2
		/// gives "2".
		/// </summary>
		private void btnSeason_Click(object sender, RoutedEventArgs e)
		{
			if (Program == null) return;
			var dlg = new DlgEditSeason { Owner = this };
			var newSeason = dlg.Execute(Program.Season);
			if (newSeason != null)
			{
				Program.Season = (double)newSeason;
				if (Program.Season <= 0) btnSeason.Content = "Movie";
				else btnSeason.Content = Program.Season.ToString();
			}
		}

		/// <summary>
		/// Episode values of zero or below are shown as "None".
		/// </summary>
		private void btnEpisode_Click(object sender, RoutedEventArgs e)
		{
			if (Program == null) return;
			var dlg = new DlgEditEpisode { Owner = this };
			var nep = dlg.Execute(Program.Episode);
			if (nep != null)
			{
				Program.Episode = (double)nep;
				if (Program.Episode <= 0) btnEpisode.Content = "None";
				else btnEpisode.Content = Program.Episode.ToString();
			}
		}

		/// <summary>
		/// One handler serves both aspect-ratio combos; the sender decides whether the video or the
		/// disc ratio is updated.
		/// </summary>
		private void lstAspectRatio_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (Program == null) return;
			var lst = sender as ComboBox;
			if (lst == null) return;
			AspectRatio ar = AspectRatio.Unknown;
			// Indices 3 and 4 both give Standard. Any other index, such as -1 when nothing is
			// selected, leaves the value at Unknown.
			switch (lst.SelectedIndex)
			{
				case 0: ar = AspectRatio.Cinemascope; break;
				case 1: ar = AspectRatio.ThirtyFiveMM; break;
				case 2: ar = AspectRatio.Widescreen; break;
				case 3: ar = AspectRatio.Standard; break;
				case 4: ar = AspectRatio.Standard; break;
			}
			if (lst == lstVideoAspectRatio) Program.VideoAspectRatio = ar;
			if (lst == lstDiscAspectRatio) Program.DiscAspectRatio = ar;
		}

		/// <summary>
		/// One handler serves both the official and the user audience-rating combos. The
		/// index-to-rating table here must stay the reverse of Display_SelectAudienceRating.
		/// </summary>
		private void lstAudienceRating_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (Program == null) return;
			var lst = sender as ComboBox;
			if (lst == null) return;
			AudienceRating ar = AudienceRating.NotRated;
			// Indices 0 and 7 both give NotRated. An index outside 0 to 11 keeps the NotRated
			// default.
			switch (lst.SelectedIndex)
			{
				case (int)(0): ar = AudienceRating.NotRated; break;
				case (int)(1): ar = AudienceRating.P; break;
				case (int)(2): ar = AudienceRating.G; break;
				case (int)(3): ar = AudienceRating.PG; break;
				case (int)(4): ar = AudienceRating.PG13; break;
				case (int)(5): ar = AudienceRating.R; break;
				case (int)(6): ar = AudienceRating.NC17; break;
				case (int)(7): ar = AudienceRating.NotRated; break;
				case (int)(8): ar = AudienceRating.NA; break;
				case (int)(9): ar = AudienceRating.X; break;
				case (int)(10): ar = AudienceRating.XXX; break;
				case (int)(11): ar = AudienceRating.Adult; break;
			}
			if (lst == lstAudienceRating) Program.AudienceRating = ar;
			if (lst == lstAudienceRatingUser) Program.AudienceRatingUser = ar;
		}

		/// <summary>
		/// The star rating is stored as the selected index itself, so index 3 means 3 stars and -1
		/// is stored when nothing is selected.
		/// </summary>
		private void lstStarRating_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (Program == null) return;
			Program.StarRating = lstStarRating.SelectedIndex;
		}

		/// <summary>
		/// Only Zoom mode (index 3) enables the slider. The other three modes disable it and reset
		/// it to 100, which through sliderZoomLevel_ValueChanged also sets ZoomLevel to 100.
		/// </summary>
		private void lstZoomMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (Program == null) return;
			sliderZoomLevel.IsEnabled = false;
			switch (lstZoomMode.SelectedIndex)
			{
				case 0:
					Program.ZoomMode = ZoomMode.BestFit;
					sliderZoomLevel.Value = 100;
					break;
				case 1:
					Program.ZoomMode = ZoomMode.Stretch;
					sliderZoomLevel.Value = 100;
					break;
				case 2:
					Program.ZoomMode = ZoomMode.None;
					sliderZoomLevel.Value = 100;
					break;
				case 3:
					Program.ZoomMode = ZoomMode.Zoom;
					sliderZoomLevel.IsEnabled = true;
					break;
			}
		}

		/// <summary>
		/// Keeps ZoomLevel and its percent label in step with the slider. Fractional values are
		/// truncated, so 137.6 gives 137 and "137%".
		/// </summary>
		private void sliderZoomLevel_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			if (Program == null) return;
			Program.ZoomLevel = (int)e.NewValue;
			txtbZoomPercent.Text = Program.ZoomLevel.ToString() + "%";
		}

		/// <summary>
		/// Without a start bookmark this only shows help text, because a start bookmark must exist
		/// before other bookmarks can be defined. Otherwise it opens the bookmark editor.
		/// </summary>
		private void btnBookmarks_Click(object sender, RoutedEventArgs e)
		{
			if (Program == null) return;

			if (Program.Bookmarks.Start == null)
			{
				var sb = new StringBuilder();
				sb.Append("Bookmarks define places in a video you would like to quickly access.");
				sb.Append("\r\n");
				sb.Append("A \"Start of Program\" bookmark defines the start of a program (aka \r\n");
				sb.Append("episode). This is required before other bookmarks can be defined.");
				sb.Append("\r\n");
				sb.Append("\r\n");
				sb.Append("To define bookmarks, do the following on a Player:");
				sb.Append("\r\n");
				sb.Append("   1) Start the video you want to add bookmarks to.");
				sb.Append("\r\n");
				sb.Append("   2) Pause playback at the point for the bookmark.");
				sb.Append("\r\n");
				sb.Append("   3) Choose Add Bookmark from the menu.");
				sb.Append("\r\n");
				sb.Append("\r\n");
				sb.Append("Note: You MUST add the \"Start of Program\" bookmark first.");
				MessageBox.Show(sb.ToString(), "About Bookmarks", MessageBoxButton.OK, MessageBoxImage.Information);
			}
			else
			{
				var dlg = new DlgEditVBookmarks { Owner = this };
				var b = dlg.Execute(Program.Bookmarks);
				if (b != null)
				{
    				// The edited start and list are copied into the existing Bookmarks object
    				// rather than replacing it, so anything holding that object sees the change.
    				Program.Bookmarks.Start = b.Start;
    				Program.Bookmarks.List.Clear();
    				foreach (var bi in b.List) Program.Bookmarks.Add(bi);
                    Display_Bookmarks(txtbBookmark, lvBookmarks, Program.Bookmarks);
				}
			}
		}

		/// <summary>
		/// Lets the user choose from the model's full category list. On OK the program's list is
		/// replaced and redrawn; on cancel (null) nothing changes.
		/// </summary>
		private void btnCategories_Click(object sender, RoutedEventArgs e)
		{
			if (Program == null) return;
			var dlg = new DlgEditVCategoryList { Owner = this };
			var l = dlg.Execute(Program.Categories, MgrModel.VCategories);
			if (l != null)
			{
				Program.Categories.Clear();
				foreach (var item in l) Program.Categories.Add(item);
				Display_Categories(lstCategories, Program.Categories);
			}
		}

		/// <summary>
		/// Same flow as categories, using the model's genre list.
		/// </summary>
		private void btnGenres_Click(object sender, RoutedEventArgs e)
		{
			if (Program == null) return;
			var dlg = new DlgEditVGenreList { Owner = this };
			var l = dlg.Execute(Program.Genres, MgrModel.VGenres);
			if (l != null)
			{
				Program.Genres.Clear();
				foreach (var item in l) Program.Genres.Add(item);
				Display_Genres(lstGenres, Program.Genres);
			}
		}

		/// <summary>
		/// Same replace-and-redraw flow as categories. ParticipantsRectify is run before display so
		/// the list shown is the rectified one.
		/// </summary>
		private void btnParticipants_Click(object sender, RoutedEventArgs e)
		{
			if (Program == null) return;
			var dlg = new DlgEditVParticipantList { Owner = this };
			var l = dlg.Execute(Program.Participants, MgrModel.VParticipants);
			if (l != null)
			{
				Program.Participants.Clear();
				foreach (var item in l) Program.Participants.Add(item);
				Program.ParticipantsRectify();
				Display_Participants(lvParticipants, Program.Participants);
			}
		}

		/// <summary>
		/// Stores the chosen series guid, then shows the guid string until a fetch agent returns
		/// the series and replaces the label with its display title.
		/// </summary>
		private void btnSeries_Click(object sender, RoutedEventArgs e)
		{
			if (Program == null) return;

			var dlg = new DlgSelectVSeries(MgrModel) { Owner = this };
			var ne = dlg.Execute(Program.Series);
			if (ne != null)
			{
				Program.Series = (Guid)ne;
				lblSeries.Content = Program.Series.ToString();

				try
				{
					// The lookup is optional: if the agent cannot be created or started, the
					// exception is swallowed and the label keeps the guid.
					var agent = MgrModel.Core.GetAgent_FetchVideo<VSeries>();
					agent.OnComplete += (agentSender, item, cancelled, error) =>
					{
						if (item == null) return;
						if (cancelled) return;
						if (error != null) return;
						lblSeries.Content = item.TitleDisplay;
					};
					agent.Start(Program.Series, false);
				}
				catch
				{
				}
			}
		}

		#endregion

		#region Display Methods

		/// <summary>
		/// Creates a binding whose source is the given object. The mode and converter are used only
		/// when a converter is supplied; without one the binding keeps its default mode.
		/// </summary>
		Binding MakeBindingTo
		(
			object target,
			string path,
			BindingMode mode = BindingMode.Default,
			IValueConverter converter = null
		)
		{
			Binding b;
			if (converter != null) b = new Binding(path) { Converter = converter, Mode = mode };
			else b = new Binding(path);
			b.Source = target;
			return b;
		}

		/// <summary>
		/// Reverse of the aspect-ratio table in lstAspectRatio_SelectionChanged. Unknown and any
		/// other unlisted value leave the current selection as it is.
		/// </summary>
		private void Display_SelectAspectRatio(ComboBox cbx, AspectRatio ar)
		{
			if (cbx == null) return;
			switch (ar)
			{
				case AspectRatio.Cinemascope: cbx.SelectedIndex = 0; break;
				case AspectRatio.ThirtyFiveMM: cbx.SelectedIndex = 1; break;
				// Widescreen and Standard are only selected when the combo has more than two
				// items; with two or fewer the current selection stays.
				case AspectRatio.Widescreen: if (cbx.Items.Count > 2) cbx.SelectedIndex = 2; break;
				case AspectRatio.Standard: if (cbx.Items.Count > 2) cbx.SelectedIndex = 3; break;
			}
		}

		/// <summary>
		/// Maps a rating to its combo index. NotRated always maps to index 0, so index 7 is never
		/// chosen here; any unlisted value leaves the selection unchanged.
		/// </summary>
		private void Display_SelectAudienceRating(ComboBox cbx, AudienceRating ar)
		{
			if (cbx == null) return;
			switch (ar)
			{
				case AudienceRating.NotRated: cbx.SelectedIndex = 0; break;
				case AudienceRating.P: cbx.SelectedIndex = 1; break;
				case AudienceRating.G: cbx.SelectedIndex = 2; break;
				case AudienceRating.PG: cbx.SelectedIndex = 3; break;
				case AudienceRating.PG13: cbx.SelectedIndex = 4; break;
				case AudienceRating.R: cbx.SelectedIndex = 5; break;
				case AudienceRating.NC17: cbx.SelectedIndex = 6; break;
				case AudienceRating.NA: cbx.SelectedIndex = 8; break;
				case AudienceRating.X: cbx.SelectedIndex = 9; break;
				case AudienceRating.XXX: cbx.SelectedIndex = 10; break;
				case AudienceRating.Adult: cbx.SelectedIndex = 11; break;
			}
		}

		/// <summary>
		/// Selects the zoom mode and then sets the slider, enabling the slider only for Zoom.
		/// </summary>
		private void Display_ZoomModeAndLevel(ComboBox cbx, Slider slide, ZoomMode zoomMode, int zoomLevel)
		{
			if ((cbx == null) || (slide == null)) return;
			slide.IsEnabled = false;
			switch (zoomMode)
			{
				case ZoomMode.BestFit: cbx.SelectedIndex = 0; break;
				case ZoomMode.Stretch: cbx.SelectedIndex = 1; break;
				case ZoomMode.None: cbx.SelectedIndex = 2; break;
				case ZoomMode.Zoom:
					cbx.SelectedIndex = 3;
					slide.IsEnabled = true;
					break;
			}
			// The stored level is assigned last, after the switch. That way it replaces the reset
			// to 100 that lstZoomMode_SelectionChanged performs when the selection above changes
			// to a non-Zoom mode.
			slide.Value = zoomLevel;
		}

		/// <summary>
		/// Updates the caption and the help/edit button text from the start bookmark, then fills
		/// the list view with the other bookmarks. With a null set, nothing is updated.
		/// </summary>
		private void Display_Bookmarks(TextBlock txtbCaption, ListView lvItems, VBookmarkSet bookmarks)
		{
			if (bookmarks == null) return;

			if (txtbCaption != null)
			{
				if (bookmarks.Start == null)
				{
					txtbCaption.Text = "Undefined";
					btnBookmarks.Content = "Help";
				}
				else
				{
					txtbCaption.Text = bookmarks.Start.Title + " - " + bookmarks.Start.Location;
					btnBookmarks.Content = "...";
				}
			}

			// A new ObservableCollection is attached on each call, so earlier items are dropped;
			// the grid columns are then bound by name to bookmark properties.
			if (lvItems == null) return;
			System.Collections.ObjectModel.ObservableCollection<VBookmark> oc =
				new System.Collections.ObjectModel.ObservableCollection<VBookmark>();
			lvItems.ItemsSource = oc;
			foreach (var item in bookmarks.List) oc.Add(item);
			GridView gv = (GridView)(lvItems.View);
			GridViewColumn gvc;
			gvc = ListViewTool.GetColumn(lvItems, "Title");
			if (gvc != null) gvc.DisplayMemberBinding = new Binding("Title");
			gvc = ListViewTool.GetColumn(lvItems, "Location");
			if (gvc != null) gvc.DisplayMemberBinding = new Binding("Location");
			gvc = ListViewTool.GetColumn(lvItems, "Description");
			if (gvc != null) gvc.DisplayMemberBinding = new Binding("Description");
		}

		/// <summary>
		/// The list is cleared before the null check, so a null category list leaves an empty list
		/// box.
		/// </summary>
		private void Display_Categories(ListBox lvItems, List<CategoryInSomething> categories)
		{
			if (lvItems == null) return;
			lvItems.Items.Clear();
			if (categories == null) return;
			var names = categories.Select((a) => { return a.Name; }).ToList();
			foreach (string name in names) lvItems.Items.Add(name);
		}

		private void Display_Genres(ListBox lvItems, List<GenreInSomething> genres)
		{
			if (lvItems == null) return;
			lvItems.Items.Clear();
			if (genres == null) return;
			var names = genres.Select((a) => { return a.Name; }).ToList();
			foreach (string name in names) lvItems.Items.Add(name);
		}

		/// <summary>
		/// Attaches a fresh collection before the null check, so a null list shows no rows. Columns
		/// found by name are then bound to Rank, Kind (through a converter) and Part.Display.
		/// </summary>
		private void Display_Participants(ListView lvItems, List<ParticipantInSomething> participants)
		{
			if (lvItems == null) return;
			System.Collections.ObjectModel.ObservableCollection<ParticipantInSomething> oc =
				new System.Collections.ObjectModel.ObservableCollection<ParticipantInSomething>();
			lvItems.ItemsSource = oc;
			if (participants == null) return;
			foreach (var item in participants) oc.Add(item);
			GridView gv = (GridView)(lvItems.View);
			GridViewColumn gvc;
			gvc = ListViewTool.GetColumn(lvItems, "Rank");
			if (gvc != null) gvc.DisplayMemberBinding = new Binding("Rank");
			gvc = ListViewTool.GetColumn(lvItems, "Kind");
			if (gvc != null) gvc.DisplayMemberBinding = new Binding("Kind") {
				Converter = new ParticipantKindToStringConverter() };
			gvc = ListViewTool.GetColumn(lvItems, "Participant");
			if (gvc != null) gvc.DisplayMemberBinding = new Binding("Part.Display");
		}

		#endregion

		#region UI Support

		/// <summary>
		/// Copies every program field to the controls. Text and check-box fields are data-bound to
		/// the program itself, while the dates, numbers and lists are written as captions or
		/// selections and changed through their own handlers.
		/// </summary>
		private void Display(VProgram program)
		{
			if (program == null) return;

			// The viewer is refreshed only when cached art exists for this md5.
			var loc = ManagerCore.GetInstance().GetVideoCoverArt(program.ArtMD5, 0, 0);
			if (loc != null) coverArtViewer.Refresh();

			// These bindings use the program as their source, so typing updates the VProgram
			// directly and OK reads the values from it.
			txtTitleDisplay.SetBinding(TextBox.TextProperty, MakeBindingTo(program, "TitleDisplay", BindingMode.Default, null));
			txtTitleSort.SetBinding(TextBox.TextProperty, MakeBindingTo(program, "TitleSort", BindingMode.Default, null));
			txtTitleCutName.SetBinding(TextBox.TextProperty, MakeBindingTo(program, "TitleCutName", BindingMode.Default, null));
			txtPlotSummary.SetBinding(TextBox.TextProperty, MakeBindingTo(program, "PlotSummary", BindingMode.Default, null));
			txtPlotSummarySource.SetBinding(TextBox.TextProperty, MakeBindingTo(program, "PlotSummarySource", BindingMode.Default, null));
			txtStudio.SetBinding(TextBox.TextProperty, MakeBindingTo(program, "Studio", BindingMode.Default, null));

			lblGuid.Content = program.Guid.ToString();
			lblVDBID.Content = program.VDBID;
			lblCreated.Content = program.Created.ToString("yyyy/MM/dd HH:mm:ss");
			// DateTime.MinValue stands for "not set" for the edited, expires and last-played
			// times, and each is shown as "Never".
			if (program.Edited == DateTime.MinValue) lblEdited.Content = "Never";
			else lblEdited.Content = program.Edited.ToString("yyyy/MM/dd HH:mm:ss");
			if (program.Expires == DateTime.MinValue) btnExpires.Content = "Never";
			else btnExpires.Content = program.Expires.ToString("yyyy/MM/dd");
			if (program.LastPlayedOn == DateTime.MinValue) lblLastPlayedOn.Content = "Never";
			else lblLastPlayedOn.Content = program.LastPlayedOn.ToString("yyyy/MM/dd HH:mm:ss");
			cbxVisible.SetBinding(CheckBox.IsCheckedProperty, MakeBindingTo(program, "Visible", BindingMode.Default, null));
			cbxThreeD.SetBinding(CheckBox.IsCheckedProperty, MakeBindingTo(program, "ThreeD", BindingMode.Default, null));
			cbxAllowDelete.SetBinding(CheckBox.IsCheckedProperty, MakeBindingTo(program, "AllowDelete", BindingMode.Default, null));
			cbxAllowRefresh.SetBinding(CheckBox.IsCheckedProperty, MakeBindingTo(program, "AllowRefresh", BindingMode.Default, null));

			btnRunningTime.Content = program.RunningTime.ToString();
			// A missing or invalid release date is shown as "Invalid" rather than its text form.
			if ((program.ReleaseDate == null) || !program.ReleaseDate.IsValid()) btnReleaseDate.Content = "Invalid";
			else btnReleaseDate.Content = program.ReleaseDate.ToString();
			// Here the season and episode are formatted with two decimals, so 2 shows as "2.00";
			// zero or less shows "Movie" or "None".
			if (program.Season <= 0) btnSeason.Content = "Movie";
			else btnSeason.Content = program.Season.ToString("0.00");
			if (program.Episode <= 0) btnEpisode.Content = "None";
			else btnEpisode.Content = program.Episode.ToString("0.00");
			cbxBonus.SetBinding(CheckBox.IsCheckedProperty, MakeBindingTo(program, "Bonus", BindingMode.Default, null));

			Display_SelectAspectRatio(lstVideoAspectRatio, program.VideoAspectRatio);
			Display_SelectAspectRatio(lstDiscAspectRatio, program.DiscAspectRatio);

			Display_SelectAudienceRating(lstAudienceRating, program.AudienceRating);
			Display_SelectAudienceRating(lstAudienceRatingUser, program.AudienceRatingUser);
			lstStarRating.SelectedIndex = program.StarRating;

			Display_ZoomModeAndLevel(lstZoomMode, sliderZoomLevel, program.ZoomMode, program.ZoomLevel);

			Display_Bookmarks(txtbBookmark, lvBookmarks, program.Bookmarks);
			Display_Categories(lstCategories, program.Categories);
			Display_Genres(lstGenres, program.Genres);
			Display_Participants(lvParticipants, program.Participants);

			lblSeries.Content = program.Series.ToString();

			// Same optional series-title lookup as in btnSeries_Click; any failure is swallowed
			// and the label keeps the guid.
			try
			{
				var agent = MgrModel.Core.GetAgent_FetchVideo<VSeries>();
				agent.OnComplete += (sender, item, cancelled, error) =>
				{
					if (item == null) return;
					if (cancelled) return;
					if (error != null) return;
					lblSeries.Content = item.TitleDisplay;
				};
				agent.Start(program.Series, false);
			}
			catch
			{
			}
		}

		#endregion

		#region For OK/Cancel

		/// <summary>
		/// While a save agent is running, Cancel only cancels it, and the completion handler closes
		/// the window when it reports cancellation. With no agent running, the window closes at
		/// once.
		/// </summary>
		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			if (!CancelAgent()) Close();
		}

		/// <summary>
		/// Collects any new cover image and starts the save agent; the window stays open until the
		/// agent completes.
		/// </summary>
		private void btnOK_Click(object sender, RoutedEventArgs e)
		{
			MemoryStream ms = null;
			if (coverArtViewer.NewImage != null)
			{
				ms = new MemoryStream();
				coverArtViewer.NewImage.CopyTo(ms);
				// The copy is rewound to position 0 so the agent reads the image from the start.
				ms.Position = 0;
			}
			StartAgent(ms, Program);
		}

		/// <summary>
		/// Guards _agent between CancelAgent and StartAgent.
		/// </summary>
		private object _agentLocker = new object();

		/// <summary>
		/// Returns true if an agent was running and has been asked to cancel, or false if there was
		/// none.
		/// </summary>
		private bool CancelAgent()
		{
			lock(_agentLocker) 
    			if (_agent != null)
    			{
    				_agent.Cancel();
    				_agent = null;
    				return true;
    			}
			return false;
		}

		/// <summary>
		/// Saves the program through an edit agent. It returns without doing anything, and without
		/// a message, when the program, its guid or its series guid is empty, or either title is
		/// blank.
		/// </summary>
		private void StartAgent(Stream artStream, VProgram program)
		{
			if (program == null) return;

			var g = program.Guid;
			if (g.Equals(Guid.Empty)) return;

			var s = program.Series;
			if (s.Equals(Guid.Empty)) return;

			if (string.IsNullOrWhiteSpace(program.TitleSort)) return;
    		if (string.IsNullOrWhiteSpace(program.TitleDisplay)) return;

			// Any earlier save still running is cancelled before a new one begins.
			CancelAgent();

			// The wait cursor and the disabled tabs and OK button remain until the completion
			// handler, or the catch block below, restores them.
			Mouse.OverrideCursor = Cursors.Wait;
    		tabControl1.IsEnabled = false;
    		btnOK.IsEnabled = false;

			// The lock covers both creating and starting the agent, so CancelAgent cannot see a
			// half-set-up agent.
			lock(_agentLocker)
				try
				{
    				_agent = _mgrmodel.Core.GetAgent_EditVideo<VProgram>();
    				// Runs when the save finishes. Cancellation closes the window, an error shows
    				// a message and leaves the dialog open for another try, and success records
    				// the result and ends the dialog.
    				_agent.OnComplete += (cancelled, error, result) =>
    				{
    					Mouse.OverrideCursor = null;
    					tabControl1.IsEnabled = true;
    					btnOK.IsEnabled = true;

    					if (cancelled)
    					{
    						Close();
    						return;
    					}
    					if (error != null)
    					{
    						if (Op == Operation.Add)
                                MessageBox.Show("Unable to add program.\n(" + error.Message + ")", "Video Program Error", MessageBoxButton.OK, MessageBoxImage.Error);
    						else
    							MessageBox.Show("Unable to edit program.\n(" + error.Message + ")", "Video Program Error", MessageBoxButton.OK, MessageBoxImage.Error);
    						btnOK.IsEnabled = true;
    						return;
    					}
    					// If the agent returns a VProgram, it becomes Program, so ExecuteAdd
    					// returns the saved object.
    					if (result is VProgram) Program = (VProgram)result;

    					// Raises an add or edit notification for the program's guid on the core,
    					// matching the current operation.
    					if (Op == Operation.Add)
    						MgrModel.Core.SimulateSNEBSEvent_AddProgram(Program.Guid);
    					else
    						MgrModel.Core.SimulateSNEBSEvent_EditProgram(Program.Guid);

    					// Setting DialogResult ends the modal ShowDialog with true.
    					DialogResult = true;
    				};

    				if (Op == DlgVProgramAddEdit.Operation.Add)
    				{
    					// When a new image is supplied, the md5 is set to null so the stream is
    					// used instead of the existing art reference.
    					string artMD5 = program.ArtMD5;
    					if (artStream != null) artMD5 = null;

						_agent.StartAdd
						(
							g,

							artMD5,
							artStream,
							true,

							program.Expires,
							program.Visible,
							program.AllowDelete,
							program.AllowRefresh,

							null,

							program.TitleSort,
							program.TitleDisplay,
							program.TitleCutName,

							program.DiscAspectRatio,
							program.VideoAspectRatio,
							program.AudienceRating,
							program.AudienceRatingUser,
							program.ReleaseDate,
							program.RunningTime,
							program.ThreeD,
							program.Season,
							program.Episode,
							program.StarRating,
							program.Studio,
							null,
							program.PlotSummary,
							program.PlotSummarySource,
							null,
							program.Bonus,
							program.ZoomMode,
							program.ZoomLevel,

							program.Categories,
							program.Genres,
							program.Participants,
							program.Series
						);
    				}
    				else if (Op == DlgVProgramAddEdit.Operation.Edit)
    				{
    					// StartEdit takes a list of guids; here it holds only this program. The
    					// art md5 passed is null, so only a new image stream changes the art.
    					// Unlike the add call, the bookmarks are sent too.
    					var cg = new List<Guid>();
    					cg.Add(program.Guid);

    					_agent.StartEdit
    					(
    						cg,
    
    						null,
    						artStream,
    						true,

    						program.Expires,
    						program.Visible,
    						program.AllowDelete,
    						program.AllowRefresh,

    						null,

    						program.TitleSort,
    						program.TitleDisplay,
    						program.TitleCutName,

    						program.DiscAspectRatio,
    						program.VideoAspectRatio,
    						program.AudienceRating,
    						program.AudienceRatingUser,
    						program.ReleaseDate,
    						program.RunningTime,
    						program.ThreeD,
    						program.Season,
    						program.Episode,
    						program.StarRating,
    						null,
    						program.Studio,
    						null,
    						program.PlotSummary,
    						program.PlotSummarySource,
    						null,
    						program.Bonus,
    						program.ZoomMode,
    						program.ZoomLevel,

							program.Bookmarks,
    						program.Categories,
    						program.Genres,
    						program.Participants,
    						program.Series
    					);
    				}
				}
				catch (Exception ex)
				{
					// Creating or starting the agent failed, so the UI is unlocked here because no
					// completion callback will run.
					Mouse.OverrideCursor = null;
					tabControl1.IsEnabled = true;
					btnOK.IsEnabled = true;
					if (Op == Operation.Add)
						MessageBox.Show("Unable to add program.\n(" + ex.Message + ")", "Video Program Error", MessageBoxButton.OK, MessageBoxImage.Error);
					else
						MessageBox.Show("Unable to edit program.\n(" + ex.Message + ")", "Video Program Error", MessageBoxButton.OK, MessageBoxImage.Error);
				}
		}

		/// <summary>
		/// Asks the credential agent to refresh the whole medium for this program from the Internet
		/// and then closes the window. Any exception is shown as a message and the window stays
		/// open.
		/// </summary>
		private void btnRefreshMediumFromInternet_Click(object sender, RoutedEventArgs e)
		{
			if (Program == null) return;

			// When the program does not allow refresh, a warning is shown; OK goes ahead with the
			// request and Cancel stops it.
			if (!Program.AllowRefresh)
			{
				MessageBoxResult mr = MessageBox.Show
				(
					"This video program does not permit refreshing from the Internet.\r" +
					"This can be changed by editing the basic settings of the item.\r" +
					"\r" +
					"Other programs in this medium may be refreshed however.",
					"Refresh Potentially Blocked",
					MessageBoxButton.OKCancel,
					MessageBoxImage.Warning
				);
				if (mr == MessageBoxResult.Cancel) return;
			}

			try
			{
				var agent = ManagerCore.GetInstance().GetAgent_IwsCredential();
				agent.RefreshMediumViaProgram(Program.Guid);
				MessageBox.Show("Medium (disc) refresh has been requested.", "Internet Refresh", MessageBoxButton.OK, MessageBoxImage.Information);

				Close();
			}
			catch (Exception ex)
			{
				MessageBox.Show
				(
					"Medium (disc) refresh could not be requested at this time.\r" +
					"Error: " + ex.Message,
					"Internet Refresh",
					MessageBoxButton.OK,
					MessageBoxImage.Error
				);
			} 
		}

		/// <summary>
		/// The series-expansion item is enabled only when editing, since a new program has not been
		/// saved yet.
		/// </summary>
		private void ContextMenu_Opened(object sender, RoutedEventArgs e)
		{
			puExpandSeries.IsEnabled = (Op == Operation.Edit);
		}

		/// <summary>
		/// After a Yes/No confirmation, starts an agent that moves this program out of its series
		/// into a new one of its own.
		/// </summary>
		private void puExpandSeries_Click(object sender, RoutedEventArgs e)
		{
			var sb = new StringBuilder();
			sb.AppendLine("If this program is part of a larger series, this will create a new series exclusively from and for this program.");
			sb.AppendLine("This is useful to \"Expand\" a movie outside of its series.");
			sb.AppendLine("");
			sb.AppendLine("This may delete the current series and cannot be undone.");
			sb.AppendLine("");
			sb.AppendLine("Do you want to \"expand\" this Program out of this Series?");

			if (MessageBox.Show(sb.ToString(), "Video Program Series Expansion", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No) return;

			var agent = _mgrmodel.Core.GetAgent_EditVideo<VSeries>();
			var g = new List<Guid>();
			g.Add(Program.Guid);
			// The agent is started without waiting for it. Setting DialogResult then closes the
			// dialog with true straight away.
			agent.StartExpandPrograms(g);
			DialogResult = true;
		}

		#endregion
    }
}
#pragma warning restore 1591
