/*
 * Reports use of an application feature in the background. Each public static string is a feature
 * key, and logFeature passes that key, together with the user domain and machine name, to an
 * installationController built on the app-data settings folder, without blocking the calling
 * thread. Any exception during logging is swallowed, so callers never see a failure or a result.
 */
using Aap.Security;
using InstallationLib;
using System;
using System.Management;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace BrideZo
{
    public class featureLogger
    {
        public static string merge = @"AAP\MergePDF";
        public static string split = @"AAP\SplitPDF";
        public static string protect = @"AAP\ProtectPDF";
        public static string unprotect = @"AAP\unporotectPDF";
        public static string watermark = @"AAP\WatermarkPDF";
        public static string setExpiry = @"AAP\ExpirePDF";
        public static string convertToWord = @"AAP\PDFToWord";
        public static string convertToExcel = @"AAP\PDFToExcel";
        public static string convertToHTML = @"AAP\PDFToHTML";
        public static string convertToPPT = @"AAP\PDFToPowerPoint";
        public static string convertToJPG = @"AAP\PDFToJPG";
        public static string deletePages = @"AAP\PDFDeletePages";
        public static string compress = @"AAP\PDFCompress";
        public static string attributes = @"AAP\attributes";
        public static string appStart = @"AAP\AppLaunch";
        public static string appError = @"AAP\AppError";
        public static string appRedact = @"AAP\Redact";
        public static string appFindReplace = @"AAP\FindReplace";
        public static string appSetExpiryDRM = @"AAP\ExpirePDFwithDRM";
        public static string appApplyDRM = @"AAP\ApplyDRM";
        public static string appRotatePDF = @"AAP\RotatePDF";
        public static string appShare = @"AAP\ShareAAP";
        public static string appShareByEmail = @"AAP\ShareAAPByEmail";

        /// <summary>
        /// A static initializer runs only once, so a domain or machine name that changes while the
        /// process runs is not picked up.
        /// </summary>
        static string fingerPrint = "DOM=" + Environment.UserDomainName + ";PC=" + Environment.MachineName;
        
        public static void logFeature(string feature)
        {
            // The returned task is not awaited, so the caller carries on at once and is never told
            // whether logging succeeded.
            Task.Run(() =>
            {
                logFeatureAsync(feature);
            });
        }
        /// <summary>
        /// Declared async void, so nothing can await it; the empty catch keeps logging errors from
        /// escaping on the thread-pool thread.
        /// </summary>
        public async static void logFeatureAsync(string feature)
        {
            try
            {
                var folder = App.gAppDataSettingsFolder;
                var install = new installationController(folder);
                // The bool from logFeatureUsage is awaited and then discarded.
                await Task.Run<bool>(() =>
                {
                    return install.logFeatureUsage(feature, fingerPrint);
                });
            }
            catch (Exception)
            {

            }
        }


    }
}
