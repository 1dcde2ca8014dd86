/*
 * This splash overlay hides itself about two seconds after it loads. A background task blocks on
 * the delay and then marshals back through the Dispatcher, because Visibility may only be changed
 * on the UI thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace WebMDf
{
    public partial class IntroControl : UserControl
    {

        public IntroControl()
        {
            InitializeComponent();
            this.Loaded += IntroControl_Loaded;
        }

        private async void IntroControl_Loaded(object sender, RoutedEventArgs e)
        {
            System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    System.Threading.Tasks.Task.Delay(TimeSpan.FromSeconds(2)).Wait();

                    Dispatcher.BeginInvoke(() =>
                        {
                            this.Visibility = Visibility.Collapsed;
                        });
                });
        }
    }
}
