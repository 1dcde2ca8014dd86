/*
 * Drives the whole app through the stub start: each test launches it, sends Start.Command strings,
 * then checks the current MainPage's named elements, the browser's Source and the page server's
 * request log. The tests share static state (the UI dispatcher, the frame the app made last, the
 * open interstitial and the one settings object), so the assembly attribute turns parallel runs
 * off. Start.Launch resets Ended and the open interstitial but not the settings, so launch counts
 * carry over from test to test. Nothing queued on the UI thread runs until a command or
 * Dispatcher.Run executes it.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Phone;
using Microsoft.Phone.Shell;
using SOMAWP8;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WebMDf.Tests
{
    /// <summary>
    /// Each test launches the app as the start does and works it with the start's typed commands.
    /// </summary>
    public class AppTests
    {
        private const string Home = "http://www.webmd.com/";
        private const string Two = "http://www.webmd.com/two";

        private readonly PageServer server = new PageServer();

        /// <summary>
        /// Every MainPage keeps a pool thread for its interstitial loop; a larger pool keeps the page
        /// fetches from waiting for it to grow.
        /// </summary>
        static AppTests()
        {
            System.Threading.ThreadPool.SetMinThreads(32, 32);
        }

        /// <summary>
        /// This cast throws while NoInternet is shown, which is why the failure test reads
        /// App.RootFrame.Content directly at that point.
        /// </summary>
        private static MainPage Page
        {
            get { return (MainPage)App.RootFrame.Content; }
        }

        /// <summary>
        /// Start.Launch leaves queued work unrun; "wait 0" runs it and then keeps running until
        /// nothing is queued or pending, for up to thirty seconds, so the first page load and the
        /// ad answers are done before any assert.
        /// </summary>
        private static void Launch()
        {
            Start.Launch();
            Start.Command("wait 0");
        }

        [Fact]
        public void LaunchShowsMainPageWithTheSiteLoaded()
        {
            Launch();
            Assert.Equal("en-US", App.RootFrame.Language.IetfLanguageTag);
            Assert.Equal(FlowDirection.LeftToRight, App.RootFrame.FlowDirection);
            Assert.Same(App.RootFrame, Application.Current.RootVisual);
            Assert.Equal(new Uri(Home), Page.browser.Source);
            Assert.Contains(Home, this.server.Requests);
            Assert.Equal(Visibility.Collapsed, Page.loading.Visibility);
            Assert.Equal("/Images/refresh.png", Page.refreshBtn.IconUri.OriginalString);
        }

        [Fact]
        public void LoadingShowsUntilThePageHasLoaded()
        {
            Launch();
            Page.browser.Navigate(new Uri("http://www.webmd.com/slow"));
            // This runs the queue for 300 ms without waiting for idle, so Navigating has been
            // handled while the slow fetch is still unanswered.
            Dispatcher.UI.Run(TimeSpan.FromMilliseconds(300), false);
            Assert.Equal(Visibility.Visible, Page.loading.Visibility);
            Assert.Equal("/Images/cancel.png", Page.refreshBtn.IconUri.OriginalString);
            var requests = this.server.Requests.Count;
            // Refresh while loading is expected to stop rather than reload: the request count
            // stays the same. The stub's Stop cancels the token, so the dropped answer raises
            // neither Navigated nor NavigationFailed.
            Start.Command("tap refresh");
            Assert.Equal(requests, this.server.Requests.Count);
            Assert.Equal(Visibility.Collapsed, Page.loading.Visibility);
            Assert.Equal("/Images/refresh.png", Page.refreshBtn.IconUri.OriginalString);
            Page.browser.Navigate(new Uri("http://www.webmd.com/slow"));
            // Release lets the held answer through, and "wait 0" runs until Pending is zero, so
            // the second slow load has completed before the asserts.
            this.server.Release.Set();
            Start.Command("wait 0");
            Assert.Equal(Visibility.Collapsed, Page.loading.Visibility);
            Assert.Equal("/Images/refresh.png", Page.refreshBtn.IconUri.OriginalString);
            // The private lastUri field is read by reflection, so renaming it in MainPage breaks
            // this test.
            Assert.Equal(new Uri("http://www.webmd.com/slow"), typeof(MainPage).GetField("lastUri", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Page));
        }

        [Fact]
        public void AppBarFollowsTheBrowserHistory()
        {
            Launch();
            // "link" navigates the page's WebBrowser directly, which puts Two after Home in its
            // history.
            Start.Command("link " + Two);
            Assert.True(Page.backBtn.IsEnabled);
            Assert.False(Page.forwardBtn.IsEnabled);
            Start.Command("tap back");
            Assert.Equal(new Uri(Home), Page.browser.Source);
            Assert.False(Page.backBtn.IsEnabled);
            Assert.True(Page.forwardBtn.IsEnabled);
            Start.Command("tap forward");
            Assert.Equal(new Uri(Two), Page.browser.Source);
            var requests = this.server.Requests.Count;
            Start.Command("tap refresh");
            // Refresh is expected to fetch the shown address exactly once more.
            Assert.Equal(requests + 1, this.server.Requests.Count);
            Assert.Equal(Two, this.server.Requests.Last());
            Start.Command("tap home");
            Assert.Equal(new Uri(Home), Page.browser.Source);
        }

        [Fact]
        public void BackKeyGoesBackInTheBrowserThenEndsTheApp()
        {
            Launch();
            var closed = false;
            PhoneApplicationService.Current.Closing += delegate { closed = true; };
            // After launch an interstitial is open (see the ads test), and Start's Back closes it
            // first, so this Back ends nothing.
            Start.Command("back");
            Start.Command("link " + Two);
            Start.Command("back");
            Assert.Equal(new Uri(Home), Page.browser.Source);
            Assert.False(closed);
            Start.Command("back");
            // The last Back finds no browser history and lets the key through to the frame, which
            // has no back entry, so Terminate raises Closing and sets Ended.
            Assert.True(closed);
            Assert.True(Dispatcher.UI.Ended);
        }

        [Fact]
        public void FailedPageShowsNoInternetUntilTryAgain()
        {
            Launch();
            var first = Page;
            // This Back only closes the interstitial that opened at launch.
            Start.Command("back");
            Start.Command("link http://www.webmd.com/missing");
            // A missing page is expected to make MainPage navigate the frame to NoInternet.
            Assert.IsType<NoInternet>(App.RootFrame.Content);
            var requests = this.server.Requests.Count;
            // The frame's back stack still holds the first MainPage, so Back returns that same
            // instance without fetching.
            Start.Command("back");
            Assert.Same(first, Page);
            Assert.Equal(requests, this.server.Requests.Count);
            Start.Command("link http://www.webmd.com/missing");
            // Depending on whether the value was stored by the app or read back from the file, it
            // may be a JsonElement, so ToString and int.Parse read the count either way.
            var launches = int.Parse(IsolatedStorageSettings.ApplicationSettings["filesCount"].ToString());
            // Try again is expected to relaunch: a new MainPage, Home loaded and filesCount one
            // higher.
            Start.Command("tap tryAgain");
            Assert.NotSame(first, Page);
            Assert.Equal(new Uri(Home), Page.browser.Source);
            Assert.Equal((launches + 1).ToString(), IsolatedStorageSettings.ApplicationSettings["filesCount"].ToString());
        }

        [Fact]
        public void IntroCoversMainPageForTwoSeconds()
        {
            Launch();
            Assert.Equal(Visibility.Visible, Page.intro.Visibility);
            // This runs the queue for 2.5 seconds regardless of idleness, so anything the page
            // scheduled for two seconds has run.
            Start.Command("wait 2.5");
            Assert.Equal(Visibility.Collapsed, Page.intro.Visibility);
        }

        [Fact]
        public void RatePromptShowsOnTheThirdLaunchUntilAnswered()
        {
            // Launch counts persist across tests and launches, so the count is reset before the
            // first, second and third launches are checked.
            Globo.Reset();
            Launch();
            Launch();
            Assert.Equal(Visibility.Collapsed, Page.rateUsMsgBox.Visibility);
            Launch();
            Assert.Equal(Visibility.Visible, Page.rateUsMsgBox.Visibility);
            Start.Command("tap notNowBtn");
            Assert.Equal(Visibility.Collapsed, Page.rateUsMsgBox.Visibility);
            // Not now is expected to hide the prompt only until the next navigation, while No
            // turns RateUsNextTime off.
            Start.Command("link " + Two);
            Assert.Equal(Visibility.Visible, Page.rateUsMsgBox.Visibility);
            Start.Command("tap noBtn");
            Start.Command("link " + Home);
            Assert.Equal(Visibility.Collapsed, Page.rateUsMsgBox.Visibility);
            Assert.False(Globo.RateUsNextTime);

            Globo.RateUsNextTime = true;
            Start.Command("link " + Two);
            var output = new StringWriter();
            var stdout = Console.Out;
            // The stub review task only writes a console line, so output is captured around the
            // tap to check that it ran.
            Console.SetOut(output);
            Start.Command("tap rateBtn");
            Console.SetOut(stdout);
            Assert.Equal(Visibility.Collapsed, Page.rateUsMsgBox.Visibility);
            Assert.False(Globo.RateUsNextTime);
            Assert.Contains("review task", output.ToString());
        }

        [Fact]
        public void GloboPromptsOnMultiplesOfThreeWhileTheFlagIsOne()
        {
            // This runs Globo's static constructor so that the settings keys it is expected to
            // create exist before they are checked.
            RuntimeHelpers.RunClassConstructor(typeof(Globo).TypeHandle);
            var settings = IsolatedStorageSettings.ApplicationSettings;
            Assert.True(settings.Contains("rateFlag") && settings.Contains("filesCount"));
            Globo.Reset();
            for (var launch = 1; launch <= 6; launch++)
            {
                Globo.AppOpened();
                // Of launches 1 to 6, only 3 and 6 should prompt.
                Assert.Equal(launch % 3 == 0, Globo.ShowRateUsThisTime);
            }
            // Any other rateFlag value is expected to stop the prompt, even right after the sixth
            // launch.
            settings["rateFlag"] = "yes";
            Assert.False(Globo.ShowRateUsThisTime);
        }

        [Fact]
        public void AdsShowWhenTheyComeAndBackClosesTheInterstitial()
        {
            // Without "wait 0" the ad answers are still queued: the banner stays collapsed and no
            // interstitial is open until the next command runs them.
            Start.Launch();
            Assert.Equal(Visibility.Collapsed, Page.baner.Visibility);
            Assert.Null(SomaInterstitialAd.Open);
            Start.Command("wait 0");
            Assert.Equal(Visibility.Visible, Page.baner.Visibility);
            Assert.NotNull(SomaInterstitialAd.Open);
            // Back closes the open interstitial and goes no further, so the same page stays shown
            // and the app keeps running.
            Start.Command("back");
            Assert.Null(SomaInterstitialAd.Open);
            Assert.IsType<MainPage>(App.RootFrame.Content);
            Assert.False(Dispatcher.UI.Ended);
        }
    }
}
