// Stand-in for the Facebook SDK for Unity (Facebook.Unity): there is no Facebook here. Init calls
// back; the login dialog answers signed in as the account the FACEBOOK_USER setting names, its
// access token being that account's id (the backend stand-in takes it as the Facebook id), and
// answers cancelled when the setting is unset (the game then signs in by device). Logged in, until
// LogOut, a Graph API call answers a blank picture; else an error. Callbacks arrive on the main
// thread at the start of the next frame, as the SDK's would.
using System;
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
        static AccessToken()
        {
            // A reset world starts with no Facebook session, as a new process would.
            Engine.Resetting += () => CurrentAccessToken = null;
        }

        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; internal set; }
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

        /// <summary>The player signs in as FACEBOOK_USER in the dialog, or cancels it when that is unset.</summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            string account = Environment.GetEnvironmentVariable("FACEBOOK_USER");
            Engine.Post(() =>
            {
                AccessToken.CurrentAccessToken = string.IsNullOrEmpty(account) ? null : new AccessToken { TokenString = account };
                Answer(callback, new Result(null, !IsLoggedIn, null));
            });
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            Answer(callback, IsLoggedIn ? new Result(null, false, new Texture2D(300, 300)) : new Result("Facebook is not available: not logged in", false, null));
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
            public Result(string error, bool cancelled, Texture2D texture)
            {
                Error = error;
                Cancelled = cancelled;
                Texture = texture;
            }

            public string Error { get; private set; }
            public bool Cancelled { get; private set; }
            public Texture2D Texture { get; private set; }
        }
    }
}
