// Stand-in for the Facebook SDK: initialises on the frame loop, log-in answers not logged in (cancelled), calls that need a log-in answer with an error, and every call is recorded.
using System;
using System.Collections.Generic;
using StandIns;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET }

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }
    public interface ILoginResult : IResult { }
    public interface IGraphResult : IResult { }
    public interface IShareResult : IResult { }
    public interface IAppInviteResult : IResult { }

    sealed class Result : ILoginResult, IGraphResult, IShareResult, IAppInviteResult
    {
        public string Error { get; set; }
        public bool Cancelled { get; set; }
        public string RawResult { get; set; } = "";
        public IDictionary<string, object> ResultDictionary { get; } = new Dictionary<string, object>();
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string UserId { get; internal set; }
        public IEnumerable<string> Permissions { get; internal set; } = new string[0];
    }

    public static class FB
    {
        // Every call made to the SDK, in order ("Init", "ActivateApp", "LogInWithReadPermissions", ...).
        public static readonly List<string> Calls = new List<string>();

        static FB() { EngineLoop.OnReset += () => { Calls.Clear(); IsInitialized = false; }; }

        public static bool IsInitialized { get; private set; }
        /// <summary>
        /// Always false in this stub, whereas the real SDK reports true once a user has logged in
        /// and holds an access token.
        /// </summary>
        public static bool IsLoggedIn => false;

        static void Answer<T>(FacebookDelegate<T> callback, Result result) where T : IResult
        {
            if (callback != null) FrameRunner.Later(() => callback((T)(IResult)result));
        }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            Calls.Add("Init");
            FrameRunner.Later(() => { IsInitialized = true; onInitComplete?.Invoke(); });
        }

        public static void ActivateApp() => Calls.Add("ActivateApp");

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            Calls.Add("LogInWithReadPermissions");
            // The real SDK opens a log-in dialog; this stub shows none and answers cancelled on
            // the next frame.
            Answer(callback, new Result { Cancelled = true });
        }

        public static void LogOut() => Calls.Add("LogOut");

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            Calls.Add("API " + query);
            // Unlike the real SDK, no Graph request is sent; the callback gets an error on the
            // next frame.
            Answer(callback, new Result { Error = "Not logged in" });
        }

        public static void FeedShare(string toId = "", Uri link = null, string linkName = "", string linkCaption = "", string linkDescription = "",
            Uri picture = null, string mediaSource = "", FacebookDelegate<IShareResult> callback = null)
        {
            Calls.Add("FeedShare " + link);
            Answer(callback, new Result { Cancelled = true });
        }

        public static class Mobile
        {
            public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl = null, FacebookDelegate<IAppInviteResult> callback = null)
            {
                Calls.Add("AppInvite " + appLinkUrl);
                Answer(callback, new Result { Cancelled = true });
            }
        }
    }
}
