/*
 * Hosts a web browser on a fixed start address, with application-bar back, refresh/stop and
 * forward buttons, a banner ad, a repeating interstitial ad and the rate-us prompt. Building the
 * page counts an app open. The first Loaded event starts the ads, binds the buttons and begins
 * browsing. After that, the Navigating and Navigated events drive the loading indicator, the
 * refresh icon, the back/forward state and lastUri.
 */
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Threading.Tasks;
using SOMAWP8;

namespace WebMDf
{
    public partial class MainPage : PhoneApplicationPage
    {
        /// <summary>
        /// Adspace and publisher identifiers handed to the banner and interstitial ads; pubID is
        /// used by both.
        /// </summary>
        private int banID
        {
            get
            {
                return 0;
            }
        }

        private int instID
        {
            get
            {
                return 0;
            }
        }

        private int pubID
        {
            get
            {
                return 0;
            }
        }
        
        private SomaInterstitialAd interstitialAd;
        /// <summary>
        /// Address of the last completed navigation, set in browser_Navigated and reloaded by
        /// refreshBtn_Click; it is null until a page finishes loading.
        /// </summary>
        private Uri lastUri;
        /// <summary>
        /// Starts true so the first available interstitial is shown, is set false while one is on
        /// screen, and returns to true on AdClosed.
        /// </summary>
        private bool interstitialClosed = true;
        /// <summary>
        /// Ensures the review-task handler is attached to the rate button once, however often the
        /// prompt is shown.
        /// </summary>
        private bool rateUsHooked;

        private string uriString
        {
            get { return "http://www.webmd.com/"; }
        }

        /// <summary>
        /// Loaded can fire again when the page is returned to, so this flag limits the setup to the
        /// first time.
        /// </summary>
        private bool loadedFlag;

        public MainPage()
        {
            InitializeComponent();
            this.Loaded += MainPage_Loaded;
            
            Globo.AppOpened();
        }

        private async void MainPage_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!this.loadedFlag)
                {
                    #region Interstitial
                    // An endless background loop that, every 5.5 minutes, asks the UI thread to
                    // build a fresh interstitial and load it.
                    Task.Factory.StartNew(() =>
                    {
                        while (true)
                        {
                            Dispatcher.BeginInvoke(
                                () =>
                                    {
                                        this.interstitialAd = new SomaInterstitialAd
                                            {
                                                Pub = this.pubID,
                                                Adspace = this.instID
                                            };
                                        this.interstitialAd.AdError += delegate(object o, string e, string d)
                                            {
                                            };
                                        this.interstitialAd.AdClosed += delegate
                                            {
                                                this.interstitialClosed = true;
                                            };

                                        // If an ad from an earlier cycle is still on screen when
                                        // the next one arrives, the new one is skipped.
                                        interstitialAd.NewAdAvailable += delegate
                                            {
                                                if (this.interstitialClosed)
                                                {
                                                    this.interstitialClosed = false;
                                                    this.interstitialAd.ShowInterstitial();
                                                }
                                            };
                                        this.interstitialAd.LoadInterstitial();
                                    });
                            Task.Delay(TimeSpan.FromMinutes(5.5)).Wait();
                        }
                    });
                    #endregion
                    this.loadedFlag = true;

                    // Caches the app-bar buttons by position (0 back, 1 refresh, 2 forward); the
                    // navigation handlers depend on this order.
                    Dispatcher.BeginInvoke(() =>
                    {
                        this.backBtn = this.ApplicationBar.Buttons[0] as ApplicationBarIconButton;
                        this.refreshBtn = this.ApplicationBar.Buttons[1] as ApplicationBarIconButton;
                        this.forwardBtn = this.ApplicationBar.Buttons[2] as ApplicationBarIconButton;
                    });

                    Dispatcher.BeginInvoke(() =>
                        {
                            #region Banner

                            baner.Adspace = banID;
                            baner.Pub = pubID;


                            baner.StartAds();
                            baner.NewAdAvailable += delegate(object o, EventArgs e)
                                {
                                    baner.Visibility = Visibility.Visible;

                                };

                            baner.AdError += Baner_AdError;

                            #endregion
                        });

                    // Scripting must be on, because refreshBtn_Click stops loads through
                    // InvokeScript.
                    this.browser.IsScriptEnabled = true;
                    this.browser.Navigate(new Uri(uriString));

                    browser.Navigating += browser_Navigating;
                    browser.Navigated += browser_Navigated;
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        private void Baner_AdError(object sender, string ErrorCode, string ErrorDescription)
        {
            baner.Visibility = Visibility.Collapsed;
        }

        void browser_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            this.NavigationService.Navigate(new Uri("/NoInternet.xaml", UriKind.Relative));
        }

        void browser_Navigating(object sender, NavigatingEventArgs e)
        {
            // For the duration of a load, the refresh button shows as cancel, which
            // refreshBtn_Click checks via the loading indicator.
            LayoutRoot.Dispatcher.BeginInvoke(() =>
            {
                loading.Visibility = Visibility.Visible;
                refreshBtn.IconUri = new Uri("/Images/cancel.png", UriKind.Relative);
            });
        }

        void browser_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            LayoutRoot.Dispatcher.BeginInvoke(() =>
            {
                loading.Visibility = Visibility.Collapsed;
                refreshBtn.IconUri = new Uri("/Images/refresh.png", UriKind.Relative);

                if (browser.CanGoBack)
                    backBtn.IsEnabled = true;
                else
                    backBtn.IsEnabled = false;

                if (browser.CanGoForward)
                    forwardBtn.IsEnabled = true;
                else
                    forwardBtn.IsEnabled = false;

                lastUri = e.Uri;
            });
            // This is checked on every completed navigation, so a due prompt reappears after each
            // page load until one of its buttons clears the flag.
            if (Globo.ShowRateUsThisTime)
            {
                this.rateUsMsgBox.Visibility = Visibility.Visible;
                if (!this.rateUsHooked)
                {
                    this.rateUsHooked = true;
                    // CustomMessageBox already hides the prompt and clears the flag on this
                    // button; this handler adds opening the store review page.
                    this.rateUsMsgBox.rateBtn.Click += (o, ev) =>
                    {
                        new MarketplaceReviewTask().Show();
                    };
                }
            }
        }



        /// <summary>
        /// Back walks the browser history first; with nothing to go back to, the default handling
        /// runs and the app terminates.
        /// </summary>
        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            if (!browser.CanGoBack)
            {
                base.OnBackKeyPress(e);
                App.Current.Terminate();
            }
            else
            {
                browser.GoBack();
                e.Cancel = true;
            }
        }

        private void backBtn_Click(object sender, EventArgs e)
        {
            browser.GoBack();
        }

        private void refreshBtn_Click(object sender, EventArgs e)
        {
            // While a page loads the button cancels it; otherwise it reloads the last completed address.
            if (loading.Visibility == Visibility.Visible)
            {
                browser.InvokeScript("eval", "document.execCommand('Stop')");
                loading.Visibility = Visibility.Collapsed;
                refreshBtn.IconUri = new Uri("/Images/refresh.png", UriKind.Relative);
            }
            else
                browser.Navigate(lastUri);
        }

        private void forwardBtn_Click(object sender, EventArgs e)
        {
            browser.GoForward();
        }

        private void home_Click(object sender, EventArgs e)
        {
            browser.Navigate(new Uri(this.uriString));
        }
    }
}
