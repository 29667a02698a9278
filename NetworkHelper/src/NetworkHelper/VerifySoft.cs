/*
 * Queries a remote verification page over HTTP and reduces the reply to 1 or 0. It also normalises
 * serial numbers into four dash-separated groups. Verify builds the query from
 * UpdateSettings.MyVersion and hands it to GetGlobal, which reads the body as UTF-8 and splits it
 * on '|'. GetXml downloads a page the same way but loads the body into a DataTable.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Text;
using CyvaTor;

namespace NetworkHelper
{
    internal class VerifySoft
    {
        public static int Verify()
        {
            // Any exception, empty reply or first field other than "1" leaves this false, so
            // Verify returns 0 instead of throwing.
            bool verified = false;

            try
            {
                string url = string.Format("http://update.quametia.example:3366/NetHelper1.0/Verify.aspx?version={0}&softmac={1}&softname{2}&softversion={3}&isreg={4}", UpdateSettings.MyVersion, "", "", "", "");
                List<string> result = GetGlobal(url);

                if (result != null && result.Count > 0)
                {
                    // Only the first field counts: "1|extra" verifies, while "0" or "" does not.
                    if (result[0] == "1")
                    {
                        verified = true;
                    }
                }
            }
            catch
            {
            }

            if (verified)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }

        public static string SNFormat(string sn)
        {
            if (string.IsNullOrEmpty(sn))
                return null;

            sn = sn.Trim();

            // A 16-character key without dashes is cut into four 4-character groups and
            // upper-cased, so "abcd1234efgh5678" becomes "ABCD-1234-EFGH-5678".
            if (sn.Length == 16 && !sn.Contains("-"))
            {
                string part1 = sn.Substring(0, 4);
                string part2 = sn.Substring(4, 4);
                string part3 = sn.Substring(8, 4);
                string part4 = sn.Substring(12, 4);
                return string.Format("{0}-{1}-{2}-{3}", part1, part2, part3, part4).ToUpper();
            }

            // A 19-character value with a dash (16 characters plus three dashes) is only
            // upper-cased. Any other shape returns "", while null or empty input has already
            // returned null.
            if (sn.Length == 19 && sn.Contains("-"))
            {
                return sn.ToUpper();
            }

            return "";
        }

        public static List<string> GetGlobal(string url)
        {
            List<string> list = new List<string>();
            string content = "";

            try
            {
                CookieContainer cookieContainer = new CookieContainer();
                HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);
                request.UserAgent = "update ";
                request.Timeout = 5000;
                request.CookieContainer = cookieContainer;
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    StreamReader sr = new StreamReader(response.GetResponseStream(), Encoding.UTF8);
                    content = sr.ReadToEnd();
                    sr.Close();
                    response.Close();
                }
            }
            catch
            {
            }

            // Splitting an empty string gives one empty element, so a failed request returns a
            // list holding a single "" rather than an empty list.
            foreach (string item in content.Split('|'))
            {
                list.Add(item);
            }

            return list;
        }

        public static DataTable GetXml(string url)
        {
            CookieContainer cookieContainer = new CookieContainer();
            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);
            request.UserAgent = "update ";
            request.Timeout = 5000;
            request.CookieContainer = cookieContainer;
            string content;
            // Unlike GetGlobal, request and XML parsing errors here propagate to the caller.
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            {
                StreamReader sr = new StreamReader(response.GetResponseStream(), Encoding.UTF8);
                content = sr.ReadToEnd();
                sr.Close();
                response.Close();
            }

            Stream stream = new MemoryStream(Encoding.UTF8.GetBytes(content));
            DataTable dt = new DataTable();
            dt.ReadXml(stream);
            return dt;
        }
    }
}
