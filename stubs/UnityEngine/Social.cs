// Stand-in of the Unity engine (headless): Social.localUser, the device's sign-in service. Signing in
// succeeds only when the host or a test gives a local user id (Social.LocalUserId).
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
        string id { get; }
        bool authenticated { get; }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        // The account signed in on the device; null or empty: none, so Authenticate fails.
        public static string LocalUserId;
        static readonly LocalUser user = new LocalUser();
        public static ILocalUser localUser { get { return user; } }

        class LocalUser : ILocalUser
        {
            string user_id = string.Empty;
            bool signed_in;
            public string id { get { return user_id; } }
            public bool authenticated { get { return signed_in; } }
            public void Authenticate(Action<bool> callback)
            {
                signed_in = !string.IsNullOrEmpty(LocalUserId);
                user_id = signed_in ? LocalUserId : string.Empty;
                callback(signed_in);
            }
        }
    }
}
