/*
 * Shows video series in a list view, with the columns and their bindings built in code. Filtering,
 * sorting and loading are handed to a VideoListModel<VSeries>. The form reads the filter and sort
 * controls into that model, calls FetchItems, and reacts to its events. Those events drive the
 * progress display, hand over the current selection and reapply it. Edit, delete and view-programs
 * actions are command objects shared by the toolbar buttons and the popup menu. The window
 * registers itself with the manager model when built, listens for cover art while loaded, and
 * undoes both when closed.
 */
using System;
using System.Linq;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Data;
using System.Windows.Controls;
using Microsoft.Win32;

using Alvotor.Utilities.Extensions;

using EltaTo.Storage;
using EltaTo.Media.Generic;
using EltaTo.Media.Video;
using static EltaTo.DRADEREX.ClientTools.CoverArtCache;
using EltaTo.DRADEREX.ClientTools.Resources.Graphics.Icons;
using EltaTo.DRADEREX.MediaManager.Components;
using EltaTo.DRADEREX.MediaManager.UI.Components;
using EltaTo.DRADEREX.MediaManager.UI.Commands;
using EltaTo.DRADEREX.MediaManager.UI.Dialogs;
using EltaTo.DRADEREX.MediaManager.UI.Tools;
using EltaTo.DRADEREX.MediaManager.UI.ValueConverters;
using EltaTo.DRADEREX.MediaManager.Core;
using EltaTo.DRADEREX.MediaManager.Core.ExportTools;

namespace EltaTo.DRADEREX.MediaManager.UI.Video
{
	/// <summary>
	/// Interaction logic for FrmVSeriesList.xaml
	/// </summary>
	public partial class FrmVSeriesList : Window
	{
		#region Commands

		/// <summary>
		/// Opens the add/edit dialog on the series passed as the handler's third argument. A null
		/// manager model or a null series makes the handler do nothing.
		/// </summary>
		private class EditVSeriesCmd : ListViewSelectedOneCommand<VSeries>
		{
			public EditVSeriesCmd(ListView lv, ManagerModel mgrmodel) : base(lv)
			{
				DoExecute += new ExecutedParamEventHandler((sender, parameter, series) =>
				{
					if (mgrmodel == null) { return; }
					if (series == null) { return; }
					// A new dialog is built on every run, so no editing state carries over between
					// edits.
					DlgVSeriesAddEdit dlg = new DlgVSeriesAddEdit(mgrmodel);
					dlg.ExecuteEdit(series);
				});
			}
		}

		/// <summary>
		/// Deletion has two gates. A series whose AllowDelete is false gets a stop message and is
		/// never offered for confirmation. Otherwise the warning dialog must return OK before the
		/// model is told to delete.
		/// </summary>
		private class DeleteVSeriesCmd : ListViewSelectedOneCommand<VSeries>
		{
			public DeleteVSeriesCmd(ListView lv, Window window, VideoListModel<VSeries> model) : base(lv)
			{
				DoExecute += new ExecutedParamEventHandler((sender, parameter, series) =>
				{
					if (series == null) { return; }

					if (series.AllowDelete == false)
					{
						MessageBox.Show("This video series does not permit deletion.\rThis can be changed by editing the basic settings of the item.",
							"Delete Blocked", MessageBoxButton.OK, MessageBoxImage.Stop);
						return;
					}
					else
					{
						DlgDeleteWarning dlg = new DlgDeleteWarning();
						// Owning the warning dialog by this list window ties it to this window
						// rather than to whichever window is active.
						dlg.Owner = window;
						MessageBoxResult result = dlg.Execute(
							"Delete Video Series",
							"You are about to delete \"" +  series.Title + "\".\n\n" +
							"This cannot be undone.");

						if (result == MessageBoxResult.OK)
						{
							// The model deletes by Guid, so the item is identified by key and not
							// by the object the list view holds.
							model.DeleteItem(series.Guid);
						}
					}
				});
			}
		}

