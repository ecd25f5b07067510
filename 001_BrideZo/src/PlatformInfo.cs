/*
 * Fills two static flags once per process: isVistaOrLater needs Win32NT at version 6.0 or higher,
 * and isSupported stays false unless bdk() passes and bdk(oSVersion) returns without throwing.
 */
using System;

internal static partial class PlatformInfo
{
    private static readonly bool isVistaOrLater;

    private static readonly bool isSupported;

    static PlatformInfo()
    {
        OperatingSystem oSVersion = Environment.OSVersion;
        isVistaOrLater = oSVersion.Platform == PlatformID.Win32NT && oSVersion.Version >= new Version(6, 0);
        if (bdk())
        {
            try
            {
                isSupported = bdk(oSVersion);
            }
            catch
            {
                isSupported = false;
            }
        }
    }
}
