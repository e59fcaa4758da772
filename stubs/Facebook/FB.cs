// Stand-in for the Facebook SDK for Unity (Facebook.Unity): there is no Facebook here, so the user of this device
// ("fb-" + SystemInfo.deviceUniqueIdentifier, named "Player " + the device id) signs in at once, and the tokens it is given are
// known only to this process (the PlayFab stand-in asks UserIdOfToken). A plain stand-in: it keeps the tokens issued and the
// signed-in user; it asks for no consent, has no friends, no real Graph API ("me" only), and a share succeeds without posting anywhere.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result);

    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }

    public class AccessToken
    {
        public string TokenString;
        public string UserId;
        public static AccessToken CurrentAccessToken { get; internal set; }
    }

    public class LoginResult
    {
        public AccessToken AccessToken;
        public string Error;
    }

    public class GraphResult
    {
        public Dictionary<string, object> ResultDictionary;
        public string Error;
    }

    public class ShareResult
    {
        public string Error;
        public bool Cancelled;
    }

    public static class FB
    {
        private static readonly Dictionary<string, string> tokens = new Dictionary<string, string>();
        private static int tokenCount;

        public static bool IsLoggedIn { get; private set; }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<LoginResult> callback)
        {
            string device = UnityEngine.SystemInfo.deviceUniqueIdentifier;
            string token = "fbtoken-" + (++tokenCount);
            tokens[token] = "fb-" + device;
            AccessToken.CurrentAccessToken = new AccessToken { TokenString = token, UserId = "fb-" + device };
            IsLoggedIn = true;
            // The callback runs before this method returns; the real SDK calls it later, after its
            // login dialog.
            callback?.Invoke(new LoginResult { AccessToken = AccessToken.CurrentAccessToken });
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<GraphResult> callback)
        {
            var result = new GraphResult();
            string userId = IsLoggedIn ? AccessToken.CurrentAccessToken.UserId : null;
            if (userId == null)
            {
                result.Error = "not logged in";
            }
            else if (query != null && (query.StartsWith("me", StringComparison.Ordinal) || query.StartsWith("/me", StringComparison.Ordinal)))
            {
                result.ResultDictionary = new Dictionary<string, object> { { "id", userId }, { "name", "Player " + userId.Substring(3) } };
            }
            else
            {
                result.Error = "unsupported query: " + query;
            }
            // Answered at once, unlike a real Graph request, which answers later.
            callback?.Invoke(result);
        }

        public static void ShareLink(Uri contentURL, string contentTitle, string contentDescription, Uri photoURL, FacebookDelegate<ShareResult> callback)
        {
            callback?.Invoke(new ShareResult());
        }

        internal static string UserIdOfToken(string token)
        {
            return token != null && tokens.TryGetValue(token, out string userId) ? userId : null;
        }

        public static void Reset()
        {
            tokens.Clear();
            tokenCount = 0;
            IsLoggedIn = false;
            AccessToken.CurrentAccessToken = null;
        }
    }
}
