// Stand-in for the Heyzap ad SDK (namespace Heyzap). There is no ad network here: no video is available unless a test
// sets available. It only keeps whether it was asked to show one.
namespace Heyzap
{
    public static class HZVideoAd
    {
        public static bool available;
        public static bool shown;

        public static bool IsAvailable() => available;
        public static void Show() => shown = true;
    }
}
