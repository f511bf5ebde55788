// STAND-IN for the Space-Track API (www.space-track.org), which can't be reached from here. It
// serves the two calls SpaceTrack.GetSpaceTrack makes, from a 3le data file, for one account:
//   POST /ajaxauth/login (form fields identity, password): sets a session cookie, or answers
//        {"Login":"Failed"} with no cookie
//   GET  /basicspacedata/query/class/tle_latest/.../NORAD_CAT_ID/<ids>/EPOCH/<from>--<to>/...:
//        401 without the cookie; else, for each requested number, the newest set in the data file
//        whose epoch lies in the range, as "0 NAME" / line 1 / line 2, ordered by NORAD number.
// Usage: mono SpaceTrackServer.exe 127.0.0.1:PORT DATAFILE USER PASSWORD
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace SpaceTrackServer
{
    internal class SpaceTrackServer
    {
        private static string dataFile;
        private static string userName;
        private static string password;
        private static List<string> sessions = new List<string>();

        static void Main(string[] args)
        {
            dataFile = args[1];
            userName = args[2];
            password = args[3];

            HttpListener listener = new HttpListener();
            // This stub serves plain http on the address given, while the real service is reached
            // over https.
            listener.Prefixes.Add("http://" + args[0] + "/");
            listener.Start();
            Console.WriteLine("Space-Track stand-in listening on http://" + args[0] + "/");

            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    Answer(context);
                }
                catch (Exception ex)
                {
                    Reply(context.Response, 400, ex.Message);
                }
            }
        }

        private static void Answer(HttpListenerContext context)
        {
            string path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath);

            if (context.Request.HttpMethod == "POST" && path == "/ajaxauth/login")
            {
                Dictionary<string, string> form = new Dictionary<string, string>();
                string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                foreach (string pair in body.Split('&'))
                {
                    string[] keyValue = pair.Split(new[] { '=' }, 2);
                    form[keyValue[0]] = keyValue.Length > 1 ? Uri.UnescapeDataString(keyValue[1].Replace('+', ' ')) : "";
                }

                if (form.ContainsKey("identity") && form["identity"] == userName &&
                    form.ContainsKey("password") && form["password"] == password)
                {
                    string session = Guid.NewGuid().ToString("N");
                    sessions.Add(session);
                    context.Response.SetCookie(new Cookie("chocolatechip", session, "/"));
                    Reply(context.Response, 200, "\"\"");
                }
                else
                {
                    Reply(context.Response, 200, "{\"Login\":\"Failed\"}");
                }
                return;
            }

            if (path.StartsWith("/basicspacedata/query/class/tle_latest/"))
            {
                Cookie cookie = context.Request.Cookies["chocolatechip"];
                if (cookie == null || !sessions.Contains(cookie.Value))
                {
                    Reply(context.Response, 401, "Unauthorized");
                    return;
                }

                // The query is a list of predicate/value pairs.
                string[] parts = path.Split('/');
                // Only the NORAD_CAT_ID and EPOCH values are read here. ORDINAL, orderby and
                // format are ignored, so the reply is 3le text ordered by number whatever they
                // say, while the real API applies each predicate given.
                string[] noradNumbers = parts[Array.IndexOf(parts, "NORAD_CAT_ID") + 1].Split(',');
                string[] range = parts[Array.IndexOf(parts, "EPOCH") + 1].Split(new[] { "--" }, StringSplitOptions.None);
                DateTime from = DateTime.Parse(range[0], CultureInfo.InvariantCulture);
                DateTime to = DateTime.Parse(range[1], CultureInfo.InvariantCulture);

                string[] lines = File.ReadAllLines(dataFile).Where(x => x.Trim().Length > 0).ToArray();
                StringBuilder reply = new StringBuilder();

                foreach (string norad in noradNumbers.Select(x => x.Trim()).Distinct().OrderBy(x => Convert.ToInt32(x)))
                {
                    int newest = -1;
                    for (int i = 0; i + 2 < lines.Length; i += 3)
                    {
                        string line1 = lines[i + 1];
                        DateTime epoch = Epoch(line1);
                        if (line1.Substring(2, 5).Trim() == norad && epoch >= from && epoch <= to &&
                            (newest < 0 || epoch > Epoch(lines[newest + 1])))
                        {
                            newest = i;
                        }
                    }

                    if (newest >= 0)
                    {
                        string name = lines[newest].Trim();
                        reply.Append((name.StartsWith("0 ") ? name : "0 " + name) + "\r\n");
                        reply.Append(lines[newest + 1].Trim() + "\r\n");
                        reply.Append(lines[newest + 2].Trim() + "\r\n");
                    }
                }

                Reply(context.Response, 200, reply.ToString());
                return;
            }

            // Any other path or method gets 404 here, while the real API answers many request
            // classes this stub does not serve.
            Reply(context.Response, 404, "Not Found");
        }

        // The epoch of line 1, columns 19-32: two-digit year (57-99 are 19xx) and day of the year.
        private static DateTime Epoch(string line1)
        {
            int year = Convert.ToInt32(line1.Substring(18, 2));
            double day = double.Parse(line1.Substring(20, 12), CultureInfo.InvariantCulture);
            year += (year >= 57) ? 1900 : 2000;
            return new DateTime(year, 1, 1).AddDays(day - 1.0);
        }

        private static void Reply(HttpListenerResponse response, int statusCode, string text)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            response.StatusCode = statusCode;
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }
    }
}
