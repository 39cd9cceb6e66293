using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using AForge.Imaging;
using UsbHid;
using Xunit;

namespace HIDSP15.Tests
{
    /// <summary>
    /// Runs the calibration from the Auto Calibration button and reads what it saw.
    /// </summary>
    internal static class Calibration
    {
        /// <summary>
        /// The slot of each sorted spot in the calibration report.
        /// </summary>
        private static readonly int[] Slots = { 0, 5, 6, 1, 4, 7, 2, 3, 8 };

        /// <summary>
        /// Presses the button, waits until the pen / touch mode is restored at the end, and returns
        /// the spot centres, row by row, that the camera saw in the spot picture.
        /// </summary>
        public static int[] Run(MainForm form, HidDevice sensor)
        {
            Ui.Post(() => Ui.Get<Button>(form, "buttonAutoCalibration").PerformClick());
            Ui.WaitFor(() => sensor.Reports.Any(r => r[0] == 0x07), 120, "the end of the calibration");
            BlobCounter blobs = new BlobCounter();
            blobs.ProcessImage(Ui.Get<Bitmap>(form, "ResearchPIC"));
            List<Point> centres = blobs.GetObjectsRectangles().Select(r => new Point(r.X + r.Width / 2, r.Y + r.Height / 2)).ToList();
            Assert.Equal(9, centres.Count);
            return centres.OrderBy(p => p.Y / 40).ThenBy(p => p.X).SelectMany(p => new[] { p.X, p.Y }).ToArray();
        }

        /// <summary>
        /// Checks that the spots lie where the calibration window drew them, as the camera sees
        /// the screen, and that the report holds each of them x 16 plus its offset in its slot.
        /// </summary>
        public static void AssertPoints(byte[][] reports, int[] spots, int[,] offsets)
        {
            Rectangle screen = Screen.PrimaryScreen.Bounds;
            float[] shares = { 0.1f, 0.5f, 0.9f };
            byte[] report = reports.Single(r => r[0] == 0x06);
            Assert.Equal(new byte[] { 0x06, 9, 10, 1 }, report.Take(4));
            for (int i = 0; i < 9; i++)
            {
                Assert.InRange(spots[2 * i], 130 + 380 * shares[i % 3] - 2, 130 + 380 * shares[i % 3] + 2);
                Assert.InRange(spots[2 * i + 1], 160 + 150 * shares[i / 3] - 2, 160 + 150 * shares[i / 3] + 2);
                int slot = 4 + 4 * Slots[i];
                Assert.Equal(spots[2 * i] * 16 + offsets[i, 0], BitConverter.ToUInt16(report, slot));
                Assert.Equal(spots[2 * i + 1] * 16 + offsets[i, 1], BitConverter.ToUInt16(report, slot + 2));
            }
        }
    }
}
