/*
 * This is the page that MainPage's navigation-failure handler opens. Try again returns to the main
 * page only when the device reports a network, and otherwise does nothing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Net.NetworkInformation;

namespace WebMDf
{
    public partial class NoInternet : PhoneApplicationPage
    {
        public NoInternet()
        {
            InitializeComponent();
        }

        private void tryAgain_Click(object sender, RoutedEventArgs e)
        {
            if (DeviceNetworkInformation.IsNetworkAvailable)
            {
                this.NavigationService.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
            }
                
        }
    }
}
