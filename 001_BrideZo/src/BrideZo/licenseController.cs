/*
 * Decides which edition the application runs as and manages the license settings held in
 * App.gApplicationSettings. getApplicationEdition reads the stored license through GetLicense. It
 * checks subscription licenses against the account-status API and business licenses against the
 * business validate API; for any other license it compares the stored key with the encrypted
 * machine fingerprint. A successful subscription check stores its time under "PostMan", so checks
 * within the next 24 hours skip the network. Business editions also set App.gTotalPDFsAllowed as a
 * side effect.
 */
using BrideZo.Models;
using Aap.Security;
using MessageBox = System.Windows.MessageBox;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Newtonsoft.Json;
using System.Windows;
using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;

namespace BrideZo
{
    class licenseController
    {
        /// <summary>
        /// Reads the encrypted install time stored under "ID" and decrypts it to an epoch value. It
        /// returns the elapsed days, rounded to a whole number. Any failure, such as a missing or
        /// undecryptable setting, yields 0.
        /// </summary>
        public static int getTotalDaysInstalled()
        {
            try
            {
                var date = App.gApplicationSettings.GetSetting("ID", "py02Nyhc3dKQ+t289h68qgA=", false, true).ToString();
                var InstallGuid = new encryption().DecryptString(date);
                DateTime dt = Utility.fromEpochDate(double.Parse(InstallGuid));
                // When the decrypted time matches one hard-coded date, the install time is
                // replaced with the current time, encrypted and saved to disk, so the count starts
                // again from zero.
                if (dt.Day == 27 && dt.Month == 2 && dt.Year == 1977)
                {
                    var ep = Utility.toEpochDate(DateTime.Now).ToString();
                    date = new encryption().EncryptString(ep);
                    App.gApplicationSettings.SaveSetting("ID", date, false);
                    App.gApplicationSettings.SaveToDisk();
                    dt = DateTime.Now;
                }
                DateTime now = DateTime.Now;
                TimeSpan ts = now.Subtract(dt);
                // Convert.ToInt32 rounds to the nearest whole number and sends halves to the even
                // one. For example, 36 hours is 1.5 days and returns 2, while 60 hours is 2.5 days
                // and also returns 2.
                return Convert.ToInt32(ts.TotalDays);
            }
            catch (Exception)
            {
                return 0;
            }

        }
        /// <summary>
        /// Kills every other process named bridezo before marking the license deactivated. If any
        /// kill throws, the user is asked to close the other instances, false is returned and the
        /// license setting is left unchanged.
        /// </summary>
        public static bool RemoveLicense()
        {

            try
            {
                var currentProcId = Process.GetCurrentProcess().Id;
                foreach (var proc in Process.GetProcessesByName("bridezo"))
                {
                    if (proc.Id != currentProcId)
                        proc.Kill();
                }
            }
            catch (Exception e1)
            {
                MessageBox.Show("Please close all instances of BrideZo and try again.", "BrideZo", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return false;
            }

            //remove license
            App.gApplicationSettings.SaveSetting("license", "deactivated", true);
            App.gApplicationSettings.SaveToDisk();
            return true;
        }

        /// <summary>
        /// Built only from saved settings, with these defaults: perpetual true, subscription and
        /// business false, and empty strings. licenseType and daysInTrial are left at their default
        /// values.
        /// </summary>
        public static licenseModel GetLicense()
        {
            licenseModel m = new licenseModel();
            m.IsPerpertual = Convert.ToBoolean(App.gApplicationSettings.GetSetting("IsPerpetual", true, false));
            m.IsSubscription = Convert.ToBoolean(App.gApplicationSettings.GetSetting("IsSubscription", false, false));
            m.IsBusinessEdition = Convert.ToBoolean(App.gApplicationSettings.GetSetting("IsBusinessEdition", false, false));
            m.licenseKey = App.gApplicationSettings.GetSetting("license", "", false, true).ToString();
            m.LicenseEmail = App.gApplicationSettings.GetSetting("licenseEmail", "", false).ToString();
            m.LicenseCompany = App.gApplicationSettings.GetSetting("licenseCompany", "", false).ToString();
            m.BusinessId = App.gApplicationSettings.GetSetting("BusinessId", "", false).ToString();
            return m;
        }

        /// <summary>
        /// Posts the company name, email address and machine name to the business activate
        /// endpoint. Any exception, including a failed deserialization, returns null.
        /// </summary>
        public static BusinessAccountModel ActivateBusinessInstallation(BusinessActivationModel model)
        {
            string URL = "https://licensing.example/api";
            string APIName = "businessaccount/activate";
            var content = new Dictionary<string, string>();
            content.Add("companyname", model.CompanyName);
            content.Add("emailaddress", model.EmailAddress);
            content.Add("machinename", model.MachineName);
            try
            {
                var res = Utility.MakePostAPICall(URL, APIName, content);
                BusinessAccountModel bm = JsonConvert.DeserializeObject<BusinessAccountModel>(res);
                return bm;
            }
            catch (Exception e1)
            {
                return null;
            }

        }
        /// <summary>
        /// This call has no try/catch, so network or JSON errors reach the caller; a null response
        /// returns null.
        /// </summary>
        public static BusinessAccountModel IsBusinessSubscriptionValid(BusinessActivationModel model)
        {
            string URL = "https://licensing.example/api";
            string APIName = "businessaccount/validate";
            var content = new Dictionary<string, string>();
            content.Add("companyname", model.CompanyName);
            content.Add("emailaddress", model.EmailAddress);
            var res = Utility.MakePostAPICall(URL, APIName, content);
            if (res != null)
            {
                BusinessAccountModel bm = JsonConvert.DeserializeObject<BusinessAccountModel>(res);
                return bm;
            }
            return null;
        }
        /// <summary>
        /// Returns true without a network call when the last successful check stored under
        /// "PostMan" is under 24 hours old and IsActivating is false. For example, a check 10 hours
        /// ago short-circuits, while one 30 hours ago goes to the API.
        /// </summary>
        public static bool IsSubscriptionValid(licenseModel model, bool IsActivating = false)
        {

            try
            {
                var epoch = App.gApplicationSettings.GetSetting("PostMan", 0, true);
                DateTime dt = Utility.fromEpochDate(Convert.ToDouble(epoch));
                if (DateTime.Now.Subtract(dt).TotalHours < 24 && !IsActivating)
                {
                    return true;
                }
            }
            catch (Exception e1)
            {

            }
            // A missing or unreadable timestamp lands in the empty catch above and falls through
            // to this online check.
            try
            {

                string URL = "https://licensing.example/api";
                string APIName = "account/GetAccountStatus";
                var content = new Dictionary<string, string>();
                content.Add("EmailAddress", model.LicenseEmail);
                content.Add("Fingerprint", fingerPrintController.getRawMachineFingerPrint());
                content.Add("AccountStatus", "false");
                var res = Utility.MakePostAPICall(URL, APIName, content);
                // No response counts as valid during normal checks but as invalid during
                // activation.
                if (res == null) return !IsActivating;
                dynamic data = JsonConvert.DeserializeObject(res);
                // Only a true AccountStatus refreshes the timestamp. Any other value returns false
                // and keeps the old timestamp, so the next call queries the API again.
                if (data.AccountStatus == true)
                {
                    App.gApplicationSettings.SaveSetting("PostMan", Utility.toEpochDate(DateTime.Now), true);
                    App.gApplicationSettings.SaveToDisk();
                    return true;
                }
                return false;
            }
            catch (Exception e1)
            {
                // During activation the exception is passed to the caller; otherwise an error is
                // treated as a valid subscription.
                if (IsActivating)
                {
                    throw e1;
                }
                return true;
            }
        }
        /// <summary>
        /// Checks run in this order: subscription, then business, then fingerprint. A subscription
        /// flag with an empty email falls through to the business test.
        /// </summary>
        public static App.LICENSE_TYPE_ENUM getApplicationEdition()
        {
            licenseModel m = licenseController.GetLicense();

            if (m.IsSubscription && !String.IsNullOrEmpty(m.LicenseEmail))
            {
                if (licenseController.IsSubscriptionValid(m))
                    return App.LICENSE_TYPE_ENUM.STANDARD;
                else
                    return App.LICENSE_TYPE_ENUM.TRIAL;
            }

            if (m.IsBusinessEdition && !String.IsNullOrEmpty(m.LicenseCompany) && !String.IsNullOrEmpty(m.LicenseEmail))
            {
                var res = licenseController.IsBusinessSubscriptionValid(new BusinessActivationModel() { CompanyName = m.LicenseCompany, EmailAddress = m.LicenseEmail });
                // A null validate response drops the business license to TRIAL, while errors
                // thrown by the call propagate out of this method.
                if (res != null)
                {
                    return MapBusinessModel(res.BusinessEdition);
                }
                else
                {
                    return App.LICENSE_TYPE_ENUM.TRIAL;
                }
            }
            else
            {
                // Any license that is not a subscription or business license is STANDARD only when
                // the stored key equals this machine's encrypted fingerprint.
                if (fingerPrintController.getEncMachineFingerPrint() == m.licenseKey)
                {
                    return App.LICENSE_TYPE_ENUM.STANDARD;
                }
                else
                {
                    return App.LICENSE_TYPE_ENUM.TRIAL;

                }
            }
        }
        /// <summary>
        /// Maps a business edition to the app license type and sets the PDF allowance: GOLD allows
        /// 100, PLATINUM 1000 and DIAMOND int.MaxValue. STANDARD and any unlisted value allow 20
        /// and map to the STANDARD type.
        /// </summary>
        static App.LICENSE_TYPE_ENUM MapBusinessModel(BusinessAccountEditionEnum edition)
        {
            switch (edition)
            {
                case BusinessAccountEditionEnum.GOLD:
                    App.gTotalPDFsAllowed = 100;
                    return App.LICENSE_TYPE_ENUM.BUSINESS_GOLD;
                case BusinessAccountEditionEnum.PLATINUM:
                    App.gTotalPDFsAllowed = 1000;
                    return App.LICENSE_TYPE_ENUM.BUSINESS_PLATINUM;
                case BusinessAccountEditionEnum.STANDARD:
                    App.gTotalPDFsAllowed = 20;
                    return App.LICENSE_TYPE_ENUM.STANDARD;
                case BusinessAccountEditionEnum.DIAMOND:
                    App.gTotalPDFsAllowed = int.MaxValue;
                    return App.LICENSE_TYPE_ENUM.BUSINESS_DIAMOND;
                default:
                    App.gTotalPDFsAllowed = 20;
                    return App.LICENSE_TYPE_ENUM.STANDARD;
            }

        }
    }
    /// <summary>
    /// Holds the stored license values that GetLicense returns and getApplicationEdition inspects.
    /// </summary>
    public class licenseModel
    {
        public string licenseKey { get; set; }
        public App.LICENSE_TYPE_ENUM licenseType { get; set; }
        public int daysInTrial { get; set; }
        public bool IsSubscription { get; set; }
        public bool IsPerpertual { get; set; }
        public bool IsBusinessEdition { get; set; }
        public string LicenseEmail { get; set; }
        public string LicenseCompany { get; set; }
        public string BusinessId { get; set; }                          //In case of Business edition - This is the code generated from the back end.
    }
}
