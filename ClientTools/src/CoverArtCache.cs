using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

using Alvotor.Logging;

using EltaTo.DRADEREX.ClientTools.Agent;
using EltaTo.DRADEREX.ClientTools.Service;
using EltaTo.Storage;

namespace EltaTo.DRADEREX.ClientTools
{
    /// <summary>
    /// Cover art fetched from media servers, kept in a folder per server (&lt;cache&gt;/&lt;ip&gt;_&lt;port&gt;/) as
    /// &lt;md5&gt;_&lt;height&gt;x&lt;width&gt;.jpg; 0x0 is the art as stored (its bytes unchanged, so not always a
    /// JPEG), any other size the art scaled by the server. Art is named by its MD5 whatever its kind.
    /// </summary>
    public class CoverArtCache
    {
        public delegate void CoverArtAvailableDelegate(object sender, string md5, MediaKind kind, int height, int width, FileInfo location);

        private readonly object _eventLocker = new object();
        private readonly HashSet<string> _fetching = new HashSet<string>();
        private readonly DirectoryInfo _folder;
        private CoverArtAvailableDelegate _onCoverArtAvailable = null;
        private LogMessageSource _logSource = new LogMessageSource("DRADEREX/ClientTools", "CoverArtCache");

        public CoverArtCache(DirectoryInfo cacheFolder)
        {
            _folder = cacheFolder;
        }

        /// <summary>Raised on the fetching thread when art asked for by GetFileInfo has arrived in the cache.</summary>
        public event CoverArtAvailableDelegate OnCoverArtAvailable
        {
            add { lock (_eventLocker) { _onCoverArtAvailable += value; } }
            remove { lock (_eventLocker) { if (value == null) { _onCoverArtAvailable = null; } else { _onCoverArtAvailable -= value; } } }
        }

        /// <summary>
        /// The cached art of that size, or null. A missing one is fetched in the background (once, however
        /// often it is asked for), and OnCoverArtAvailable tells when it is there.
        /// </summary>
        public FileInfo GetFileInfo(DRADEREXServerAddress serverAddress, string md5, MediaKind kind, int height, int width)
        {
            if (serverAddress == null || string.IsNullOrEmpty(md5)) { return null; }
            string folder = Path.Combine(_folder.FullName, serverAddress.IPAddress.Replace(':', '-') + "_" + serverAddress.Port);
            FileInfo file = new FileInfo(Path.Combine(folder, md5 + "_" + height + "x" + width + ".jpg"));
            if (file.Exists) { return file; }
            lock (_fetching)
            {
                if (!_fetching.Add(file.FullName)) { return null; }
            }
            ThreadPool.QueueUserWorkItem(delegate { Fetch(serverAddress, md5, kind, height, width, file); });
            return null;
        }

        private void Fetch(DRADEREXServerAddress serverAddress, string md5, MediaKind kind, int height, int width, FileInfo file)
        {
            try
            {
                byte[] art = AgentBase.Call<IStorageContract, byte[]>(serverAddress.SvcEP_Storage(), s => s.GetCoverArt(serverAddress.Credentials(), md5, kind, height, width), null);
                file.Directory.Create();
                File.WriteAllBytes(file.FullName + ".part", art);
                File.Move(file.FullName + ".part", file.FullName);
                file.Refresh();
            }
            catch (Exception e)
            {
                Logger.GetInstance().Log(new LogMessage(_logSource, "Unable to fetch cover art " + file.Name + " (" + e.Message + ")", LogLevel.Warn));
                return;
            }
            finally
            {
                lock (_fetching) { _fetching.Remove(file.FullName); }
            }
            CoverArtAvailableDelegate handler;
            lock (_eventLocker) { handler = _onCoverArtAvailable; }
            if (handler != null) { handler(this, md5, kind, height, width, file); }
        }

        /// <summary>
        /// Writes every cached thumbnail (57x40, the size the lists show) into target as &lt;md5&gt;_57x40.jpg,
        /// the files the HTML export links to. Art is named by its MD5 alone, so kind picks none out.
        /// </summary>
        public void Export(MediaKind kind, DirectoryInfo target)
        {
            target.Create();
            foreach (FileInfo file in _folder.GetFiles("*_57x40.jpg", SearchOption.AllDirectories))
            {
                file.CopyTo(Path.Combine(target.FullName, file.Name), true);
            }
        }
    }
}
