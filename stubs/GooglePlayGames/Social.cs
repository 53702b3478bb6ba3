// Stand-in for Unity's social API (Social, ISocialPlatform, ILocalUser; Unity itself declares
// Social in namespace UnityEngine). Until PlayGamesPlatform.Activate, the active platform is a
// local one with no service behind it: its sign-in fails.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
    }

    public static class Social
    {
        private static readonly ISocialPlatform local = new LocalPlatform();
        private static ISocialPlatform active;

        public static ISocialPlatform Active
        {
            get { return active ?? local; }
            set { active = value; }
        }

        public static ILocalUser localUser
        {
            get { return Active.localUser; }
        }

        private sealed class LocalPlatform : ISocialPlatform, ILocalUser
        {
            public ILocalUser localUser { get { return this; } }
            public bool authenticated { get { return false; } }
            public void Authenticate(Action<bool> callback) { callback(false); }
        }
    }
}
