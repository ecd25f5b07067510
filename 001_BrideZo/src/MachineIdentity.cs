/*
 * Builds a machine identifier from two WMI property values and keeps it in a file for up to 72
 * hours. GetMachineId returns the file text when the file is recent and not empty. Otherwise it
 * reads the two WMI values, concatenates them and rewrites the file. Each WMI read keeps its own
 * default string when any exception occurs, so a WMI failure does not stop an identifier from
 * being built. GetEncryptedMachineId passes the identifier through the encryption class, and
 * ReadSearchedValue is a separate query that GetMachineId does not call.
 */
using System;
using System.IO;
using System.Management;
using Aap.Security;
using App.Windows;

public sealed class MachineIdentity
{
    public MachineIdentity()
    {
    }

    public static string GetEncryptedMachineId()
    {
        return new encryption().EncryptString(GetMachineId());
    }

    public static string GetMachineId()
    {
        string text = ReadCachedId();
        string result;
        if (!string.IsNullOrEmpty(text))
        {
            result = text;
        }
        else
        {
            MachineIdentity identity = new MachineIdentity();
            string str = identity.ReadClassProperty();
            string str2 = identity.ReadObjectProperty();
            text = str + str2;
            // The write result is ignored; if the file cannot be written, the identifier is built
            // again on the next call.
            WriteCachedId(text);
            result = text;
        }
        return result;
    }

    private static bool WriteCachedId(string id)
    {
        bool result;
        try
        {
            File.WriteAllText(Path.Combine(LicenseManager.cyo(), StringTable.biy(276913464)), id);
            result = true;
        }
        catch (Exception)
        {
            result = false;
        }
        return result;
    }

    private static string ReadCachedId()
    {
        string result;
        try
        {
            string path = Path.Combine(LicenseManager.cyo(), StringTable.biy(276913464));
            FileInfo fileInfo = new FileInfo(path);
            DateTime lastWriteTime = fileInfo.LastWriteTime;
            // The age is measured in local time from the file's last write. A missing file reports
            // a very old timestamp, so it falls into the stale branch.
            double totalHours = DateTime.Now.Subtract(lastWriteTime).TotalHours;
            // For example, a file written 80 hours ago is ignored and the identifier is rebuilt,
            // while one written 10 hours ago is read back.
            if (totalHours > 72.0)
            {
                result = null;
            }
            else
            {
                string text = File.ReadAllText(path);
                // An empty file counts as a failure; the catch below turns it into null, so
                // GetMachineId rebuilds the identifier.
                if (string.IsNullOrEmpty(text))
                {
                    throw new Exception(StringTable.biy(276913448));
                }
                result = text;
            }
        }
        catch (Exception)
        {
            result = null;
        }
        return result;
    }

    private string ReadClassProperty()
    {
        string text = StringTable.biy(276913602);
        try
        {
            ManagementClass managementClass = new ManagementClass(StringTable.biy(276913645));
            ManagementObjectCollection instances = managementClass.GetInstances();
            using (ManagementObjectCollection.ManagementObjectEnumerator managementObjectEnumerator = instances.GetEnumerator())
            {
                // Only the first instance is read. With no instances, the default string is
                // returned.
                if (managementObjectEnumerator.MoveNext())
                {
                    ManagementBaseObject managementBaseObject = managementObjectEnumerator.Current;
                    ManagementObject mo = (ManagementObject)managementBaseObject;
                    // If the property Value is null, ToString throws before text is assigned, so
                    // the catch returns the default.
                    text = mo.Properties[StringTable.biy(276913539)].Value.ToString();
                }
            }
            return text;
        }
        catch (Exception)
        {
            return text;
        }
    }

    private string ReadObjectProperty()
    {
        string text = StringTable.biy(276913589);
        try
        {
            string str = StringTable.biy(276913216) + StringTable.biy(276913251) + StringTable.biy(276913259);
            ManagementObject managementObject = new ManagementObject(str);
            // Get loads the object's properties; a failure at any step before the assignment
            // leaves the default text.
            managementObject.Get();
            ManagementBaseObject managementBaseObject = managementObject;
            text = managementBaseObject[StringTable.biy(276913172)].ToString();
            return text;
        }
        catch (Exception)
        {
            return text;
        }
    }

    public string ReadSearchedValue()
    {
        string text = StringTable.biy(276913165);
        try
        {
            ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher(StringTable.biy(276913368));
            using (ManagementObjectCollection.ManagementObjectEnumerator managementObjectEnumerator = managementObjectSearcher.Get().GetEnumerator())
            {
                // Each result overwrites text, so the value of the last instance is the one
                // returned.
                while (managementObjectEnumerator.MoveNext())
                {
                    ManagementBaseObject managementBaseObject = managementObjectEnumerator.Current;
                    ManagementObject mo = (ManagementObject)managementBaseObject;
                    object obj = mo[StringTable.biy(276913383)];
                    text = obj.ToString();
                }
            }
            return text;
        }
        catch (Exception)
        {
            return text;
        }
    }
}
