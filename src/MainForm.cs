/*
 * Runs one automatic camera calibration pass for the pen system and returns true only when nine
 * reference centres are found and the calibration data is written. First it checks whether the
 * frame is shifted and measures the brightness of a small white patch, reconnecting the camera
 * when the patch reads zero. It then picks a mask level from that brightness, captures averaged
 * "on" and "off" frames after sending keystrokes, and differences them against the white frame to
 * bound a search polygon and locate centres. The shared bitmaps, counters and form flags it sets
 * are class state read by the other MainForm members it calls.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Management;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using AForge.Imaging;
using AForge.Imaging.Filters;
using System.Threading;
using Microsoft.VisualBasic;

namespace HIDSP15
{
    public partial class MainForm : Form
    {
        #region P12E Auto Adj.
        /// <summary>
        /// Returns false at once unless the video device is running and photo mode can be switched
        /// on; every later step assumes both. Returns true only from the nine-centre branch, after
        /// the calibration data has been sent.
        /// </summary>
        private bool ImageCalibrationProcess(ref Point[] _Points)
        {
            bool bFunctionOK = false;
            bool frameShifted = false;

            if (videoDevice.IsRunning && this.ImagePhotoMode(true))
            {
                // Base wait in milliseconds. The later timed captures use a fifth of it (200 ms),
                // and the reconnect loop waits twice it.
                int ShotTime = 1000; 

                #region detect on/off

                // Waits five command timeouts after entering photo mode before the first keystroke
                // is sent.
                System.Threading.Thread.Sleep(CmdTimeout * 5);

                int CurtainThreshold = 0;
                do
                {

                    // SendWait delivers the key to whichever window has focus and blocks until it
                    // is processed, so the calibration screen must be in front. The one-second
                    // sleep gives the display time to change before frames are read.
                    SendKeys.SendWait("W");
                    System.Threading.Thread.Sleep(ShotTime);

                    // Only the last of the ten reads is kept. The earlier reads drain frames that
                    // may have been captured before the keystroke took effect.
                    for (int i = 0; i < 10; i++)
                    {
                        _UVCWhiteBmp = NewFrameTest;
                    }



                    // The frame counts as aligned only when the first two pixels of the bottom row
                    // read green 0 and green 255. Any other pair sets frameShifted, and the later
                    // on/off frames are then moved down by two rows. The frame must be at least
                    // 2x480, or GetPixel throws.
                    int pixel_G_0 = _UVCWhiteBmp.GetPixel(0, 479).G;
                    int pixel_G_1 = _UVCWhiteBmp.GetPixel(1, 479).G;
                    if (pixel_G_0 == 0 && pixel_G_1 == 255)
                    {
                        frameShifted = false;
                    }
                    else
                    {
                        frameShifted = true;
                    }


                    if (OutputResult == true)
                    {
                        if (frameShifted)
                        {
                            // For the saved debug copy, the shifted frame is redrawn two rows
                            // lower on a red canvas. The top two rows stay red and the bottom two
                            // source rows are dropped.
                            Bitmap bit = new Bitmap(640, 480, PixelFormat.Format24bppRgb);
                            Graphics g = Graphics.FromImage(bit);
                            g.Clear(Color.Red);
                            Rectangle rec = new Rectangle(0, 0, 640, 478);
                            g.DrawImage(_UVCWhiteBmp.Clone(rec, PixelFormat.Undefined), 0, 2);
                            _UVCWhiteBmp = bit;
                            _UVCWhiteBmp.Save(Application.StartupPath + "\\" + "Shift-White.PNG");
                        }
                        else
                        {
                            _UVCWhiteBmp.Save(Application.StartupPath + "\\" + "White.PNG");

                        }
                    }

                    float greenSum = 0;
                    // For an SPType other than 15 or 12, the whole frame is cloned, but only its
                    // 9x9 area at offset 1,1 is read below.
                    Rectangle source = new Rectangle(0, 0, 640, 480);
                    if (SPType == 15)
                    {
                        if (this.CMOSProjectorMode == 0)
                        {
                            // The 10x10 patch position depends on SPType and CMOSProjectorMode.
                            // For SPType 12, both modes use the same patch.
                            source = new Rectangle(315, 195, 10, 10);
                        }
                        else
                        {
                            source = new Rectangle(315, 295, 10, 10);
                        }
                    }
                    else if (SPType == 12)
                    {
                        if (this.CMOSProjectorMode == 0)
                        {
                            source = new Rectangle(635, 245, 10, 10);
                        }
                        else
                        {
                            source = new Rectangle(635, 245, 10, 10);
                        }
                    }

                    //optical to 10x10
                    Bitmap sample = _UVCWhiteBmp.Clone(source, PixelFormat.Undefined);

                    // Indices run 1 to 9, so row 0 and column 0 of the patch are skipped and
                    // exactly 81 pixels are summed. This matches the divisor below.
                    for (y = 1; y < 10; y++)
                    {
                        for (x = 1; x < 10; x++)
                        {
                            greenSum = greenSum + sample.GetPixel(x, y).G;
                        }
                    }
                    // Integer average of the green channel, from 0 to 255. Example: 81 pixels each
                    // with green 200 sum to 16200, and 16200/81 gives 200.
                    CurtainThreshold = (int)(greenSum / 81);

                    // A zero average is treated as a lost camera. Photo mode is toggled and the
                    // device reconnected until the connect call succeeds. Each failed connect and
                    // each round counts as one error, and the third error ends the reconnecting.
                    if (CurtainThreshold == 0)
                    {
                        // The connect call runs first. The counter is pre-incremented only when it
                        // fails, and the loop exits on a successful connect or once the counter
                        // reaches 3. errorcounter is class state, so counts from earlier rounds or
                        // calls carry over.
                        do
                        {
                            ImagePhotoMode(false);
                            System.Threading.Thread.Sleep(ShotTime);
                            ImagePhotoMode(true);

                            disconnectButton_Click(null, null);
                            System.Threading.Thread.Sleep(ShotTime * 2);

                        } while (!UVCConnect() && ++errorcounter < 3);
                        
                        // Each round that saw a zero average adds one more to the counter, on top
                        // of any failed connects inside the loop.
                        errorcounter++;
                    }
                    #region Reboot or Quit Program
                    // Gives up only when this round still read zero and the counter has reached 3.
                    // The counter is reset before the dialog so a later run starts from zero.
                    if (CurtainThreshold == 0 && errorcounter >= 3)
                    {
                        errorcounter = 0;
                        Cursor.Show();
                        DialogResult result = this.UserResetBoxFail("Info.", Msg_UVCERROR, OKStr, CancelStr, false, this.Language);

                        if (result == DialogResult.OK)
                        {
                            // On OK, the window is minimised, the camera disconnected and the
                            // calibration form closed and disposed. The calibration flags are
                            // reset and pen/touch mode restored before returning false.
                            this.WindowState = FormWindowState.Minimized;
                            this.disconnectButton_Click(null, null);
                            // The form's timer is enabled before Close is called on it.
                            ImageCalibrationForm.timershow.Enabled = true;
                            this.ImageCalibrationForm.Close();
                            this.ImageCalibrationForm.Dispose();

                            this.MaskOrCalibration = 0;
                            this.cursorControl = true;
                            this.IntoCalibration = false;

                            this.SwitchPenTouchMode(this.PenMode, false);
                            System.Threading.Thread.Sleep(1000);

                            this.calibrationState = 0;

                            return bFunctionOK;
                        }
                        // Any other answer leaves the detection loop with CurtainThreshold still
                        // 0. Processing then continues, and the lowest mask band is chosen.
                        break;
                    }
                    #endregion

                } while (CurtainThreshold == 0);


                #region FW GainTable adj
                // Mask level is chosen from the average green. The bands are up to 190, 191–245,
                // 246–254 and 255, and SPType picks the level inside each band. An SPType other
                // than 15 or 12 leaves the level at 0 in the first three bands.
                int MaskLevel = 0;
                if (CurtainThreshold <= 190)
                {
                    if (SPType == 15)
                    {
                        // The cast truncates toward zero. T=100 gives 3+(80/20)=7. T=185 gives
                        // 3+(int)(-0.25)=3. T=0 gives 3+9=12.
                        MaskLevel = 3 + (int)((180f - CurtainThreshold) / 20f);
                    }
                    else if (SPType == 12)
                    {
                        MaskLevel = 3;
                    }
                    // Each level is sent twice with 200 ms pauses. The white frame is then read
                    // again, so the region step later uses a frame taken at the new mask level.
                    MaskPhotoMode((byte)MaskLevel);
                    System.Threading.Thread.Sleep(200);
                    MaskPhotoMode((byte)MaskLevel);
                    System.Threading.Thread.Sleep(200);
                    _UVCWhiteBmp = NewFrameTest;
                }
                else if (CurtainThreshold > 190 && CurtainThreshold <= 245)
                {
                    if (SPType == 15)
                    {
                        MaskLevel = 3;
                    }
                    else if (SPType == 12)
                    {
                        MaskLevel = 2;
                    }
                    MaskPhotoMode((byte)MaskLevel);
                    System.Threading.Thread.Sleep(200);
                    MaskPhotoMode((byte)MaskLevel);
                    System.Threading.Thread.Sleep(200);
                    _UVCWhiteBmp = NewFrameTest;
                }
                else if (CurtainThreshold > 245 && CurtainThreshold <= 254)
                {
                    if (SPType == 15)
                    {
                        MaskLevel = 2;
                    }
                    else if (SPType == 12)
                    {
                        MaskLevel = 1;
                    }
                    MaskPhotoMode((byte)MaskLevel);
                    System.Threading.Thread.Sleep(200);
                    MaskPhotoMode((byte)MaskLevel);
                    System.Threading.Thread.Sleep(200);
                    _UVCWhiteBmp = NewFrameTest;
                }
                else if (CurtainThreshold > 254)
                {
                    MaskLevel = 0;
                    MaskPhotoMode((byte)MaskLevel);
                    System.Threading.Thread.Sleep(200);
                    MaskPhotoMode((byte)MaskLevel);
                    System.Threading.Thread.Sleep(200);
                    _UVCWhiteBmp = NewFrameTest;
                }
                #endregion

                #endregion

                #region on
                // Second keystroke; the frames captured after it become the "on" image.
                SendKeys.SendWait("S");
                System.Threading.Thread.Sleep(ShotTime);

                // Five reads whose results are replaced below, draining frames left over from
                // before the keystroke.
                for (int i = 0; i < 5; i++)
                {
                    _UVCPointBmp = NewFrameTest;
                }

                System.Threading.Thread.Sleep(ShotTime);

                // Five frames are taken 200 ms apart so that the fold below can combine captures
                // spread over about 800 ms.
                _UVCPointBmpTemp1 = NewFrameTest;
                System.Threading.Thread.Sleep(ShotTime / 5);
                _UVCPointBmpTemp2 = NewFrameTest;
                System.Threading.Thread.Sleep(ShotTime / 5);
                _UVCPointBmpTemp3 = NewFrameTest;
                System.Threading.Thread.Sleep(ShotTime / 5);
                _UVCPointBmpTemp4 = NewFrameTest;
                System.Threading.Thread.Sleep(ShotTime / 5);
                _UVCPointBmpTemp5 = NewFrameTest;
                // Folds the five frames left to right in the order ((((1,2),3),4),5). Each pair's
                // result is fed with the next frame, and the final value lands in _UVCPointBmp.
                _UVCPointBmpTempFinal = LoadMaskImageALLSP12New(_UVCPointBmpTemp1, _UVCPointBmpTemp2);
                _UVCPointBmp = LoadMaskImageALLSP12New(_UVCPointBmpTempFinal, _UVCPointBmpTemp3);
                _UVCPointBmpTempFinal = LoadMaskImageALLSP12New(_UVCPointBmp, _UVCPointBmpTemp4);
                _UVCPointBmp = LoadMaskImageALLSP12New(_UVCPointBmpTempFinal, _UVCPointBmpTemp5);

                // The same two-row shift as the debug white frame, but on a black canvas, so the
                // added top rows carry no signal into the difference images.
                if (frameShifted == true)
                {
                    Bitmap bit = new Bitmap(640, 480, PixelFormat.Format24bppRgb);
                    Graphics g = Graphics.FromImage(bit);
                    g.Clear(Color.Black);
                    Rectangle rec = new Rectangle(0, 0, 640, 478);
                    g.DrawImage(_UVCPointBmp.Clone(rec, PixelFormat.Undefined), 0, 2);
                    _UVCPointBmp = bit;
                }

                // Input range 30–250 is stretched to the filter's output range. With the default
                // output of 0–255, values at or below 30 become 0 and values at or above 250
                // become 255. For example, 140 maps to about (140-30)*255/220 ≈ 127. The same
                // object is reused for the "off" frame so both get identical stretching.
                LevelsLinear levels = new LevelsLinear();
                // set input
                levels.InRed = new AForge.IntRange(30, 250);
                levels.InGreen = new AForge.IntRange(30, 250);
                levels.InBlue = new AForge.IntRange(30, 250);

                if (this.EnableStretchfilter == true)
                {
                    levels.ApplyInPlace(_UVCPointBmp);
                }




                #endregion

                #region off
                // Third keystroke; the frames after it become the "off" image.
                SendKeys.SendWait("H");
                System.Threading.Thread.Sleep(ShotTime);

                // This first read is overwritten by the fold below, so it only pulls a frame
                // before the timed captures.
                _UVCnoPointBmp = NewFrameTest;
                System.Threading.Thread.Sleep(ShotTime);
                _UVCPointBmpTemp1 = NewFrameTest;
                System.Threading.Thread.Sleep(ShotTime / 5);
                _UVCPointBmpTemp2 = NewFrameTest;
                System.Threading.Thread.Sleep(ShotTime / 5);
                _UVCPointBmpTemp3 = NewFrameTest;
                System.Threading.Thread.Sleep(ShotTime / 5);
                _UVCPointBmpTemp4 = NewFrameTest;
                System.Threading.Thread.Sleep(ShotTime / 5);
                _UVCPointBmpTemp5 = NewFrameTest;
                // Same five-frame fold as the "on" image, so the two images are built the same way
                // and can be differenced.
                _UVCPointBmpTempFinal = LoadMaskImageALLSP12New(_UVCPointBmpTemp1, _UVCPointBmpTemp2);
                _UVCnoPointBmp = LoadMaskImageALLSP12New(_UVCPointBmpTempFinal, _UVCPointBmpTemp3);
                _UVCPointBmpTempFinal = LoadMaskImageALLSP12New(_UVCnoPointBmp, _UVCPointBmpTemp4);
                _UVCnoPointBmp = LoadMaskImageALLSP12New(_UVCPointBmpTempFinal, _UVCPointBmpTemp5);

                if (frameShifted == true)
                {
                    Bitmap bit = new Bitmap(640, 480, PixelFormat.Format24bppRgb);
                    Graphics g = Graphics.FromImage(bit);
                    g.Clear(Color.Black);
                    Rectangle rec = new Rectangle(0, 0, 640, 478);
                    g.DrawImage(_UVCnoPointBmp.Clone(rec, PixelFormat.Undefined), 0, 2);
                    _UVCnoPointBmp = bit;
                }

                // Stretching is applied to the "off" image only under the same flag as the "on"
                // image, keeping the pair comparable.
                if (this.EnableStretchfilter == true)
                {
                    levels.ApplyInPlace(_UVCnoPointBmp);
                }


                #endregion

                #region Output
                DateTime okDate = System.DateTime.Now;
                // Month, day, hour, minute and second are joined without separators or zero
                // padding. The stem marks the debug files of this run.
                string fileNameStem = okDate.Month.ToString() + okDate.Day.ToString() + okDate.Hour.ToString() + okDate.Minute.ToString() + okDate.Second.ToString();
                
                if (OutputResult == true)
                {
                    _UVCPointBmp.Save(Application.StartupPath + "\\" + fileNameStem + "-" + CurtainThreshold.ToString() + "-" + "ON" + ".PNG");
                    _UVCnoPointBmp.Save(Application.StartupPath + "\\" + fileNameStem + "-" + CurtainThreshold.ToString() + "-" + "OFF" + ".PNG");
                }

                #endregion
                // Photo mode ends here. Everything after this works only on the stored bitmaps.
                ImagePhotoMode(false);
                this.ReadyforAuto = false;

                checkBoxLens.Checked = true;
                // The second window title is searched only when the first is not found, so the
                // custom message goes to at most one window.
                IntPtr penWindow = Win32Api.FindWindow(null, "LightPenIII");  //EDI
                if (penWindow != IntPtr.Zero)
                {
                    Win32Api.SendMessage(penWindow, 0x8017, IntPtr.Zero, IntPtr.Zero);
                }
                else
                {
                    penWindow = Win32Api.FindWindow(null, "LightPen Plus");
                    if (penWindow != IntPtr.Zero)
                    {
                        Win32Api.SendMessage(penWindow, 0x8017, IntPtr.Zero, IntPtr.Zero);
                    }
                }

                #region caculate

                // Both captured images must exist before any region or centre work. Otherwise the
                // method skips to returning false.
                if (_UVCnoPointBmp != null && _UVCPointBmp != null)
                {
                    GraphicsPath graphicPath = new GraphicsPath();
                    Point[] points = new Point[4];

                    #region startRegion Position

                    // Differences the white frame against the "off" frame with a threshold of 30,
                    // producing the image used to find the active screen region.
                    this.ResearchPICGain = PreImageDeltaProcess(_UVCWhiteBmp, _UVCnoPointBmp, 30);


                    //filter
                    Median medGain = new Median(2);
                    this.ResearchPICGain = medGain.Apply(ResearchPICGain);
                    Erosion erosionGain = new Erosion();
                    this.ResearchPICGain = erosionGain.Apply(ResearchPICGain);
                    Dilatation dilationGain = new Dilatation();
                    this.ResearchPICGain = dilationGain.Apply(ResearchPICGain);
                    this.ResearchPICGain = dilationGain.Apply(ResearchPICGain);
                    this.ResearchPICGain = dilationGain.Apply(ResearchPICGain);




                    //Center Detect
                    BlobCounter objBlobCounterGain = new BlobCounter();
                    // The counter drops blobs smaller than 100 px in either side. Size ordering
                    // puts the largest blob first.
                    objBlobCounterGain.MinHeight = 100;
                    objBlobCounterGain.MinWidth = 100;
                    objBlobCounterGain.ObjectsOrder = ObjectsOrder.Size;
                    objBlobCounterGain.ProcessImage(ResearchPICGain);
                    Rectangle[] rectsGain = objBlobCounterGain.GetObjectsRectangles();


                    int MinSizeG = 100;

                    // Uses the first blob strictly larger than 100 in both sides. A blob exactly
                    // 100 wide passes the counter but is skipped here. If none qualifies, points
                    // stay all zero and the path stays empty.
                    foreach (Rectangle recGain in rectsGain)
                    {
                        if (recGain.Width > MinSizeG && recGain.Height > MinSizeG)
                        {
                            Active_recs = recGain;

                            // The blob only sets Active_recs. The polygon corners are fixed per
                            // SPType and projector mode, listed top-left, top-right, bottom-right,
                            // bottom-left.
                            if (SPType == 15)
                            {
                                if (this.CMOSProjectorMode == 0)
                                {
                                    points[0].X = 170; points[0].Y = 24;
                                    points[1].X = 507; points[1].Y = 22;

                                    points[2].X = 598;
                                    points[2].Y = 300;

                                    points[3].X = 77;
                                    points[3].Y = 315;
                                }
                                else
                                {
                                    points[0].X = 31; points[0].Y = 154;
                                    points[1].X = 564; points[1].Y = 144;

                                    points[2].X = 467;
                                    points[2].Y = 453;

                                    points[3].X = 137;
                                    points[3].Y = 452;
                                }

                            }
                            else if (SPType == 12)
                            {
                                if (this.CMOSProjectorMode == 0)
                                {
                                    points[0].X = 0; points[0].Y = 0;
                                    points[1].X = 1280; points[1].Y = 0;

                                    points[2].X = 1280;
                                    points[2].Y = 430;

                                    points[3].X = 0;
                                    points[3].Y = 430;
                                }
                                else
                                {
                                    points[0].X = 0; points[0].Y = 50;

                                    points[1].X = 1280;
                                    points[1].Y = 50;

                                    points[2].X = 1280;
                                    points[2].Y = 480;

                                    points[3].X = 50;
                                    points[3].Y = 480;
                                }

                            }


                            // The polygon bounds where RectCenter searches for centres below. The
                            // break keeps only one polygon even when several blobs qualify.
                            graphicPath.AddPolygon(points);
                            break;
                        }
                    }

                    // The debug image is the filtered region difference with the chosen polygon
                    // drawn in yellow.
                    if (OutputResult == true)
                    {
                        Graphics myGraphic = Graphics.FromImage(ResearchPICGain);

                        using (Pen myPen = new Pen(Color.Yellow, 1))
                        {
                            myGraphic.DrawPolygon(myPen, points);
                        }
                        myGraphic.Dispose();
                        ResearchPICGain.Save(Application.StartupPath + "\\" + fileNameStem + "-" + "Region" + ".PNG");
                    }

                    #endregion


                    #region Redesign

                    List<Point> listPoints = new List<Point>();

                    // Differences "on" against "off" with the configurable imagedelta threshold,
                    // so only what changed between the two keystroke states remains.
                    ResearchPIC = PreImageDeltaProcess(_UVCPointBmp, _UVCnoPointBmp, this.imagedelta);

                    //filter
                    Median med = new Median(this.imagefilter);
                    // The median radius is also configurable. Two dilations follow, with no
                    // erosion, to merge fragments of each mark.
                    this.ResearchPIC = med.Apply(ResearchPIC);
                    Dilatation dilation = new Dilatation();
                    this.ResearchPIC = dilation.Apply(ResearchPIC);
                    this.ResearchPIC = dilation.Apply(ResearchPIC);

                    //Center Detect
                    int MaxCount = RectCenter(ResearchPIC, ref graphicPath, ref listPoints);
                    // RectCenter has already filled listPoints and returned the count, so the path
                    // is released here and must not be used later.
                    graphicPath.Dispose();

                    // The calibration form is closed only when a window with this exact title
                    // exists. Otherwise it is left as it is.
                    IntPtr calibrationWindow = Win32Api.FindWindow(null, "Auto Calibtation");
                    if (calibrationWindow != IntPtr.Zero)
                    {
                        this.WindowState = FormWindowState.Minimized;
                        this.disconnectButton_Click(null, null);

                        Cursor.Show();  //for EDI ADD
                        ImageCalibrationForm.timershow.Enabled = true;
                        this.ImageCalibrationForm.Close();
                        this.ImageCalibrationForm.Dispose();

                        System.Threading.Thread.Sleep(1000);


                        this.calibrationState = 0;

                    }

                    if (checkBoxShutter.Checked)
                    {
                        checkBoxShutter.Checked = false;
                    }

                    this.StartKiller();
                    // A modal box shown after StartKiller and before the result is judged.
                    this.UserProcessBoxOK("Anto Info.", ProcessStr, OKStr, CancelStr, false, this.Language, this.EDIGeneric);



                    // Exactly nine centres are required. Any other count, including more than
                    // nine, goes to the failure branch.
                    if (MaxCount == 9)
                    {
                        // Thirty slots are allocated, but only indices 0–8 are filled below. The
                        // rest stay 0.
                        float[] _WidthBase = new float[30];
                        float[] _HeightBase = new float[30];

                        // The list is sorted in place, and the fixed index mapping below depends
                        // on the order it leaves.
                        SortPointToList(true, listPoints);

                        //Mask
                        if (this.LE == false)
                        {
                            // Masking and the curtain step below run only when LE is false, each
                            // followed by a wait of three command timeouts.
                            DoAutoMask(listPoints);
                            checkBoxMask_CheckedChanged(null, null);
                            System.Threading.Thread.Sleep(CmdTimeout * 3);
                        }

                        #region


                        // Each pass waits two command timeouts and matches one branch. List index
                        // 0..8 goes to base index 0,5,6,1,4,7,2,3,8 respectively. Each coordinate
                        // is scaled by 16 and given an offset that depends on the projector mode
                        // and NewDistortion.
                        for (int i = 0; i < 9; i++)
                        {
                            System.Threading.Thread.Sleep(CmdTimeout * 2);

                            if (this.CMOSProjectorMode == 0)
                            {
                                if (i == 0)
                                {
                                    if (this.NewDistortion == true)
                                    {
                                        // Example: listPoints[0] = (20,15) with NewDistortion
                                        // gives width 20*16-9=311 and height 15*16+10=250.
                                        _WidthBase[0] = (listPoints[0].X) * 16 - 9;
                                        _HeightBase[0] = (listPoints[0].Y) * 16 + 10;
                                    }
                                    else
                                    {
                                        _WidthBase[0] = (listPoints[0].X) * 16 - 10;
                                        _HeightBase[0] = (listPoints[0].Y) * 16 + 12;
                                    }
                                }
                                if (i == 2)
                                {
                                    if (this.NewDistortion == true)
                                    {
                                        _WidthBase[6] = (listPoints[2].X) * 16;
                                        _HeightBase[6] = (listPoints[2].Y) * 16 + 5;
                                    }
                                    else
                                    {
                                        _WidthBase[6] = (listPoints[2].X) * 16 - 1;
                                        _HeightBase[6] = (listPoints[2].Y) * 16 + 1;
                                    }
                                }
                                if (i == 6)
                                {
                                    if (this.NewDistortion == true)
                                    {
                                        _WidthBase[2] = (listPoints[6].X) * 16 - 10;
                                        _HeightBase[2] = (listPoints[6].Y) * 16 - 2;
                                    }
                                    else
                                    {
                                        _WidthBase[2] = (listPoints[6].X) * 16;
                                        _HeightBase[2] = (listPoints[6].Y) * 16;
                                    }
                                }
                                if (i == 8)
                                {
                                    if (this.NewDistortion == true)
                                    {
                                        _WidthBase[8] = (listPoints[8].X) * 16 - 5;
                                        _HeightBase[8] = (listPoints[8].Y) * 16 + 3;
                                    }
                                    else
                                    {
                                        _WidthBase[8] = (listPoints[8].X) * 16 - 10;
                                        _HeightBase[8] = (listPoints[8].Y) * 16;
                                    }
                                }
                                if (i == 1)
                                {
                                    if (this.NewDistortion == true)
                                    {
                                        _WidthBase[5] = (listPoints[1].X) * 16 - 7;
                                        _HeightBase[5] = (listPoints[1].Y) * 16 + 8;
                                    }
                                    else
                                    {
                                        _WidthBase[5] = (listPoints[1].X) * 16;
                                        _HeightBase[5] = (listPoints[1].Y) * 16 + 10;
                                    }
                                }
                                if (i == 3)
                                {
                                    if (this.NewDistortion == true)
                                    {
                                        _WidthBase[1] = (listPoints[3].X) * 16 - 8;
                                        _HeightBase[1] = (listPoints[3].Y) * 16 + 10;
                                    }
                                    else
                                    {
                                        _WidthBase[1] = (listPoints[3].X) * 16 - 10;
                                        _HeightBase[1] = (listPoints[3].Y) * 16 + 10;
                                    }
                                }
                                if (i == 4)
                                {
                                    if (this.NewDistortion == true)
                                    {
                                        _WidthBase[4] = (listPoints[4].X) * 16 - 3;
                                        _HeightBase[4] = (listPoints[4].Y) * 16;
                                    }
                                    else
                                    {
                                        _WidthBase[4] = (listPoints[4].X) * 16;
                                        _HeightBase[4] = (listPoints[4].Y) * 16;
                                    }
                                }
                                // In this projector mode, list index 5 uses the same offsets
                                // whatever NewDistortion is.
                                if (i == 5)
                                {
                                    _WidthBase[7] = (listPoints[5].X) * 16 - 10;
                                    _HeightBase[7] = (listPoints[5].Y) * 16 + 10;
                                }
                                if (i == 7)
                                {
                                    if (this.NewDistortion == true)
                                    {
                                        _WidthBase[3] = (listPoints[7].X) * 16 - 2;
                                        _HeightBase[3] = (listPoints[7].Y) * 16;
                                    }
                                    else
                                    {
                                        _WidthBase[3] = (listPoints[7].X) * 16;
                                        _HeightBase[3] = (listPoints[7].Y) * 16;
                                    }
                                }
                            }
                            else
                            {
                                // Other projector mode: same index mapping and scale of 16, with
                                // its own offsets.
                                if (i == 0)
                                {
                                    if (this.NewDistortion == true)
                                    {
                                        _WidthBase[0] = (listPoints[0].X) * 16 - 25;
                                        _HeightBase[0] = (listPoints[0].Y) * 16 + 5;
                                    }
                                    else
                                    {
                                        // Without NewDistortion, corner 0 uses the plain scaled
                                        // position with no offset.
                                        _WidthBase[0] = (listPoints[0].X) * 16;
                                        _HeightBase[0] = (listPoints[0].Y) * 16;
                                    }
                                }
                                if (i == 2)
                                {
                                    // Here it is list index 2 whose offsets do not depend on
                                    // NewDistortion.
                                    _WidthBase[6] = (listPoints[2].X) * 16 - 10;
                                    _HeightBase[6] = (listPoints[2].Y) * 16 + 8;
                                }
                                if (i == 6)
                                {
                                    if (this.NewDistortion == true)
                                    {
                                        _WidthBase[2] = (listPoints[6].X) * 16 - 25;
                                        _HeightBase[2] = (listPoints[6].Y) * 16 + 33;
                                    }
                                    else
                                    {
                                        _WidthBase[2] = (listPoints[6].X) * 16 - 15;
                                        _HeightBase[2] = (listPoints[6].Y) * 16 + 15;
                                    }
                                }
                                if (i == 8)
                                {
                                    if (this.NewDistortion == true)
                                    {
                                        _WidthBase[8] = (listPoints[8].X) * 16 - 2;
                                        _HeightBase[8] = (listPoints[8].Y) * 16 + 25;
                                    }
                                    else
                                    {
                                        _WidthBase[8] = (listPoints[8].X) * 16 - 10;
                                        _HeightBase[8] = (listPoints[8].Y) * 16 + 13;
                                    }
                                }
                                if (i == 1)
                                {
                                    if (this.NewDistortion == true)
                                    {
                                        _WidthBase[5] = (listPoints[1].X) * 16 - 10;
                                        _HeightBase[5] = (listPoints[1].Y) * 16 + 7;
                                    }
                                    else
                                    {
                                        _WidthBase[5] = (listPoints[1].X) * 16;
                                        _HeightBase[5] = (listPoints[1].Y) * 16;
                                    }
                                }
                                if (i == 3)
                                {
                                    if (this.NewDistortion == true)
                                    {
                                        _WidthBase[1] = (listPoints[3].X) * 16 - 25;
                                        _HeightBase[1] = (listPoints[3].Y) * 16 + 15;
                                    }
                                    else
                                    {
                                        _WidthBase[1] = (listPoints[3].X) * 16 - 13;
                                        _HeightBase[1] = (listPoints[3].Y) * 16 + 11;
                                    }   
                                }
                                if (i == 4)
                                {
                                    if (this.NewDistortion == true)
                                    {
                                        _WidthBase[4] = (listPoints[4].X) * 16 - 3;
                                        _HeightBase[4] = (listPoints[4].Y) * 16 + 18;
                                    }
                                    else
                                    {
                                        _WidthBase[4] = (listPoints[4].X) * 16;
                                        _HeightBase[4] = (listPoints[4].Y) * 16;
                                    }
                                }
                                if (i == 5)
                                {
                                    if (this.NewDistortion == true)
                                    {
                                        _WidthBase[7] = (listPoints[5].X) * 16 + 5;
                                        _HeightBase[7] = (listPoints[5].Y) * 16 + 25;
                                    }
                                    else
                                    {
                                        _WidthBase[7] = (listPoints[5].X) * 16 - 10;
                                        _HeightBase[7] = (listPoints[5].Y) * 16 + 10;
                                    }
                                }
                                if (i == 7)
                                {
                                    if (this.NewDistortion == true)
                                    {
                                        _WidthBase[3] = (listPoints[7].X) * 16 - 15;
                                        _HeightBase[3] = (listPoints[7].Y) * 16 + 35;
                                    }
                                    else
                                    {
                                        _WidthBase[3] = (listPoints[7].X) * 16;
                                        _HeightBase[3] = (listPoints[7].Y) * 16 + 10;
                                    }
                                    
                                }
                            }
                        }



                        #endregion

                        #region Curtain Mask

                        ///curtain
                        if (this.LE == false)
                        {
                            // SPType 12 only clears DynamicGain. Any other type first loads a
                            // manual gain table built from CurtainType and 15, then sets
                            // DynamicGain, before the region-gain handler runs.
                            if (this.SPType == 12)
                            {
                                this.DynamicGain = false;
                            }
                            else
                            {
                                this.SetManualGainTable_New((byte)this.CurtainType, 15);
                                this.DynamicGain = true;
                            }
                            this.buttonRegionGain_Click(null, null);
                            System.Threading.Thread.Sleep(CmdTimeout * 3);
                        }



                        #endregion

                        // Sends the nine base positions with the margin scaled by 100 and
                        // truncated to a byte. A margin of 0.05 gives 5.
                        this.SetDriverLessCalibrationData(9, (byte)(this.calibrationMargin * 100), _WidthBase, _HeightBase, true);
                        // Success is recorded before saving starts. jobSave then runs on its own
                        // thread while the finish dialog is shown.
                        bFunctionOK = true;
                        Thread saveThread = new Thread(jobSave);
                        saveThread.Start();

                        // Laser sync is switched on only in pen mode 1.
                        if (this.PenMode == 1)
                        {
                            this.checkBoxLaserSync.Checked = true;
                        }

                        this.StartKiller2();
                        this.UserResetBoxOK("Anto Info.", AutoFinishStr, OKStr, CancelStr, false, this.Language);


                        this.WindowState = FormWindowState.Normal;
                        this.TopMost = false;

                    }
                    else
                    {
                        // Failure path: the window is restored first so the message box is
                        // visible.
                        this.WindowState = FormWindowState.Normal;
                        this.TopMost = false;

                        DialogResult result = DialogResult.Cancel;

                        if (this.LE)
                        {
                            result = this.UserResetBoxFail("Info.", AutoFailStr, OKStr, CancelStr, false, this.Language);
                        }
                        else
                        {
                            // The only difference between the two calls is the fifth argument,
                            // true when LE is false.
                            result = this.UserResetBoxFail("Info.", AutoFailStr, OKStr, CancelStr, true, this.Language);
                        }

                        if (result == DialogResult.OK)
                        {
                            // An OK answer only sets RedoCaliflag; this method does not retry.
                            this.RedoCaliflag = true;
                        }
                    }

                    // Both outcomes clear the calibration flags and restore pen/touch mode.
                    this.MaskOrCalibration = 0;
                    this.cursorControl = true;
                    this.IntoCalibration = false;

                    //Out
                    SwitchPenTouchMode(PenMode,false);

                    #endregion //Redesign
                }


                #endregion

            }
            // Still false if the device was not running, if photo mode failed, if an image was
            // missing or if fewer or more than nine centres were found.
            return bFunctionOK;
        }
        #endregion
    }
}
