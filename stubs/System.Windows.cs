// Stand-in for the phone's Silverlight runtime (System.Windows): only the types and members the app uses.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Threading;
using Microsoft.Phone.Shell;

namespace System.Windows
{
    public enum Visibility { Visible, Collapsed }

    public enum FlowDirection { LeftToRight, RightToLeft }

    public class RoutedEventArgs : EventArgs { }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class ApplicationUnhandledExceptionEventArgs : EventArgs { }

    public class Application
    {
        public Application()
        {
            Current = this;
            this.Resources = new Dictionary<object, object>();
            this.ApplicationLifetimeObjects = new List<object>();
            this.Host = new SilverlightHost();
        }

        public static Application Current { get; private set; }

        public Dictionary<object, object> Resources { get; private set; }

        public List<object> ApplicationLifetimeObjects { get; private set; }

        public UIElement RootVisual { get; set; }

        public SilverlightHost Host { get; private set; }

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        /// <summary>
        /// Raises Closing and ends the UI thread's run; the caller goes on, as a test does.
        /// </summary>
        public void Terminate()
        {
            PhoneApplicationService.Current.Close();
            Dispatcher.UI.Ended = true;
        }

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            XamlLoader.Load(component, resourceLocator);
        }
    }

    public class UIElement
    {
        public Visibility Visibility { get; set; }

        public Dispatcher Dispatcher
        {
            get { return Dispatcher.UI; }
        }

        internal virtual IEnumerable<UIElement> Inner()
        {
            return Enumerable.Empty<UIElement>();
        }

        /// <summary>
        /// This element and all below it; with visibleOnly, a collapsed element hides all it holds.
        /// </summary>
        internal IEnumerable<UIElement> Tree(bool visibleOnly)
        {
            if (visibleOnly && this.Visibility == Visibility.Collapsed)
                return Enumerable.Empty<UIElement>();
            return new[] { this }.Concat(this.Inner().Where(e => e != null).SelectMany(e => e.Tree(visibleOnly)));
        }
    }

    public class FrameworkElement : UIElement
    {
        /// <summary>
        /// The x:Names of the XAML loaded onto this element, as FindName sees them.
        /// </summary>
        internal readonly Dictionary<string, object> Names = new Dictionary<string, object>();

        public event RoutedEventHandler Loaded;

        public XmlLanguage Language { get; set; }

        public FlowDirection FlowDirection { get; set; }

        public object FindName(string name)
        {
            object element;
            this.Names.TryGetValue(name, out element);
            return element;
        }

        internal void RaiseLoaded()
        {
            this.Loaded?.Invoke(this, new RoutedEventArgs());
        }
    }

    public static class MessageBox
    {
        public static void Show(string messageBoxText)
        {
            Console.WriteLine("message box: " + messageBoxText);
        }
    }
}

namespace System.Windows.Controls
{
    public class Panel : FrameworkElement
    {
        public Panel()
        {
            this.Children = new List<UIElement>();
        }

        public List<UIElement> Children { get; private set; }

        internal override IEnumerable<UIElement> Inner()
        {
            return this.Children;
        }
    }

    public class Grid : Panel { }

    public class ContentControl : FrameworkElement
    {
        public object Content { get; set; }

        internal override IEnumerable<UIElement> Inner()
        {
            return new[] { this.Content as UIElement };
        }
    }

    public class UserControl : ContentControl { }

    public class Button : ContentControl
    {
        public event RoutedEventHandler Click;

        internal void OnClick()
        {
            this.Click?.Invoke(this, new RoutedEventArgs());
        }
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }
    }

    public class ProgressBar : FrameworkElement
    {
        public bool IsIndeterminate { get; set; }
    }
}

namespace System.Windows.Navigation
{
    public enum NavigationMode { New, Back, Forward, Refresh, Reset }

    public class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(Uri uri, NavigationMode mode)
        {
            this.Uri = uri;
            this.NavigationMode = mode;
        }

        public Uri Uri { get; private set; }

        public NavigationMode NavigationMode { get; private set; }
    }

    public class NavigationFailedEventArgs : EventArgs { }

    public class NavigationService
    {
        private readonly Microsoft.Phone.Controls.PhoneApplicationFrame frame;

        internal NavigationService(Microsoft.Phone.Controls.PhoneApplicationFrame frame)
        {
            this.frame = frame;
        }

        public bool Navigate(Uri source)
        {
            return this.frame.Navigate(source);
        }
    }
}

namespace System.Windows.Markup
{
    public class XmlLanguage
    {
        public string IetfLanguageTag { get; private set; }

        /// <summary>
        /// Throws for a name that is no known culture.
        /// </summary>
        public static XmlLanguage GetLanguage(string ietfLanguageTag)
        {
            return new XmlLanguage { IetfLanguageTag = CultureInfo.GetCultureInfo(ietfLanguageTag, true).Name };
        }
    }
}

namespace System.Windows.Interop
{
    public class SilverlightHost
    {
        public SilverlightHost()
        {
            this.Settings = new Settings();
        }

        public Settings Settings { get; private set; }
    }

    public class Settings
    {
        public bool EnableFrameRateCounter { get; set; }
    }
}

namespace System.Windows.Threading
{
    /// <summary>
    /// The one UI thread's queue: BeginInvoke may be called from any thread, and Run executes the
    /// queued actions on the thread that calls it.
    /// </summary>
    public class Dispatcher
    {
        internal static readonly Dispatcher UI = new Dispatcher();

        private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();

        /// <summary>
        /// Work started on the UI thread whose answer is still to be queued or run.
        /// </summary>
        internal int Pending;

        /// <summary>
        /// Set when the app ends; nothing runs after it.
        /// </summary>
        internal bool Ended;

        public void BeginInvoke(Action a)
        {
            this.queue.Add(a);
        }

        /// <summary>
        /// Runs queued actions for at most time; with untilIdle it returns once nothing is queued
        /// or pending.
        /// </summary>
        internal void Run(TimeSpan time, bool untilIdle)
        {
            var end = DateTime.UtcNow + time;
            Action action;
            while (!this.Ended && (!untilIdle || this.queue.Count > 0 || this.Pending > 0)
                && this.queue.TryTake(out action, new TimeSpan(Math.Max(0, (end - DateTime.UtcNow).Ticks))))
            {
                action();
            }
        }
    }
}

namespace System.Windows.Ink { }

namespace System.Windows.Media.Animation { }
