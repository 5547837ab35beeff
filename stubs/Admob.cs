// Stand-in for the AdMob ad plug-in (namespace admob). There is no ad network here: no interstitial is ready unless a
// test sets interstitialReady. It only keeps what it was last asked to show.
namespace admob
{
    public class AdSize
    {
        public readonly int width, height;

        public AdSize(int width, int height) { this.width = width; this.height = height; }
    }

    public enum AdPosition { TOP_LEFT }

    public class Admob
    {
        public static Admob instance = new Admob();

        public bool interstitialReady;
        public bool interstitialShown;
        public int interstitialRequests;
        public string banner;
        public AdSize bannerSize;
        public AdPosition bannerPosition;

        public static Admob Instance() => instance;

        public bool isInterstitialReady() => interstitialReady;

        public void showInterstitial()
        {
            interstitialShown = true;
            interstitialReady = false;
        }

        /// <summary>Counts the request; with no network nothing ever becomes ready.</summary>
        public void loadInterstitial() => interstitialRequests++;

        public void removeBanner(string name)
        {
            if (banner == name) banner = null;
        }

        public void showBannerRelative(AdSize size, AdPosition position, int marginY, string name)
        {
            banner = name;
            bannerSize = size;
            bannerPosition = position;
        }
    }
}
