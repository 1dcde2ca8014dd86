// Stand-in for the SOMAWP8 ad SDK, an ad service: every request is answered on the UI thread with a
// placeholder ad, and a shown interstitial stays open until the phone's Back key closes it.
using System;
using System.Windows;

namespace SOMAWP8
{
    public delegate void AdErrorEventHandler(object sender, string ErrorCode, string ErrorDescription);

    public class SomaAdViewer : FrameworkElement
    {
        public int Pub { get; set; }

        public int Adspace { get; set; }

        public event EventHandler NewAdAvailable;

        public event AdErrorEventHandler AdError;

        public void StartAds()
        {
            this.Dispatcher.BeginInvoke(() => this.NewAdAvailable?.Invoke(this, EventArgs.Empty));
        }
    }

    public class SomaInterstitialAd
    {
        /// <summary>
        /// The interstitial on screen, if any.
        /// </summary>
        internal static SomaInterstitialAd Open;

        public int Pub { get; set; }

        public int Adspace { get; set; }

        public event EventHandler NewAdAvailable;

        public event AdErrorEventHandler AdError;

        public event EventHandler AdClosed;

        public void LoadInterstitial()
        {
            System.Windows.Threading.Dispatcher.UI.BeginInvoke(() => this.NewAdAvailable?.Invoke(this, EventArgs.Empty));
        }

        public void ShowInterstitial()
        {
            Open = this;
            Console.WriteLine("interstitial shown");
        }

        internal void Close()
        {
            Open = null;
            Console.WriteLine("interstitial closed");
            this.AdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
