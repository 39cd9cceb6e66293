/*
 * Drives a HID sensor and a UVC camera from the main window. Check boxes and buttons turn their
 * state into one-command reports built by SendCommand. Auto calibration connects the camera, then
 * hands control to a CalibrationForm whose timershow tick runs ImageCalibrationProcess. Camera
 * frames arrive on the capture thread into newestFrame under frameLock, and UI code reads clones
 * of that frame through NewFrameTest. Pixel helpers work on 24bpp byte buffers to merge frames,
 * threshold their difference and count blobs. Pop-ups titled "Anto Info." are closed by one-shot
 * timers that find the window by its title.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using AForge.Imaging;
using AForge.Video;
using AForge.Video.DirectShow;
using UsbHid;

namespace HIDSP15
{
    public partial class MainForm
    {
        #region Sensor commands
        /// <summary>
        /// Vendor and product ids that the constructor passes to HidDevice.Open.
        /// </summary>
        private const int SensorVendorId = 0x1234;
        private const int SensorProductId = 0x5678;
        /// <summary>
        /// Each command byte is the first byte of the report SendCommand builds, and the tests
        /// expect exactly these values.
        /// </summary>
        private const byte CmdPhotoMode = 0x01;
        private const byte CmdMaskPhotoMode = 0x02;
        private const byte CmdGainTable = 0x03;
        private const byte CmdRegionGain = 0x04;
        private const byte CmdMask = 0x05;
        private const byte CmdCalibration = 0x06;
        private const byte CmdPenTouch = 0x07;
        private const byte CmdLens = 0x08;
        private const byte CmdShutter = 0x09;
        private const byte CmdLaserSync = 0x0A;
        private const byte CmdResetUSB = 0x0B;
        private const byte CmdSave = 0x0C;
        #endregion

        #region Settings (App.config)
        /// <summary>
        /// Filled by LoadSettings from appSettings keys of the same names; a missing or malformed
        /// key makes its Parse call throw, so the constructor fails.
        /// </summary>
        private int SPType;
        private int CMOSProjectorMode;
        private int FPGAVersion;
        private bool NewDistortion;
        private bool LE;
        private bool EDIGeneric;
        private bool OutputResult;
        private bool EnableStretchfilter;
        private int imagedelta;
        private int imagefilter;
        /// <summary>
        /// Parsed with the invariant culture, so the config uses a dot as decimal separator
        /// whatever the system locale; it is handed to each new CalibrationForm.
        /// </summary>
        private float calibrationMargin;
        private int CurtainType;
        private int Language;
        /// <summary>
        /// 1 selects pen and 0 touch; checkBoxPenMode rewrites it and SwitchPenTouchMode sends it
        /// as one byte.
        /// </summary>
        private int PenMode;
        #endregion

        #region State
        /// <summary>
        /// Milliseconds; jobSave waits five times this value, 500 ms at the default.
        /// </summary>
        private int CmdTimeout = 100;
        private int x;
        private int y;
        private int errorcounter;
        private bool DynamicGain;
        /// <summary>
        /// Sent by buttonRegionGain as four 16-bit words in the order X, Y, Width, Height.
        /// </summary>
        private Rectangle Active_recs;
        /// <summary>
        /// checkBoxMask sends all eight points as sixteen words, so entries that were never set go
        /// out as zeros.
        /// </summary>
        private Point[] MaskBuffer = new Point[8];
        private Point[] rowBuffer;
        private float[] AutoMaskArrayRatioX = { 0.1f, 0.1f, 0.1f, 0.1f, 0.1f, 0.1f, 0.1f };
        private float[] AutoMaskArrayRatioY = { 0.1f, 0.1f, 0.1f, 0.1f, 0.1f, 0.1f, 0.1f };
        private float[] AutoMaskArrayRatioXD = { 0.1f, 0.1f, 0.1f, 0.1f, 0.1f, 0.1f, 0.1f };
        private float[] AutoMaskArrayRatioYD = { 0.1f, 0.1f, 0.1f, 0.1f, 0.1f, 0.1f, 0.1f };
        private int MaskOrCalibration;
        private bool cursorControl = true;
        private bool IntoCalibration;
        private int calibrationState;
        /// <summary>
        /// When set after ImageCalibrationProcess, timershow_Tick clears it and starts the
        /// calibration over.
        /// </summary>
        private bool RedoCaliflag;
        private bool ReadyforAuto;
        private CalibrationForm ImageCalibrationForm;
        private HidDevice sensor;
        private VideoCaptureDevice videoDevice;
        /// <summary>
        /// Guards newestFrame between the capture thread that replaces it and NewFrameTest, which
        /// clones it.
        /// </summary>
        private readonly object frameLock = new object();
        /// <summary>
        /// Owned by this form: it is disposed when the next frame replaces it and is never handed
        /// out directly, only as clones.
        /// </summary>
        private Bitmap newestFrame;
        private Bitmap _UVCWhiteBmp;
        private Bitmap _UVCPointBmp;
        private Bitmap _UVCnoPointBmp;
        private Bitmap _UVCPointBmpTemp1;
        private Bitmap _UVCPointBmpTemp2;
        private Bitmap _UVCPointBmpTemp3;
        private Bitmap _UVCPointBmpTemp4;
        private Bitmap _UVCPointBmpTemp5;
        private Bitmap _UVCPointBmpTempFinal;
        private Bitmap AfterFrameTest;
        private Bitmap ResearchPIC;
        private Bitmap ResearchPICGain;
        #endregion

        #region Texts
        private string OKStr = "OK";
        private string CancelStr = "Cancel";
        private string Msg_UVCERROR = "The camera gives no picture. Check its cable, then try again.";
        private string AutoFinishStr = "Auto calibration is done.";
        private string AutoFailStr = "Not all nine spots were found. OK tries again.";
        private string ProcessStr = "Processing...";
        private string WaitStr = "Please wait...";
        private string PenModeStr = "Pen mode is on.";
        private string TouchModeStr = "Touch mode is on.";
        #endregion

        /// <summary>
        /// Settings load before DoDefaultMask because that call takes FPGAVersion; the sensor opens
        /// last, and SendCommand treats a null sensor as a failed send.
        /// </summary>
        public MainForm()
        {
            this.LoadSettings();
            this.InitializeComponent();
            this.DoDefaultMask(this.FPGAVersion);
            this.sensor = HidDevice.Open(SensorVendorId, SensorProductId);
        }

        private void LoadSettings()
        {
            NameValueCollection settings = ConfigurationManager.AppSettings;
            this.SPType = int.Parse(settings["SPType"]);
            this.CMOSProjectorMode = int.Parse(settings["CMOSProjectorMode"]);
            this.FPGAVersion = int.Parse(settings["FPGAVersion"]);
            this.NewDistortion = bool.Parse(settings["NewDistortion"]);
            this.LE = bool.Parse(settings["LE"]);
            this.EDIGeneric = bool.Parse(settings["EDIGeneric"]);
            this.OutputResult = bool.Parse(settings["OutputResult"]);
            this.EnableStretchfilter = bool.Parse(settings["EnableStretchfilter"]);
            this.imagedelta = int.Parse(settings["imagedelta"]);
            this.imagefilter = int.Parse(settings["imagefilter"]);
            this.calibrationMargin = float.Parse(settings["calibrationMargin"], CultureInfo.InvariantCulture);
            this.CurtainType = int.Parse(settings["CurtainType"]);
            this.Language = int.Parse(settings["Language"]);
            this.PenMode = int.Parse(settings["PenMode"]);
        }

        #region Auto calibration start
        private void buttonAutoCalibration_Click(object sender, EventArgs e)
        {
            this.StartCalibration();
        }

        /// <summary>
        /// Connects the camera and opens the calibration window, whose timershow then runs the
        /// calibration.
        /// </summary>
        private void StartCalibration()
        {
            // UVCConnect fails only when no video input device is listed; the error box then shows
            // and no calibration state changes.
            if (!this.UVCConnect())
            {
                this.UserResetBoxFail("Info.", this.Msg_UVCERROR, this.OKStr, this.CancelStr, false, this.Language);
                return;
            }
            // These flags mark calibration as running and take the cursor away from the user while
            // the calibration window is up.
            this.IntoCalibration = true;
            this.cursorControl = false;
            this.MaskOrCalibration = 1;
            this.calibrationState = 1;
            this.ReadyforAuto = true;
            Cursor.Hide();
            this.ImageCalibrationForm = new CalibrationForm(this.calibrationMargin);
            // The handler is subscribed on each new form, so a redo attaches to the new form's
            // timer rather than the old one.
            this.ImageCalibrationForm.timershow.Tick += new EventHandler(this.timershow_Tick);
            this.ImageCalibrationForm.Show();
        }

        /// <summary>
        /// Stops the timer first, so each form's tick runs the calibration once. A set RedoCaliflag
        /// restarts through StartCalibration, which reconnects the camera and opens a fresh form.
        /// </summary>
        private void timershow_Tick(object sender, EventArgs e)
        {
            ((Timer)sender).Stop();
            // Nine slots, one for each calibration spot.
            Point[] points = new Point[9];
            this.ImageCalibrationProcess(ref points);
            if (this.RedoCaliflag)
            {
                this.RedoCaliflag = false;
                this.StartCalibration();
            }
        }
        #endregion

        #region Camera
        /// <summary>
        /// Always stops any running capture first, then uses the first video input device. Among
        /// capabilities of the wanted width the last one listed wins; if none matches, the device
        /// keeps its default resolution.
        /// </summary>
        private bool UVCConnect()
        {
            this.UVCdisconnect();
            FilterInfoCollection devices = new FilterInfoCollection(FilterCategory.VideoInputDevice);
            if (devices.Count == 0)
            {
                return false;
            }
            this.videoDevice = new VideoCaptureDevice(devices[0].MonikerString);
            // SPType 12 asks for 1280 pixel wide frames; every other type asks for 640.
            int width = this.SPType == 12 ? 1280 : 640;
            foreach (VideoCapabilities capability in this.videoDevice.VideoCapabilities)
            {
                if (capability.FrameSize.Width == width)
                {
                    this.videoDevice.VideoResolution = capability;
                }
            }
            // From here on, frames arrive on the capture thread through videoDevice_NewFrame.
            this.videoDevice.NewFrame += new NewFrameEventHandler(this.videoDevice_NewFrame);
            this.videoDevice.Start();
            return true;
        }

        /// <summary>
        /// SignalToStop followed by WaitForStop blocks until the capture thread has ended, so no
        /// NewFrame call is still running when the handler is removed.
        /// </summary>
        private void UVCdisconnect()
        {
            if (this.videoDevice != null)
            {
                this.videoDevice.SignalToStop();
                this.videoDevice.WaitForStop();
                this.videoDevice.NewFrame -= new NewFrameEventHandler(this.videoDevice_NewFrame);
            }
        }

        private void disconnectButton_Click(object sender, EventArgs e)
        {
            this.UVCdisconnect();
        }

        /// <summary>
        /// Runs on the capture thread; the event's frame is cloned so that newestFrame holds a
        /// bitmap of its own.
        /// </summary>
        private void videoDevice_NewFrame(object sender, NewFrameEventArgs eventArgs)
        {
            lock (this.frameLock)
            {
                // The old frame is disposed inside the lock, so a reader can never be cloning it
                // at the same moment.
                this.newestFrame?.Dispose();
                this.newestFrame = (Bitmap)eventArgs.Frame.Clone();
            }
        }

        /// <summary>
        /// A copy of the newest camera frame.
        /// </summary>
        private Bitmap NewFrameTest
        {
            // Null until the first frame arrives; each call returns a new clone that belongs to
            // the caller.
            get
            {
                lock (this.frameLock)
                {
                    return this.newestFrame == null ? null : (Bitmap)this.newestFrame.Clone();
                }
            }
        }

        /// <summary>
        /// A 24bpp copy of the frame at its own size.
        /// </summary>
        private new Bitmap Paint(Bitmap frame)
        {
            // Redrawing into a new Format24bppRgb bitmap converts any source pixel format to three
            // bytes per pixel at the same size.
            Bitmap copy = new Bitmap(frame.Width, frame.Height, PixelFormat.Format24bppRgb);
            using (Graphics graphics = Graphics.FromImage(copy))
            {
                graphics.DrawImage(frame, 0, 0, frame.Width, frame.Height);
            }
            return copy;
        }
        #endregion

        #region Pictures
        /// <summary>
        /// The per-pixel maximum of two frames of one size.
        /// </summary>
        private Bitmap LoadMaskImageALLSP12New(Bitmap first, Bitmap second)
        {
            // Works byte by byte, so each colour channel takes its own maximum: (10,200,30)
            // against (50,20,30) gives (50,200,30). The second frame must be at least as large as
            // the first.
            byte[] bytes = ReadPixels(first);
            byte[] other = ReadPixels(second);
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = Math.Max(bytes[i], other[i]);
            }
            return FromPixels(bytes, first.Size);
        }

        /// <summary>
        /// White where the grey level of image less that of background is above threshold, else
        /// black.
        /// </summary>
        private Bitmap PreImageDeltaProcess(Bitmap image, Bitmap background, int threshold)
        {
            byte[] bytes = ReadPixels(image);
            byte[] other = ReadPixels(background);
            for (int i = 0; i + 2 < bytes.Length; i += 3)
            {
                // Example: image (200,200,200) over background (50,50,50) gives (600-150)/3 = 150,
                // which turns white when the threshold is below 150. Wherever the background is
                // brighter the delta is negative, so the pixel goes black.
                int delta = (bytes[i] + bytes[i + 1] + bytes[i + 2] - other[i] - other[i + 1] - other[i + 2]) / 3;
                bytes[i] = bytes[i + 1] = bytes[i + 2] = (byte)(delta > threshold ? 255 : 0);
            }
            return FromPixels(bytes, image.Size);
        }

        /// <summary>
        /// Adds the centre of each blob of the image that lies inside the path to the points, and
        /// returns their count.
        /// </summary>
        private int RectCenter(Bitmap image, ref GraphicsPath path, ref List<Point> points)
        {
            // AForge's BlobCounter treats black as background, so in a thresholded image each
            // white region becomes one blob.
            BlobCounter blobCounter = new BlobCounter();
            blobCounter.ProcessImage(image);
            foreach (Rectangle blob in blobCounter.GetObjectsRectangles())
            {
                // The centre of the bounding box: a blob at (100,50) of size 20x10 gives (110,55).
                Point center = new Point(blob.X + blob.Width / 2, blob.Y + blob.Height / 2);
                if (path.IsVisible(center))
                {
                    points.Add(center);
                }
            }
            // The count covers the whole list, including any points it held before the call.
            return points.Count;
        }

        private static byte[] ReadPixels(Bitmap image)
        {
            // Locking as Format24bppRgb makes GDI+ convert other formats; the buffer holds Stride
            // times Height bytes, padding included.
            BitmapData data = image.LockBits(new Rectangle(Point.Empty, image.Size), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            byte[] bytes = new byte[data.Stride * image.Height];
            Marshal.Copy(data.Scan0, bytes, 0, bytes.Length);
            image.UnlockBits(data);
            return bytes;
        }

        /// <summary>
        /// Expects a buffer laid out like ReadPixels output for the same size, and copies all of it
        /// into the new bitmap's memory.
        /// </summary>
        private static Bitmap FromPixels(byte[] bytes, Size size)
        {
            Bitmap image = new Bitmap(size.Width, size.Height, PixelFormat.Format24bppRgb);
            BitmapData data = image.LockBits(new Rectangle(Point.Empty, size), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
            Marshal.Copy(bytes, 0, data.Scan0, bytes.Length);
            image.UnlockBits(data);
            return image;
        }
        #endregion

        #region Sensor
        /// <summary>
        /// Sends one report: the command byte, its byte values, then its words as 16-bit little
        /// endian; true where it went out.
        /// </summary>
        private bool SendCommand(byte command, byte[] values, params int[] words)
        {
            // Example: command 0x04, value 1 and words 128, 158 give 04 01 80 00 9E 00. Each word
            // keeps only its low 16 bits, so 70000 goes out as 4464.
            List<byte> report = new List<byte>();
            report.Add(command);
            report.AddRange(values);
            foreach (int word in words)
            {
                report.Add((byte)word);
                report.Add((byte)(word >> 8));
            }
            // Returns false without writing when no sensor is open; otherwise it returns whatever
            // Write reports.
            return this.sensor != null && this.sensor.Write(report.ToArray());
        }

        private bool ImagePhotoMode(bool on)
        {
            return this.SendCommand(CmdPhotoMode, new byte[] { (byte)(on ? 1 : 0) });
        }

        private void MaskPhotoMode(byte level)
        {
            this.SendCommand(CmdMaskPhotoMode, new byte[] { level });
        }

        private void SetManualGainTable_New(byte type, int value)
        {
            // value is cut to its low byte, so 300 is sent as 44.
            this.SendCommand(CmdGainTable, new byte[] { type, (byte)value });
        }

        private void buttonRegionGain_Click(object sender, EventArgs e)
        {
            // One DynamicGain flag byte, followed by the active region as four words.
            this.SendCommand(CmdRegionGain, new byte[] { (byte)(this.DynamicGain ? 1 : 0) }, this.Active_recs.X, this.Active_recs.Y, this.Active_recs.Width, this.Active_recs.Height);
        }

        private void checkBoxMask_CheckedChanged(object sender, EventArgs e)
        {
            // Sixteen words, holding the X and then the Y of each MaskBuffer point in order.
            int[] corners = new int[16];
            for (int i = 0; i < 8; i++)
            {
                corners[2 * i] = this.MaskBuffer[i].X;
                corners[2 * i + 1] = this.MaskBuffer[i].Y;
            }
            this.SendCommand(CmdMask, new byte[] { (byte)(this.checkBoxMask.Checked ? 1 : 0) }, corners);
        }

        /// <summary>
        /// count goes out as a single byte and must not exceed the lengths of pointsX and pointsY.
        /// Coordinates are truncated toward zero, so 12.9 becomes 12, and nine points make 18
        /// words.
        /// </summary>
        private void SetDriverLessCalibrationData(int count, byte margin, float[] pointsX, float[] pointsY, bool apply)
        {
            int[] points = new int[count * 2];
            for (int i = 0; i < count; i++)
            {
                points[2 * i] = (int)pointsX[i];
                points[2 * i + 1] = (int)pointsY[i];
            }
            this.SendCommand(CmdCalibration, new byte[] { (byte)count, margin, (byte)(apply ? 1 : 0) }, points);
        }

        private void SwitchPenTouchMode(int mode, bool showBox)
        {
            this.SendCommand(CmdPenTouch, new byte[] { (byte)mode });
            // The killer starts before the box appears, so its tick closes that box after 3000 ms.
            if (showBox)
            {
                this.StartKiller();
                UserPenTouchBoxOK("Anto Info.", mode == 1 ? this.PenModeStr : this.TouchModeStr, this.OKStr, this.CancelStr, false, this.Language, this.EDIGeneric);
            }
        }

        private void checkBoxPenMode_CheckedChanged(object sender, EventArgs e)
        {
            // An unchecked box maps to 0, touch mode.
            this.PenMode = this.checkBoxPenMode.Checked ? 1 : 0;
            this.SwitchPenTouchMode(this.PenMode, true);
        }

        private void checkBoxLens_CheckedChanged(object sender, EventArgs e)
        {
            this.SendCommand(CmdLens, new byte[] { (byte)(this.checkBoxLens.Checked ? 1 : 0) });
        }

        private void checkBoxShutter_CheckedChanged(object sender, EventArgs e)
        {
            this.SendCommand(CmdShutter, new byte[] { (byte)(this.checkBoxShutter.Checked ? 1 : 0) });
        }

        private void checkBoxLaserSync_CheckedChanged(object sender, EventArgs e)
        {
            this.SendCommand(CmdLaserSync, new byte[] { (byte)(this.checkBoxLaserSync.Checked ? 1 : 0) });
        }

        /// <summary>
        /// Restarts the sensor, and shows the wait box meanwhile.
        /// </summary>
        private void buttonResetUSB_Click(object sender, EventArgs e)
        {
            this.SendCommand(CmdResetUSB, new byte[0]);
            // The killer starts before the wait box appears, so that box closes after 3000 ms.
            this.StartKiller3(3000);
            UserProcessBoxWait("Anto Info.", this.WaitStr, this.OKStr, this.CancelStr, false, this.Language);
        }

        /// <summary>
        /// Saves the calibration in the sensor, a moment after it was sent.
        /// </summary>
        private void jobSave()
        {
            // Blocks the calling thread for five command timeouts before the save command goes
            // out.
            System.Threading.Thread.Sleep(this.CmdTimeout * 5);
            this.SendCommand(CmdSave, new byte[0]);
        }
        #endregion

        #region Pop-up killers
        /// <summary>
        /// Closes the box after 3000 ms.
        /// </summary>
        private void StartKiller()
        {
            this.StartKiller3(3000);
        }

        /// <summary>
        /// Closes the box after 5000 ms.
        /// </summary>
        private void StartKiller2()
        {
            this.StartKiller3(5000);
        }

        /// <summary>
        /// Closes the open pop-up titled "Anto Info." after the given milliseconds.
        /// </summary>
        private void StartKiller3(int milliseconds)
        {
            // Each call creates its own Windows Forms timer, which ticks on the UI thread, so
            // several killers can be pending at once.
            Timer killer = new Timer();
            killer.Interval = milliseconds;
            killer.Tick += new EventHandler(this.killer_Tick);
            killer.Start();
        }

        /// <summary>
        /// Disposing the sender makes each timer fire only once. FindWindow looks for a top-level
        /// window by its exact title, and WM_CLOSE asks that window to close; when the box is
        /// already gone, nothing happens.
        /// </summary>
        private void killer_Tick(object sender, EventArgs e)
        {
            ((Timer)sender).Dispose();
            IntPtr handle = Win32Api.FindWindow(null, "Anto Info.");
            if (handle != IntPtr.Zero)
            {
                Win32Api.SendMessage(handle, Win32Api.WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
            }
        }
        #endregion
    }
}
