/*
 * Builds a machine fingerprint by joining the first processor ID to the volume serial number of
 * drive C:, both read through WMI, and returns it either raw or encrypted with the encryption
 * class. The raw value is cached as plain text in fp.config under the app-data settings folder. It
 * is reused while that file is less than 72 hours old; otherwise it is recomputed and rewritten.
 * Each WMI lookup falls back to a fixed string when the query throws, so a fingerprint string is
 * still produced.
 */
using Aap.Security;
using System;
using System.IO;
using System.Management;

namespace BrideZo
{
    public class fingerPrintController
    {
        /// <summary>
        /// licenseController compares this result with the stored license key, so that check can
        /// only match when encrypting the same raw fingerprint gives the same text.
        /// </summary>
        public static string getEncMachineFingerPrint()
        {
            return new encryption().EncryptString(getRawMachineFingerPrint());
        }

        public static string getRawMachineFingerPrint()
        {
            var ret = readCachedFingerPrint();
            // A missing, stale or empty cache returns null here, which falls through to a fresh
            // WMI read.
            if (!string.IsNullOrEmpty(ret)) return ret;
            fingerPrintController fpc = new fingerPrintController();
            string cpu = fpc.getCPUInfo();
            string hdd = fpc.getHDDInfo();
            ret = cpu + hdd;
            // A failed cache write is ignored; the fresh value is still returned, and it is
            // recomputed on the next call.
            cacheFingerPrint(ret);
            return ret;
        }
        private static bool cacheFingerPrint(string fp)
        {
            try
            {
                var file = Path.Combine(App.gAppDataSettingsFolder, @"fp.config");
                File.WriteAllText(file, fp);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        private static string readCachedFingerPrint()
        {
            try
            {
                var file = Path.Combine(App.gAppDataSettingsFolder, @"fp.config");
                FileInfo fi = new FileInfo(file);
                var fileDate = fi.LastWriteTime;
                // Entries more than 72 hours old are ignored, so a file written four days ago
                // forces a refresh. A missing file reports a very old write time, so it also
                // returns null here.
                if (DateTime.Now.Subtract(fileDate).TotalHours > 72) return null;
                var ret = File.ReadAllText(file);
                if (String.IsNullOrEmpty(ret))
                    throw new Exception("Invalid fingerprint");
                return ret;
            }
            catch (Exception)
            {
                return null;
            }
        }
        string getCPUInfo()
        {
            string cpuInfo = "BEAA3075-B203-49A1-BB03-E09A4102365E";
            try
            {
                ManagementClass mc = new ManagementClass("win32_processor");
                ManagementObjectCollection moc = mc.GetInstances();

                // Only the first processor instance is used; if none is returned, the default
                // string stands.
                foreach (ManagementObject mo in moc)
                {
                    cpuInfo = mo.Properties["processorID"].Value.ToString();
                    break;
                }
                return cpuInfo;
            }
            catch (Exception)
            {
                return cpuInfo;
            }
        }

        string getHDDInfo()
        {
            string hddinfo = "F9F38906-06D4-4B9C-95D5-859D508346B1";
            try
            {
                string drive = @"C";
                ManagementObject dsk = new ManagementObject(@"win32_logicaldisk.deviceid=""" + drive + @":""");
                dsk.Get();
                hddinfo = dsk["VolumeSerialNumber"].ToString();
                return hddinfo;
            }
            catch (Exception)
            {
                return hddinfo;
            }
        }

        /// <summary>
        /// Not part of getRawMachineFingerPrint's value. If several boards are returned, the loop
        /// keeps the serial of the last one.
        /// </summary>
        public string getMotherBoardID()
        {
            string serial = "78F5DBB8-891E-4A50-B62A-7E1456AAD110";
            try
            {
                ManagementObjectSearcher query = new ManagementObjectSearcher("SELECT SerialNumber FROM Win32_BaseBoard");
                ManagementObjectCollection queryCollection = query.Get();
                foreach (ManagementObject mo in queryCollection)
                {
                    serial = mo["SerialNumber"].ToString();
                }
                return serial;
            }
            catch (Exception)
            {
                return serial;
            }
        }
    }

    class fingerPrintModel
    {
        public string rawfingerPrint { get; set; }
        public string encFingerPrint { get; set; }

    }
}
