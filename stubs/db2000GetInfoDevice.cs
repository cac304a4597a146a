// Stand-in for the db2000GetInfoDevice library (the handheld's device information): a plain stand-in
// with a fixed IMEI, not read from any device.
using System;

namespace db2000GetInfoDevice.db2000GetInfoDevice
{
    public class GetDevice
    {
        // The device's info strings; the IMEI is at index 4.
        public string[] info()
        {
            return new[]
            {
                Environment.MachineName,
                Environment.OSVersion.Platform.ToString(),
                Environment.OSVersion.Version.ToString(),
                "",
                "35-209900-176148-1",
            };
        }
    }
}
