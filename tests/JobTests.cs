/*
 * Exercises MainForm's sensor and camera handlers through the running main window. Each test
 * changes a control on the UI thread through Ui, then compares the last report the test's sensor
 * recorded with the bytes SendCommand should build. Report lays out the expected bytes the same
 * way: command, one value byte, then 16-bit little-endian words. Handlers that show a box are
 * posted rather than run, and the test waits for the box titled "Anto Info." to open and then for
 * its killer to close it.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using AForge.Video.DirectShow;
using Xunit;

namespace HIDSP15.Tests
{
    /// <summary>
    /// One test a job, through the main window as Program opens it.
    /// </summary>
    public class JobTests : MainWindowTest
    {
        [Fact]
        public void StartOpensTheMainWindow()
        {
            Assert.IsType<MainForm>(Ui.MainWindow);
            Assert.Equal("Auto Calibration", Ui.Run(() => Ui.MainWindow.Controls["buttonAutoCalibration"].Text));
        }

        [Fact]
        public void MaskCheckBoxSendsTheMaskOnOrOff()
        {
            Ui.Run(() => Ui.Get<CheckBox>(this.form, "checkBoxMask").Checked = false);
            // Eight mask points as sixteen words; the last four points are unset and so are all
            // zeros.
            byte[] expected = Report(0x05, 0, 2524, 398, 8516, 366, 10080, 4809, 1041, 5049, 0, 0, 0, 0, 0, 0, 0, 0);
            Assert.Equal(expected, this.sensor.Reports.Last());
            Ui.Run(() => Ui.Get<CheckBox>(this.form, "checkBoxMask").Checked = true);
            // Only the flag byte differs between the two reports.
            expected[1] = 1;
            Assert.Equal(expected, this.sensor.Reports.Last());
        }

        [Fact]
        public void RegionGainButtonSendsTheActiveRegion()
        {
            Ui.Set(this.form, "Active_recs", new Rectangle(128, 158, 384, 154));
            Ui.Set(this.form, "DynamicGain", true);
            Ui.Run(() => Ui.Get<Button>(this.form, "buttonRegionGain").PerformClick());
            // 04, the DynamicGain flag 1, then the four region words.
            Assert.Equal(Report(0x04, 1, 128, 158, 384, 154), this.sensor.Reports.Last());
        }

        [Theory]
        [InlineData("checkBoxLens", 0x08)]
        [InlineData("checkBoxShutter", 0x09)]
        [InlineData("checkBoxLaserSync", 0x0A)]
        public void SwitchCheckBoxSendsItsState(string name, byte command)
        {
            Ui.Run(() => Ui.Get<CheckBox>(this.form, name).Checked = true);
            Assert.Equal(new byte[] { command, 1 }, this.sensor.Reports.Last());
            Ui.Run(() => Ui.Get<CheckBox>(this.form, name).Checked = false);
            Assert.Equal(new byte[] { command, 0 }, this.sensor.Reports.Last());
        }

        [Fact]
        public void PenTouchSwitchSendsTheModeAndItsBoxClosesByItself()
        {
            // Posted, because the handler shows its box before returning; the box opens and is
            // then closed by the killer.
            Ui.Post(() => Ui.Get<CheckBox>(this.form, "checkBoxPenMode").Checked = true);
            Ui.WaitFor(() => Ui.IsOpen("Anto Info."), 10, "the pen / touch box");
            Assert.Equal(new byte[] { 0x07, 1 }, this.sensor.Reports.Last());
            Assert.Equal(1, Ui.Get<int>(this.form, "PenMode"));
            Ui.WaitFor(() => !Ui.IsOpen("Anto Info."), 10, "the killer to close the box");
        }

        [Fact]
        public void ResetUsbSendsTheResetAndShowsTheWaitBox()
        {
            Ui.Post(() => Ui.Get<Button>(this.form, "buttonResetUSB").PerformClick());
            Ui.WaitFor(() => Ui.IsOpen("Anto Info."), 10, "the wait box");
            Assert.Equal(new byte[] { 0x0B }, this.sensor.Reports.Last());
            Ui.WaitFor(() => !Ui.IsOpen("Anto Info."), 10, "the killer to close the wait box");
        }

        [Fact]
        public void DisconnectStopsTheCamera()
        {
            // UVCConnect returns true only when the machine running the test has a video input
            // device.
            Assert.True(Ui.Run(() => (bool)Ui.Call(this.form, "UVCConnect")));
            VideoCaptureDevice camera = Ui.Get<VideoCaptureDevice>(this.form, "videoDevice");
            Assert.True(camera.IsRunning);
            Ui.Run(() => Ui.Get<Button>(this.form, "disconnectButton").PerformClick());
            // UVCdisconnect waits for the capture thread to end, so IsRunning is already false
            // once the click returns.
            Assert.False(camera.IsRunning);
        }

        [Fact]
        public void AutoCalibrationSendsTheNineSpotsThatTheCameraSaw()
        {
            int[] spots = Calibration.Run(this.form, this.sensor);
            byte[][] reports = this.sensor.Reports;
            // Index of the last pen/touch report, taken as the point at which the done box closed.
            int done = Array.FindLastIndex(reports, r => r[0] == 0x07);
            // The mask, the region gain and the save came before the done box closed.
            foreach (byte command in new byte[] { 0x05, 0x04, 0x0C })
            {
                // The first report of each of these commands must come before that index.
                Assert.InRange(Array.FindIndex(reports, r => r[0] == command), 0, done - 1);
            }
            // Mode 0, old distortion: the offset of each sorted spot, and its slot.
            int[,] offsets = { { -10, 12 }, { 0, 10 }, { -1, 1 }, { -10, 10 }, { 0, 0 }, { -10, 10 }, { 0, 0 }, { 0, 0 }, { -10, 0 } };
            Calibration.AssertPoints(reports, spots, offsets);
        }

        /// <summary>
        /// Example: Report(0x04, 1, 128) gives 04 01 80 00.
        /// </summary>
        internal static byte[] Report(byte command, byte value, params int[] words)
        {
            return new[] { command, value }.Concat(words.SelectMany(word => new[] { (byte)word, (byte)(word >> 8) })).ToArray();
        }
    }
}
