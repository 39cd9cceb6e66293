// Stand-in for AForge.NET's video library and the sensor's UVC camera (a device; DirectShow is
// Windows only): only the members that the program calls. The one camera it lists sees the
// primary screen as the sensor would see the projected picture: black, with the screen scaled
// into the rectangle x 130-510, y 160-310 of a 640-wide frame (x 450-830 of a 1280-wide one),
// and pixel (0,479) black and (1,479) white, the mark of an unshifted frame. Under X11 it reads
// the screen through Xlib, since Mono's Graphics.CopyFromScreen takes a tenth of a second a frame.
// A test's own call can unplug it: then no camera is listed, and one already started sees black.
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace AForge.Video
{
    public delegate void NewFrameEventHandler(object sender, NewFrameEventArgs eventArgs);

    public class NewFrameEventArgs : EventArgs
    {
        public NewFrameEventArgs(Bitmap frame)
        {
            this.Frame = frame;
        }

        /// <summary>
        /// The frame, disposed when the handlers return.
        /// </summary>
        public Bitmap Frame { get; }
    }
}

namespace AForge.Video.DirectShow
{
    public static class FilterCategory
    {
        public static readonly Guid VideoInputDevice = new Guid("860BB310-5D01-11D0-BD3B-00A0C911CE86");
    }

    public class FilterInfo
    {
        public FilterInfo(string monikerString)
        {
            this.MonikerString = monikerString;
        }

        public string MonikerString { get; }
    }

    /// <summary>
    /// The devices of a category: here the one stand-in camera.
    /// </summary>
    public class FilterInfoCollection : Collection<FilterInfo>
    {
        public FilterInfoCollection(Guid category)
        {
            if (category == FilterCategory.VideoInputDevice && !VideoCaptureDevice.Unplugged)
            {
                this.Add(new FilterInfo("stand-in:camera"));
            }
        }
    }

    public class VideoCapabilities
    {
        internal VideoCapabilities(int width, int height)
        {
            this.FrameSize = new Size(width, height);
        }

        public Size FrameSize { get; }
    }

    /// <summary>
    /// The camera: about 15 frames a second, from a thread of its own, to NewFrame.
    /// </summary>
    public class VideoCaptureDevice
    {
        private readonly ManualResetEvent stopEvent = new ManualResetEvent(false);
        private Thread thread;
        private IntPtr display;

        public VideoCaptureDevice(string deviceMoniker)
        {
            this.VideoCapabilities = new[] { new VideoCapabilities(640, 480), new VideoCapabilities(1280, 480) };
            this.VideoResolution = this.VideoCapabilities[0];
        }

        public event NewFrameEventHandler NewFrame;

        public static bool Unplugged { get; set; }

        public VideoCapabilities[] VideoCapabilities { get; }

        public VideoCapabilities VideoResolution { get; set; }

        public bool IsRunning
        {
            get { return this.thread != null && this.thread.IsAlive; }
        }

        public void Start()
        {
            if (this.IsRunning)
            {
                return;
            }
            this.stopEvent.Reset();
            this.thread = new Thread(this.Run);
            this.thread.IsBackground = true;
            this.thread.Start();
        }

        public void SignalToStop()
        {
            this.stopEvent.Set();
        }

        public void WaitForStop()
        {
            if (this.thread != null)
            {
                this.stopEvent.Set();
                this.thread.Join();
            }
        }

        [DllImport("libX11")]
        private static extern IntPtr XOpenDisplay(IntPtr name);

        [DllImport("libX11")]
        private static extern int XCloseDisplay(IntPtr display);

        [DllImport("libX11")]
        private static extern IntPtr XDefaultRootWindow(IntPtr display);

        [DllImport("libX11")]
        private static extern IntPtr XGetImage(IntPtr display, IntPtr drawable, int x, int y, uint width, uint height, UIntPtr planes, int format);

        [DllImport("libX11")]
        private static extern int XDestroyImage(IntPtr image);

        private void Run()
        {
            bool x11 = Environment.OSVersion.Platform == PlatformID.Unix;
            this.display = x11 ? XOpenDisplay(IntPtr.Zero) : IntPtr.Zero;
            while (!this.stopEvent.WaitOne(66))
            {
                using (Bitmap frame = this.See(this.VideoResolution.FrameSize))
                {
                    this.NewFrame?.Invoke(this, new NewFrameEventArgs(frame));
                }
            }
            if (x11)
            {
                XCloseDisplay(this.display);
            }
        }

        private Bitmap See(Size size)
        {
            Bitmap frame = new Bitmap(size.Width, size.Height, PixelFormat.Format24bppRgb);
            Rectangle screen = Screen.PrimaryScreen.Bounds;
            IntPtr image = IntPtr.Zero;
            Bitmap shot;
            if (this.display != IntPtr.Zero)
            {
                // An XImage of ZPixmap format (2): its data pointer follows four ints, and its
                // bytes per line follow five more.
                image = XGetImage(this.display, XDefaultRootWindow(this.display), screen.X, screen.Y, (uint)screen.Width, (uint)screen.Height, new UIntPtr(uint.MaxValue), 2);
                shot = new Bitmap(screen.Width, screen.Height, Marshal.ReadInt32(image, 36 + IntPtr.Size), PixelFormat.Format32bppRgb, Marshal.ReadIntPtr(image, 16));
            }
            else
            {
                shot = new Bitmap(screen.Width, screen.Height, PixelFormat.Format24bppRgb);
                using (Graphics shotGraphics = Graphics.FromImage(shot))
                {
                    shotGraphics.CopyFromScreen(screen.Location, Point.Empty, screen.Size);
                }
            }
            using (Graphics graphics = Graphics.FromImage(frame))
            {
                graphics.Clear(Color.Black);
                if (!Unplugged)
                {
                    graphics.DrawImage(shot, new Rectangle(size.Width / 2 - 190, 160, 380, 150));
                }
            }
            shot.Dispose();
            if (image != IntPtr.Zero)
            {
                XDestroyImage(image);
            }
            frame.SetPixel(0, size.Height - 1, Color.Black);
            frame.SetPixel(1, size.Height - 1, Color.White);
            return frame;
        }
    }
}
