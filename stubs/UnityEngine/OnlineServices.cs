// Stand-in for the Unity engine's services: Analytics (logs each event), the Unity Ads service (ready once
// initialized; a shown ad is watched to the end), the Social API (passed on to the active platform), and
// WWW / WWWForm (a real HTTP GET through the machine's proxy setting).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName) => CustomEvent(customEventName, null);

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            string data = eventData == null ? "" : " " + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value));
            Debug.Log("analytics: " + customEventName + data);
            // Always returns Ok and only logs the event; Unity's Analytics can also return other
            // results, for example when the service is not initialized or is disabled.
            return AnalyticsResult.Ok;
        }
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    /// <summary>Ads service stand-in; UNITY_ADS_NOFILL=1 means no ad is ever ready.</summary>
    public static class Advertisement
    {
        public static bool isInitialized { get; private set; }

        static bool NoFill => Environment.GetEnvironmentVariable("UNITY_ADS_NOFILL") == "1";

        public static void Initialize(string gameId)
        {
            isInitialized = true;
            Debug.Log("ads: Unity Ads initialized for " + gameId);
        }

        public static bool IsReady() => IsReady("video");
        /// <summary>
        /// The placement id is ignored, so every placement is ready together; the Unity Ads service
        /// tracks readiness for each placement on its own.
        /// </summary>
        public static bool IsReady(string placementId) => isInitialized && !NoFill;

        public static void Show() => Show("video", null);

        public static void Show(string placementId, ShowOptions options)
        {
            Debug.Log("ads: Unity ad '" + placementId + "' shown");
            // Reports Finished at once, even when IsReady would be false; the Unity Ads service
            // shows a real ad first and can report Skipped or Failed.
            options?.resultCallback?.Invoke(ShowResult.Finished);
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface IScore
    {
        string userID { get; }
        long value { get; }
        string formattedValue { get; }
    }

    public interface ILocalUser
    {
        bool authenticated { get; }
        string id { get; }
        string userName { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
    public class GameCenterPlatform { }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    public static class Social
    {
        class NoUser : ILocalUser
        {
            public bool authenticated => false;
            public string id => "0";
            public string userName => "";
            public void Authenticate(Action<bool> callback) => callback(false);
        }

        static readonly ILocalUser nobody = new NoUser();

        public static ISocialPlatform Active { get; set; }
        public static ILocalUser localUser => Active?.localUser ?? nobody;

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (Active == null) callback(false);
            else Active.ReportScore(score, board, callback);
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (Active == null) callback(false);
            else Active.ReportProgress(achievementID, progress, callback);
        }
    }

    public class WWWForm
    {
        readonly MemoryStream body = new MemoryStream();

        void Part(string header, byte[] content)
        {
            // Parts are separated by the fixed boundary "form" and no closing boundary is written.
            // Unity's WWWForm generates its own boundary and ends the multipart body.
            byte[] h = Encoding.UTF8.GetBytes("--form\r\n" + header + "\r\n\r\n");
            body.Write(h, 0, h.Length);
            body.Write(content, 0, content.Length);
            body.Write(Encoding.UTF8.GetBytes("\r\n"), 0, 2);
        }

        public void AddField(string fieldName, string value) =>
            Part("Content-Disposition: form-data; name=\"" + fieldName + "\"", Encoding.UTF8.GetBytes(value));

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType) =>
            Part("Content-Disposition: form-data; name=\"" + fieldName + "\"; filename=\"" + fileName + "\"\r\nContent-Type: " + mimeType, contents);

        public byte[] data => body.ToArray();
    }

    /// <summary>A real HTTP GET; the machine's proxy setting (HTTP_PROXY) applies.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly Task task;

        public string url { get; }
        public string error { get; private set; }
        public string text { get; private set; } = "";
        public bool isDone => task.IsCompleted;
        /// <summary>Simulated frames run faster than the network, so a waiting coroutine blocks until the answer.</summary>
        public override bool keepWaiting => !task.Wait(TimeSpan.FromSeconds(15));

        public WWW(string url)
        {
            this.url = url;
            task = Fetch();
        }

        async Task Fetch()
        {
            try
            {
                using (HttpResponseMessage response = await client.GetAsync(url).ConfigureAwait(false))
                {
                    text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        /// <summary>The response is already released when it is read; nothing native is held here.</summary>
        public void Dispose() { }
    }
}