		/// <summary>
		/// Asks the manager model to open the program list for the chosen series, passing its Guid
		/// and display title, with Guid.Empty and an empty string as the last two arguments.
		/// </summary>
		private class ViewVSeriesProgramsCmd : ListViewSelectedOneCommand<VSeries>
		{
			public ViewVSeriesProgramsCmd(ListView lv, ManagerModel mgrmodel) : base(lv)
			{
				DoExecute += new ExecutedParamEventHandler((sender, parameter, series) =>
				{
					if (mgrmodel == null) { return; }
					if (series == null) { return; }

					mgrmodel.ShowVProgramListWindow(series.Guid, series.TitleDisplay, Guid.Empty, "");
				});
			}
		}

		#endregion

		#region Constructor, Destructor and Event Handlers

		/// <summary>
		/// Kept in fields so that one instance per action is shared by its toolbar button and its
		/// popup item, and so the double-click handler can reach the edit handler.
		/// </summary>
		private EditVSeriesCmd _cmdEdit;
		private DeleteVSeriesCmd _cmdDelete;
		private ViewVSeriesProgramsCmd _cmdViewPrograms;

		/// <summary>
		/// The order of the steps matters. The model must exist before the filter lists and the
		/// list view are bound to its data. Its four events are hooked before the FetchSeries call
		/// at the end, so the first load's progress and completion reach this window.
		/// </summary>
		public FrmVSeriesList(ManagerModel mgrmodel)
		{
			InitializeComponent();

			this.Model = new VideoListModel<VSeries>(mgrmodel);
			this.Model.MgrModel.AddWindow(this);
			lstFilterCategory.ItemsSource = this.Model.MgrModel.VCategories;
			lstFilterGenre.ItemsSource = this.Model.MgrModel.VGenres;
			lstFilterParticipation.ItemsSource = this.Model.MgrModel.VParticipants;
			this.Model.OnNeedSelection += new VideoListModel<VSeries>.NeedSelectionDelegate(Model_OnNeedSelection);
			this.Model.OnFetchProgress += new VideoListModel<VSeries>.FetchProgressDelegate(Model_OnFetchProgress);
			this.Model.OnFetchComplete += new VideoListModel<VSeries>.FetchCompleteDelegate(Model_OnFetchComplete);
			this.Model.OnApplySelection += new VideoListModel<VSeries>.ApplySelectionDelegate(Model_OnApplySelection);

			// Sets the enabled-state icons. The IsEnabledChanged handlers below switch each button
			// between these and the matching _DISABLED icons.
			ButtonTool.ApplyImageToButton(this.btnEdit, ResourceTool.GetIcon(IconIDs.ICON_256_KEDIT));
			ButtonTool.ApplyImageToButton(this.btnDelete, ResourceTool.GetIcon(IconIDs.ICON_256_CANCEL));
			ButtonTool.ApplyImageToButton(this.btnFilter, ResourceTool.GetIcon(IconIDs.ICON_256_AGT_RELOAD));
			ButtonTool.ApplyImageToButton(this.btnSort, ResourceTool.GetIcon(IconIDs.ICON_256_SORT));
			ButtonTool.ApplyImageToButton(this.btnViewPrograms, ResourceTool.GetIcon(IconIDs.ICON_256_DEMO));

			// Each handler checks that NewValue is a bool before casting. True restores the normal
			// icon and false applies the disabled one; the same pattern repeats for the other four
			// buttons.
			this.btnEdit.IsEnabledChanged += delegate(object sender, DependencyPropertyChangedEventArgs e)
			{
				if (e.NewValue != null && e.NewValue is bool)
				{
					if ((bool)e.NewValue == true)
					{
						ButtonTool.ApplyImageToButton(this.btnEdit, ResourceTool.GetIcon(IconIDs.ICON_256_KEDIT));
					}
					else
					{
						ButtonTool.ApplyImageToButton(this.btnEdit, ResourceTool.GetIcon(IconIDs.ICON_256_KEDIT_DISABLED));
					}
				}
			};
			this.btnDelete.IsEnabledChanged += delegate(object sender, DependencyPropertyChangedEventArgs e)
			{
				if (e.NewValue != null && e.NewValue is bool)
				{
					if ((bool)e.NewValue == true)
					{
						ButtonTool.ApplyImageToButton(this.btnDelete, ResourceTool.GetIcon(IconIDs.ICON_256_CANCEL));
					}
					else
					{
						ButtonTool.ApplyImageToButton(this.btnDelete, ResourceTool.GetIcon(IconIDs.ICON_256_CANCEL_DISABLED));
					}
				}
			};
			this.btnFilter.IsEnabledChanged += delegate(object sender, DependencyPropertyChangedEventArgs e)
			{
				if (e.NewValue != null && e.NewValue is bool)
				{
					if ((bool)e.NewValue == true)
					{
						ButtonTool.ApplyImageToButton(this.btnFilter, ResourceTool.GetIcon(IconIDs.ICON_256_AGT_RELOAD));
					}
					else
					{
						ButtonTool.ApplyImageToButton(this.btnFilter, ResourceTool.GetIcon(IconIDs.ICON_256_AGT_RELOAD_DISABLED));
					}
				}
			};
			this.btnSort.IsEnabledChanged += delegate(object sender, DependencyPropertyChangedEventArgs e)
			{
				if (e.NewValue != null && e.NewValue is bool)
				{
					if ((bool)e.NewValue == true)
					{
						ButtonTool.ApplyImageToButton(this.btnSort, ResourceTool.GetIcon(IconIDs.ICON_256_SORT));
					}
					else
					{
						ButtonTool.ApplyImageToButton(this.btnSort, ResourceTool.GetIcon(IconIDs.ICON_256_SORT_DISABLED));
					}
				}
			};
			this.btnViewPrograms.IsEnabledChanged += delegate(object sender, DependencyPropertyChangedEventArgs e)
			{
				if (e.NewValue != null && e.NewValue is bool)
				{
					if ((bool)e.NewValue == true)
					{
						ButtonTool.ApplyImageToButton(this.btnViewPrograms, ResourceTool.GetIcon(IconIDs.ICON_256_DEMO));
					}
					else
					{
						ButtonTool.ApplyImageToButton(this.btnViewPrograms, ResourceTool.GetIcon(IconIDs.ICON_256_DEMO_DISABLED));
					}
				}
			};

			// pnlBusy is created by its field initializer, which runs before this constructor
			// body, so it can be added to the grid here.
			this.gridMain.Children.Add(pnlBusy);
			this.lvItems.ItemsSource = this.Model.Items;
			GridView gv = (GridView)this.lvItems.View;

			GridViewColumnHeader gvHeader;
			GridViewColumn gvCol;

			#region "Art" column

			// Columns are looked up by header text. A null column or header skips that part of the
			// setup instead of failing. Only columns fetched with the out overload get a header
			// click, so only those are sortable from the header.
			gvCol = ListViewTool.GetColumn(this.lvItems, "Art", out gvHeader);
			if (gvCol != null)
			{
				// The cell image is bound to ArtMD5 through the converter. Raising a change
				// notification for ArtMD5 makes the image be fetched again, which
				// CoverArtCache_OnCoverArtAvailable relies on.
				Binding bindingArt = new Binding("ArtMD5");
				bindingArt.Mode = BindingMode.OneWay;
				bindingArt.Converter = new ArtMD5ToUriConverter(57, 40);
				FrameworkElementFactory fetImage = new FrameworkElementFactory(typeof(Image));
				fetImage.SetBinding(Image.SourceProperty, bindingArt);
				DataTemplate dtArt = new DataTemplate();
				dtArt.VisualTree = fetImage;
				gvCol.CellTemplate = dtArt;
			}
			if (gvHeader != null)
			{
				gvHeader.Click += delegate(object sender, RoutedEventArgs e)
				{
					ColumnClickResort("Art");
				};
			}

			#endregion
			#region "Guid" column

			// Fetched without its header, so clicking the Guid header does not resort.
			gvCol = ListViewTool.GetColumn(this.lvItems, "Guid");
			if (gvCol != null)
			{
				gvCol.DisplayMemberBinding = new Binding("Guid");
			}

			#endregion
			#region "Created" column

			gvCol = ListViewTool.GetColumn(this.lvItems, "Created", out gvHeader);
			if (gvCol != null)
			{
				gvCol.DisplayMemberBinding = new Binding("Created") { Converter = new DateTimeToStringConverter() };
			}
			if (gvHeader != null)
			{
				gvHeader.Click += delegate(object sender, RoutedEventArgs e)
				{
					ColumnClickResort("Created");
				};
			}

			#endregion
			#region "Edited" column

			gvCol = ListViewTool.GetColumn(this.lvItems, "Edited", out gvHeader);
			if (gvCol != null)
			{
				gvCol.DisplayMemberBinding = new Binding("Edited") { Converter = new DateTimeToStringConverter() };
			}
			if (gvHeader != null)
			{
				gvHeader.Click += delegate(object sender, RoutedEventArgs e)
				{
					ColumnClickResort("Edited");
				};
			}

			#endregion
			#region "Expires" column

			gvCol = ListViewTool.GetColumn(this.lvItems, "Expires", out gvHeader);
			if (gvCol != null)
			{
				gvCol.DisplayMemberBinding = new Binding("Expires") { Converter = new ExpiresToStringConverter() };
				// The cell reads "Never" in place of a null value.
				gvCol.DisplayMemberBinding.TargetNullValue = "Never";
			}
			if (gvHeader != null)
			{
				gvHeader.Click += delegate(object sender, RoutedEventArgs e)
				{
					ColumnClickResort("Expires");
				};
			}

			#endregion
			#region "Visible" column

			gvCol = ListViewTool.GetColumn(this.lvItems, "Visible", out gvHeader);
			if (gvCol != null)
			{
				gvCol.DisplayMemberBinding = new Binding("Visible");
			}
			if (gvHeader != null)
			{
				gvHeader.Click += delegate(object sender, RoutedEventArgs e)
				{
					ColumnClickResort("Visible");
				};
			}

			#endregion
			#region "Title (System)" column

			gvCol = ListViewTool.GetColumn(this.lvItems, "Title (System)", out gvHeader);
			if (gvCol != null)
			{
				gvCol.DisplayMemberBinding = new Binding("Title");
			}
			if (gvHeader != null)
			{
				gvHeader.Click += delegate(object sender, RoutedEventArgs e)
				{
					// Sorting by this header uses the empty key, the same value GetSortParameters
					// stores for sort index 0. If SortByField is already "", a click just flips
					// the direction.
					ColumnClickResort("");
				};
			}

			#endregion
			#region "Title (Display)" column

			gvCol = ListViewTool.GetColumn(this.lvItems, "Title (Display)", out gvHeader);
			if (gvCol != null)
			{
				gvCol.DisplayMemberBinding = new Binding("TitleDisplay");
			}
			if (gvHeader != null)
			{
				gvHeader.Click += delegate(object sender, RoutedEventArgs e)
				{
					ColumnClickResort("TitleDisplay");
				};
			}

			#endregion
			#region "Description" column

			gvCol = ListViewTool.GetColumn(this.lvItems, "Description");
			if (gvCol != null)
			{
				gvCol.DisplayMemberBinding = new Binding("Description") { Converter = new MultiLineToSingleLineConverter() };
			}

			#endregion
			#region "Description Source" column

			gvCol = ListViewTool.GetColumn(this.lvItems, "Description Source");
			if (gvCol != null)
			{
				gvCol.DisplayMemberBinding = new Binding("DescriptionSource");
			}

			#endregion
			#region "Programs" column

			gvCol = ListViewTool.GetColumn(this.lvItems, "Programs");
			if (gvCol != null)
			{
				// A dotted path binds to a property of the series' Aggregate object, not of the
				// series itself.
				gvCol.DisplayMemberBinding = new Binding("Aggregate.ProgramCount");
			}

			#endregion
			#region "Duration" column

			gvCol = ListViewTool.GetColumn(this.lvItems, "Run Time (total minutes)", out gvHeader);
			if (gvCol != null)
			{
				gvCol.DisplayMemberBinding = new Binding("Aggregate.RunningTime");
			}
			if (gvHeader != null)
			{
				gvHeader.Click += delegate(object sender, RoutedEventArgs e)
				{
					// Sort keys need not match binding paths. This column binds
					// Aggregate.RunningTime but sorts by "RunningTime", one of the keys also
					// listed in GetSortParameters.
					ColumnClickResort("RunningTime");
				};
			}

			#endregion
			#region "Release Date" column

			gvCol = ListViewTool.GetColumn(this.lvItems, "Release Date (earliest)", out gvHeader);
			if (gvCol != null)
			{
				gvCol.DisplayMemberBinding = new Binding("Aggregate.ReleaseDate");
			}
			if (gvHeader != null)
			{
				gvHeader.Click += delegate(object sender, RoutedEventArgs e)
				{
					ColumnClickResort("ReleaseDate");
				};
			}

			#endregion
			#region "Rating" column

			gvCol = ListViewTool.GetColumn(this.lvItems, "Rating (least friendly)", out gvHeader);
			if (gvCol != null)
			{
				gvCol.DisplayMemberBinding = new Binding("Aggregate.AudienceRating");
			}
			if (gvHeader != null)
			{
				gvHeader.Click += delegate(object sender, RoutedEventArgs e)
				{
					ColumnClickResort("AudienceRating");
				};
			}

			#endregion
			#region "Rating (User)" column

			gvCol = ListViewTool.GetColumn(this.lvItems, "User Rating (most friendly)");
			if (gvCol != null)
			{
				gvCol.DisplayMemberBinding = new Binding("Aggregate.AudienceRatingUser");
			}

			#endregion
			#region "Aspect Ratio" column

			gvCol = ListViewTool.GetColumn(this.lvItems, "Aspect Ratio (widest)", out gvHeader);
			if (gvCol != null)
			{
				// The converter receives two values, both taken from Aggregate.VideoAspectRatio.
				MultiBinding mbAspect = new MultiBinding();
				mbAspect.Bindings.Add(new Binding("Aggregate.VideoAspectRatio"));
				mbAspect.Bindings.Add(new Binding("Aggregate.VideoAspectRatio"));
				mbAspect.Converter = new AspectRatioMergeConverter();

				gvCol.DisplayMemberBinding = mbAspect;
			}
			if (gvHeader != null)
			{
				gvHeader.Click += delegate(object sender, RoutedEventArgs e)
				{
					ColumnClickResort("AspectRatio");
				};
			}

			#endregion
			#region "Series Count" column

			gvCol = ListViewTool.GetColumn(this.lvItems, "Seasons");
			if (gvCol != null)
			{
				gvCol.DisplayMemberBinding = new Binding("Aggregate.SeasonsAsString");
			}

			#endregion
			#region "Episode Count" column

			gvCol = ListViewTool.GetColumn(this.lvItems, "Episode Count");
			if (gvCol != null)
			{
				gvCol.DisplayMemberBinding = new Binding("Aggregate.EpisodeCount");
			}

			#endregion
			#region "Star Rating (peak)" column

			gvCol = ListViewTool.GetColumn(this.lvItems, "Stars (Max)");
			if (gvCol != null)
			{
				gvCol.DisplayMemberBinding = new Binding("Aggregate.StarRatingPeak");
			}

			#endregion
			#region "Star Rating (avg)" column

			gvCol = ListViewTool.GetColumn(this.lvItems, "Stars (Avg)");
			if (gvCol != null)
			{
				gvCol.DisplayMemberBinding = new Binding("Aggregate.StarRatingAverage");
			}

			#endregion

			// Commands are created after the list view is configured, because each takes lvItems
			// in its constructor.
			_cmdEdit = new EditVSeriesCmd(this.lvItems, Model.MgrModel);
			_cmdDelete = new DeleteVSeriesCmd(this.lvItems, this, Model);
			_cmdViewPrograms = new ViewVSeriesProgramsCmd(this.lvItems, Model.MgrModel);
			this.btnEdit.Command = _cmdEdit;
			this.btnDelete.Command = _cmdDelete;
			this.btnViewPrograms.Command = _cmdViewPrograms;
			this.puEdit.Command = _cmdEdit;
			this.puViewPrograms.Command = _cmdViewPrograms;
			this.puDelete.Command = _cmdDelete;
			// ExportHTML is called without a file, so the user is asked where to save and is
			// offered to open the result.
			puExportHTML.Click += delegate(object sender, RoutedEventArgs e)
			{
				ExportHTML();
			};

			// Runs the first load. Model events already point at this window's handlers.
			FetchSeries();
		}

