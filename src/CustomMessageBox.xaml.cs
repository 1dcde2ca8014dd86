/*
 * Each of the three buttons hides the rate-us prompt, and only "not now" leaves Globo's stored
 * rate flag set so the prompt can appear again later.
 */
using System.Windows;
using System.Windows.Controls;

namespace WebMDf
{
    public partial class CustomMessageBox : UserControl
    {
        public CustomMessageBox()
        {
            InitializeComponent();
            noBtn.Click += delegate { Globo.RateUsNextTime = false; Visibility = Visibility.Collapsed; };
            notNowBtn.Click += delegate { Globo.RateUsNextTime = true; Visibility = Visibility.Collapsed; };
            rateBtn.Click += delegate { Globo.RateUsNextTime = false; Visibility = Visibility.Collapsed; };
        }

    }
}
