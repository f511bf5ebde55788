/*
 * Static network helpers that fetch a version string over HTTP, upload a file by FTP, send a mail
 * through SMTP, and download and parse lists of records. Each record is a name line followed by
 * lines starting with "1" and "2". LoadTleDataList drives the main path. GetURLContents fetches
 * the raw bytes without following redirects, ByteArrayToString turns them into ASCII text, and the
 * text is split into three-line records. WriteTleDataSourceFile writes such records back out in
 * the same layout. Most methods catch their own errors and signal them through a return value
 * rather than throwing; the bool results are true on failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.IO;
using System.Windows;


namespace TleTools
{
    static class Web
    {
        /// <summary>
        /// Returns the downloaded text as is, without trimming, or null on any failure, including
        /// an unreachable server.
        /// </summary>
        public static string GetCurrentVersionNumber()
        {
            string versionURL = @"http://www.tle-help.example/" + Global.programNameStr + "/" + Global.programNameStr + "Version.txt";

            string versionNumberStr = null;

            try
            {
                WebClient client = new WebClient();
                versionNumberStr = client.DownloadString(versionURL);   
            }
            catch
            {
                versionNumberStr = null;
            }

            return versionNumberStr;
        }

        /// <summary>
        /// Uploads the file as text re-encoded to UTF-8, so binary files are not sent byte for
        /// byte. Returns the FTP status code name, or "ERROR" when no response was received, as
        /// for a destination that is no FTP address; a failed send alone does not produce "ERROR".
        /// </summary>
        public static string FtpToServer(string filePath, string ftpPath, string ftpUserName, string ftpPassword)
        {
            bool sentError = false;
            bool receivedError = false;
            
            FtpWebRequest request = null;

            try
            {
                request = (FtpWebRequest)WebRequest.Create(ftpPath);
            }
            catch
            {
                return "ERROR";
            }
            request.Method = "STOR";
            request.Credentials = new NetworkCredential(ftpUserName, ftpPassword);

            StreamReader sourceStream = new StreamReader(filePath);
            // The whole file is read as text and re-encoded, so ContentLength below is the UTF-8
            // byte count rather than the file's size on disk.
            byte[] fileContents = Encoding.UTF8.GetBytes(sourceStream.ReadToEnd());
            sourceStream.Close();
            request.ContentLength = fileContents.Length;

            Stream requestStream;

            try
            {
                requestStream = request.GetRequestStream();
                requestStream.Write(fileContents, 0, fileContents.Length);
                requestStream.Close();
            }
            catch
            {
                sentError = true;
            }

            FtpWebResponse response = null;

            try
            {
                response = (FtpWebResponse)request.GetResponse();
                response.Close();
             }
            catch
            {
                receivedError = true;
            }
            if (!receivedError)
            {
                // Gives the name of the FtpStatusCode value, e.g. "ClosingData" for a 226 reply
                // after a completed upload.
                return response.StatusCode.ToString();
            }
            else
            {
                return "ERROR";
            }
        }

        /// <summary>
        /// Sends the message to the sender's own address on port 25 with SSL required. Returns true
        /// when building or sending the message throws.
        /// </summary>
        public static bool SendEmail(string subject, string content, string smtpClient, string mailFrom, string emailUserName, string emailPassword)
        {
            // Create a new sendEmail client.
            bool sendError = false;

            try
            {
                using (System.Net.Mail.MailMessage msg = new System.Net.Mail.MailMessage())
                using (System.Net.Mail.SmtpClient client = new System.Net.Mail.SmtpClient(smtpClient))
                {
                    msg.From = new System.Net.Mail.MailAddress(mailFrom);
                    msg.To.Add(mailFrom);
                    msg.Subject = subject;
                    msg.Body = content;
                    client.Port = 25;
                    client.Credentials = new NetworkCredential(emailUserName, emailPassword);
                    client.EnableSsl = true;
                    client.Send(msg);
                }
            }
            catch
            {
                sendError = true;
            }
            return sendError;
        }

        /// <summary>
        /// Returns only the records that pass the checks below; a failed download or an empty or
        /// short body gives an empty list rather than null.
        /// </summary>
        public static List<TleData> LoadTleDataList(string url)
        {
            List<TleData> tleList = new List<TleData>();
            List<TleData> errorTleList = new List<TleData>(); 
            bool error = false;
            tleList.Clear();
            errorTleList.Clear();

            TleData tle;
            byte[] data = null;

            // tle is filled field by field, which the compiler allows only for a value type, so
            // each Add below stores a copy and reusing tle across groups is harmless.
            tle.satName = null;
            tle.line1 = null;
            tle.line2 = null;

            try
            {
                data = GetURLContents(url);
            }
            catch (Exception)
            {
                error = true;
            }

            if (!error & !(data == null))
            {
                string dataStr = ByteArrayToString(data, EncodingType.ASCII);
                // Splitting on both "\r\n" and "\n" accepts Windows and Unix line ends.
                string[] lines = dataStr.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);

                //Remove empty and blank lines
                lines = lines.Where(x => !string.IsNullOrWhiteSpace(x)).ToArray();

                List<string> lineList = new List<string>(lines.Length);
                lineList.AddRange(lines);

                //Skip header lines in front of the first TLE in ".all" files
                string extension = url.Substring(url.LastIndexOf(".") + 1).Trim();
                int firstTleLine = -1;

                if (extension.ToUpper() == "ALL")
                {
                    // The loop stops four lines early so that i + 4 stays within bounds.
                    for (int i = 0; i < lineList.Count - 4; i++)
                    {
                        // Finds the first i where the next two lines start with "1" and "2" and
                        // the line at i + 4 starts with "1" again, meaning a name at i followed by
                        // a full record and the next record. With two header lines before the
                        // first name, i is 2 and those two lines are removed.
                        if (lineList[i + 1].Trim().Substring(0, 1) == "1")
                        {
                            if (lineList[i + 2].Trim().Substring(0, 1) == "2")
                            {
                                if (lineList[i + 4].Trim().Substring(0, 1) == "1")
                                {
                                    firstTleLine = i;
                                    break;
                                }
                            }
                        }
                    }

                    // If no such pattern is found, the list is kept whole, headers included.
                    if (firstTleLine > -1)
                        lineList.RemoveRange(0, firstTleLine);
                }

                lines = lineList.ToArray();

                int lineStartCounter = 0;

                // Steps in groups of three and stops when fewer than three lines remain, e.g. 7
                // lines give groups at 0 and 3, and the last line is dropped. The stride is fixed,
                // so a missing or extra line shifts every later group.
                while (lineStartCounter < (lines.Count() - 2))
                {
                    tle.satName = lines[lineStartCounter].Trim();
                    tle.line1 = lines[lineStartCounter + 1].Trim();
                    tle.line2 = lines[lineStartCounter + 2].Trim();

                    // A group is kept when the name has at least two characters and the next two
                    // lines begin with "1" and "2".
                    if ((tle.satName.Length > 1) & (tle.line1.Substring(0, 1) == "1") & (tle.line2.Substring(0, 1) == "2"))
                    {
                        tleList.Add(tle);
                    }
                    else
                    {
                        errorTleList.Add(tle);
                    }

                    lineStartCounter = lineStartCounter + 3;
                }
            }
            else
            {
                error = true;
            }  
            return tleList;
        }

        /// <summary>
        /// Picks a decoder for the requested encoding; LoadTleDataList asks for ASCII, so any byte
        /// above 127 decodes as "?".
        /// </summary>
        private static string ByteArrayToString(byte[] bytes, EncodingType encodingType)
        {
            Encoding enc = null;
            switch (encodingType)
            {
                case EncodingType.ASCII:
                    enc = new ASCIIEncoding();
                    break;
                case EncodingType.Unicode:
                    enc = new UnicodeEncoding();
                    break;
                case EncodingType.UTF7:
                    enc = new UTF7Encoding();
                    break;
                case EncodingType.UTF8:
                    enc = new UTF8Encoding();
                    break;
            }

            return enc.GetString(bytes);
        }

        /// <summary>
        /// Returns the response body, or null when the request fails, when the server answers from
        /// a different address, or when the body is too short. The request is created outside the
        /// try, so a malformed URL throws to the caller, where LoadTleDataList catches it.
        /// </summary>
        private static Byte[] GetURLContents(string url)
        {
            bool error = false;

            MemoryStream memStream = new MemoryStream();

            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);
            // Redirects are not followed, so a list that has moved is not fetched from its new
            // location.
            request.AllowAutoRedirect = false;

            WebResponse response = null; 

            try
            {
                response = request.GetResponse();
            }
            catch
            {
                error = true;
            }

            if (!error)
            {
                string redirectedUrl = response.ResponseUri.ToString();

                // The comparison is on the exact text after trimming, so any difference between
                // the response URI's text and the given string yields null.
                if ((redirectedUrl.Trim() != url.Trim()))
                {
                    error = true;
                    response.Close();
                }
            }

            if (!error)
            {
                // Bodies of 100 bytes or fewer are treated as empty and give null; a server that
                // reports no length (-1), as with chunked encoding, is read to the end.
                if (response.ContentLength > 100 || response.ContentLength == -1)
                {
                    // Disposing resp also closes the response once the body has been copied.
                    using (WebResponse resp = response)
                    {
                        using (Stream stream = response.GetResponseStream())
                        {
                            stream.CopyTo(memStream);
                        }
                    }
                    return memStream.ToArray();
                }
                response.Close();
            }
            return null;                        
        }

        /// <summary>
        /// Overwrites the file with three lines per record in name, line1, line2 order, the layout
        /// LoadTleDataList reads. Returns true if opening or writing the file fails.
        /// </summary>
        public static bool WriteTleDataSourceFile(List<TleData> tleList, string filePath)
        {
            bool errorSave = false;
            
            try
            {
                using (StreamWriter outputFile = new StreamWriter(filePath))
                {
                    foreach (TleData tle in tleList)
                    {
                            outputFile.WriteLine(tle.satName);
                            outputFile.WriteLine(tle.line1);
                            outputFile.WriteLine(tle.line2);
                    }
                }
            
            }
            catch
            {
                errorSave = true;
            }

            return errorSave;
        }
    }
}
