/*
 * Shows one cover image in a scrolling panel and mirrors it onto any registered thumbnail Image
 * controls, with a context menu to replace, trim, clear, restore or export it. What is shown comes
 * from one of three states: blank when Clear is set, an edited image held in memory as NewImage,
 * or otherwise a file that outside code supplies through OnNeedImageFile. Menu actions change that
 * state while holding _locker and then call Display to redraw. Outside code answers
 * OnNeedImageStream with the stored original for export and trimming, and may pick or redirect
 * files through OnSelectImage and OnExportImage before any dialog opens.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Alvotor.Utilities;
using Alvotor.Utilities.Extensions;
using Alvotor.WPF.Clipboard;
using Microsoft.Win32;

namespace EltaTo.DRADEREX.MediaManager.UI.Components
{
	/// <summary>
	/// Grid subclass that builds its whole visual tree and menu in code; it has no XAML part.
	/// </summary>
	public class CoverArtViewer : Grid
	{
		/// <summary>
		/// Guards _thumbs, _clear and _newImage, so Display never sees a half-changed state;
		/// delegate fields use EventLocker instead.
		/// </summary>
		private object _locker;

		private ScrollViewer scrollCoverArt;

		private System.Windows.Controls.Image imageCoverArt;

		private ContextMenu popupArt;

		private MenuItem puActualSize;

		private MenuItem puSelect;

		private MenuItem puPaste;

		private MenuItem puTrimEdges;

		private MenuItem puTrimEdgesBlack;

		private MenuItem puTrimEdgesWhite;

		private MenuItem puClear;

		private MenuItem puRestore;

		private MenuItem puExport;

		private MenuItem puExportSaveAs;

		private MenuItem puExportToClipboard;

		/// <summary>
		/// External Image controls that receive the same source as the main image on every Display.
		/// </summary>
		private List<System.Windows.Controls.Image> _thumbs;

		private bool _isEditable;

		private bool _isSilent;

		/// <summary>
		/// Set only by the Clear action; Select, Paste and Restore set it back to false.
		/// </summary>
		private bool _clear;

		/// <summary>
		/// Edited image bytes, or null while the original from the event handlers is in effect;
		/// every edit assigns a fresh MemoryStream rather than changing this one.
		/// </summary>
		private System.IO.Stream _newImage;

		protected CoverArtViewer.SelectImageDelegate _onSelectImage;

		protected CoverArtViewer.ExportImageDelegate _onExportImage;

		protected CoverArtViewer.NeedImageDelegateStream _onNeedImageStream;

		protected CoverArtViewer.NeedImageFileDelegate _onNeedImageFile;

		private object _eventLocker;

		/// <summary>
		/// The setter is private, so only menu actions change it; outside code reads it to learn
		/// that the user emptied the cover.
		/// </summary>
		public bool Clear
		{
			get
			{
				return this._clear;
			}
			private set
			{
				this._clear = value;
			}
		}

		/// <summary>
		/// Separate from _locker, so adding or removing handlers never waits on image work.
		/// </summary>
		protected object EventLocker
		{
			get
			{
				if (this._eventLocker == null)
				{
					this._eventLocker = new object();
				}
				return this._eventLocker;
			}
		}

		/// <summary>
		/// Read only when the menu opens, to enable Select, Paste, Trim Edges and Clear; the
		/// constructor sets it to true.
		/// </summary>
		public bool IsEditable
		{
			get
			{
				return this._isEditable;
			}
			set
			{
				this._isEditable = value;
			}
		}

		/// <summary>
		/// When true, failures in the menu actions are swallowed with no message box.
		/// </summary>
		public bool IsSilent
		{
			get
			{
				return this._isSilent;
			}
			set
			{
				this._isSilent = value;
			}
		}

		/// <summary>
		/// Every read rewinds to position 0, so each consumer starts at the first byte even after
		/// CopyTo left the position at the end; a caller that keeps the returned stream and reads
		/// it twice gets no second rewind.
		/// </summary>
		public System.IO.Stream NewImage
		{
			get
			{
				if (this._newImage != null)
				{
					this._newImage.Position = (long)0;
				}
				return this._newImage;
			}
			private set
			{
				this._newImage = value;
			}
		}

		/// <summary>
		/// The same context menu is attached to both the ScrollViewer and the Image, so a
		/// right-click anywhere in the panel opens it.
		/// </summary>
		public CoverArtViewer()
		{
			this._locker = new object();
			this.scrollCoverArt = new ScrollViewer();
			this.imageCoverArt = new System.Windows.Controls.Image();
			this.popupArt = new ContextMenu();
			this.puActualSize = new MenuItem();
			this.puSelect = new MenuItem();
			this.puPaste = new MenuItem();
			this.puTrimEdges = new MenuItem();
			this.puTrimEdgesBlack = new MenuItem();
			this.puTrimEdgesWhite = new MenuItem();
			this.puClear = new MenuItem();
			this.puRestore = new MenuItem();
			this.puExport = new MenuItem();
			this.puExportSaveAs = new MenuItem();
			this.puExportToClipboard = new MenuItem();
			this._thumbs = new List<System.Windows.Controls.Image>();
			this._isEditable = true;
			this._eventLocker = new object();
			base.Children.Add(this.scrollCoverArt);
			this.scrollCoverArt.Content = this.imageCoverArt;
			this.scrollCoverArt.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
			this.scrollCoverArt.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
			this.scrollCoverArt.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
			this.scrollCoverArt.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
			this.scrollCoverArt.ContextMenu = this.popupArt;
			// Stretch.None with top-left alignment shows the cover at its natural size, with
			// scrollbars when it is larger than the panel.
			this.imageCoverArt.Stretch = Stretch.None;
			this.imageCoverArt.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
			this.imageCoverArt.VerticalAlignment = System.Windows.VerticalAlignment.Top;
			this.imageCoverArt.ContextMenu = this.popupArt;
			// Item enablement is recomputed each time the menu opens, because state can change
			// between openings.
			this.popupArt.Opened += new RoutedEventHandler(this.popupArt_Opened);
			this.puActualSize.Header = "Actual Size";
			this.puActualSize.IsCheckable = true;
			// Starts checked to match the Stretch.None set above.
			this.puActualSize.IsChecked = true;
			this.puActualSize.Click += new RoutedEventHandler(this.puActualSize_Click);
			this.popupArt.Items.Add(this.puActualSize);
			this.popupArt.Items.Add(new Separator());
			this.puSelect.Header = "Select...";
			this.puSelect.Click += new RoutedEventHandler(this.puSelect_Click);
			this.popupArt.Items.Add(this.puSelect);
			this.puPaste.Header = "Paste";
			this.puPaste.Click += new RoutedEventHandler(this.puPaste_Click);
			this.popupArt.Items.Add(this.puPaste);
			this.puTrimEdges.Header = "Trim Edges";
			this.puTrimEdges.Click += new RoutedEventHandler(this.puTrimEdgesWhite_Click);
			this.popupArt.Items.Add(this.puTrimEdges);
			this.puTrimEdgesBlack.Header = "Black";
			this.puTrimEdgesBlack.Click += new RoutedEventHandler(this.puTrimEdgesBlack_Click);
			this.puTrimEdges.Items.Add(this.puTrimEdgesBlack);
			this.puTrimEdgesWhite.Header = "White";
			this.puTrimEdgesWhite.Click += new RoutedEventHandler(this.puTrimEdgesWhite_Click);
			this.puTrimEdges.Items.Add(this.puTrimEdgesWhite);
			this.popupArt.Items.Add(new Separator());
			this.puClear.Header = "Clear";
			this.puClear.Click += new RoutedEventHandler(this.puClear_Click);
			this.popupArt.Items.Add(this.puClear);
			this.puRestore.Header = "Restore";
			this.puRestore.Click += new RoutedEventHandler(this.puRestore_Click);
			this.popupArt.Items.Add(this.puRestore);
			this.popupArt.Items.Add(new Separator());
			// Export has no click handler of its own; it only hosts the two sub-items.
			this.puExport.Header = "Export";
			this.popupArt.Items.Add(this.puExport);
			this.puExportSaveAs.Header = "Save As...";
			this.puExportSaveAs.Click += new RoutedEventHandler(this.puExportSaveAs_Click);
			this.puExport.Items.Add(this.puExportSaveAs);
			this.puExportToClipboard.Header = "To Clipboard";
			this.puExportToClipboard.Click += new RoutedEventHandler(this.puExportToClipboard_Click);
			this.puExport.Items.Add(this.puExportToClipboard);
		}

		/// <summary>
		/// A new thumb stays blank until the next Display or Refresh; adding the same control twice
		/// keeps two entries.
		/// </summary>
		public void AddThumb(System.Windows.Controls.Image thumbImage)
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(this._locker, ref lockTaken);
				this._thumbs.Add(thumbImage);
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(this._locker);
				}
			}
		}

		/// <summary>
		/// Needs a non-null Source, or the size lookup throws; it undoes the fit mode set in
		/// puActualSize_Click.
		/// </summary>
		private void DisplayActualSize()
		{
			this.scrollCoverArt.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
			this.scrollCoverArt.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
			this.imageCoverArt.Width = this.imageCoverArt.Source.Width;
			this.imageCoverArt.Height = this.imageCoverArt.Source.Height;
			this.imageCoverArt.Stretch = Stretch.None;
		}

		/// <summary>
		/// Picks what to show in a fixed order: blank everything when Clear is set, else decode
		/// NewImage as JPEG, else the file from OnNeedImageFile. A NewImage that fails to decode is
		/// skipped silently and the file is tried instead. OnLoad caching reads all pixels now, so
		/// the decoder holds no link to a stream that later edits replace.
		/// </summary>
		private void Display()
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(this._locker, ref lockTaken);
				if (this.Clear)
				{
					this.imageCoverArt.Source = null;
					foreach (System.Windows.Controls.Image _thumb in this._thumbs)
					{
						_thumb.Source = null;
					}
				}
				else
				{
					if (this.NewImage != null)
					{
						try
						{
							JpegBitmapDecoder jpegBitmapDecoder = new JpegBitmapDecoder(this.NewImage, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
							this.imageCoverArt.Source = jpegBitmapDecoder.Frames[0];
							foreach (System.Windows.Controls.Image _thumb1 in this._thumbs)
							{
								// Thumbs share the main image's frame instead of decoding their
								// own copy.
								_thumb1.Source = jpegBitmapDecoder.Frames[0];
							}
							// Returning inside the try still runs the finally that releases
							// _locker.
							return;
						}
						catch
						{
						}
					}
					try
					{
						System.IO.FileInfo fileInfo = null;
						this.NotifyOnNeedImageFile(ref fileInfo);
						// With no file supplied, the current sources are left as they are rather
						// than blanked, so a Restore with no file handler keeps showing the
						// previous picture.
						if (fileInfo == null || !fileInfo.ReallyExists())
						{
							return;
						}
						BitmapImage bitmapImage = new BitmapImage(new Uri(fileInfo.FullName));
						this.imageCoverArt.Source = bitmapImage;
						foreach (System.Windows.Controls.Image _thumb2 in this._thumbs)
						{
							_thumb2.Source = bitmapImage;
						}
					}
					catch
					{
					}
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(this._locker);
				}
			}
		}

		/// <summary>
		/// All four event accessors take EventLocker, and removing null drops every handler at once
		/// instead of doing nothing. An OnExportImage handler may set imageFile to an existing file
		/// to skip the save dialog; that file is then deleted and overwritten.
		/// </summary>
		public event CoverArtViewer.ExportImageDelegate OnExportImage
		{
			add
			{
				bool lockTaken = false;
				try
				{
					Monitor.Enter(this.EventLocker, ref lockTaken);
					this._onExportImage += value;
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(this.EventLocker);
					}
				}
			}
			remove
			{
				bool lockTaken = false;
				try
				{
					Monitor.Enter(this.EventLocker, ref lockTaken);
					if (value != null)
					{
						this._onExportImage -= value;
					}
					else
					{
						this._onExportImage = null;
					}
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(this.EventLocker);
					}
				}
			}
		}

		/// <summary>
		/// The handler returns the stored original and sets ownsStream; it starts true, meaning the
		/// viewer closes the stream after use. Trimming sets Position, so the stream has to be
		/// seekable. Having a handler also enables Restore.
		/// </summary>
		public event CoverArtViewer.NeedImageDelegateStream OnNeedImageStream
		{
			add
			{
				bool lockTaken = false;
				try
				{
					Monitor.Enter(this.EventLocker, ref lockTaken);
					this._onNeedImageStream += value;
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(this.EventLocker);
					}
				}
			}
			remove
			{
				bool lockTaken = false;
				try
				{
					Monitor.Enter(this.EventLocker, ref lockTaken);
					if (value != null)
					{
						this._onNeedImageStream -= value;
					}
					else
					{
						this._onNeedImageStream = null;
					}
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(this.EventLocker);
					}
				}
			}
		}

		/// <summary>
		/// Consulted only by Display, to find the file to show when there is no edited image.
		/// </summary>
		public event CoverArtViewer.NeedImageFileDelegate OnNeedImageFile
		{
			add
			{
				bool lockTaken = false;
				try
				{
					Monitor.Enter(this.EventLocker, ref lockTaken);
					this._onNeedImageFile += value;
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(this.EventLocker);
					}
				}
			}
			remove
			{
				bool lockTaken = false;
				try
				{
					Monitor.Enter(this.EventLocker, ref lockTaken);
					if (value != null)
					{
						this._onNeedImageFile -= value;
					}
					else
					{
						this._onNeedImageFile = null;
					}
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(this.EventLocker);
					}
				}
			}
		}

		/// <summary>
		/// The handler may set an existing file to skip the open dialog, or change the dialog
		/// before it is shown.
		/// </summary>
		public event CoverArtViewer.SelectImageDelegate OnSelectImage
		{
			add
			{
				bool lockTaken = false;
				try
				{
					Monitor.Enter(this.EventLocker, ref lockTaken);
					this._onSelectImage += value;
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(this.EventLocker);
					}
				}
			}
			remove
			{
				bool lockTaken = false;
				try
				{
					Monitor.Enter(this.EventLocker, ref lockTaken);
					if (value != null)
					{
						this._onSelectImage -= value;
					}
					else
					{
						this._onSelectImage = null;
					}
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(this.EventLocker);
					}
				}
			}
		}

		/// <summary>
		/// Example: on a fresh editable viewer with no edits, Restore is off; after a paste it
		/// turns on if an OnNeedImageStream handler is attached. After Clear, Actual Size, Trim
		/// Edges, Clear and Export are all disabled.
		/// </summary>
		private void popupArt_Opened(object sender, RoutedEventArgs e)
		{
			this.puActualSize.IsChecked = this.imageCoverArt.Stretch == Stretch.None;
			bool lockTaken = false;
			try
			{
				Monitor.Enter(this._locker, ref lockTaken);
				this.puActualSize.IsEnabled = !this.Clear;
				this.puSelect.IsEnabled = this.IsEditable;
				// Paste also needs an image on the clipboard at the moment the menu opens.
				this.puPaste.IsEnabled = (!this.IsEditable ? false : Clipboard.ContainsImage());
				this.puTrimEdges.IsEnabled = (!this.IsEditable ? false : !this.Clear);
				this.puClear.IsEnabled = (!this.IsEditable ? false : !this.Clear);
				// Restore needs something to undo (Clear set or an edit held) and a stream handler
				// attached.
				this.puRestore.IsEnabled = (!this.Clear && this.NewImage == null ? false : this._onNeedImageStream != null);
				this.puExport.IsEnabled = !this.Clear;
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(this._locker);
				}
			}
		}

		/// <summary>
		/// Lets outside code redraw after its file changes, and pushes the current image to thumbs
		/// added since the last draw.
		/// </summary>
		public void Refresh()
		{
			this.Display();
		}

		public void RemoveThumb(System.Windows.Controls.Image thumbImage)
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(this._locker, ref lockTaken);
				// Removes one matching entry; the removed control keeps the last source it was
				// given.
				this._thumbs.Remove(thumbImage);
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(this._locker);
				}
			}
		}

		/// <summary>
		/// Copies the delegate while holding EventLocker, then invokes it outside the lock, so a
		/// slow handler or one that touches the events never holds EventLocker. The other Notify
		/// methods follow the same pattern.
		/// </summary>
		protected virtual void NotifyOnExportImage(ref System.IO.FileInfo imageFile, SaveFileDialog saveDialog)
		{
			CoverArtViewer.ExportImageDelegate onExportImage;
			bool lockTaken = false;
			try
			{
				Monitor.Enter(this.EventLocker, ref lockTaken);
				onExportImage = this._onExportImage;
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(this.EventLocker);
				}
			}
			if (onExportImage != null)
			{
				onExportImage(ref imageFile, saveDialog);
			}
		}

		/// <summary>
		/// Called only from Display, which holds _locker, so the handler runs under that lock.
		/// </summary>
		protected virtual void NotifyOnNeedImageFile(ref System.IO.FileInfo imageFile)
		{
			CoverArtViewer.NeedImageFileDelegate onNeedImageFile;
			bool lockTaken = false;
			try
			{
				Monitor.Enter(this.EventLocker, ref lockTaken);
				onNeedImageFile = this._onNeedImageFile;
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(this.EventLocker);
				}
			}
			if (onNeedImageFile != null)
			{
				onNeedImageFile(ref imageFile);
			}
		}

		/// <summary>
		/// Called from export and trim while _locker is held; Restore does not call it.
		/// </summary>
		protected virtual void NotifyOnNeedImageStream(ref System.IO.Stream imageStream, ref bool ownsStream)
		{
			CoverArtViewer.NeedImageDelegateStream onNeedImageStream;
			bool lockTaken = false;
			try
			{
				Monitor.Enter(this.EventLocker, ref lockTaken);
				onNeedImageStream = this._onNeedImageStream;
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(this.EventLocker);
				}
			}
			if (onNeedImageStream != null)
			{
				onNeedImageStream(ref imageStream, ref ownsStream);
			}
		}

		protected virtual void NotifyOnSelectImage(ref System.IO.FileInfo imageFile, OpenFileDialog openDialog)
		{
			CoverArtViewer.SelectImageDelegate onSelectImage;
			bool lockTaken = false;
			try
			{
				Monitor.Enter(this.EventLocker, ref lockTaken);
				onSelectImage = this._onSelectImage;
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(this.EventLocker);
				}
			}
			if (onSelectImage != null)
			{
				onSelectImage(ref imageFile, openDialog);
			}
		}

		/// <summary>
		/// IsCheckable flips IsChecked before Click fires, so the new state is read here. Unchecked
		/// fits the image to the panel's size at click time: a 1200×1200 cover in a 300×400 panel
		/// gets a 300×400 box, and Uniform draws it at 300×300.
		/// </summary>
		private void puActualSize_Click(object sender, RoutedEventArgs e)
		{
			if (this.puActualSize.IsChecked)
			{
				this.DisplayActualSize();
				return;
			}
			this.scrollCoverArt.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
			this.scrollCoverArt.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
			this.imageCoverArt.Width = base.ActualWidth;
			this.imageCoverArt.Height = base.ActualHeight;
			this.imageCoverArt.Stretch = System.Windows.Media.Stretch.Uniform;
		}

		/// <summary>
		/// Drops any edit and blanks the main image and all thumbs; Restore brings the original
		/// back.
		/// </summary>
		private void puClear_Click(object sender, RoutedEventArgs e)
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(this._locker, ref lockTaken);
				this.NewImage = null;
				this.Clear = true;
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(this._locker);
				}
			}
			this.Display();
		}

		/// <summary>
		/// A handler may choose the target file; otherwise the save dialog is shown, and cancelling
		/// it ends here with nothing written.
		/// </summary>
		private void puExportSaveAs_Click(object sender, RoutedEventArgs e)
		{
			object locker = null;
			if (this.Clear)
			{
				return;
			}
			try
			{
				System.IO.FileInfo fileInfo = null;
				SaveFileDialog saveFileDialog = new SaveFileDialog()
				{
					AddExtension = true,
					CheckPathExists = true,
					DefaultExt = ".jpg",
					FileName = "CoverArt",
					Filter = "JPeg Image|*.jpg",
					OverwritePrompt = true,
					Title = "Export Cover Art as JPeg"
				};
				this.NotifyOnExportImage(ref fileInfo, saveFileDialog);
				bool? dialogResult = null;
				if (fileInfo == null || !fileInfo.ReallyExists())
				{
					dialogResult = saveFileDialog.ShowDialog();
					if ((dialogResult.HasValue ? dialogResult.GetValueOrDefault() : false))
					{
						fileInfo = new System.IO.FileInfo(saveFileDialog.FileName);
					}
				}
				if (fileInfo == null)
				{
					return;
				}
				// Removes the existing target first; when the dialog was used, OverwritePrompt has
				// already asked the user.
				if (fileInfo.Exists)
				{
					fileInfo.Delete();
				}
				bool lockTaken = false;
				try
				{
					Monitor.Enter(locker = this._locker, ref lockTaken);
					// An edited image is written as its stored bytes; otherwise the original
					// stream is copied byte for byte, in whatever format the handler's stream
					// holds.
					if (this.NewImage != null)
					{
						using (FileStream fileStream = new FileStream(fileInfo.FullName, System.IO.FileMode.Create, System.IO.FileAccess.Write))
						{
							this.NewImage.CopyTo(fileStream);
						}
					}
					else
					{
						Stream stream = null;
						// Starts true so the stream is closed after copying unless the handler
						// sets ownsStream to false.
						bool ownsStream = true;
						this.NotifyOnNeedImageStream(ref stream, ref ownsStream);
						if (stream == null)
						{
							return;
						}
						using (FileStream fileStream1 = new FileStream(fileInfo.FullName, System.IO.FileMode.Create, System.IO.FileAccess.Write))
						{
							stream.CopyTo(fileStream1);
						}
						if (ownsStream)
						{
							stream.Close();
						}
					}
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(locker);
					}
				}
			}
			catch (Exception exception)
			{
				// Exceptions thrown by handlers land here as well and are reported the same way.
				if (!this.IsSilent)
				{
					System.Windows.MessageBox.Show(string.Concat("Unable to save cover art.\n(", exception.Message, ")"), "File Error", MessageBoxButton.OK, MessageBoxImage.Hand);
				}
			}
		}

		private void puExportToClipboard_Click(object sender, RoutedEventArgs e)
		{
			object locker = null;
			if (this.Clear)
			{
				return;
			}
			try
			{
				bool lockTaken = false;
				try
				{
					Monitor.Enter(locker = this._locker, ref lockTaken);
					// The edited bytes are decoded as JPEG and the first frame is handed to
					// SetClipboardHelper.
					if (this.NewImage != null)
					{
						JpegBitmapDecoder jpegBitmapDecoder = new JpegBitmapDecoder(this.NewImage, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
						(new SetClipboardHelper(jpegBitmapDecoder.Frames[0])).Execute();
					}
					else
					{
						Stream stream = null;
						bool ownsStream = true;
						this.NotifyOnNeedImageStream(ref stream, ref ownsStream);
						if (stream == null)
						{
							return;
						}
						// The original is buffered in memory first and rewound, so the decoder
						// reads from position 0; copying starts at wherever the handler's stream
						// currently is.
						using (MemoryStream memoryStream = new MemoryStream())
						{
							stream.CopyTo(memoryStream);
							memoryStream.Position = (long)0;
							JpegBitmapDecoder jpegBitmapDecoder1 = new JpegBitmapDecoder(memoryStream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
							(new SetClipboardHelper(jpegBitmapDecoder1.Frames[0])).Execute();
						}
						if (ownsStream)
						{
							stream.Close();
						}
					}
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(locker);
					}
				}
			}
			catch (Exception exception)
			{
				if (!this.IsSilent)
				{
					System.Windows.MessageBox.Show(string.Concat("Unable to copy image to the clipboard.\n(", exception.Message, ")"), "Clipboard Error", MessageBoxButton.OK, MessageBoxImage.Hand);
				}
			}
		}

		/// <summary>
		/// The clipboard bitmap is re-encoded as JPEG at quality 100, so a pasted edit is always
		/// JPEG whatever the clipboard held.
		/// </summary>
		private void puPaste_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (Clipboard.ContainsImage())
				{
					using (MemoryStream memoryStream = new MemoryStream())
					{
						JpegBitmapEncoder jpegBitmapEncoder = new JpegBitmapEncoder()
						{
							QualityLevel = 100
						};
						jpegBitmapEncoder.Frames.Add(BitmapFrame.Create(Clipboard.GetImage()));
						object locker = default(object);
						bool lockTaken = false;
						try
						{
							Monitor.Enter(locker = this._locker, ref lockTaken);
							this.Clear = false;
							// Assigning a fresh stream and then saving through the getter writes
							// from position 0.
							this.NewImage = new MemoryStream();
							jpegBitmapEncoder.Save(this.NewImage);
						}
						finally
						{
							if (lockTaken)
							{
								Monitor.Exit(locker);
							}
						}
					}
					// The view returns to natural size after each new image.
					this.Display();
					this.DisplayActualSize();
				}
			}
			catch (Exception exception)
			{
				if (!this.IsSilent)
				{
					System.Windows.MessageBox.Show(string.Concat("Unable to read image from the clipboard.\n(", exception.Message, ")"), "Clipboard Error", MessageBoxButton.OK, MessageBoxImage.Hand);
				}
			}
		}

		/// <summary>
		/// Discards the edit for good; Display then falls back to the file from OnNeedImageFile.
		/// </summary>
		private void puRestore_Click(object sender, RoutedEventArgs e)
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(this._locker, ref lockTaken);
				this.NewImage = null;
				this.Clear = false;
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(this._locker);
				}
			}
			this.Display();
		}

		private void puSelect_Click(object sender, RoutedEventArgs e)
		{
			object locker = null;
			try
			{
				System.IO.FileInfo fileInfo = null;
				OpenFileDialog openFileDialog = new OpenFileDialog()
				{
					CheckFileExists = true,
					Filter = "Image |*.jpg;*.jpeg;*.png;*.bmp",
					Title = "Select Cover Art"
				};
				this.NotifyOnSelectImage(ref fileInfo, openFileDialog);
				bool? dialogResult = null;
				// The dialog opens only if the handler gave no file or a file that does not exist;
				// cancelling it leaves fileInfo null and ends here.
				if (fileInfo == null || !fileInfo.ReallyExists())
				{
					dialogResult = openFileDialog.ShowDialog();
					if ((dialogResult.HasValue ? dialogResult.GetValueOrDefault() : false))
					{
						fileInfo = new System.IO.FileInfo(openFileDialog.FileName);
					}
				}
				if (fileInfo == null || !fileInfo.ReallyExists())
				{
					return;
				}
				// A JPEG file is copied byte for byte; any other image is re-encoded as JPEG, since
				// Display decodes NewImage as JPEG.
				using (System.IO.FileStream fileStream1 = new System.IO.FileStream(fileInfo.FullName, FileMode.Open, FileAccess.Read))
				{
					bool lockTaken = false;
					try
					{
						Monitor.Enter(locker = this._locker, ref lockTaken);
						this.Clear = false;
						this.NewImage = new MemoryStream();
						if (fileInfo.Extension.Equals(".jpg", StringComparison.OrdinalIgnoreCase) || fileInfo.Extension.Equals(".jpeg", StringComparison.OrdinalIgnoreCase))
						{
							fileStream1.CopyTo(this.NewImage);
						}
						else
						{
							ImageTool.WriteJpeg(this.NewImage, new System.Drawing.Bitmap(fileStream1), 100L);
						}
					}
					finally
					{
						if (lockTaken)
						{
							Monitor.Exit(locker);
						}
					}
				}
				this.Display();
				this.DisplayActualSize();
			}
			catch (Exception exception)
			{
				if (!this.IsSilent)
				{
					System.Windows.MessageBox.Show(string.Concat("Unable to read image from the file.\n(", exception.Message, ")"), "File Error", MessageBoxButton.OK, MessageBoxImage.Hand);
				}
			}
		}

		private void puTrimEdgesBlack_Click(object sender, RoutedEventArgs e)
		{
			this.TrimEdges(System.Windows.Media.Colors.Black);
			// Handled, so the click does not bubble to Trim Edges, whose handler trims white.
			e.Handled = true;
		}

		private void puTrimEdgesWhite_Click(object sender, RoutedEventArgs e)
		{
			this.TrimEdges(System.Windows.Media.Colors.White);
			e.Handled = true;
		}

		/// <summary>
		/// Both branches load a System.Drawing.Bitmap, pass it to the ImageTool trim matching the
		/// color, and store the result as a quality-100 JPEG in a fresh NewImage. A color other
		/// than black or white leaves image null, so nothing changes. With no edit held, the
		/// original from OnNeedImageStream is trimmed.
		/// </summary>
		private void TrimEdges(Color color)
		{
			if (this.Clear)
			{
				return;
			}
			bool lockTaken = false;
			try
			{
				Monitor.Enter(this._locker, ref lockTaken);
				if (this.NewImage != null)
				{
					System.Drawing.Image image = null;
					if (color.Equals(System.Windows.Media.Colors.Black))
					{
						image = ImageTool.TrimBlackEdges(new System.Drawing.Bitmap(this.NewImage));
					}
					if (color.Equals(System.Windows.Media.Colors.White))
					{
						image = ImageTool.TrimWhiteEdges(new System.Drawing.Bitmap(this.NewImage));
					}
					if (image == null)
					{
						return;
					}
					this.NewImage = new MemoryStream();
					ImageTool.WriteJpeg(this.NewImage, image, 100L);
				}
				else
				{
					Stream stream = null;
					bool ownsStream = true;
					this.NotifyOnNeedImageStream(ref stream, ref ownsStream);
					if (stream == null)
					{
						return;
					}
					System.Drawing.Image image1 = null;
					try
					{
						// Rewound because the handler's stream may not be at its start.
						stream.Position = (long)0;
						if (color.Equals(System.Windows.Media.Colors.Black))
						{
							image1 = ImageTool.TrimBlackEdges(new System.Drawing.Bitmap(stream));
						}
						if (color.Equals(System.Windows.Media.Colors.White))
						{
							image1 = ImageTool.TrimWhiteEdges(new System.Drawing.Bitmap(stream));
						}
						if (image1 == null)
						{
							return;
						}
						this.NewImage = new MemoryStream();
						ImageTool.WriteJpeg(this.NewImage, image1, 100L);
					}
					finally
					{
						// The owned stream is closed even when it fails to decode or trim.
						if (ownsStream)
						{
							stream.Close();
						}
					}
				}
			}
			catch (Exception exception)
			{
				if (!this.IsSilent)
				{
					System.Windows.MessageBox.Show(string.Concat("Unable to trim the image.\n(", exception.Message, ")"), "Image Error", MessageBoxButton.OK, MessageBoxImage.Hand);
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(this._locker);
				}
			}
			// Redraws after the new state is committed and the lock is released.
			this.Display();
		}

		/// <summary>
		/// All four handler types take ref parameters so a handler can write its answer back into
		/// the caller's local.
		/// </summary>
		public delegate void ExportImageDelegate(ref System.IO.FileInfo imageFile, SaveFileDialog saveDialog);

		public delegate void NeedImageDelegateStream(ref System.IO.Stream imageStream, ref bool ownsStream);

		public delegate void NeedImageFileDelegate(ref System.IO.FileInfo imageFile);

		public delegate void SelectImageDelegate(ref System.IO.FileInfo imageFile, OpenFileDialog openDialog);
	}
}
