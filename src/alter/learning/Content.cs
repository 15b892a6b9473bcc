using System;
using System.Collections.Generic;

namespace alter.learning
{
    /// <summary>
    /// One game of the catalogue that the "downloadGameData" request returns, with its state on this
    /// machine.
    /// </summary>
    [Serializable]
    public class Content
    {
        public string gameNumber;
        public string GameName;
        public string Description;
        public string Category;
        public string ImageIcon;
        public List<string> ImageURL = new List<string>();
        public string MACDownloadUrl;

        public bool IsSelected;
        public bool IsDownloaded;
        public bool IsDownloading;
        public bool IsUpdateAvailable;
        /// <summary>Share of the download received, from 0 to 1.</summary>
        public float DownloadPrecent;
        /// <summary>Size of the download in bytes.</summary>
        public long downloadSize;
        public string LatestVersion;
        public string DownloadedVersion;
        public string gameFolder;
    }
}
