// Stand-in for the Facebook SDK for Unity (Facebook.Unity): Facebook sign-in can't be had here.
// Init calls back, the player is never logged in, a login answers cancelled (the game then signs in
// by device) and Graph API calls answer with an error. Callbacks arrive on the main thread at the
// start of the next frame, as the SDK's would.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET
    }

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IGraphResult : IResult
    {
        Texture2D Texture { get; }
    }

    public class AccessToken
    {
        /// <summary>Never set: nobody signs in to Facebook here.</summary>
        public static AccessToken CurrentAccessToken { get; private set; }

        public string TokenString { get; private set; }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        public static void Init(InitDelegate onInitComplete)
        {
            Engine.Post(() =>
            {
                IsInitialized = true;
                if (onInitComplete != null)
                {
                    onInitComplete();
                }
            });
        }

        public static void ActivateApp()
        {
        }

        /// <summary>The login dialog can't be shown here: it answers as if the player cancelled it.</summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            Answer(callback, new Result(null, true));
        }

        public static void LogOut()
        {
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            Answer(callback, new Result("Facebook is not available: not logged in", false));
        }

        static void Answer<T>(FacebookDelegate<T> callback, T result) where T : IResult
        {
            if (callback != null)
            {
                Engine.Post(() => callback(result));
            }
        }

        class Result : ILoginResult, IGraphResult
        {
            public Result(string error, bool cancelled)
            {
                Error = error;
                Cancelled = cancelled;
            }

            public string Error { get; private set; }
            public bool Cancelled { get; private set; }
            public Texture2D Texture { get { return null; } }
        }
    }
}
