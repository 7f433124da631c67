// Stand-in of the Google Play Games plugin (sign-in service). Signing in goes through the engine
// stand-in's Social.localUser; activating the platform has nothing more to do here.
namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static bool DebugLogEnabled;

        public static void Activate()
        {
        }
    }
}
