// Stand-in for the Facebook SDK (Facebook.Unity): reports each call as one line and answers each
// callback with a result that names the call. The app id comes from the setting FACEBOOK_APP_ID.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public interface IResult
    {
        string Error { get; }
        string RawResult { get; }
    }

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public delegate void InitDelegate();

    public static class Constants
    {
        public static bool IsMobile
        {
            get { return Application.isMobilePlatform; }
        }
    }

    public static class FB
    {
        public static string AppId
        {
            get { return Environment.GetEnvironmentVariable("FACEBOOK_APP_ID") ?? ""; }
        }

        public static bool IsInitialized { get; private set; }

        public static void Init(InitDelegate onInitComplete)
        {
            IsInitialized = true;
            Engine.Report("facebook: init");
            // Here the callback runs before Init returns; in the SDK, initialization completes
            // later.
            onInitComplete();
        }

        public static void ActivateApp()
        {
            Engine.Report("facebook: activate app");
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<IResult> callback)
        {
            Answer("log in " + string.Join(",", permissions), callback);
        }

        public static void LogAppEvent(string logEvent, float? valueToSum, Dictionary<string, object> parameters)
        {
            var fields = new List<string>();
            foreach (var pair in parameters)
            {
                fields.Add(pair.Key + "=" + pair.Value);
            }
            Engine.Report("facebook: event " + logEvent + (valueToSum == null ? "" : " " + valueToSum) + " " + string.Join(" ", fields));
        }

        public static void GetAppLink(FacebookDelegate<IResult> callback)
        {
            Answer("get app link", callback);
        }

        static void Answer(string call, FacebookDelegate<IResult> callback)
        {
            Engine.Report("facebook: " + call);
            // Every answer succeeds, with a null Error and a RawResult that only names the call,
            // not the data the SDK would return.
            callback(new Result { RawResult = "{\"call\":\"" + call + "\"}" });
        }

        public static class Mobile
        {
            public static void RefreshCurrentAccessToken(FacebookDelegate<IResult> callback)
            {
                Answer("refresh access token", callback);
            }

            public static void FetchDeferredAppLinkData(FacebookDelegate<IResult> callback)
            {
                Answer("fetch deferred app link", callback);
            }
        }

        class Result : IResult
        {
            public string Error { get; set; }
            public string RawResult { get; set; }
        }
    }
}
