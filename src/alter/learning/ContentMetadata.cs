/*
 * Holds the deserialized content catalog: the game list, the Swevensville entries and the launcher
 * item. It also sorts the lists and nests an enum of item controller parts and a struct of three
 * game file strings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace alter.learning
{
    [Serializable]
    public class ContentMetadata
    {
        public List<Content> AlterGames;
        public List<Swevensville> Swevensville;
        public Content Launcher;
        /// <summary>
        /// Replaces both lists with newly sorted copies. Games are sorted by GameName, ascending
        /// unless desc is true. Swevensville is always sorted by downloadSize, largest first,
        /// whatever desc is. LINQ throws if either list is null.
        /// </summary>
        public void SortGamesByName(bool desc = false)
        {
            AlterGames = desc ? AlterGames.OrderByDescending(game => game.GameName).ToList() : AlterGames.OrderBy(game => game.GameName).ToList();
            Swevensville = Swevensville.OrderByDescending(entry => entry.downloadSize).ToList();
        }

        public enum ItemControllerComponents
        {
            Image,
            Text,
            Description,
            IconImage,
            CategoryContainer,
            CategoryContainerImage,
            CategoryContainerText,
            DownloadButton,
            DownloadIcon,
            DownloadText,
            DownloadSizeText,
            SelectButton,
            SelectIcon,
            SelectText,
            BackButton,
            BackIcon,
            BackText,
            AvoidSelection,
            DownloadProgress,
            DownloadBar
        }

        [Serializable]
        public struct GameFiles
        {
            public string GameFile;
            public string GameFileName;
            public string GameExecutable;
        }
    }
}
