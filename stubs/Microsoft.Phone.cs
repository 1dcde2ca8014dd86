// Stand-in for the phone's Microsoft.Phone assembly: the frame and page, the web browser, the app bar and
// lifetime service, the store's review task and the network state, with only the members the app uses.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationFrame : ContentControl
    {
        private readonly Stack<PhoneApplicationPage> backStack = new Stack<PhoneApplicationPage>();

        public PhoneApplicationFrame()
        {
            Created = this;
        }

        /// <summary>
        /// The frame the app made last, which the phone navigates at launch.
        /// </summary>
        internal static PhoneApplicationFrame Created { get; private set; }

        public event EventHandler<NavigationEventArgs> Navigated;

        public event EventHandler<NavigationFailedEventArgs> NavigationFailed;

        internal bool CanGoBack
        {
            get { return this.backStack.Count > 0; }
        }

        /// <summary>
        /// Creates the page of the x:Class in the XAML file that source names ("/X.xaml") and shows it; the
        /// page shown before stays on the back stack.
        /// </summary>
        public bool Navigate(Uri source)
        {
            // Navigate finishes synchronously here: it shows the page and raises Navigated before
            // it returns, whereas the phone's frame navigates asynchronously after the call
            // returns.
            var assembly = Application.Current.GetType().Assembly;
            var xaml = XamlLoader.Read(assembly, source);
            if (xaml == null)
            {
                this.NavigationFailed?.Invoke(this, new NavigationFailedEventArgs());
                return false;
            }
            var page = (PhoneApplicationPage)Activator.CreateInstance(assembly.GetType((string)xaml.Attribute(XamlLoader.X + "Class")));
            if (this.Content != null)
                this.backStack.Push((PhoneApplicationPage)this.Content);
            this.Show(page, source, NavigationMode.New);
            return true;
        }

        internal void GoBack()
        {
            this.Show(this.backStack.Pop(), null, NavigationMode.Back);
        }

        public PhoneApplicationPage RemoveBackEntry()
        {
            return this.backStack.Count > 0 ? this.backStack.Pop() : null;
        }

        private void Show(PhoneApplicationPage page, Uri source, NavigationMode mode)
        {
            page.NavigationService = new NavigationService(this);
            this.Content = page;
            Console.WriteLine("page shown: " + page.GetType().Name);
            this.Navigated?.Invoke(this, new NavigationEventArgs(source, mode));
            foreach (var element in page.Tree(false).OfType<FrameworkElement>())
                element.RaiseLoaded();
        }
    }

    public class PhoneApplicationPage : UserControl
    {
        public ApplicationBar ApplicationBar { get; set; }

        public NavigationService NavigationService { get; internal set; }

        protected virtual void OnBackKeyPress(CancelEventArgs e)
        {
        }

        internal void BackKeyPress(CancelEventArgs e)
        {
            this.OnBackKeyPress(e);
        }
    }

    public class NavigatingEventArgs : EventArgs { }

    /// <summary>
    /// Fetches each page with HttpClient, so HttpClient's proxy (http_proxy) decides where it comes from.
    /// </summary>
    public class WebBrowser : FrameworkElement
    {
        private readonly List<Uri> history = new List<Uri>();
        private int index = -1;
        private CancellationTokenSource loads = new CancellationTokenSource();

        /// <summary>
        /// Has no effect in this stub, because no page script ever runs.
        /// </summary>
        public bool IsScriptEnabled { get; set; }

        public Uri Source
        {
            get { return this.index < 0 ? null : this.history[this.index]; }
        }

        public bool CanGoBack
        {
            get { return this.index > 0; }
        }

        public bool CanGoForward
        {
            get { return this.index < this.history.Count - 1; }
        }

        public event EventHandler<NavigatingEventArgs> Navigating;

        public event EventHandler<NavigationEventArgs> Navigated;

        public event EventHandler<NavigationFailedEventArgs> NavigationFailed;

        /// <summary>
        /// An address other than the one shown becomes a new history entry and drops those ahead of it.
        /// </summary>
        public void Navigate(Uri uri)
        {
            this.Load(uri, () =>
            {
                if (uri == this.Source)
                    return;
                this.history.RemoveRange(this.index + 1, this.history.Count - this.index - 1);
                this.history.Add(uri);
                this.index++;
            });
        }

        public void GoBack()
        {
            this.Load(this.history[this.index - 1], () => this.index--);
        }

        public void GoForward()
        {
            this.Load(this.history[this.index + 1], () => this.index++);
        }

        /// <summary>
        /// No page script runs here but the browser's Stop command: it ends the pending loads, with no event.
        /// </summary>
        public object InvokeScript(string scriptName, params string[] args)
        {
            // Any other script is ignored here and null comes back, whereas the phone's browser
            // runs the script in the page.
            if (scriptName == "eval" && args[0] == "document.execCommand('Stop')")
            {
                this.loads.Cancel();
                this.loads = new CancellationTokenSource();
            }
            return null;
        }

        /// <summary>
        /// Returns at once; on the UI thread it then raises Navigating, fetches the page off it, and back on
        /// it moves in the history and raises Navigated, or raises NavigationFailed.
        /// </summary>
        private void Load(Uri uri, Action move)
        {
            this.Dispatcher.BeginInvoke(() =>
            {
                Console.WriteLine("browser navigating: " + uri);
                this.Navigating?.Invoke(this, new NavigatingEventArgs());
                this.Dispatcher.Pending++;
                var stop = this.loads.Token;
                Fetch(uri, stop).ContinueWith(fetched => this.Dispatcher.BeginInvoke(() =>
                {
                    this.Dispatcher.Pending--;
                    if (stop.IsCancellationRequested)
                        return;
                    if (fetched.Result)
                    {
                        move();
                        Console.WriteLine("browser navigated: " + uri);
                        this.Navigated?.Invoke(this, new NavigationEventArgs(uri, NavigationMode.New));
                    }
                    else
                    {
                        Console.WriteLine("browser navigation failed: " + uri);
                        this.NavigationFailed?.Invoke(this, new NavigationFailedEventArgs());
                    }
                }));
            });
        }

        private static async Task<bool> Fetch(Uri uri, CancellationToken stop)
        {
            try
            {
                using (var http = new HttpClient())
                using (var response = await http.GetAsync(uri, stop))
                {
                    return response.IsSuccessStatusCode;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}

namespace Microsoft.Phone.Shell
{
    public enum IdleDetectionMode { Enabled, Disabled }

    public class LaunchingEventArgs : EventArgs { }

    public class ActivatedEventArgs : EventArgs { }

    public class DeactivatedEventArgs : EventArgs { }

    public class ClosingEventArgs : EventArgs { }

    public class PhoneApplicationService
    {
        public PhoneApplicationService()
        {
            Current = this;
        }

        public static PhoneApplicationService Current { get; private set; }

        public IdleDetectionMode UserIdleDetectionMode { get; set; }

        public event EventHandler<LaunchingEventArgs> Launching;

        /// <summary>
        /// This stub never raises Activated or Deactivated, whereas the phone raises them when the
        /// app is resumed or sent to the background.
        /// </summary>
        public event EventHandler<ActivatedEventArgs> Activated;

        public event EventHandler<DeactivatedEventArgs> Deactivated;

        public event EventHandler<ClosingEventArgs> Closing;

        internal void Launch()
        {
            this.Launching?.Invoke(this, new LaunchingEventArgs());
        }

        internal void Close()
        {
            this.Closing?.Invoke(this, new ClosingEventArgs());
        }
    }

    public class ApplicationBar
    {
        public ApplicationBar()
        {
            this.Buttons = new List<object>();
        }

        public List<object> Buttons { get; private set; }
    }

    public class ApplicationBarIconButton
    {
        public ApplicationBarIconButton()
        {
            this.IsEnabled = true;
        }

        public Uri IconUri { get; set; }

        public string Text { get; set; }

        public bool IsEnabled { get; set; }

        public event EventHandler Click;

        internal void OnClick()
        {
            this.Click?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace Microsoft.Phone.Tasks
{
    public class MarketplaceReviewTask
    {
        public void Show()
        {
            // Only a console line is written here, whereas the phone's task leaves the app for the
            // store.
            Console.WriteLine("review task: the store's review page of this app opens");
        }
    }
}

namespace Microsoft.Phone.Net.NetworkInformation
{
    public static class DeviceNetworkInformation
    {
        public static bool IsNetworkAvailable
        {
            get { return NetworkInterface.GetIsNetworkAvailable(); }
        }
    }
}
