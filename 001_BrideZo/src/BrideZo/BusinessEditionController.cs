using BrideZo.Data_Access;
using BrideZo.Models;
using BusinessUsageModel = CountedRecord;
using Newtonsoft.Json;
using PDFDRM;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrideZo
{
    public class BusinessEditionController
    {
        private static string url = "https://business-api.example/api";
        private static string GetCompanyIdFromAPI(string CompanyName, string EmailAddress)
        {
            var controller = "businessaccount/validate";
            var parms = new Dictionary<string, string>();
            parms.Add("companyname", CompanyName);
            parms.Add("emailaddress", EmailAddress);
            var response = Utility.MakePostAPICall(url, controller, parms);
            var accnt = JsonConvert.DeserializeObject<BusinessAccountModel>(response);
            if (accnt != null)
                return accnt.Id;
            else
                return string.Empty;
        }

        /// <summary>
        /// Get real-time file count from API
        /// </summary>
        /// <returns></returns>
        public static int GetCurrentUsageCount()
        {
            try
            {
                var license = licenseController.GetLicense();
                var businessId = license.BusinessId;
                if (string.IsNullOrEmpty(businessId))
                {
                    businessId = GetCompanyIdFromAPI(license.LicenseCompany, license.LicenseEmail);
                    if (string.IsNullOrEmpty(businessId))
                        return 99999;
                }
                var dict = new Dictionary<string, string>();
                var controller = "businessaccount/getusage";
                dict.Add("Id", businessId);
                dict.Add("UsageMonth", DateTime.Now.Month.ToString());
                dict.Add("UsageYear", DateTime.Now.Year.ToString());
                var response = Utility.MakePostAPICall(url, controller, dict);
                var usage = JsonConvert.DeserializeObject<BusinessUsageModel>(response);
                return usage.Total;
            }
            catch (Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// Log's occurrence in api.
        /// </summary>
        /// <returns></returns>
        public static bool UpdateUsageCount(int num)
        {
            try
            {
                var license = licenseController.GetLicense();
                var businessId = license.BusinessId;
                var dict = new Dictionary<string, string>();
                var controller = "";
                if (string.IsNullOrEmpty(businessId))
                {
                    businessId = GetCompanyIdFromAPI(license.LicenseCompany, license.LicenseEmail);
                    if (string.IsNullOrEmpty(businessId))
                        return false;
                }
                dict = new Dictionary<string, string>();
                dict.Add("id", businessId);
                dict.Add("amount",  num.ToString());
                controller = "businessaccount/log";
                try
                {
                    var response = Utility.MakePostAPICall(url, controller, dict);
                    return true;
                }
                catch (Exception ex)
                {
                    return false;
                }
            }
            catch
            {
                return true;
            }
        }



        public static bool LogPDFeDocument(PayloadModel payload)
        {
            var license = licenseController.GetLicense();
            if (!license.IsBusinessEdition)
                return true;

            var businessId = license.BusinessId;
            if (string.IsNullOrEmpty(businessId))
            {
                businessId = GetCompanyIdFromAPI(license.LicenseCompany, license.LicenseEmail);
                if (string.IsNullOrEmpty(businessId))
                    return false;
            }
            var controller = "businessaccount/logpdfedocument";
            var dict = new Dictionary<string, string>();
            dict.Add("DocumentId", payload.Identifier);
            dict.Add("BusinessAccountId", businessId);
            dict.Add("Title", payload.FileNameV2);
            dict.Add("Payload", JsonConvert.SerializeObject(payload));
            dict.Add("RemoteKill", "0");
            try
            {
                var response = Utility.MakePostAPICall(url, controller, dict);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
    }
}
