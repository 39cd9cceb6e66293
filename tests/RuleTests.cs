/*
 * Checks the mask, sorting and image rules of MainForm one private member at a time, on a form
 * created on the UI thread but never shown. Each test sets the form's fields by reflection, calls
 * the member through Ui and reads back what it wrote. The mask tests hand the form an array they
 * own as MaskBuffer and inspect that array afterwards. xUnit makes a new instance for each test,
 * so each test gets its own form, disposed by Dispose.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using Xunit;

namespace HIDSP15.Tests
{
    /// <summary>
    /// The rules that the calibration and the mask rest on.
    /// </summary>
    public class RuleTests : IDisposable
    {
        /// <summary>
        /// Filled into the mask slots before a call, so a test can tell the slots the call wrote
        /// from the ones it left.
        /// </summary>
        private static readonly Point Untouched = new Point(-5, 9000);
        private readonly MainForm form = Ui.Run(() => new MainForm());

        public void Dispose()
        {
            Ui.Run(() => this.form.Dispose());
        }

        // A grid 100 apart: the top span (0 to 2) is 200 and the lower one (6 to 4) 141. The plain
        // ratios are 0.1 and the D ratios 0.2, so the corners move out by 20 / 14 or 40 / 28.
        [Theory]
        [InlineData(15, 0, 4, true, false)]
        [InlineData(15, 0, 3, true, true)]
        [InlineData(15, 1, 4, false, false)]
        [InlineData(15, 1, 3, false, true)]
        [InlineData(12, 0, 4, true, false)]
        [InlineData(12, 1, 3, false, false)]
        public void AutoMaskMovesTheCornersOutByTheRatiosOfTheMode(int type, int mode, int fpga, bool ratiosD, bool copiesCorner)
        {
            // The InlineData pairs mode 0 with the D ratios and mode 1 with the plain ones, for
            // both types.
            Point[] mask = this.AutoMask(type, mode, fpga, Grid(100, 100, 100), Untouched);
            int top = ratiosD ? 40 : 20;
            int bottom = ratiosD ? 28 : 14;
            Point[] corners = { new Point(100 - top, 100 - top), new Point(300 + top, 100 - top), new Point(300 + bottom, 300 + bottom), new Point(100 - bottom, 300 + bottom) };
            // The mask holds sixteenths: with plain ratios the top left corner is (80, 80), stored
            // as (1280, 1280).
            Assert.Equal(corners.Select(p => new Point(p.X * 16, p.Y * 16)), mask.Take(4));
            // Type 15 clamps the slots that it leaves; type 12 returns before it reaches them.
            Point rest = copiesCorner ? mask[0] : type == 15 ? new Point(0, 0x1e00) : Untouched;
            // Slots 4 to 7 hold copies of corner 0 only with type 15 and FPGA version 3.
            Assert.All(mask.Skip(4), p => Assert.Equal(rest, p));
        }

        [Fact]
        public void AutoMaskClampsAtZeroAndAtTheCeilings()
        {
            // Type 15 clamps each corner that it writes, and the slots it leaves.
            Point[] mask = this.AutoMask(15, 0, 4, Grid(10, 10, 300), new Point(20000, 9000));
            // A step of 300 moves the top corners out by 0.2 * 600 = 120, so the left ones fall
            // below zero and the right one reaches 730 * 16 = 11680, past 0x2800; every corner
            // lands on a bound.
            Assert.Equal(new[] { new Point(0, 0), new Point(0x2800, 0), new Point(0x2800, 0x1e00), new Point(0, 0x1e00) }, mask.Take(4));
            Assert.All(mask.Skip(4), p => Assert.Equal(new Point(0x2800, 0x1e00), p));
            // For type 12 the X ceiling is 0x5000: a step of 640 puts the top right corner at
            // (1290 + 256) * 16 = 24736, above that ceiling.
            mask = this.AutoMask(12, 0, 4, Grid(10, 10, 640), Untouched);
            Assert.Equal(new[] { new Point(0, 0), new Point(0x5000, 0), new Point(0x5000, 0x1e00), new Point(0, 0x1e00) }, mask.Take(4));
        }

        [Theory]
        [InlineData(4, 0, 2524, 398, 10080, 4809)]
        [InlineData(4, 1, 100, 2473, 7480, 7253)]
        [InlineData(3, 0, 2724, 398, 9582, 4809)]
        [InlineData(3, 1, 500, 2473, 7480, 7253)]
        public void DefaultMaskTakesTheCornersOfTheFpgaAndMode(int fpga, int mode, int leftUpX, int leftUpY, int rightDownX, int rightDownY)
        {
            Ui.Set(this.form, "CMOSProjectorMode", mode);
            Point[] mask = Enumerable.Repeat(Untouched, 8).ToArray();
            // The form takes this very array, so the corners it writes show up in mask.
            Ui.Set(this.form, "MaskBuffer", mask);
            Ui.Call(this.form, "DoDefaultMask", fpga);
            Assert.Equal(new Point(leftUpX, leftUpY), mask[0]);
            Assert.Equal(new Point(rightDownX, rightDownY), mask[2]);
            // FPGA version 4 leaves slots 4 to 7 alone, while version 3 fills them with corner 0.
            Assert.All(mask.Skip(4), p => Assert.Equal(fpga == 4 ? Untouched : mask[0], p));
        }

        [Fact]
        public void SortPutsAShuffledGridRowByRow()
        {
            List<Point> points = Grid(100, 100, 100);
            points[1] = new Point(200, 103);
            // Points 1 and 5 sit 3 off their row's y, so the rows are not level and the sort must
            // still group them by row.
            points[5] = new Point(300, 197);
            List<Point> sorted = points.ToList();
            // The grid in a fixed scrambled order; the sort reorders this list in place.
            List<Point> shuffled = new[] { 4, 8, 0, 6, 2, 7, 1, 5, 3 }.Select(i => points[i]).ToList();
            Ui.Call(this.form, "SortPointToList", true, shuffled);
            Assert.Equal(sorted, shuffled);
        }

        [Fact]
        public void SortOfANonSquareCountArrangesOnlyTheFirstRows()
        {
            List<Point> points = Grid(100, 100, 100);
            points.Add(new Point(50, 400));
            // The tenth point starts the shuffled list and is expected last, after the grid in row
            // order.
            List<Point> shuffled = new[] { 9, 4, 8, 0, 6, 2, 7, 1, 5, 3 }.Select(i => points[i]).ToList();
            Ui.Call(this.form, "SortPointToList", true, shuffled);
            Assert.Equal(points, shuffled);
        }

        [Fact]
        public void DeltaIsWhereTheFirstPictureIsBrighterByMoreThanTheThreshold()
        {
            // The first pixel is brighter by exactly 30, the second by 31 and the third is darker,
            // so only the second passes the threshold.
            Bitmap image = Picture(Color.FromArgb(90, 90, 90), Color.FromArgb(91, 91, 91), Color.FromArgb(20, 20, 20));
            Bitmap background = Picture(Color.FromArgb(60, 60, 60), Color.FromArgb(60, 60, 60), Color.FromArgb(200, 200, 200));
            Bitmap delta = (Bitmap)Ui.Call(this.form, "PreImageDeltaProcess", image, background, 30);
            Assert.Equal(new[] { 0, 255, 0 }, Enumerable.Range(0, 3).Select(x => (int)delta.GetPixel(x, 0).G));
        }

        [Fact]
        public void RectCenterCountsOnlyTheBlobsInsideThePath()
        {
            // The white square at x 10 lies outside the path, which covers the right half; the 7
            // by 9 one at (70, 20) lies inside it, with centre (73, 24).
            Bitmap image = new Bitmap(100, 50, PixelFormat.Format24bppRgb);
            using (Graphics graphics = Graphics.FromImage(image))
            {
                graphics.FillRectangle(Brushes.White, 10, 10, 5, 5);
                graphics.FillRectangle(Brushes.White, 70, 20, 7, 9);
            }
            GraphicsPath path = new GraphicsPath();
            path.AddPolygon(new[] { new Point(50, 0), new Point(100, 0), new Point(100, 50), new Point(50, 50) });
            List<Point> points = new List<Point>();
            object[] arguments = { image, path, points };
            // RectCenter fills the list it is passed and returns the count of blobs it kept, here
            // the single one inside the path.
            Assert.Equal(1, Ui.Run(() => (int)this.form.GetType().GetMethod("RectCenter", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(this.form, arguments)));
            Assert.Equal(new[] { new Point(73, 24) }, points);
        }

        /// <summary>
        /// Sets type, mode and FPGA version, plus seven plain ratios of 0.1 and seven D ratios of
        /// 0.2 on each axis, and returns the buffer after DoAutoMask has written it.
        /// </summary>
        private Point[] AutoMask(int type, int mode, int fpga, List<Point> grid, Point before)
        {
            Ui.Set(this.form, "SPType", type);
            Ui.Set(this.form, "CMOSProjectorMode", mode);
            Ui.Set(this.form, "FPGAVersion", fpga);
            Ui.Set(this.form, "AutoMaskArrayRatioX", Enumerable.Repeat(0.1f, 7).ToArray());
            Ui.Set(this.form, "AutoMaskArrayRatioY", Enumerable.Repeat(0.1f, 7).ToArray());
            Ui.Set(this.form, "AutoMaskArrayRatioXD", Enumerable.Repeat(0.2f, 7).ToArray());
            Ui.Set(this.form, "AutoMaskArrayRatioYD", Enumerable.Repeat(0.2f, 7).ToArray());
            Point[] mask = Enumerable.Repeat(before, 8).ToArray();
            Ui.Set(this.form, "MaskBuffer", mask);
            Ui.Call(this.form, "DoAutoMask", grid);
            return mask;
        }

        /// <summary>
        /// Nine points row by row, the first at (x, y), step apart.
        /// </summary>
        private static List<Point> Grid(int x, int y, int step)
        {
            // i % 3 picks the column and i / 3 the row, so i = 5 gives (x + 2 * step, y + step).
            return Enumerable.Range(0, 9).Select(i => new Point(x + step * (i % 3), y + step * (i / 3))).ToList();
        }

        private static Bitmap Picture(params Color[] colors)
        {
            Bitmap image = new Bitmap(colors.Length, 1, PixelFormat.Format24bppRgb);
            for (int x = 0; x < colors.Length; x++)
            {
                image.SetPixel(x, 0, colors[x]);
            }
            return image;
        }
    }
}
