// Stand-in for Unity's modules that the scripts call: UI (Image, Button, Text), Events, Video,
// Networking (real fetches through HttpClient), Analytics and SceneManagement. Written from the callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }
        public void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke() { foreach (var call in listeners.ToList()) call(); }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
    }

    public class Text : Behaviour
    {
        public string text;
    }

    public class Button : Behaviour
    {
        public Events.UnityEvent onClick = new Events.UnityEvent();
    }
}

namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip, Url }

    public class VideoPlayer : Behaviour
    {
        public VideoSource source;
        public string url;

        /// <summary>
        /// Only prints the url. Nothing is decoded or played, unlike Unity's VideoPlayer.
        /// </summary>
        public void Play() { Console.WriteLine("VideoPlayer.Play " + url); }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data = new byte[0];
        public string text { get { return Encoding.UTF8.GetString(data); } }
    }

    /// <summary>Fetches for real (http(s), and file:// from disk), blocking, when sent; a status of 400 or more is an HTTP error.</summary>
    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        string url;
        public bool isNetworkError, isHttpError, isDone;
        public string error;
        public DownloadHandler downloadHandler = new DownloadHandler();

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest { url = uri }; }

        public AsyncOperation SendWebRequest()
        {
            try
            {
                var uri = new Uri(url);
                if (uri.IsFile) downloadHandler.data = File.ReadAllBytes(uri.LocalPath);
                else
                {
                    var response = client.GetAsync(uri).Result;
                    isHttpError = (int)response.StatusCode >= 400;
                    if (isHttpError) error = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
                    downloadHandler.data = response.Content.ReadAsByteArrayAsync().Result;
                }
            }
            catch (Exception e)
            {
                isNetworkError = true;
                error = e.GetBaseException().Message;
            }
            isDone = true;
            return new AsyncOperation { isDone = true };
        }

        /// <summary>
        /// Frees nothing, unlike Unity's Dispose, which releases the request's native resources.
        /// </summary>
        public void Dispose() { }
    }
}

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            // Only prints the event. Nothing is sent to a service, and no AnalyticsResult comes
            // back, though Unity's CustomEvent returns one.
            Console.WriteLine("Analytics " + customEventName + " " + string.Join(" ", eventData.Select(p => p.Key + "=" + p.Value)));
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Loads build list entry sceneBuildIndex at the end of the frame.</summary>
        public static void LoadScene(int sceneBuildIndex) { Engine.pendingScene = sceneBuildIndex; }
    }
}
