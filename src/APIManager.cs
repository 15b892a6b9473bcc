using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

/// <summary>
/// Sends the launcher's HTTP requests. An error status or a failed request reaches the error
/// callback; every callback runs on the main thread through UnityMainThreadDispatcher.
/// </summary>
public class APIManager : Singleton<APIManager>, IPersistentSingleton
{
    private static readonly HttpClient Client = new HttpClient();

    public void PostRequest(string requestName, string json, Dictionary<string, string> headers,
        Action<string> onSuccess, Action<string> onError)
    {
        var request = new HttpRequestMessage(HttpMethod.Post, Singleton<APIConfig>.Instance.GetUrl(requestName))
        {
            Content = new StringContent(json, Encoding.UTF8, "application/json")
        };
        Send(request, headers, response => response.Content.ReadAsStringAsync(), onSuccess, onError);
    }

    /// <summary>
    /// requestNameOrUrl is a request named in APIConfig or a whole URL.
    /// </summary>
    public void GetRequest(string requestNameOrUrl, Dictionary<string, string> headers,
        Action<byte[]> onSuccess, Action<string> onError)
    {
        var request = new HttpRequestMessage(HttpMethod.Get, Singleton<APIConfig>.Instance.GetUrl(requestNameOrUrl));
        Send(request, headers, response => response.Content.ReadAsByteArrayAsync(), onSuccess, onError);
    }

    /// <summary>
    /// Asks for the Content-Length of a file with HEAD; nothing is called when that fails.
    /// </summary>
    public void GetFileSize(string url, Action<long> onSize)
    {
        Send(new HttpRequestMessage(HttpMethod.Head, url), null,
            response => Task.FromResult(response.Content.Headers.ContentLength ?? 0), onSize, null);
    }

    private void Send<T>(HttpRequestMessage request, Dictionary<string, string> headers,
        Func<HttpResponseMessage, Task<T>> read, Action<T> onSuccess, Action<string> onError)
    {
        foreach (var header in headers ?? new Dictionary<string, string>())
        {
            // Content headers travel with the body, which a GET does not have.
            if (!header.Key.StartsWith("Content-"))
            {
                request.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
        }

        var dispatcher = UnityMainThreadDispatcher.Instance();
        Task.Run(async () =>
        {
            try
            {
                using var response = await Client.SendAsync(request);
                if (!response.IsSuccessStatusCode)
                {
                    throw new HttpRequestException((int)response.StatusCode + " " + response.ReasonPhrase);
                }
                T result = await read(response);
                dispatcher.Enqueue(() => onSuccess?.Invoke(result));
            }
            catch (Exception e)
            {
                dispatcher.Enqueue(() => onError?.Invoke(e.Message));
            }
        });
    }
}
