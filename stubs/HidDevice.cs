// Stand-in for the sensor on USB HID (a device): it takes each report, keeps it in order, prints
// it as hex on standard output and answers that it went out.
using System;
using System.Collections.Generic;

namespace UsbHid
{
    public class HidDevice
    {
        private readonly List<byte[]> reports = new List<byte[]>();

        private HidDevice()
        {
        }

        /// <summary>
        /// The reports written so far, oldest first.
        /// </summary>
        public byte[][] Reports
        {
            get
            {
                lock (this.reports)
                {
                    return this.reports.ToArray();
                }
            }
        }

        /// <summary>
        /// Opens the sensor with these ids: here the stand-in sensor, whatever the ids.
        /// </summary>
        public static HidDevice Open(int vendorId, int productId)
        {
            return new HidDevice();
        }

        public bool Write(byte[] report)
        {
            lock (this.reports)
            {
                this.reports.Add((byte[])report.Clone());
                Console.WriteLine("HID " + BitConverter.ToString(report));
            }
            return true;
        }
    }
}
