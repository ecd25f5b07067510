/*
 * Talks to a remote license service through form posts. Every public method first loads the
 * license info and takes its business id. When that id is empty, GetBusinessKey asks the service
 * to create one from the license company and email. The id is then sent with a monthly total
 * query, a page count report, or an activity record whose payload is the model serialized to JSON.
 */
using Newtonsoft.Json;
using PDFDRM;
using System;
using System.Collections.Generic;

public sealed class LicenseClient
{
    private static string uri = "https://www.bridezo.co/license_ws.php";

    public LicenseClient()
    {
    }

    /// <summary>
    /// Posts the name and email with the create action and returns the Id of the JSON reply, or an
    /// empty string when the reply deserializes to null.
    /// </summary>
    private static string GetBusinessKey(string name, string email)
    {
        string arg = "create";
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("LICENSE_NAME", name);
        parameters.Add("LICENSE_EMAIL", email);
        BusinessRecord result = JsonConvert.DeserializeObject<BusinessRecord>(AppUtilities.PostForm(uri, arg, parameters, new KeyValuePair<string, string>()));
        if (result != null)
        {
            return result.Id;
        }
        return string.Empty;
    }

    /// <summary>
    /// Returns the total the service reports for the current local month and year. Network, parse
    /// and license-loading errors all propagate, because the catch only rethrows.
    /// </summary>
    public static int GetTotalCount()
    {
        int totalPages;
        try
        {
            string licenceKey;
            LicenseInfo2 info = LicenseManager.LoadTrialLicenseRemote(null);
            licenceKey = info.BusinessId;
            if (string.IsNullOrEmpty(licenceKey))
            {
                licenceKey = GetBusinessKey(info.LicenseCompany, info.LicenseEmail);
                if (string.IsNullOrEmpty(licenceKey))
                {
                    // Returns this fixed count when no business id can be obtained.
                    return 99999;
                }
            }
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            string arg = "business_total";
            parameters.Add("PID", licenceKey);
            parameters.Add("MONTH", DateTime.Now.Month.ToString());
            parameters.Add("YEAR", DateTime.Now.Year.ToString());
            totalPages = JsonConvert.DeserializeObject<CountedRecord>(AppUtilities.PostForm(uri, arg, parameters, new KeyValuePair<string, string>())).Total;
        }
        catch (Exception)
        {
            throw;
        }
        return totalPages;
    }

    /// <summary>
    /// Returns false when no id can be obtained or the post throws. Exceptions from loading the
    /// license or creating the id reach the outer handler, which returns true.
    /// </summary>
    public static bool ReportUsage(int pages)
    {
        try
        {
            string licenceKey;
            Dictionary<string, string> parameters;
            string arg = string.Empty;
            LicenseInfo2 info = LicenseManager.LoadTrialLicenseRemote(null);
            licenceKey = info.BusinessId;
            parameters = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(licenceKey))
            {
                licenceKey = GetBusinessKey(info.LicenseCompany, info.LicenseEmail);
                if (string.IsNullOrEmpty(licenceKey))
                {
                    return false;
                }
            }
            parameters = new Dictionary<string, string>();
            parameters.Add("PID", licenceKey);
            parameters.Add("TOTAL", pages.ToString());
            arg = "uPageNumber";
            try
            {
                AppUtilities.PostForm(uri, arg, parameters, new KeyValuePair<string, string>());
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        catch
        {
            return true;
        }
    }

    /// <summary>
    /// Returns true without posting when the license is not a business edition, and false when no
    /// id can be obtained or the post throws. Exceptions from loading the license or from
    /// GetBusinessKey are not caught here.
    /// </summary>
    public static bool ReportPayload(PayloadModel model)
    {
        Dictionary<string, string> parameters;
        LicenseInfo2 info = LicenseManager.LoadTrialLicenseRemote(null);
        if (!info.IsBusinessEdition)
        {
            return true;
        }
        string licenceKey = info.BusinessId;
        if (string.IsNullOrEmpty(licenceKey))
        {
            licenceKey = GetBusinessKey(info.LicenseCompany, info.LicenseEmail);
            if (string.IsNullOrEmpty(licenceKey))
            {
                return false;
            }
        }
        bool flag;
        string arg = "add_activity";
        parameters = new Dictionary<string, string>();
        parameters.Add("ID", model.Identifier);
        parameters.Add("LICENSE_ID", licenceKey);
        parameters.Add("FILENAME", model.FileNameV2);
        parameters.Add("PAYLOAD", JsonConvert.SerializeObject(model));
        parameters.Add("sender", "BRIDEZO_TOOL_SUITE+");
        try
        {
            AppUtilities.PostForm(uri, arg, parameters, new KeyValuePair<string, string>());
            flag = true;
        }
        catch (Exception)
        {
            flag = false;
        }
        return flag;
    }
}
