// Stand-in for the Facebook SDK (Facebook.Unity): sign-in and the Graph API calls the game makes.
// Nothing leaves the machine: login signs in the user the SignedInUser setting names (none set: the
// login is cancelled), "me/friends" answers the Friends setting, picture queries a blank texture.
// The sign-in is kept in the data folder, and Init restores it when the same account is set.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface IGraphResult : IResult
    {
        Texture2D Texture { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public class AccessToken
    {
        public string UserId { get; internal set; }
        public static AccessToken CurrentAccessToken { get; internal set; }
    }

    class Result : IGraphResult, ILoginResult
    {
        public string Error { get; set; }
        public bool Cancelled { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; } = new Dictionary<string, object>();
        public Texture2D Texture { get; set; }
        public AccessToken AccessToken { get; set; }
    }

    public static class FB
    {
        static string user;

        /// <summary>Stand-in setting: the account that signs in ("ID:Name"), or null. Setting it
        /// signs the previous one out.</summary>
        public static string SignedInUser
        {
            get => user;
            set
            {
                user = value;
                AccessToken.CurrentAccessToken = null;
            }
        }

        /// <summary>Stand-in setting: that account's friends ("ID:Name" each).</summary>
        public static List<string> Friends = new List<string>();

        static bool IsLoggedIn => AccessToken.CurrentAccessToken is not null;

        static Dictionary<string, object> Person(string entry)
        {
            var parts = entry.Split(':', 2);
            return new Dictionary<string, object> { { "id", parts[0] }, { "name", parts.Length > 1 ? parts[1] : parts[0] } };
        }

        static string Session => System.IO.Path.Combine(Application.persistentDataPath, "FacebookSession.txt");

        static void SignIn() => AccessToken.CurrentAccessToken = new AccessToken { UserId = (string)Person(SignedInUser)["id"] };

        public static void Init()
        {
            if (!string.IsNullOrEmpty(SignedInUser) && System.IO.File.Exists(Session) && System.IO.File.ReadAllText(Session) == SignedInUser) SignIn();
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            Engine.Later(() =>
            {
                var result = new Result { Cancelled = string.IsNullOrEmpty(SignedInUser) };
                if (!result.Cancelled)
                {
                    SignIn();
                    System.IO.File.WriteAllText(Session, SignedInUser);
                    result.AccessToken = AccessToken.CurrentAccessToken;
                }
                callback(result);
            });
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            Engine.Later(() =>
            {
                var result = new Result();
                if (query.Contains("/picture"))
                {
                    result.Texture = new Texture2D(50, 50) { name = query };
                }
                else if (!IsLoggedIn)
                {
                    result.Error = "An active access token must be used to query information about the current user.";
                }
                else if (query.StartsWith("me/friends"))
                {
                    result.ResultDictionary["data"] = Friends.Select(f => (object)Person(f)).ToList();
                }
                else if (query.StartsWith("me"))
                {
                    result.ResultDictionary = Person(SignedInUser);
                }
                else
                {
                    result.Error = "Unsupported get request: " + query;
                }
                callback(result);
            });
        }
    }
}
