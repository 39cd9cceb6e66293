/*
 * Drives the main window's Auto Calibration button down its failure paths and checks what the
 * sensor was sent. It also checks the point offsets that a full calibration adds for each
 * projector mode and distortion setting. A click that opens a box is posted, which leaves the test
 * thread free to poll for the "Info." box by its title and press one of its buttons through Press
 * and Box.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using AForge.Video.DirectShow;
using Xunit;

namespace HIDSP15.Tests
{
    /// <summary>
    /// The calibration's other paths, from the Auto Calibration button.
    /// </summary>
    public class CalibrationPathTests : MainWindowTest
    {
        [Fact]
        public void TooFewSpotsGiveTheFailBoxWhoseOkRunsTheCalibrationAgain()
        {
            // No difference of grey levels passes this threshold, so no spot is found.
            Ui.Set(this.form, "imagedelta", 255);
            // Posted rather than run, because the handler opens a modal box and an Invoke would
            // not return until that box closed.
            Ui.Post(() => Ui.Get<Button>(this.form, "buttonAutoCalibration").PerformClick());
            Ui.WaitFor(() => Ui.IsOpen("Info."), 90, "the fail box");
            Press(box => box.AcceptButton);
            // Each run sends one exact 0x01, 1 report, so a count of two shows that the accept
            // button started the run again.
            Ui.WaitFor(() => this.sensor.Reports.Count(r => r.SequenceEqual(new byte[] { 0x01, 1 })) == 2, 30, "the second run");
            Ui.WaitFor(() => Ui.IsOpen("Info."), 90, "the fail box of the second run");
            Press(box => box.CancelButton);
            // Cancel ends the retries, and each run sends one report beginning 0x07.
            Ui.WaitFor(() => this.sensor.Reports.Count(r => r[0] == 0x07) == 2, 30, "the end of the second run");
            Assert.False(Ui.IsOpen("Auto Calibtation"));
            Assert.DoesNotContain(this.sensor.Reports, r => r[0] == 0x06);
        }

        [Fact]
        public void UnpluggedCameraGivesTheCameraErrorBoxAfterThreeTries()
        {
            Ui.Post(() => Ui.Get<Button>(this.form, "buttonAutoCalibration").PerformClick());
            Ui.WaitFor(() => Ui.IsOpen("Auto Calibtation"), 30, "the calibration window");
            // Set only once the calibration window is open, so the camera goes away in the middle
            // of the run.
            VideoCaptureDevice.Unplugged = true;
            try
            {
                Ui.WaitFor(() => Ui.IsOpen("Info."), 60, "the camera error box");
            }
            finally
            {
                // The flag is static, so it is put back even when the wait fails, before the next
                // test runs.
                VideoCaptureDevice.Unplugged = false;
            }
            // Photo mode goes off once a try.
            Assert.Equal(3, this.sensor.Reports.Count(r => r.SequenceEqual(new byte[] { 0x01, 0 })));
            // Single fails unless the box holds exactly one label.
            Assert.Equal(Ui.Get<string>(this.form, "Msg_UVCERROR"), Ui.Run(() => Box().Controls.OfType<Label>().Single().Text));
            Press(box => box.AcceptButton);
            Ui.WaitFor(() => this.sensor.Reports.Any(r => r[0] == 0x07), 30, "the end of the calibration");
            Assert.False(Ui.IsOpen("Auto Calibtation"));
            Assert.DoesNotContain(this.sensor.Reports, r => r[0] == 0x06);
        }

        [Theory]
        [InlineData(0, true, new[] { -9, 10, -7, 8, 0, 5, -8, 10, -3, 0, -10, 10, -10, -2, -2, 0, -5, 3 })]
        [InlineData(1, false, new[] { 0, 0, 0, 0, -10, 8, -13, 11, 0, 0, -10, 10, -15, 15, 0, 10, -10, 13 })]
        [InlineData(1, true, new[] { -25, 5, -10, 7, -10, 8, -25, 15, -3, 18, 5, 25, -25, 33, -15, 35, -2, 25 })]
        public void CalibrationAddsTheOffsetsOfTheModeAndDistortion(int mode, bool newDistortion, int[] offsets)
        {
            Ui.Set(this.form, "CMOSProjectorMode", mode);
            Ui.Set(this.form, "NewDistortion", newDistortion);
            int[] spots = Calibration.Run(this.form, this.sensor);
            int[,] pairs = new int[9, 2];
            // BlockCopy counts bytes: 18 ints of 4 bytes fill the 9 by 2 array row by row, so in
            // the first case pair 0 is (-9, 10).
            Buffer.BlockCopy(offsets, 0, pairs, 0, offsets.Length * sizeof(int));
            Calibration.AssertPoints(this.sensor.Reports, spots, pairs);
        }

        private static void Press(Func<Form, IButtonControl> button)
        {
            Ui.Run(() => button(Box()).PerformClick());
        }

        private static Form Box()
        {
            // Called only after IsOpen has seen the box, so a window with that title exists.
            return (Form)Control.FromHandle(Win32Api.FindWindow(null, "Info."));
        }
    }
}
