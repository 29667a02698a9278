/*
 * Holds static update settings shared across the program: the update service address pattern, the
 * flags and new-version value that other code sets, and version numbers read from file version
 * info. Versions come either from the running assembly or from the DLL named by SoftName in the
 * bin folder, so changing SoftName redirects Version, GetMostlyVersion and DllName. It also
 * provides a string hash and derives the download folder from a service address.
 */
using System;
using System.Web.Services.Protocols;
using System.Diagnostics;
using System.Drawing.Text;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using System.Globalization;
using CyvaTor.Properties;
using System.Reflection;
using Microsoft.Win32;

namespace CyvaTor
{
    class UpdateSettings
    {
        private static string urlFormat = "http://{0}/UpdateService2012.asmx";
        /// <summary>
        /// The host is substituted into urlFormat, so a value set through UrlFormat changes
        /// DefaultUrl too.
        /// </summary>
        public static string DefaultUrl { get { return string.Format(urlFormat, "updates.example:3366/webapi"); } }
        public static string UrlFormat
        {
            get
            {
                return urlFormat;
            }
            set
            {
                urlFormat = value;
            }
        }
        public static decimal Version
        {
            get
            {
                string path = Application.StartupPath + @"\bin\" + DllName;
                FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(path);
                string fileVersion = fileVersionInfo.FileVersion;
                var vers = fileVersion.Split('.');
                return Convert.ToDecimal(vers[0] + "." + vers[1] + vers[2] + vers[3], iFormatProvider);
            }
        }

        public static IFormatProvider iFormatProvider = CultureInfo.CreateSpecificCulture("zh-CN");
        private static double _NewVersion = 0;
        public static double NewVersion
        {
            get
            {
                return _NewVersion;
            }
            set
            {
                _NewVersion = value;
            }
        }

        private static bool _MinWindow = false;
        public static bool MinWindow
        {
            get
            {
                return _MinWindow;
            }
            set
            {
                _MinWindow = value;
            }
        }

        public static int StartInterval { get { return 300000; } }
        public static decimal MyVersion
        {
            get
            {
                string workpath = Assembly.GetExecutingAssembly().Location;
                FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(workpath);
                var fileVersion = fileVersionInfo.FileVersion;
                var vers = fileVersion.Split('.');
                return Convert.ToDecimal(vers[0] + "." + vers[1] + vers[2] + vers[3], iFormatProvider);
            }
        }

        /// <summary>
        /// Reads the characters as 32-bit integers: each loop folds two chars into num1 and the
        /// next two into num2, then advances four chars. It stops once two or fewer chars remain
        /// after the num1 step, then combines both accumulators into the result.
        /// </summary>
        public unsafe static int GetHashCode(string text)
        {
            fixed (char* cp = text.ToCharArray())
            {
                char* ptr1 = cp;
                int num1 = 352654597;
                int num2 = num1;
                int* numPtr1 = (int*)ptr1;
                int num3;
                for (num3 = text.Length; num3 >
                0; num3 -= 4)
                {
                    num1 = (num1 << 5) + num1 + (num1 >> 27) ^ *numPtr1;
                    if (num3 <= 2)
                    {
                        break;
                    }
                    num2 = (num2 << 5) + num2 + (num2 >> 27) ^ numPtr1[1];
                    numPtr1 += 2;
                }
                int num4 = num1 + num2 * 1566083941;
                return num4;
            }
        }
        private static string softName = "QuadaNex";

        public static string SoftName
        {
            get { return softName; }
            set { softName = value; }
        }

        public static decimal GetMostlyVersion
        {
            get
            {
                string path = Application.StartupPath + @"\bin\" + softName + ".dll";
                FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(path);
                string fileVersion = fileVersionInfo.FileVersion;
                var vers = fileVersion.Split('.');
                return Convert.ToDecimal(vers[0] + "." + vers[1], iFormatProvider);
            }
        }

        public static string DllName { get { return softName + ".dll"; } }

        /// <summary>
        /// The folder of the service address, from which the packs are downloaded.
        /// </summary>
        public static string GetDownPath(string serviceUrl)
        {
            return serviceUrl.Substring(0, serviceUrl.LastIndexOf('/') + 1);
        }
    }
}
