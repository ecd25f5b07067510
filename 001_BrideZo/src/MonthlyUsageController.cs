using System;
using System.Windows;
using BrideZo;
using Newtonsoft.Json.Linq;
using PDFDRM;
using Newtonsoft.Json;
using System.Threading.Tasks;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using SimpleEncryption;
using SettingsProvider;
using Utility = BrideZo.Utility;


public class MonthlyUsageController
{
    private string ResetFile = Path.Combine(BrideZo.App.gAppDataSettingsFolder, "BrideZo\\aap.bmp");
    private const string SettingName = "APPUpdateUrl";

    private void UpdateResetFileTask(string currentUsageJson)
    {
        try
        {
            // Get temp locations for the reset file.
            string tempResetFile = Path.GetTempFileName();
            string encryptedTempFileLocation = Path.GetTempFileName();

            File.Copy(ResetFile, tempResetFile, true);

            using (Bitmap bm = new Bitmap(tempResetFile))
            {
                // Store image copy with new usage information in temp location.
                using (Bitmap mg = SteganographyHelper.embedText(currentUsageJson, bm))
                {
                    mg.Save(encryptedTempFileLocation);
                }
            }

            // Move all temp files to original place.
            File.Copy(encryptedTempFileLocation, ResetFile, true);

            File.Delete(encryptedTempFileLocation);
            File.Delete(tempResetFile);
        }
        catch (Exception)
        {
            // Do nothing....
        }
    }

    /// <summary>
    /// Updates current monthly PDF usage...
    /// </summary>
    /// <param name="num">Amount to be added to the usage...</param>
    /// <returns></returns>
    public bool UpdateMonthlyUsage(int num)
    {
        try
        {
            MonthlyUsageModel model = GetCurrentMonthlyUsage();
            if (model.Month != DateTime.Now.Month)
            {
                model.Month = DateTime.Now.Month;
                model.TotalProcessed = 0;
            }

            model.TotalProcessed = model.TotalProcessed + num;
            string currentUsageJson = JsonConvert.SerializeObject(model);
            currentUsageJson = SimpleEncryption.encryption.EncryptStringAES(currentUsageJson);
            BrideZo.App.gApplicationSettings.SaveSetting(SettingName, currentUsageJson);
            BrideZo.App.gApplicationSettings.SaveToDisk();
            try
            {
                Task.Run(() =>
                {
                    UpdateResetFileTask(currentUsageJson);
                }).ConfigureAwait(false);
            }
            catch (Exception)
            {
                // Ignored...
            }
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Gets the current monthly usage...
    /// </summary>
    /// <returns></returns>
    public MonthlyUsageModel GetCurrentMonthlyUsage()
    {
        try
        {
            string json;
            MonthlyUsageModel monthlyUsage;
            if (string.IsNullOrEmpty(json = (string)BrideZo.App.gApplicationSettings.GetSetting(SettingName, "")))
            {
                if (File.Exists(ResetFile))
                {
                    try
                    {
                        // Read image file...
                        string resetBackup = SteganographyHelper.extractText(new Bitmap(ResetFile));

                        // See if the image file has not been decrypted for some reason...
                        if (!Utility.IsValidJson(resetBackup))
                            resetBackup = SimpleEncryption.encryption.DecryptStringAES(resetBackup);

                        // Convert to object..
                        monthlyUsage = JsonConvert.DeserializeObject<MonthlyUsageModel>(resetBackup);
                        if (monthlyUsage.Month == 13242020 && monthlyUsage.TotalProcessed == 13242020)
                        {
                            monthlyUsage.Month = DateTime.Now.Month;
                            monthlyUsage.TotalProcessed = 0;
                        }

                        // Set back to app Settings and save...
                        resetBackup = SimpleEncryption.encryption.EncryptStringAES(resetBackup);
                        BrideZo.App.gApplicationSettings.SaveSetting(SettingName, resetBackup);
                        BrideZo.App.gApplicationSettings.SaveToDisk();
                    }
                    catch (Exception)
                    {
                        return new MonthlyUsageModel() { Month = DateTime.Now.Month, TotalProcessed = BrideZo.App.gTotalPDFsAllowed };
                    }
                }
                else
                {
                    // Check if the reset file hiding place exists.
                    string hiding_place_dir = Path.Combine(System.Windows.Forms.Application.StartupPath, "aap.bmp");
                    if (File.Exists(hiding_place_dir))
                    {

                        // Copy the file to expected location...
                        File.Copy(hiding_place_dir, ResetFile, true);

                        return new MonthlyUsageModel() { Month = DateTime.Now.Month, TotalProcessed = 0 };
                    }
                    else
                    {
                        return new MonthlyUsageModel() { Month = DateTime.Now.Month, TotalProcessed = BrideZo.App.gTotalPDFsAllowed };
                    }
                }
            }
            else
            {
                // See if the app setting has not been decrypted for some reason...
                if (!Utility.IsValidJson(json))
                    json = SimpleEncryption.encryption.DecryptStringAES(json);

                monthlyUsage = JsonConvert.DeserializeObject<MonthlyUsageModel>(json);
            }

            if (monthlyUsage.Month != DateTime.Now.Month)
            {
                return new MonthlyUsageModel() { Month = DateTime.Now.Month, TotalProcessed = 0 };
            }

            return monthlyUsage;
        }
        catch (Exception)
        {
            return new MonthlyUsageModel() { Month = DateTime.Now.Month, TotalProcessed = 0 };
        }
    }
}

public class MonthlyUsageModel
{
    public int Month { get; set; }
    public int TotalProcessed { get; set; }
}
