// Stand-in for AForge.NET's imaging filters (not served by any registry): only the filters and
// members that the program calls, for 24bpp RGB pictures.
using System.Drawing;

namespace AForge.Imaging.Filters
{
    /// <summary>
    /// Maps each channel's input range linearly onto 0-255; values outside it are clamped.
    /// </summary>
    public class LevelsLinear
    {
        public IntRange InRed { get; set; } = new IntRange(0, 255);

        public IntRange InGreen { get; set; } = new IntRange(0, 255);

        public IntRange InBlue { get; set; } = new IntRange(0, 255);

        public void ApplyInPlace(Bitmap image)
        {
            int stride;
            byte[] bytes = Pixels.Read(image, out stride);
            IntRange[] ranges = { this.InBlue, this.InGreen, this.InRed };
            for (int y = 0; y < image.Height; y++)
            {
                for (int x = 0; x < image.Width; x++)
                {
                    for (int channel = 0; channel < 3; channel++)
                    {
                        int offset = y * stride + x * 3 + channel;
                        IntRange range = ranges[channel];
                        int value = (bytes[offset] - range.Min) * 255 / System.Math.Max(1, range.Max - range.Min);
                        bytes[offset] = (byte)System.Math.Max(0, System.Math.Min(255, value));
                    }
                }
            }
            Pixels.Write(image, bytes);
        }
    }

    /// <summary>
    /// The median of a square window; an even size is taken as the next odd one.
    /// </summary>
    public class Median
    {
        private readonly int size;

        public Median(int size)
        {
            this.size = size | 1;
        }

        public Bitmap Apply(Bitmap image)
        {
            return Pixels.Rank(image, this.size, 0.5);
        }
    }

    /// <summary>
    /// The minimum of the 3x3 window.
    /// </summary>
    public class Erosion
    {
        public Bitmap Apply(Bitmap image)
        {
            return Pixels.Rank(image, 3, 0);
        }
    }

    /// <summary>
    /// The maximum of the 3x3 window.
    /// </summary>
    public class Dilatation
    {
        public Bitmap Apply(Bitmap image)
        {
            return Pixels.Rank(image, 3, 1);
        }
    }
}
