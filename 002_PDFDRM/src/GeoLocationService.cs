using System;
using System.Device.Location;

namespace PDFDRM
{
    /// <summary>Reads this device's position once through the Windows location service.</summary>
    public class GeoLocationService
    {
        public bool Success { get; private set; }
        public GeoCoordinate LocationInfo { get; private set; } = GeoCoordinate.Unknown;
        public string Error { get; private set; } = "";

        public void GetDeviceLocation()
        {
            try
            {
                using (var watcher = new GeoCoordinateWatcher(GeoPositionAccuracy.Default))
                {
                    // TryStart blocks for up to 10 seconds. A false result or an unknown position
                    // leaves Success false and LocationInfo Unknown.
                    if (!watcher.TryStart(false, TimeSpan.FromSeconds(10)) || watcher.Position.Location.IsUnknown)
                    {
                        Error = "The location of this device could not be determined (" + watcher.Status + ")";
                        return;
                    }
                    LocationInfo = watcher.Position.Location;
                    Success = true;
                }
            }
            catch (Exception ex)
            {
                // Any exception is kept as Error text and not rethrown, and Success stays false.
                Error = ex.Message;
            }
        }
    }
}
