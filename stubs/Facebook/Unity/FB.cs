// Stand-in for the Facebook SDK (Facebook.Unity): Init completes on a later frame; no Facebook
// account is on the device, so a login answers cancelled and FB stays logged out, unless a test
// calls FB.TestSignIn.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    /// <summary>
    /// Imitates the Facebook SDK's init, login and graph calls, each answering on a later frame
    /// through EngineLoop.NextFrame; a login with the test account keeps its token, which makes
    /// IsLoggedIn true and lets graph calls succeed.
    /// </summary>
    public delegate void InitDelegate();
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET, POST, DELETE }

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IGraphResult : IResult { }

    public class AccessToken
    {
        public AccessToken(string tokenString, string userId, IEnumerable<string> permissions)
        {
            TokenString = tokenString;
            UserId = userId;
            Permissions = permissions;
        }

        public string TokenString { get; private set; }
        public string UserId { get; private set; }
        public IEnumerable<string> Permissions { get; private set; }
    }

    class LoginResult : ILoginResult
    {
        public string Error { get; set; }
        public bool Cancelled { get; set; }
        public string RawResult { get; set; }
        public AccessToken AccessToken { get; set; }

        public override string ToString()
        {
            return RawResult;
        }
    }

    class GraphResult : IGraphResult
    {
        public string Error { get; set; }
        public bool Cancelled { get { return false; } }
        public string RawResult { get; set; }
    }

    public static class FB
    {
        static string accountId, accountToken;
        static int posts;

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return CurrentToken != null; } }
        static AccessToken CurrentToken;

        // Test hook: a Facebook account is on the device; the next login succeeds with it.
        public static void TestSignIn(string userId, string tokenString)
        {
            accountId = userId;
            accountToken = tokenString;
        }

        // Test hook: not initialised, no account, logged out.
        public static void TestReset()
        {
            accountId = accountToken = null;
            CurrentToken = null;
            IsInitialized = false;
            posts = 0;
        }

        public static void Init(InitDelegate onInitComplete)
        {
            EngineLoop.NextFrame(() =>
            {
                IsInitialized = true;
                if (onInitComplete != null)
                    onInitComplete();
            });
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            LogIn(permissions, callback);
        }

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            // Works the same as a read login and grants whatever permissions are passed, while the
            // SDK asks the user for publish permissions.
            LogIn(permissions, callback);
        }

        static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            EngineLoop.NextFrame(() =>
            {
                LoginResult result = new LoginResult();
                if (accountId == null)
                {
                    result.Cancelled = true;
                    result.RawResult = "{\"cancelled\":true}";
                }
                else
                {
                    CurrentToken = new AccessToken(accountToken, accountId, permissions);
                    result.AccessToken = CurrentToken;
                    result.RawResult = Newtonsoft.Json.JsonConvert.SerializeObject(new { user_id = accountId, access_token = accountToken });
                }
                if (callback != null)
                    callback(result);
            });
        }

        // A graph call answers on a later frame: an error while no one is logged in, else a success
        // naming the new object's id (nothing is sent anywhere).
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, WWWForm formData)
        {
            // Ignores the query, method and form data, which the SDK sends to the Graph API.
            EngineLoop.NextFrame(() =>
            {
                GraphResult result = new GraphResult();
                if (!IsLoggedIn)
                    result.Error = "An active access token must be used to query information about the current user.";
                else
                    result.RawResult = "{\"id\":\"" + ++posts + "\"}";
                if (callback != null)
                    callback(result);
            });
        }
    }
}
