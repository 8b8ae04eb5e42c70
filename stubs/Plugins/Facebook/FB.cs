// Stand-in for the Facebook SDK for Unity (Facebook.Unity): init, login as the account named by the
// FB_ACCOUNT environment variable (unset or empty: the login is cancelled), logout, the user's name and a
// blank picture through FB.API, link sharing and file posting (both succeed and log what was shared).
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET,
        POST
    }

    public interface IResult
    {
        IDictionary<string, object> ResultDictionary { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IGraphResult : IResult
    {
        Texture2D Texture { get; }
    }

    public interface IShareResult : IResult
    {
    }

    class Result : ILoginResult, IGraphResult, IShareResult
    {
        public IDictionary<string, object> ResultDictionary { get; } = new Dictionary<string, object>();
        public bool Cancelled { get; set; }
        public Texture2D Texture { get; set; }
    }

    public static class FB
    {
        static string account;

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return account != null; }
        }

        public static void Init(InitDelegate onInitComplete)
        {
            IsInitialized = true;
            onInitComplete();
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            string name = Environment.GetEnvironmentVariable("FB_ACCOUNT");
            Result result = new Result();
            if (string.IsNullOrEmpty(name))
            {
                Debug.Log("Facebook: login cancelled (no account)");
                result.Cancelled = true;
            }
            else
            {
                account = name;
                Debug.Log("Facebook: logged in as " + name + " (" + string.Join(", ", permissions) + ")");
            }
            callback(result);
        }

        public static void LogOut()
        {
            Debug.Log("Facebook: logged out " + account);
            account = null;
        }

        // GET "/me?fields=name" answers the name, GET "/me/picture..." a blank picture; POST posts the
        // file of the multipart form.
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, WWWForm formData = null)
        {
            Result result = new Result();
            if (method == HttpMethod.POST)
            {
                // Latin-1 keeps one char per byte. The file part runs from the blank line after its
                // headers to the next boundary line.
                string body = Encoding.Latin1.GetString(formData.data);
                string boundary = "\r\n" + body.Substring(0, body.IndexOf("\r\n"));
                int nameStart = body.IndexOf("filename=\"") + 10;
                string fileName = body.Substring(nameStart, body.IndexOf('"', nameStart) - nameStart);
                int start = body.IndexOf("\r\n\r\n", nameStart) + 4;
                // A last part that no closing boundary follows ends at the body's final line break.
                int end = body.IndexOf(boundary, start);
                int length = (end < 0 ? body.Length - 2 : end) - start;
                Debug.Log("Facebook: posted " + fileName + " (" + length + " bytes) to " + query + " as " + account);
            }
            else if (query.StartsWith("/me/picture"))
            {
                result.Texture = new Texture2D(128, 128);
            }
            else
            {
                result.ResultDictionary["name"] = account;
            }
            callback(result);
        }

        public static void ShareLink(Uri contentURL, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
        {
            Debug.Log("Facebook: shared link " + contentURL + " \"" + contentTitle + "\" as " + account);
            if (callback != null)
            {
                callback(new Result());
            }
        }
    }
}
