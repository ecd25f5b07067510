/*
 * Groups static helpers that share no state: file and folder dialogs, output-path building,
 * page-range checks, vertical image merging, zipping, REST calls through RestSharp, Unix-time
 * conversion and working-set trimming. Each dialog helper builds its own dialog and each HTTP
 * helper its own RestClient and request. ResolveOutputPath falls back on SelectFolder when the
 * input path gives no usable folder. Most helpers catch exceptions and report failure as an empty
 * string, null, false or a (false, message) tuple, so callers must check return values; the image
 * and zip helpers let exceptions through.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.Principal;
using Ionic.Zip;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;

public sealed class AppUtilities
{
    /// <summary>
    /// Used by GetScreenDpi to read the logical pixels-per-inch of the screen device context.
    /// </summary>
    [DllImport("gdi32.dll", EntryPoint = "GetDeviceCaps", ExactSpelling = true, CharSet = CharSet.Auto, SetLastError = true)]
    public static extern int GetDeviceCaps(IntPtr hdc, int index);

    /// <summary>
    /// Passing -1 for both sizes asks Windows to trim the process working set; TrimWorkingSet calls
    /// it that way.
    /// </summary>
    [DllImport("kernel32.dll", EntryPoint = "SetProcessWorkingSetSize")]
    private static extern int SetProcessWorkingSetSize(IntPtr process, int minimumSize, int maximumSize);

    /// <summary>
    /// Either asks the user for a folder (when the path is empty or contains the string-table
    /// marker) or uses the path's own directory; in both cases the same fixed file name is
    /// appended, and a cancelled folder dialog yields an empty string.
    /// </summary>
    public static string ResolveOutputPath(string filePath)
    {
        string result = string.Empty;
        if (string.IsNullOrEmpty(filePath) || filePath.Contains(StringTable.Get(276898554)))
        {
            string folder = SelectFolder(StringTable.Get(276906159));
            if (!string.IsNullOrEmpty(folder))
            {
                result = Path.Combine(folder, StringTable.Get(276907893));
            }
        }
        else
        {
            result = Path.Combine(Path.GetDirectoryName(filePath), StringTable.Get(276907893));
        }
        return result;
    }

    public static string DefaultFileName()
    {
        return StringTable.Get(276907873);
    }

    public static void ConfirmAndOpen(string message, string detail)
    {
        // Only a Yes answer starts the fixed string-table target; message and detail are only
        // shown, and a failure to start the process is silently ignored.
        var answer = System.Windows.MessageBox.Show(message + StringTable.Get(276907884) + detail, StringTable.Get(276916619), System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Asterisk);
        if (answer == System.Windows.MessageBoxResult.Yes)
        {
            try
            {
                Process.Start(StringTable.Get(276907799));
            }
            catch (Exception)
            {
            }
        }
    }

    public static string ReplaceSeparators(string text)
    {
        return text.Replace(StringTable.Get(276901483), StringTable.Get(276907837));
    }

    /// <summary>
    /// A file dialog serves as a folder picker: with a preset file name and CheckFileExists off,
    /// the user can confirm inside any folder, and only the directory part of the chosen path is
    /// returned; cancelling returns an empty string.
    /// </summary>
    public static string SelectFolder(string title)
    {
        var dialog = new OpenFileDialog();
        dialog.Title = title;
        dialog.FileName = StringTable.Get(276895488);
        dialog.CheckFileExists = false;
        if (dialog.ShowDialog() == true)
        {
            return Path.GetDirectoryName(dialog.FileName);
        }
        return string.Empty;
    }

    /// <summary>
    /// Even with multiselect on, only FileName, the first selection, is returned; cancel gives an
    /// empty string.
    /// </summary>
    public static string ShowOpenFileDialog(string title, bool multiselect, string filter, bool unused)
    {
        var dialog = new OpenFileDialog();
        dialog.Title = title;
        dialog.Multiselect = multiselect;
        dialog.Filter = filter;
        if (dialog.ShowDialog() == true)
        {
            return dialog.FileName;
        }
        return string.Empty;
    }

    /// <summary>
    /// The initial file is preselected only if it exists; cancelling returns null, not an empty
    /// list.
    /// </summary>
    public static List<string> ShowOpenFilesDialog(string title, string filter, string initialFile)
    {
        var dialog = new OpenFileDialog();
        dialog.Title = title;
        dialog.Multiselect = true;
        dialog.Filter = filter;
        if (!string.IsNullOrEmpty(initialFile) && File.Exists(initialFile))
        {
            dialog.FileName = initialFile;
        }
        if (dialog.ShowDialog() == true)
        {
            return dialog.FileNames.ToList();
        }
        return null;
    }

    /// <summary>
    /// Cancelling returns null, unlike ShowOpenFileDialog's empty string.
    /// </summary>
    public static string ShowSaveFileDialog(string title, string filter)
    {
        var dialog = new SaveFileDialog();
        dialog.Title = title;
        dialog.Filter = filter;
        if (dialog.ShowDialog() == true)
        {
            return dialog.FileName;
        }
        return null;
    }

    public static double ToUnixTime(DateTime date, bool toUniversal)
    {
        // The epoch has Kind Unspecified and Subtract ignores Kind, so with toUniversal false a
        // local time is counted as if it were UTC; 1970-01-02 00:00 gives 86400.
        var epoch = new DateTime(1970, 1, 1, 0, 0, 0);
        if (toUniversal)
        {
            date = date.ToUniversalTime();
        }
        return date.Subtract(epoch).TotalSeconds;
    }

    public static DateTime FromUnixTime(double seconds, bool toLocal)
    {
        var epoch = new DateTime(1970, 1, 1, 0, 0, 0);
        // AddSeconds(86400) gives 1970-01-02 00:00 with Kind Unspecified; ToLocalTime treats that
        // as UTC and shifts it by the local offset.
        DateTime result = epoch.AddSeconds(seconds);
        if (toLocal)
        {
            result = result.ToLocalTime();
        }
        return result;
    }

    /// <summary>
    /// Every comma-separated part must parse as a page or a range whose bounds do not exceed
    /// pageCount, with the start not after the end; only the upper bound is checked. With pageCount
    /// 5, "3,5" passes while "7" or "4-2" fails, and an empty part such as after a trailing comma
    /// fails because it cannot parse.
    /// </summary>
    public static bool IsValidPageRange(string range, int pageCount)
    {
        foreach (string part in range.Split(','))
        {
            if (part.Contains(StringTable.Get(276914776)))
            {
                string[] bounds = part.Split('-');
                string fromText = bounds[0].Trim();
                string toText = bounds[1].Trim();
                int from;
                int to;
                if (!int.TryParse(fromText, out from) || from > pageCount)
                {
                    return false;
                }
                if (!int.TryParse(toText, out to) || to > pageCount)
                {
                    return false;
                }
                if (from > to)
                {
                    return false;
                }
            }
            else
            {
                int page;
                if (!int.TryParse(part.Trim(), out page) || page > pageCount)
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Stacks the images top to bottom into one JPEG at a fixed name under an environment-variable
    /// folder, so each call overwrites the previous result. Every file is opened twice, first to
    /// measure and then to draw.
    /// </summary>
    public static string MergeImagesToJpeg(List<string> imageFiles)
    {
        string outputPath = Path.Combine(Environment.GetEnvironmentVariable(StringTable.Get(276894784)), StringTable.Get(276907814));
        int width = 0;
        int totalHeight = 0;
        foreach (string file in imageFiles)
        {
            Image image = Image.FromFile(file);
            // Width is overwritten each pass, so the last image sets it: widths 800 then 600 with
            // heights 100 and 200 give a 600x300 canvas and the wider image is cropped. An empty
            // list leaves both sizes at 0, which Bitmap rejects with an exception.
            width = image.Width;
            totalHeight += image.Height;
            image.Dispose();
        }
        var bitmap = new Bitmap(width, totalHeight);
        Graphics graphics = Graphics.FromImage(bitmap);
        graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
        // The background shows wherever an image is narrower than the canvas.
        graphics.Clear(SystemColors.AppWorkspace);
        // offset accumulates heights so each image starts directly below the one before.
        int offset = 0;
        foreach (string file in imageFiles)
        {
            Image image = Image.FromFile(file);
            graphics.DrawImage(image, new Point(0, offset));
            offset += image.Height;
            image.Dispose();
        }
        graphics.Dispose();
        bitmap.Save(outputPath, ImageFormat.Jpeg);
        bitmap.Dispose();
        return outputPath;
    }

    /// <summary>
    /// Only the horizontal DPI is returned; any exception falls back to 96, the standard Windows
    /// default.
    /// </summary>
    public static int GetScreenDpi()
    {
        try
        {
            IntPtr hdc = Graphics.FromHwnd(IntPtr.Zero).GetHdc();
            int dpi = GetDeviceCaps(hdc, (int)BrideZo.Utility.DeviceCap.LOGPIXELSX);
            GetDeviceCaps(hdc, (int)BrideZo.Utility.DeviceCap.LOGPIXELSY);
            return dpi;
        }
        catch (Exception)
        {
            return 96;
        }
    }

    /// <summary>
    /// DotNetZip exceptions propagate to the caller; false is never returned. With false and an
    /// empty folder name, every file lands at the archive root without its source folders.
    /// </summary>
    public static bool CreateZipFromFiles(List<string> files, string zipPath)
    {
        using (var zip = new ZipFile())
        {
            zip.AddFiles(files, false, string.Empty);
            zip.Save(zipPath);
        }
        return true;
    }

    public static bool ZipDirectory(string directory, string zipPath)
    {
        using (var zip = new ZipFile())
        {
            // The empty archive path puts the directory's contents at the root of the zip, not
            // inside a folder named after it.
            zip.AddDirectory(directory, string.Empty);
            zip.Save(zipPath);
        }
        return true;
    }

    /// <summary>
    /// Posts the file as multipart data under a string-table field name, plus a fixed header, the
    /// given parameters and the given headers. Only status 200 counts as success and yields (true,
    /// body); any other status, a transport failure, or null dictionaries end in the catch as
    /// (false, message).
    /// </summary>
    public static Tuple<bool, string> UploadFile(string baseUrl, string resource, string filePath, Dictionary<string, string> parameters, Dictionary<string, string> headers)
    {
        try
        {
            var client = new RestClient(baseUrl);
            var request = new RestRequest(resource, Method.POST);
            request.AddFile(StringTable.Get(276907976), filePath);
            request.AddHeader(StringTable.Get(276908023), StringTable.Get(276908010));
            foreach (KeyValuePair<string, string> parameter in parameters)
            {
                request.AddParameter(parameter.Key, parameter.Value);
            }
            foreach (KeyValuePair<string, string> header in headers)
            {
                request.AddHeader(header.Key, header.Value);
            }
            IRestResponse response = client.Execute(request);
            string content = response.Content;
            if (response.StatusCode != HttpStatusCode.OK)
            {
                throw new Exception(response.Content);
            }
            return new Tuple<bool, string>(true, content);
        }
        catch (Exception ex)
        {
            return new Tuple<bool, string>(false, ex.Message);
        }
    }

    /// <summary>
    /// Sends body as the raw request body. A default KeyValuePair has a null Key, which skips the
    /// extra header. On failure the exception goes into error and null is returned; on success
    /// error is left as the caller passed it.
    /// </summary>
    public static string PostRequestBody(string baseUrl, string resource, string body, KeyValuePair<string, string> header, ref Exception error)
    {
        try
        {
            var client = new RestClient(baseUrl);
            var request = new RestRequest(resource, Method.POST);
            request.AddParameter(StringTable.Get(276907908), body, ParameterType.RequestBody);
            if (header.Key != null)
            {
                request.AddHeader(header.Key, header.Value);
            }
            IRestResponse response = client.Execute(request);
            string content = response.Content;
            // IsSuccessful requires a completed response with a 2xx status, so both transport
            // errors and error statuses throw here.
            if (!response.IsSuccessful)
            {
                throw new Exception(response.StatusDescription + StringTable.Get(276893182) + response.Content);
            }
            return content;
        }
        catch (Exception ex)
        {
            error = ex;
            return null;
        }
    }

    /// <summary>
    /// Same flow as PostRequestBody but sends form parameters (null allowed) and reports every
    /// failure only as null.
    /// </summary>
    public static string PostForm(string baseUrl, string resource, Dictionary<string, string> parameters, KeyValuePair<string, string> header)
    {
        try
        {
            var client = new RestClient(baseUrl);
            var request = new RestRequest(resource, Method.POST);
            if (parameters != null)
            {
                foreach (KeyValuePair<string, string> parameter in parameters)
                {
                    request.AddParameter(parameter.Key, parameter.Value);
                }
            }
            if (header.Key != null)
            {
                request.AddHeader(header.Key, header.Value);
            }
            IRestResponse response = client.Execute(request);
            string content = response.Content;
            if (!response.IsSuccessful)
            {
                throw new Exception(response.Content);
            }
            return content;
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// The body is returned whatever the status code, so an error page comes back as content; null
    /// appears only if building or running the request throws.
    /// </summary>
    public static string GetRequest(string baseUrl, string resource, KeyValuePair<string, string> header, Dictionary<string, object> parameters)
    {
        try
        {
            var client = new RestClient(baseUrl);
            var request = new RestRequest(resource, Method.GET);
            if (header.Key != null)
            {
                request.AddHeader(header.Key, header.Value);
            }
            if (parameters != null)
            {
                foreach (KeyValuePair<string, object> parameter in parameters)
                {
                    request.AddParameter(parameter.Key, parameter.Value);
                }
            }
            return client.Execute(request).Content;
        }
        catch (Exception)
        {
            return null;
        }
    }

    public static bool IsRunningAsAdmin()
    {
        try
        {
            // A failing check counts as not elevated.
            return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Returns distinct lowercase letters in random order, capped at 26 because the loop stops at
    /// last - first: a count of 30 gives all 26 letters, and 0 or less gives an empty string.
    /// </summary>
    public static string RandomLetters(int count)
    {
        int first = 'a';
        int last = 'z' + 1;
        var letters = new List<char>();
        for (int i = 0; i < count && i < last - first; i++)
        {
            var random = new Random();
            int code = random.Next(first, last);
            // Redraws until a letter not yet used comes up, which keeps every letter in the result
            // unique.
            while (letters.Contains((char)code))
            {
                code = random.Next(first, last);
            }
            letters.Add((char)code);
        }
        return new string(letters.ToArray());
    }

    /// <summary>
    /// Writing next to the input (no output folder, or the same folder compared case-insensitively)
    /// inserts a separator and suffix before the extension, using a default suffix when none is
    /// given; another folder keeps prefix + name + extension with no suffix. For C:\a\doc.pdf,
    /// suffix x and no folder: C:\a\ + prefix + doc + separator + x + .pdf.
    /// </summary>
    public static string BuildOutputPath(string filePath, string suffix, string outputFolder, string prefix)
    {
        string folder;
        string separator = StringTable.Get(276914768);
        if (string.IsNullOrEmpty(outputFolder) || outputFolder.ToLower() == Path.GetDirectoryName(filePath).ToLower())
        {
            folder = Path.GetDirectoryName(filePath);
            if (string.IsNullOrEmpty(suffix))
            {
                suffix = StringTable.Get(276903880);
            }
        }
        else
        {
            folder = outputFolder;
            suffix = string.Empty;
            separator = string.Empty;
        }
        string name = Path.GetFileNameWithoutExtension(filePath);
        string extension = Path.GetExtension(filePath);
        return Path.Combine(folder, prefix + name + separator + suffix + extension);
    }

    /// <summary>
    /// Whitespace, null or text not wrapped in one of two string-table delimiter pairs returns
    /// false without parsing; any parse exception also returns false.
    /// </summary>
    public static bool IsValidJson(string text)
    {
        if (string.IsNullOrWhiteSpace(text))
        {
            return false;
        }
        text = text.Trim();
        if ((text.StartsWith(StringTable.Get(276904421)) && text.EndsWith(StringTable.Get(276904429))) || (text.StartsWith(StringTable.Get(276907963)) && text.EndsWith(StringTable.Get(276907939))))
        {
            try
            {
                JToken.Parse(text);
                return true;
            }
            catch (JsonReaderException)
            {
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
        return false;
    }

    /// <summary>
    /// Does nothing below the threshold of 1024 * 1000000 = 1,024,000,000 bytes, which fits in an
    /// int. Above it, a forced full collection runs, finalizers complete, and a second collection
    /// reclaims what they released before Windows is asked to trim. All exceptions are swallowed.
    /// </summary>
    public static void TrimWorkingSet()
    {
        try
        {
            int limitInMegabytes = 1024;
            using (Process process = Process.GetCurrentProcess())
            {
                long workingSet;
                try
                {
                    workingSet = process.WorkingSet64;
                }
                catch (Exception)
                {
                    workingSet = process.WorkingSet64;
                }
                if (workingSet > limitInMegabytes * 1000000)
                {
                    GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
                    GC.WaitForPendingFinalizers();
                    GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
                    // The trim call is made only on Windows NT platforms.
                    if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                    {
                        SetProcessWorkingSetSize(process.Handle, -1, -1);
                    }
                }
            }
        }
        catch (Exception)
        {
        }
    }
}
