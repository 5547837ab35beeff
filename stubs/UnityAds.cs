// Stand-in for the Unity Ads SDK (UnityEngine.Advertisements). There is no ad network here: no advert is ready unless
// a test sets ready. It only keeps whether it was asked to show one.
namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        public static bool ready;
        public static bool shown;

        public static bool IsReady() => ready;
        public static void Show() => shown = true;
    }
}
