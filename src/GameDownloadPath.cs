using System;
using System.Collections.Generic;

/// <summary>
/// Where each game is installed, as kept in gameDownloadPaths.json.
/// </summary>
[Serializable]
public class GameDownloadPathList
{
    public List<GameDownloadPath> Paths = new List<GameDownloadPath>();
}

[Serializable]
public class GameDownloadPath
{
    public string GameNumber;
    public string DownloadPath;
}
