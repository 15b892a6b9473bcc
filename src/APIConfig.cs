using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The web server's address and the paths of its requests, loaded from apiconfig.json beside the
/// build.
/// </summary>
public class APIConfig : Singleton<APIConfig>, IPersistentSingleton
{
    public string ServerUrl;
    public Dictionary<string, string> Requests = new Dictionary<string, string>();

    public bool IsLoaded { get; private set; }

    protected override void Awake()
    {
        base.Awake();
        JsonConvert.PopulateObject(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "apiconfig.json")), this);
        IsLoaded = true;
    }

    /// <summary>
    /// The URL of a named request; anything else is taken as a whole URL.
    /// </summary>
    public string GetUrl(string nameOrUrl)
    {
        return Requests.TryGetValue(nameOrUrl, out var path) ? ServerUrl + path : nameOrUrl;
    }
}
