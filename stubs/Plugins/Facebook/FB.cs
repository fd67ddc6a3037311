// Stand-in for the Facebook SDK (Facebook.Unity): Init calls back at once; a login succeeds on the
// next frame with the user id from the environment variable DM_FACEBOOK_USER_ID (default "fb-10001").
using System;
using System.Collections.Generic;
using DG.Tweening;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string UserId { get; internal set; }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get; private set; }
        /// <summary>
        /// A fixed text stands here where the SDK returns the app id from its settings.
        /// </summary>
        public static string AppId { get { return "stand-in"; } }

        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        // App activation only reports to the SDK's analytics; nothing to do here.
        public static void ActivateApp()
        {
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            string id = Environment.GetEnvironmentVariable("DM_FACEBOOK_USER_ID");
            var result = new LoginResult(string.IsNullOrEmpty(id) ? "fb-10001" : id);
            Tweener.Make(null, 0, null, null).OnComplete(() =>
            {
                IsLoggedIn = true;
                AccessToken.CurrentAccessToken = result.AccessToken;
                callback?.Invoke(result);
            });
        }

        class LoginResult : ILoginResult
        {
            public LoginResult(string userId)
            {
                AccessToken = new AccessToken { UserId = userId };
                ResultDictionary = new Dictionary<string, object> { { "user_id", userId } };
                RawResult = "{\"user_id\":\"" + userId + "\"}";
            }

            /// <summary>
            /// Error is always null and Cancelled always false, so a login callback here never sees
            /// the failure or cancel results the SDK can report.
            /// </summary>
            public string Error { get { return null; } }
            public bool Cancelled { get { return false; } }
            public string RawResult { get; }
            public IDictionary<string, object> ResultDictionary { get; }
            public AccessToken AccessToken { get; }
        }
    }
}
