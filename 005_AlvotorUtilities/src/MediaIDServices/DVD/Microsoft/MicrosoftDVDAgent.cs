using System;
using System.ComponentModel;
using System.Drawing;
//
namespace Alvotor.Utilities.MediaIDServices.DVD.Microsoft
{
  /// <summary>
  /// A thread class for getting DVD metadata and cover art.
  /// </summary>
  public class MicrosoftDVDAgent
  {
    #region Private Variables
    /// <summary>
    /// Connection timeout.
    /// </summary>
    private int _connectTimeout;
    /// <summary>
    /// Read timeout.
    /// </summary>
    private int _readTimeout;
    /// <summary>
    /// Local worker.
    /// </summary>
    protected BackgroundWorker _worker = new BackgroundWorker();
    #endregion
    #region Properties
    /// <summary>
    /// Connection timeout.
    /// </summary>
    public int ConnectTimeout
    {
      get { return _connectTimeout; }
      set { _connectTimeout = value; }
    }
    /// <summary>
    /// Read timeout.
    /// </summary>
    public int ReadTimeout
    {
      get { return _readTimeout; }
      set { _readTimeout = value; }
    }
    /// <summary>
    /// Event locker.
    /// </summary>
    protected object EventLocker
    {
      get
      {
        if (_eventLocker == null)
        {
          _eventLocker = new object();
        }
        return _eventLocker;
      }
    }
    #endregion
    #region Entities
    /// <summary>
    /// A delegate that handles when a metadata lookup has complete.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="disc"></param>
    /// <param name="image"></param>
    /// <param name="cancelled"></param>
    /// <param name="error"></param>
    public delegate void CompleteDelegate(object sender, MicrosoftDVDDisc disc, Image image, bool cancelled, Exception error);
    /// <summary>
    /// A container for the lookup results.
    /// </summary>
    private class Result
    {
      /// <summary>
      /// The look up result
      /// </summary>
      private MicrosoftDVDDisc _disc;
      /// <summary>
      /// Album cover art, maybe.
      /// </summary>
      private Image _image;
      /// <summary>
      /// The fetched disc.
      /// </summary>
      public MicrosoftDVDDisc Disc
      {
        get { return _disc; }
        private set { _disc = value; }
      }
      /// <summary>
      /// The fetched image.
      /// </summary>
      public Image Image
      {
        get { return _image; }
        private set { _image = value; }
      }
      /// <summary>
      /// Creates a new instance.
      /// </summary>
      /// <param name="disc"></param>
      /// <param name="image"></param>
      public Result(MicrosoftDVDDisc disc, Image image)
      {
        Disc  = disc;
        Image = image;
      }
    }
    #endregion
    #region Events
    /// <summary>
    /// Holds private instance of event.
    /// </summary>
    protected CompleteDelegate _onComplete;
    /// <summary>
    /// Local event locker.
    /// </summary>
    private object _eventLocker = new object();
    /// <summary>
    /// Instance event.
    /// </summary>
    public event CompleteDelegate OnComplete
    {
      add
      {
        // Make sure we are threadsafe by locking
        lock (EventLocker)
        {
          _onComplete += value;
        }
      }
      remove
      {
        // Make sure we are threadsafe by locking
        lock (EventLocker)
        {
          // Ensure is non-null
          if (value == null)
            _onComplete = null;
          else
            _onComplete -= value;
        }
      }
    }
    /// <summary>
    /// Raises thr OnComplete Event.
    /// </summary>
    /// <param name="disc"></param>
    /// <param name="image"></param>
    /// <param name="cancelled"></param>
    /// <param name="error"></param>
    protected virtual void NotifyOnComplete(MicrosoftDVDDisc disc, Image image, Boolean cancelled, Exception error)
    {
      // Make sure we are threadsafe by locking
      CompleteDelegate localCopy;
      lock (EventLocker)
      {
        localCopy = _onComplete;
      }
      if (localCopy != null)
      {
        localCopy(this, disc, image, cancelled, error);
      }
    }
    #endregion
    #region Constructors/Destructors
    /// <summary>
    /// Creates a new instance.
    /// </summary>
    public MicrosoftDVDAgent()
      : base()
    {
      _worker.DoWork += new DoWorkEventHandler(_worker_DoWork);
      _worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_worker_RunWorkerCompleted);
      _worker.WorkerSupportsCancellation = true;
    }
    #endregion
    #region Methods
    /// <summary>
    /// Cancels any command if busy.
    /// </summary>
    public void Cancel()
    {
      _worker.CancelAsync();
    }
    /// <summary>
    /// Performs a fetch on a thread.
    /// </summary>
    /// <param name="discID"></param>
    /// <exception cref="System.Exception">Already working.</exception>
    public void Fetch(String discID)
    {
      if (_worker.IsBusy)
      {
        throw new Exception("Already working!");
      }
      // Launch
      _worker.RunWorkerAsync(discID);
    }
    #endregion
    #region Worker Events
    /// <summary>
    /// Forces the work off on the thread.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void _worker_DoWork(object sender, DoWorkEventArgs e)
    {
      String argument = e.Argument as String;
      if (argument == null)
      {
        return;
      }
      if (String.IsNullOrEmpty(argument))
      {
        return;
      }
      e.Result   = null;
      MicrosoftDVDDisc disc = MicrosoftDVDTool.FetchDisc(argument, ConnectTimeout, ReadTimeout);
      if (_worker.CancellationPending)
      {
        e.Cancel = true;
        return;
      }
      Image image = null;
      if (disc != null)
      {
        image = MicrosoftDVDTool.FetchArt(disc.ArtLocation, ConnectTimeout, ReadTimeout);
      }
      e.Result   = new Result(disc, image);
    }
    /// <summary>
    /// All done.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void _worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
      // Return any results
      Result result = null;
      try
      {
        result = (Result)e.Result;
      }
      catch
      {
      }
      if (result == null)
      {
        NotifyOnComplete(null, null, e.Cancelled, e.Error);
        return;
      }
      NotifyOnComplete(result.Disc, result.Image, e.Cancelled, e.Error);
    }
    #endregion
  }
}
