// Part of the AForge.NET stand-in: reads and writes the bytes of a 24bpp RGB bitmap.
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace AForge.Imaging
{
    internal static class Pixels
    {
        /// <summary>
        /// Returns the picture's bytes, blue, green, red for each pixel, rows of stride bytes.
        /// </summary>
        public static byte[] Read(Bitmap image, out int stride)
        {
            BitmapData data = image.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            stride = data.Stride;
            byte[] bytes = new byte[stride * image.Height];
            Marshal.Copy(data.Scan0, bytes, 0, bytes.Length);
            image.UnlockBits(data);
            return bytes;
        }

        public static void Write(Bitmap image, byte[] bytes)
        {
            BitmapData data = image.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
            Marshal.Copy(bytes, 0, data.Scan0, bytes.Length);
            image.UnlockBits(data);
        }

        /// <summary>
        /// Returns a new 24bpp picture in which each channel of each pixel is the value at rank
        /// (0 the least) among that channel's values in the size x size window around it; the
        /// window is cut at the edges, and the rank scales with the values it holds.
        /// </summary>
        public static Bitmap Rank(Bitmap image, int size, double rank)
        {
            int stride;
            byte[] source = Read(image, out stride);
            byte[] target = new byte[source.Length];
            byte[] window = new byte[size * size];
            int half = size / 2;
            for (int y = 0; y < image.Height; y++)
            {
                for (int x = 0; x < image.Width; x++)
                {
                    for (int channel = 0; channel < 3; channel++)
                    {
                        int count = 0;
                        for (int wy = System.Math.Max(0, y - half); wy <= System.Math.Min(image.Height - 1, y + half); wy++)
                        {
                            for (int wx = System.Math.Max(0, x - half); wx <= System.Math.Min(image.Width - 1, x + half); wx++)
                            {
                                byte value = source[wy * stride + wx * 3 + channel];
                                int place = count++;
                                for (; place > 0 && window[place - 1] > value; place--)
                                {
                                    window[place] = window[place - 1];
                                }
                                window[place] = value;
                            }
                        }
                        target[y * stride + x * 3 + channel] = window[(int)(rank * (count - 1) + 0.5)];
                    }
                }
            }
            Bitmap result = new Bitmap(image.Width, image.Height, PixelFormat.Format24bppRgb);
            Write(result, target);
            return result;
        }
    }
}
