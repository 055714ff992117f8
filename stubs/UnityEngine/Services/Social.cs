// Stand-in for UnityEngine.Social and UnityEngine.SocialPlatforms: the local user is not signed in, unless a test's own call says so.
using System;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
    }
}

namespace UnityEngine.SocialPlatforms.Impl
{
    /// <summary>Local user of a platform: Authenticate signs in only with the account a test set through Social.SetSignedInForTest.</summary>
    public class LocalUser : ILocalUser
    {
        public string userName { get; private set; }
        public string id { get; private set; }
        public bool authenticated { get; private set; }

        public LocalUser() { userName = "Lerpz"; id = "0"; }

        public void Authenticate(Action<bool> callback)
        {
            authenticated = Social.testUserId != null;
            if (authenticated)
            {
                id = Social.testUserId;
                userName = Social.testUserName;
            }
            Debug.Log("[Social] Authenticate: " + authenticated);
            if (callback != null)
                callback(authenticated);
        }
    }

    internal class DefaultPlatform : ISocialPlatform
    {
        public ILocalUser localUser { get; } = new LocalUser();
    }
}

namespace UnityEngine
{
    public static class Social
    {
        internal static string testUserId, testUserName;
        static ISocialPlatform active;

        /// <summary>Test hook: the account Authenticate signs in with from now on; a null id means sign-in fails (the default).</summary>
        public static void SetSignedInForTest(string id, string userName)
        {
            testUserId = id;
            testUserName = userName;
        }

        public static ISocialPlatform Active
        {
            get { return active ?? (active = new DefaultPlatform()); }
            set { active = value; }
        }

        public static ILocalUser localUser { get { return Active.localUser; } }
    }
}
