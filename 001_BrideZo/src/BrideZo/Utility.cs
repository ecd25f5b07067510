namespace BrideZo
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using RestSharp;
    using System.Drawing;
    using System.Drawing.Imaging;
    using Ionic.Zip;
    using System.Diagnostics;
    using Win32 = Microsoft.Win32;
    using System.IO;
    using Drawing = System.Drawing;
    using System.Windows.Interop;
    using System.Security.Principal;
    using Newtonsoft.Json.Linq;
    using System.Windows.Media;

    public class Utility
    {
        public static string GetBuildNumber()
        {
            return "1069.0";
        }

        /// <summary>
        /// On Yes, the purchase page opens in the default browser. A failure to launch it is
        /// ignored so the caller carries on.
        /// </summary>
        public static void showTrialMessageBox(string customMessage, string actionMessage = "Would you like to upgrade to the FULL version of BrideZo?")
        {
            MessageBoxResult result = MessageBox.Show(customMessage + "\r\n\r\n" + actionMessage, "BRIDEZO", MessageBoxButton.YesNo, MessageBoxImage.Information);
            if (result == MessageBoxResult.Yes)
            {
                try
                {
                    Process.Start("https://vendor.example/buynow/");
                }
                catch (Exception)
                {

                }

            }
        }

        #region SQL Related
        /// <summary>
        /// Doubles single quotes so the value can sit inside a single-quoted SQL literal. A null
        /// input throws.
        /// </summary>
        public static string SQLPrepare(string input)
        {
            return input.Replace("'", "''");
        }
        #endregion
        /// <summary>
        /// Open a Browse window to select a folder
        /// </summary>
        /// <returns>Returns the path to the selected folder</returns>
        public static string browseForFolder(string title)
        {
            // A file dialog serves as a folder picker. CheckFileExists is off so the placeholder
            // name can be accepted, and only the directory part of the chosen path is returned.
            // Cancelling gives an empty string, not null.
            var dialog = new Win32.OpenFileDialog();
            dialog.Title = title;
            dialog.FileName = "Select this folder";
            dialog.CheckFileExists = false;

            if (dialog.ShowDialog() == true)
            {
                return Path.GetDirectoryName(dialog.FileName);
            }
            return "";
        }
        /// <summary>
        /// Open a Browse window to select a file
        /// </summary>
        /// <returns>Returns the path to the selected file</returns>
        public static string browseToOpenPDFFile(string title, bool multiSelect, string filter = "PDF Files |*.pdf|All Files|*.*", bool openForReading = false)
        {
            var dialog = new Win32.OpenFileDialog();
            dialog.Title = title;
            dialog.Multiselect = multiSelect;
            dialog.Filter = filter;
            
            if (dialog.ShowDialog() == true)
            {
                return dialog.FileName;
            }
            return null;
        }

        /// <summary>
        /// Returns every selected path, or null when the dialog is cancelled.
        /// </summary>
        public static List<string> browseToOpenMultiplePDFFile(string title, string filter = "PDF Files |*.pdf|All Files|*.*")
        {
            var dialog = new Win32.OpenFileDialog();
            dialog.Title = title;
            dialog.Multiselect = true;
            dialog.Filter = filter;

            if (dialog.ShowDialog() == true)
            {
                return dialog.FileNames.ToList();
            }
            return null;
        }

        /// <summary>
        /// Open a Browse window to select a file
        /// </summary>
        /// <returns>Returns the path to the selected file</returns>
        public static string browseToSavePDFFile(string title, string filter = "PDF Files |*.pdf|All Files|*.*")
        {
            var dialog = new Win32.SaveFileDialog();
            dialog.Title = title;
            dialog.Filter = filter;

            if (dialog.ShowDialog() == true)
            {
                return dialog.FileName;
            }
            return null;
        }

        /// <summary>
        /// Convert datetime to epoch date
        /// </summary>
        /// <returns>Returns the unix date</returns>
        public static double toEpochDate(DateTime date)
        {
            // The epoch has DateTimeKind.Unspecified, so the Kind of the input is not taken into
            // account. For example, 1970-01-02 00:00 gives 86400.
            var dto = new DateTime(1970, 1, 1, 0, 0, 0);
            return date.Subtract(dto).TotalSeconds;
        }

        /// <summary>
        /// Convert epoch date to datetime
        /// </summary>
        /// <returns>Returns the datetime</returns>
        public static DateTime fromEpochDate(Double epochDate)
        {
            // Inverse of toEpochDate: 86400 gives 1970-01-02 00:00 with Kind Unspecified.
            var dto = new DateTime(1970, 1, 1, 0, 0, 0);
            return dto.AddSeconds(epochDate);
        }

        /// <summary>
        /// Check if the string containing a set of page ranges is valid or not.
        /// </summary>
        /// <returns>Returns boolean</returns>
        public static bool isPageRangeValid(string pageRanges, int totalPages)
        {
            // An empty string splits into one empty entry, which fails to parse, so "" is invalid.
            // A null input throws.
            var ranges = pageRanges.Split(',');

            foreach(string range in ranges)
            {
               

                if (range.Contains("-"))
                {
                    string[] bounds = range.Split('-');
                    string lowerBoundString = bounds[0].Trim();
                    string higherBoundString = bounds[1].Trim();

                    Int32 lowerBound = 0;
                    Int32 higherBound = 0;
                    if (!Int32.TryParse(lowerBoundString, out lowerBound))
                    {
                        return false;
                    }

                    if (lowerBound > totalPages)
                    {
                        return false;
                    }

                    if (!Int32.TryParse(higherBoundString, out higherBound))
                    {
                        return false;
                    }

                    if (higherBound > totalPages)
                    {
                        return false;
                    }

                    if (lowerBound > higherBound)
                    {
                        return false;
                    }

                }
                else
                {
                    Int32 pageNumber = 0;
                    if (!Int32.TryParse(range.Trim(), out pageNumber))
                    {
                        return false;
                    }

                    if( pageNumber > totalPages )
                    {
                        return false;
                    }
                }

            }
            return true;
        }

        /// <summary>
        /// Combines all images from this array into one long strip image, JPEG unless another format is given.
        /// </summary>
        /// <returns>Returns the path to the combined image in the temp folder</returns>
        public static string CombineImages(List<string> files, ImageFormat format = null)
        {
            // Stacks the images top to bottom in list order into a new image with a random name in
            // TEMP. The canvas takes the width of the last image read. For example, heights 100
            // and 200 give a 300-pixel-high canvas, with the second image drawn at y = 100.
            string output = System.IO.Path.Combine(Environment.GetEnvironmentVariable("TEMP"), $"{Guid.NewGuid().ToString()}.jpg");
            var images = new List<int>();
            int bitmapWidth = 0;
            int totalImageHeight = 0;
            int count = 0;

            foreach (string img in files)
            {
                // This first pass only measures. Each image is disposed at once so its file is not
                // kept open.
                var tempImage = Drawing.Image.FromFile(img);
                images.Add(tempImage.Height);
                bitmapWidth = tempImage.Width;

                totalImageHeight += tempImage.Height;

                tempImage.Dispose();
            }

            images.Sort();  // this will keep all the images sorted by the size.

            Bitmap bitmap = new Bitmap(bitmapWidth, totalImageHeight);
            Drawing.Graphics g = Drawing.Graphics.FromImage(bitmap);
            // Set the resolution
            g.InterpolationMode = Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            g.Clear(Drawing.SystemColors.AppWorkspace);

            foreach (string img in files)
            {
                var tempImage = Drawing.Image.FromFile(img);

                // totalImageHeight has already sized the canvas, so it is reused here as the next
                // draw offset, starting again from the first image's height.
                if (count == 0)
                {
                    g.DrawImage(tempImage, new Drawing.Point(0, 0));
                    count++;
                    totalImageHeight = tempImage.Height;
                }
                else
                {
                    g.DrawImage(tempImage, new Drawing.Point(0, totalImageHeight));

                    totalImageHeight += tempImage.Height;
                }
                tempImage.Dispose();//need to dispose here
            }
            g.Dispose();
            bitmap.Save(output, format ?? ImageFormat.Jpeg);
            bitmap.Dispose();

            return output;
        }

        /// <summary>
        /// GetDeviceCaps indices for logical pixels per inch, horizontal and vertical.
        /// </summary>
        public enum DeviceCap
        {
            LOGPIXELSX = 88,
            LOGPIXELSY = 90
        }

        [System.Runtime.InteropServices.DllImport("gdi32.dll", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
        public static extern int GetDeviceCaps(IntPtr hDC, int nIndex);
        
        /// <summary>
        /// Find the DPI of the currently active monitor or the primary monitor
        /// </summary>
        /// <returns>Returns the horizontal DPI</returns>
        public static int getDPI()
        {
            try
            {
                IntPtr desktop = Drawing.Graphics.FromHwnd(IntPtr.Zero).GetHdc();
                int LogicalPixelsX = GetDeviceCaps(desktop, (int)DeviceCap.LOGPIXELSX);
                int LogicalPixelsY = GetDeviceCaps(desktop, (int)DeviceCap.LOGPIXELSY);
   
                
                return LogicalPixelsX;
            }
            catch (Exception)
            {
                return 96;
            }
        }

        /// <summary>
        /// Zip the given array of files into a single zip file
        /// </summary>
        /// <returns>Returns true when the zip file has been saved</returns>
        public static bool zipFiles(List<string>files, string zipFile)
        {
            // Entries go to the archive root with no folder paths kept. The method returns true or
            // throws, and it never returns false.
            using (ZipFile zip = new ZipFile())
            {
                zip.AddFiles(files, false, "");
                zip.Save(zipFile);
            }
            return true;
        }

        public static bool zipDirectory(string path, string output)
        {
            // The folder's contents sit at the archive root, not under a folder named after it.
            // The method returns true or throws.
            using (ZipFile zip = new ZipFile())
            {
                zip.AddDirectory(path, "");
                zip.Save(output);
            }

            return true;
        }

        /// <summary>
        /// Get response from a POST API call and returns it in string format
        /// </summary>
        /// <returns>Returns response from POST reqeust in string format</returns>
        public static string MakePostAPICall(string url, string endpoint, Dictionary<string,string> dic, KeyValuePair<string,string> header = default)
        {
            try
            {
                var client = new RestClient(url);
                var request = new RestRequest(endpoint, Method.POST);

                if (dic != null)
                {
                    foreach (KeyValuePair<string, string> entry in dic)
                    {
                        request.AddParameter(entry.Key, entry.Value);
                    }
                }

                if (header.Key != null)
                {
                    request.AddHeader(header.Key, header.Value);
                }

                IRestResponse response = client.Execute(request);
                var content = response.Content;

                // Check to see if there are any errors
                if (response.StatusCode != System.Net.HttpStatusCode.OK)
                    throw new Exception(response.Content);

                // Clean up objects and variables
                client = null;
                request = null;
                response = null;


                return content;
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Get response from a GET API call and returns it in string format
        /// </summary>
        /// <returns>Returns response from GET reqeust in string format</returns>
        public static string MakeGetAPICall(string url, string endpoint, KeyValuePair<string, string> header, Dictionary<string,object>body = null)
        {
            try
            {
                var client = new RestClient(url);
                var request = new RestRequest(endpoint, Method.GET);

                if (header.Key != null)
                {
                    request.AddHeader(header.Key, header.Value);
                }

                if(body != null)
                {
                    foreach(KeyValuePair<string, object> entry in body)
                    {
                        request.AddParameter(entry.Key, entry.Value);
                    }
                }

                IRestResponse response = client.Execute(request);
                var content = response.Content;

                // Clean up objects and variables
                client = null;
                request = null;

                return content;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Check to see if the current logged in user is an admin
        /// </summary>
        /// <returns>Returns true if the user is an admin</returns>
        public static bool isUserAdmin()
        {
           
            try
            {
                // Checks the Administrator role of the current token. Under UAC, a non-elevated
                // administrator reports false. Any failure also returns false.
                return (new WindowsPrincipal(WindowsIdentity.GetCurrent())).IsInRole(WindowsBuiltInRole.Administrator);
            }
            catch (Exception)
            {
                return false;
            }
            
        }

        public static string GenerateRandomString(int length = 8)
        {
            int start = 97;
            int end = 122;
            List<char> generatedLetters = new List<char>();
            for (int i = 0; i <= length; i++)
            {
                Random random = new Random();
                int next = random.Next(start, end);
                while (generatedLetters.Contains((char)next))
                {
                    next = random.Next(start, end);
                }
                char temp = (char)next;
                generatedLetters.Add(temp);
            }
            return (String.Join("", generatedLetters.ToArray()));
        }

        /// <summary>
        /// With no output folder, or the input's own folder (compared case-insensitively), the name
        /// gets "_" plus the suffix, which defaults to "processed". With a different folder, the
        /// original name is kept and no suffix is added. For example, C:\a\doc.pdf with "ocr" gives
        /// C:\a\doc_ocr.pdf, and with D:\out it gives D:\out\doc.pdf.
        /// </summary>
        public static string GetNewFileNameFromExisting(string input, string suffix, string outputFolder = "")
        {
            string outputDirectory;
            string extraUnderScore = "_";
            if (String.IsNullOrEmpty(outputFolder) || (outputFolder.ToLower() == Path.GetDirectoryName(input).ToLower()))
            {
                outputDirectory = Path.GetDirectoryName(input);
                if (String.IsNullOrEmpty(suffix))
                {
                    suffix = "processed";
                }

                if (String.IsNullOrEmpty(extraUnderScore))
                {
                    extraUnderScore = "_";
                }
            }
            else
            {
                outputDirectory = outputFolder;
                suffix = "";
                extraUnderScore = "";
            }

            var inputFileNameWithoutExt = Path.GetFileNameWithoutExtension(input);
            var outputFileExt = Path.GetExtension(input);

            return Path.Combine(outputDirectory, inputFileNameWithoutExt + extraUnderScore + suffix + outputFileExt);
        }

        /// <summary>
        /// Only JSON objects and arrays count. A bare value such as 5 or "x" returns false even
        /// though JToken would parse it. Surrounding whitespace is ignored.
        /// </summary>
        public static bool IsValidJson(string strInput)
        {
            if (String.IsNullOrWhiteSpace(strInput)) { return false; }
            strInput = strInput.Trim();
            if ((strInput.StartsWith("{") && strInput.EndsWith("}")) || //For object
                (strInput.StartsWith("[") && strInput.EndsWith("]"))) //For array
            {
                try
                {
                    var obj = JToken.Parse(strInput);
                    return true;
                }
                catch (Newtonsoft.Json.JsonReaderException) //Exception in parsing json
                {
                    return false;
                }
                catch (Exception) //some other exception
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
    }
}