		/// <summary>
		/// The delegate is stored in a field so Window_Closed can remove the same instance it
		/// added.
		/// </summary>
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			_handlerCoverArtAvailable = new CoverArtAvailableDelegate(CoverArtCache_OnCoverArtAvailable);
			this.Model.MgrModel.OnCoverArtAvailable += _handlerCoverArtAvailable;
		}

		/// <summary>
		/// The teardown order matters. The cover art handler is removed and the fetch cancelled so
		/// no callbacks arrive mid-shutdown. The window is then deregistered. The model is disposed
		/// last, since every earlier step uses it.
		/// </summary>
		private void Window_Closed(object sender, EventArgs e)
		{
			this.Model.MgrModel.OnCoverArtAvailable -= _handlerCoverArtAvailable;
			this.Model.CancelFetch();
			this.Model.MgrModel.RemoveWindow(this);
			this.Model.Dispose();
		}

		/// <summary>
		/// The text follows the counts. With 12 items and 3 selected it reads "12 video series, 3
		/// selected"; with none selected, "12 video series"; with an empty list, "No video series".
		/// </summary>
		private void lvItems_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (lvItems.Items.Count > 0)
			{
				if (lvItems.SelectedItems != null && lvItems.SelectedItems.Count > 0)
				{
					txtStatus.Text = lvItems.Items.Count.ToString() + " video series, " +
						lvItems.SelectedItems.Count.ToString() + " selected";
				}
				else
				{
					txtStatus.Text = lvItems.Items.Count.ToString() + " video series";
				}
			}
			else
			{
				txtStatus.Text = "No video series";
			}
		}

		private void lvItems_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			if (lvItems == null) { return; }

			// SelectedItem is null when nothing is selected. The cast then yields null and the
			// edit handler returns without opening a dialog.
			_cmdEdit.DoExecute(null, null, (VSeries)lvItems.SelectedItem);
		}

		#endregion

		#region VideoListModel Properties and Methods

		/// <summary>
		/// Set once in the constructor and used by every other member of the form.
		/// </summary>
		public VideoListModel<VSeries> Model { get; private set; }

		BusyPanel pnlBusy = new BusyPanel();

		/// <summary>
		/// The model asks through a ref parameter. The list is replaced with the Guids of the items
		/// now selected in the view.
		/// </summary>
		private void Model_OnNeedSelection(ref List<Guid> selectedItemGuids)
		{
			selectedItemGuids = GetSelection();
		}

		/// <summary>
		/// The same values feed three displays. For example, percent 40, count 20 and total 50 give
		/// a 40 progress bar, "Loading... 40%" and "20/50 video series...".
		/// </summary>
		private void Model_OnFetchProgress(int percent, int count, int total)
		{
			pbarProgress.Value = percent;
			pnlBusy.Status = "Loading... " + percent.ToString() + "%";
			txtStatus.Text = count.ToString() + "/" + total.ToString() + " video series...";
		}

		/// <summary>
		/// Undoes what FetchSeries set up: the busy panel is hidden, its text cleared and the bar
		/// reset. The status then shows the loaded count.
		/// </summary>
		private void Model_OnFetchComplete()
		{
			// Hide busy panel
			pnlBusy.Visibility = Visibility.Hidden;
			pnlBusy.Status = "";
			pbarProgress.Value = 0;

			if (Model.Items.Count == 0)
			{
				txtStatus.Text = "No video series";
			}
			else
			{
				txtStatus.Text = Model.Items.Count.ToString() + " video series";
			}
		}

		/// <summary>
		/// Reapplies a selection supplied by the model, by Guid, through SetSelection.
		/// </summary>
		private void Model_OnApplySelection(List<Guid> selectedItemGuids)
		{
			SetSelection(selectedItemGuids);
		}

		private CoverArtAvailableDelegate _handlerCoverArtAvailable;

		/// <summary>
		/// The work is queued on the list view's dispatcher, so the items are touched on the UI
		/// thread whichever thread raised the event. If the reported file exists, every VSeries in
		/// the list gets an ArtMD5 change notification, not just those matching md5. This makes
		/// each image binding re-evaluate.
		/// </summary>
		private void CoverArtCache_OnCoverArtAvailable(object sender, string md5, MediaKind kind, int height, int width, FileInfo location)
		{
			lvItems.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
			(Action)delegate()
			{
				if (location != null && location.ReallyExists())
				{
					foreach (object o in lvItems.Items)
					{
						VSeries series = (o as VSeries);
						if (series != null) { series.TriggerPropertyChanged("ArtMD5"); }
					}
				}
			});
		}

		/// <summary>
		/// Entries that are not VSeries are skipped. With nothing selected the result is an empty
		/// list, not null.
		/// </summary>
		private List<Guid> GetSelection()
		{
			List<Guid> vseriesGuids = new List<Guid>();
			foreach (object o in lvItems.SelectedItems)
			{
				VSeries vseries = (o as VSeries);
				if (vseries != null)
				{
					vseriesGuids.Add(vseries.Guid);
				}
			}
			return vseriesGuids;
		}

		/// <summary>
		/// The current selection is reset before matching. A null or empty list leaves nothing
		/// selected.
		/// </summary>
		private void SetSelection(List<Guid> list)
		{
			lvItems.SelectedValue = null;
			if (list == null || list.Count == 0) { return; }

			// Every item whose Guid is in the list is added to the selection and scrolled to. When
			// several match, the last one in list order is scrolled to last.
			foreach (object o in lvItems.Items)
			{
				VSeries vseries = (o as VSeries);
				if (vseries != null)
				{
					if (list.Contains(vseries.Guid))
					{
						lvItems.SelectedItems.Add(o);
						lvItems.ScrollIntoView(o);
					}
				}
			}
		}

		/// <summary>
		/// Index 0 of each filter list counts as "no filter", so only a later entry sets a value.
		/// Category and genre are used only when the selected item is a string. A participant is
		/// wrapped in a one-element Participation array with kind Unknown.
		/// </summary>
		private void GetFilterParameters()
		{
			#region Category
			this.Model.FilterCategory = "";
			if (lstFilterCategory.SelectedIndex > 0)
			{
				object o = lstFilterCategory.SelectedItem;
				if (o != null && o is string)
				{
					this.Model.FilterCategory = (string)o;
				}
			}
			#endregion
			#region Genre
			this.Model.FilterGenre = "";
			if (lstFilterGenre.SelectedIndex > 0)
			{
				object o = lstFilterGenre.SelectedItem;
				if (o != null && o is string)
				{
					this.Model.FilterGenre = (string)o;
				}
			}
			#endregion
			#region Participant
			this.Model.FilterParticipation = null;
			if (lstFilterParticipation.SelectedIndex > 0)
			{
				object o = lstFilterParticipation.SelectedItem;
				if (o != null && o is Participant)
				{
					this.Model.FilterParticipation = new Participation[1];
					this.Model.FilterParticipation[0] = new Participation(((Participant)o).Name, ParticipantKind.Unknown);
				}
			}
			#endregion
			this.Model.FilterSearchTerms = null;
			// Whitespace-only text leaves the search terms null. Otherwise the text is split on
			// single spaces, so "red dog" becomes the two terms "red" and "dog".
			if (!String.IsNullOrWhiteSpace(txtFilterKeywords.Text))
			{
				this.Model.FilterSearchTerms = txtFilterKeywords.Text.Split(' ');
			}
		}

		private void GetSortParameters()
		{
			// Maps the combo index to a sort key. Index 0, or any index above 10, leaves the key
			// empty.
			this.Model.SortByField = "";
			if (lstSortField.SelectedIndex > 0)
			{
				switch (lstSortField.SelectedIndex)
				{
					case 1: this.Model.SortByField = "Art"; break;
					case 2: this.Model.SortByField = "AspectRatio"; break;
					case 3: this.Model.SortByField = "AudienceRating"; break;
					case 4: this.Model.SortByField = "Created"; break;
					case 5: this.Model.SortByField = "Edited"; break;
					case 6: this.Model.SortByField = "Expires"; break;
					case 7: this.Model.SortByField = "ReleaseDate"; break;
					case 8: this.Model.SortByField = "RunningTime"; break;
					case 9: this.Model.SortByField = "TitleDisplay"; break;
					case 10: this.Model.SortByField = "Visible"; break;
				}
			}
			// A null check state counts as ascending.
			this.Model.SortAscending = optSortAsc.IsChecked ?? true;
		}

		/// <summary>
		/// Clicking the active key, compared case-insensitively, flips the direction; a new key
		/// always starts ascending. For example, sorting by Created ascending and clicking Created
		/// gives descending; then clicking Edited gives Edited ascending. In both cases the list is
		/// fetched again.
		/// </summary>
		private void ColumnClickResort(string sortby)
		{
			if (this.Model.SortByField.Equals(sortby,
				StringComparison.OrdinalIgnoreCase) == true)
			{
				this.Model.SortAscending = !this.Model.SortAscending;
			}
			else
			{
				this.Model.SortByField = sortby;
				this.Model.SortAscending = true;
			}

			FetchSeries();
		}

		/// <summary>
		/// Resets the progress display and shows the busy panel first, so the model's progress and
		/// completion events update a visible panel. The model then gets the Guids of the current
		/// selection.
		/// </summary>
		private void FetchSeries()
		{
			pbarProgress.Value = 0;
			txtStatus.Text = "Fetching video series...";
			pnlBusy.Visibility = Visibility.Visible;
			pnlBusy.Status = "Loading... 0%";
			this.Model.FetchItems(GetSelection());
		}

		// Tools ///////////////////////////////////////////////////////////////////
		private bool ExportHTML(FileInfo fileInfo = null)
		{
			// Becomes true only when the save dialog is shown here. A caller that passes a file
			// gets no dialog and no "open now" prompt.
			bool showDialog = false;
			// Get file for report (ask if filename is null)
			if (fileInfo == null)
			{
				var dlg = new SaveFileDialog();
				dlg.Title = "Export HTML";
				dlg.FileName = "VideoSeries";
				dlg.DefaultExt = ".htm";
				dlg.AddExtension = true;
				dlg.Filter = "Html documents|*.htm;*.html";
				dlg.OverwritePrompt = true;
				bool? result = dlg.ShowDialog();
				if (result == true) { fileInfo = new FileInfo(dlg.FileName); }
				showDialog = true;
			}
			// A cancelled save dialog leaves fileInfo null, and the export returns false without
			// writing anything.
			if (fileInfo == null) { return false; }

			// Create sub-directory for cover art
			DirectoryInfo dirCovers = fileInfo.Directory.CreateSubdirectory(fileInfo.NameWithoutExtension() + "_files");

			// Delete HTML file if it exists
			if (fileInfo.Exists)
			{
				fileInfo.Delete();
			}

			// Export cover art
			ManagerCore core = ManagerCore.GetInstance();
			// All video cover art is written into a subfolder named after the report, e.g.
			// "VideoSeries.htm" gets "VideoSeries_files". The report is given only that folder's
			// name, so the pair must stay in the same directory.
			core.CoverArtCache.Export(MediaKind.Video, dirCovers);

			// Create or re-write report
			StreamWriter sw = new StreamWriter(fileInfo.FullName);
			// The list is generated from the model's items at this moment. The finally block
			// closes the writer even if generation throws.
			try { sw.Write(HTMLExportTool.VSeries_List(dirCovers.Name, Model.Items.ToList())); }
			finally { sw.Close(); }

			if (showDialog)
			{
				if (MessageBox.Show("HTML successfully exported.\r\nWould you like to open the file now?",
					"HTML Export", MessageBoxButton.OKCancel, MessageBoxImage.Asterisk) == MessageBoxResult.OK)
				{
					// Opens the report with the shell's default handler for its extension. Any
					// failure is caught and shown as a browser error instead of being thrown.
					try { Process.Start(fileInfo.FullName); }
					catch { MessageBox.Show("Unable to open web browser", "Web Browser Error", MessageBoxButton.OK, MessageBoxImage.Error); }
				}
			}

			// Reached only after the report is written. A failure earlier in the method ends it
			// with an exception, not a false return.
			return true;
		}

		#endregion

		/// <summary>
		/// Reads the filter controls into the model before fetching, since the model filters by its
		/// own properties and not by the controls.
		/// </summary>
		private void btnFilter_Click(object sender, RoutedEventArgs e)
		{
			this.GetFilterParameters();
			FetchSeries();
		}

		/// <summary>
		/// Reads the sort controls into the model and fetches again. This replaces any key or
		/// direction set earlier by a header click.
		/// </summary>
		private void btnSort_Click(object sender, RoutedEventArgs e)
		{
			this.GetSortParameters();
			FetchSeries();
		}
	}
}
