// Stand-in for UnityEngine.Social (Unity engine): the platform's sign-in and achievements service,
// which is not here. The player is never signed in; the achievements UI only counts its calls for
// the host.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    public static class Social
    {
        private sealed class LocalUser : ILocalUser
        {
            public void Authenticate(Action<bool> callback)
            {
                callback(false);
            }
        }

        public static ILocalUser localUser { get; } = new LocalUser();

        /// <summary>Host side: how many times the achievements UI was asked for.</summary>
        public static int AchievementsUIShown { get; internal set; }

        public static void ShowAchievementsUI()
        {
            AchievementsUIShown++;
        }
    }
}
