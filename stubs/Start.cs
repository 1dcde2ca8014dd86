// Stand-in for the phone's part of the start: it launches the app as the phone does, then runs the UI
// thread and takes typed commands for the phone's keys and screen, printing the screen after each.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using SOMAWP8;

namespace Microsoft.Phone
{
    internal static class Start
    {
        private static void Main()
        {
            Launch();
            Command("wait 0");
            while (!Dispatcher.UI.Ended)
            {
                var line = Task.Run(() => Console.ReadLine());
                while (!line.Wait(0) && !Dispatcher.UI.Ended)
                    Dispatcher.UI.Run(TimeSpan.FromMilliseconds(50), false);
                if (Dispatcher.UI.Ended || line.Result == null)
                    return;
                Command(line.Result);
            }
        }

        /// <summary>
        /// Creates the app, raises Launching and navigates the frame the app made to the manifest's
        /// NavigationPage; nothing queued on the UI thread has run yet.
        /// </summary>
        internal static void Launch()
        {
            var assembly = typeof(Start).Assembly;
            Dispatcher.UI.Ended = false;
            SomaInterstitialAd.Open = null;
            Activator.CreateInstance(assembly.GetTypes().Single(t => t.IsSubclassOf(typeof(Application))));
            PhoneApplicationService.Current.Launch();
            var task = XElement.Load(assembly.GetManifestResourceStream("WMAppManifest.xml")).Descendants("DefaultTask").Single();
            PhoneApplicationFrame.Created.Navigate(new Uri("/" + (string)task.Attribute("NavigationPage"), UriKind.Relative));
        }

        /// <summary>
        /// Runs one typed command on the UI thread, lets what it started finish, and prints the screen.
        /// </summary>
        internal static void Command(string line)
        {
            var frame = PhoneApplicationFrame.Created;
            var page = (PhoneApplicationPage)frame.Content;
            var words = line.Trim().Split(new[] { ' ' }, 2);
            var argument = words.Length > 1 ? words[1] : "";
            var browser = page.Tree(false).OfType<WebBrowser>().FirstOrDefault();
            if (words[0] == "back")
                Back(frame, page);
            else if (words[0] == "tap")
                Tap(page, argument);
            else if (words[0] == "link" && browser != null)
                browser.Navigate(new Uri(argument));
            else if (words[0] == "wait")
                Dispatcher.UI.Run(TimeSpan.FromSeconds(double.Parse(argument, CultureInfo.InvariantCulture)), false);
            else
                Console.WriteLine("commands: back, tap NAME, link URL (on a page with a browser), wait SECONDS");
            Dispatcher.UI.Run(TimeSpan.FromSeconds(30), true);
            if (!Dispatcher.UI.Ended)
                Console.WriteLine(Screen());
        }

        /// <summary>
        /// The hardware Back key: it closes an open interstitial, else the page may cancel it, else the
        /// frame goes back or the app ends.
        /// </summary>
        private static void Back(PhoneApplicationFrame frame, PhoneApplicationPage page)
        {
            var e = new CancelEventArgs();
            if (SomaInterstitialAd.Open != null)
            {
                SomaInterstitialAd.Open.Close();
                return;
            }
            page.BackKeyPress(e);
            if (e.Cancel || Dispatcher.UI.Ended)
                return;
            if (frame.CanGoBack)
                frame.GoBack();
            else
                Application.Current.Terminate();
        }

        /// <summary>
        /// Clicks the visible Button of that x:Name, or else the enabled app bar button of that x:Name or Text.
        /// </summary>
        private static void Tap(PhoneApplicationPage page, string name)
        {
            var visible = page.Tree(true).ToList();
            var button = visible.OfType<FrameworkElement>().Select(e => e.FindName(name)).OfType<Button>().FirstOrDefault(visible.Contains);
            var icon = page.ApplicationBar == null ? null : page.ApplicationBar.Buttons.Cast<ApplicationBarIconButton>()
                .FirstOrDefault(b => b.IsEnabled && (b.Text == name || b == page.FindName(name)));
            if (button != null)
                button.OnClick();
            else if (icon != null)
                icon.OnClick();
            else
                Console.WriteLine("nothing to tap: " + name);
        }

        /// <summary>
        /// A short text picture of the screen: the page, the browser's address, the named elements that are
        /// visible, the app bar and an open interstitial.
        /// </summary>
        internal static string Screen()
        {
            var page = (PhoneApplicationPage)PhoneApplicationFrame.Created.Content;
            var visible = page.Tree(true).ToList();
            var browser = visible.OfType<WebBrowser>().FirstOrDefault();
            var text = new StringBuilder("[" + page.GetType().Name + "]");
            if (browser != null)
                text.Append(" browser: " + browser.Source);
            text.Append("\n  visible: " + string.Join(" ", visible.OfType<FrameworkElement>().SelectMany(e => e.Names)
                .Where(n => visible.Contains(n.Value)).Select(n => n.Key)));
            if (page.ApplicationBar != null)
                text.Append("\n  app bar: " + string.Join(" | ", page.ApplicationBar.Buttons.Cast<ApplicationBarIconButton>()
                    .Select(b => b.Text + (b.IsEnabled ? " on " : " off ") + b.IconUri)));
            if (SomaInterstitialAd.Open != null)
                text.Append("\n  interstitial open");
            return text.ToString();
        }
    }
}
