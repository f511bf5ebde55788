using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;

namespace TleTools
{
    /// <summary>
    /// SpaceTrack:  fetches TLE data sets from the Space-Track API
    /// </summary>
    public class SpaceTrack
    {
        /// <summary>
        /// getSpaceTrack:  log in, then ask for the newest set of each NORAD number with an epoch between
        /// fromUtc and toUtc; returns the reply in 3le form (name, line 1, line 2), or null on any failure
        /// </summary>
        /// <param name="noradArray"></param>
        /// <param name="fromUtc"></param>
        /// <param name="toUtc"></param>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public string GetSpaceTrack(string[] noradArray, DateTime fromUtc, DateTime toUtc, string userName, string password)
        {
            string tleString = null;

            // SPACETRACK_URL points the requests at another server, such as a local stand-in.
            string baseUrl = Environment.GetEnvironmentVariable("SPACETRACK_URL");
            if (string.IsNullOrEmpty(baseUrl))
            {
                baseUrl = "https://www.space-track.org";
            }
            baseUrl = baseUrl.TrimEnd('/');

            // The range carries the time of day, so a set from today lies inside it.
            string dateFormat = "yyyy-MM-dd HH:mm:ss";
            string queryUrl = baseUrl + "/basicspacedata/query/class/tle_latest/ORDINAL/1/NORAD_CAT_ID/" +
                              string.Join(",", noradArray) + "/EPOCH/" +
                              fromUtc.ToString(dateFormat, CultureInfo.InvariantCulture) + "--" +
                              toUtc.ToString(dateFormat, CultureInfo.InvariantCulture) +
                              "/orderby/NORAD_CAT_ID/format/3le";

            try
            {
                // The session cookie set by the login goes with the query.
                CookieContainer cookies = new CookieContainer();

                HttpWebRequest loginRequest = (HttpWebRequest)WebRequest.Create(baseUrl + "/ajaxauth/login");
                loginRequest.Method = "POST";
                loginRequest.CookieContainer = cookies;
                loginRequest.ContentType = "application/x-www-form-urlencoded";
                byte[] form = Encoding.UTF8.GetBytes("identity=" + Uri.EscapeDataString(userName) +
                                                     "&password=" + Uri.EscapeDataString(password));
                using (Stream requestStream = loginRequest.GetRequestStream())
                {
                    requestStream.Write(form, 0, form.Length);
                }
                loginRequest.GetResponse().Close();

                // A refused login leaves no session, and the query then fails with 401.
                HttpWebRequest queryRequest = (HttpWebRequest)WebRequest.Create(queryUrl);
                queryRequest.CookieContainer = cookies;
                using (WebResponse response = queryRequest.GetResponse())
                {
                    using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                    {
                        tleString = reader.ReadToEnd();
                    }
                }
            }
            catch
            {
                tleString = null;
            }

            return tleString;
        }
    }
}
