// Stand-in for AForge.NET's imaging library (not served by any registry): only the members that
// the program calls, for 24bpp RGB pictures.
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace AForge.Imaging
{
    public enum ObjectsOrder
    {
        None,
        Size
    }

    /// <summary>
    /// Finds the 8-connected groups of non-black pixels in a picture.
    /// </summary>
    public class BlobCounter
    {
        private Rectangle[] rectangles = new Rectangle[0];

        public int MinWidth { get; set; }

        public int MinHeight { get; set; }

        public ObjectsOrder ObjectsOrder { get; set; }

        public void ProcessImage(Bitmap image)
        {
            int stride;
            byte[] bytes = Pixels.Read(image, out stride);
            int width = image.Width;
            int height = image.Height;
            bool[] seen = new bool[width * height];
            List<KeyValuePair<int, Rectangle>> blobs = new List<KeyValuePair<int, Rectangle>>();
            Stack<int> open = new Stack<int>();
            for (int start = 0; start < seen.Length; start++)
            {
                if (seen[start] || !Lit(bytes, stride, start % width, start / width))
                {
                    continue;
                }
                int left = width, top = height, right = -1, bottom = -1, area = 0;
                seen[start] = true;
                open.Push(start);
                while (open.Count > 0)
                {
                    int pixel = open.Pop();
                    int x = pixel % width;
                    int y = pixel / width;
                    area++;
                    left = System.Math.Min(left, x);
                    right = System.Math.Max(right, x);
                    top = System.Math.Min(top, y);
                    bottom = System.Math.Max(bottom, y);
                    for (int ny = System.Math.Max(0, y - 1); ny <= System.Math.Min(height - 1, y + 1); ny++)
                    {
                        for (int nx = System.Math.Max(0, x - 1); nx <= System.Math.Min(width - 1, x + 1); nx++)
                        {
                            int next = ny * width + nx;
                            if (!seen[next] && Lit(bytes, stride, nx, ny))
                            {
                                seen[next] = true;
                                open.Push(next);
                            }
                        }
                    }
                }
                Rectangle blob = new Rectangle(left, top, right - left + 1, bottom - top + 1);
                // Blobs narrower than MinWidth or shorter than MinHeight are always dropped here,
                // unlike AForge, which filters by size only when FilterBlobs is set.
                if (blob.Width >= this.MinWidth && blob.Height >= this.MinHeight)
                {
                    blobs.Add(new KeyValuePair<int, Rectangle>(area, blob));
                }
            }
            if (this.ObjectsOrder == ObjectsOrder.Size)
            {
                // Sorts by pixel count, unlike AForge, whose Size order compares bounding-box
                // Width * Height.
                blobs = blobs.OrderByDescending(blob => blob.Key).ToList();
            }
            this.rectangles = blobs.Select(blob => blob.Value).ToArray();
        }

        public Rectangle[] GetObjectsRectangles()
        {
            return (Rectangle[])this.rectangles.Clone();
        }

        private static bool Lit(byte[] bytes, int stride, int x, int y)
        {
            int offset = y * stride + x * 3;
            return bytes[offset] != 0 || bytes[offset + 1] != 0 || bytes[offset + 2] != 0;
        }
    }
}
