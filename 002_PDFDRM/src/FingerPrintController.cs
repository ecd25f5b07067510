using System;
using System.Management;

namespace PDFDRM
{
    /// <summary>This machine's fingerprint: processor id and the C: volume serial, as BrideZo's fingerPrintController reads them.</summary>
    public static class FingerPrintController
    {
        public static string getRawMachineFingerPrint()
        {
            // Processor id followed by volume serial, joined with no separator.
            return Read(() =>
            {
                // Only the first processor's id is used; if there is none, the fallback is used.
                foreach (ManagementObject mo in new ManagementClass("win32_processor").GetInstances())
                    return mo.Properties["processorID"].Value.ToString();
                return null;
            }, "BEAA3075-B203-49A1-BB03-E09A4102365E")
            + Read(() =>
            {
                var disk = new ManagementObject(@"win32_logicaldisk.deviceid=""C:""");
                disk.Get();
                return disk["VolumeSerialNumber"].ToString();
            }, "F9F38906-06D4-4B9C-95D5-859D508346B1");
        }

        private static string Read(Func<string> query, string fallback)
        {
            try
            {
                // A failing query, or one that gives null, yields its fixed fallback, so the
                // result is never null. A missing property throws inside the query and also ends
                // in the fallback.
                return query() ?? fallback;
            }
            catch (Exception)
            {
                return fallback;
            }
        }
    }
}
