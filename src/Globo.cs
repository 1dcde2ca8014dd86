/*
 * Keeps the rate-us prompt state in isolated storage application settings as two strings: a rate
 * flag ("1" or "0") and a count of app opens. The static constructor seeds both keys on first use,
 * so the getters can index them without a missing-key failure. AppOpened increments the count, and
 * ShowRateUsThisTime combines the flag with that count.
 */
using System;

using System.IO.IsolatedStorage;
using System.Linq;

namespace WebMDf
{
    class Globo
    {

        static Globo()
        {
            var r = IsolatedStorageSettings.ApplicationSettings;
            if (!r.Contains("rateFlag"))
            {
                r.Add("rateFlag", "1");
                r.Save();
            }
            if (!r.Contains("filesCount"))
            {
                r.Add("filesCount", "0");
                r.Save();
            }
        }

        public static void Reset()
        {
            var r = IsolatedStorageSettings.ApplicationSettings;
            r["filesCount"] = "0";
            r["rateFlag"] = "1";
        }

        public static bool RateUsNextTime
        {
            get
            {
                return IsolatedStorageSettings.ApplicationSettings["rateFlag"].ToString() == "1";
            }
            set
            {
                var r = IsolatedStorageSettings.ApplicationSettings;
                r["rateFlag"] = value ? "1" : "0";
                r.Save();
            }
        }

        public static bool ShowRateUsThisTime
        {
            get
            {
                // With the flag set, the prompt is due when the count is a multiple of three, for
                // example at 3, 6 or 9 opens, or at a count of 0.
                return RateUsNextTime && AppOpenedCount % 3 == 0;
            }
        }

        public static void AppOpened()
        {
            var r = IsolatedStorageSettings.ApplicationSettings;
            var x = int.Parse(r["filesCount"].ToString());
            r["filesCount"] = (x + 1).ToString();
            r.Save();
        }

        private static int AppOpenedCount
        {
            get
            {
                return int.Parse(IsolatedStorageSettings.ApplicationSettings["filesCount"].ToString());
            }
            
        }
    }
}
