// Stand-in of the Facebook SDK for Unity: log-in state, and a graph API call that prints what it would post.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public interface IResult { }
    public interface ILoginResult : IResult { }
    public interface IGraphResult : IResult { }
    public delegate void FacebookDelegate<T>(T result) where T : IResult;
    public enum HttpMethod { GET, POST, DELETE }

    internal class StandInResult : ILoginResult, IGraphResult { }

    public static class FB
    {
        public static bool IsLoggedIn { get; private set; }

        public static void Init() { Console.WriteLine("FB: initialized"); }

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            // Logs in at once and always succeeds, whereas the SDK asks the user and can report a
            // cancel or an error in the result.
            IsLoggedIn = true;
            Console.WriteLine("FB: logged in with " + string.Join(", ", permissions ?? new string[0]));
            if (callback != null) callback(new StandInResult());
        }

        public static void LogOut() { IsLoggedIn = false; Console.WriteLine("FB: logged out"); }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, WWWForm formData)
        {
            Console.WriteLine("FB.API " + method + " " + query);
            if (formData != null)
            {
                foreach (KeyValuePair<string, string> f in formData.Fields)
                    Console.WriteLine("  field " + f.Key + " = " + f.Value);
                foreach (WWWForm.Binary b in formData.Binaries)
                    Console.WriteLine("  binary " + b.FieldName + " " + b.FileName + " (" + (b.Contents == null ? 0 : b.Contents.Length) + " bytes)");
            }
            if (callback != null) callback(new StandInResult());
        }

        internal static void Reset() { IsLoggedIn = false; }
    }
}
