using System;
using System.Collections.Generic;

namespace alter.learning
{
    /// <summary>
    /// A user's pick of one game, as kept in "&lt;user&gt;_localContentData.json".
    /// </summary>
    [Serializable]
    public class LocalContentData
    {
        public string GameNumber;
        public bool IsSelected;
    }

    [Serializable]
    public class LocalContentDataList
    {
        public List<LocalContentData> LocalContents = new List<LocalContentData>();
    }
}
