/*
 * Runs an automatic calibration by sending the keys W, S and H to the foreground window and
 * grabbing one camera frame after each key, which gives a white, a dot and a blank image. A small
 * patch of the white image is averaged to choose a mask photo mode. The white and blank images are
 * subtracted to find the projected area. The dot and blank images are subtracted to find nine dot
 * centres, which are scaled, offset, reordered and sent with SetDriverLessCalibrationData. The
 * images, Active_recs, errorcounter and the calibration flags (MaskOrCalibration, cursorControl,
 * IntoCalibration, RedoCaliflag) are form fields shared with the rest of MainForm. The camera must
 * be running and ImagePhotoMode(true) must succeed before any capture. DoDefaultMask separately
 * fills MaskBuffer with fixed corner points chosen by its FPGA argument and CMOSProjectorMode.
 */
using System;
using AForge;
using AForge.Imaging;
using AForge.Imaging.Filters;
using AForge.Video.DirectShow;
using System.Drawing.Drawing2D;
using System.Management;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace HIDSP15
{
    public partial class MainForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Runs one automatic calibration pass: white, dot and blank screens are captured, the
        /// projected area is found, nine dots are located and corrected calibration data is sent.
        /// The returned value is true once the calibration data is sent; after a failure,
        /// RedoCaliflag tells whether the user asked for a new run.
        /// </summary>
        private bool ImageCalibrationProcessA(ref System.Drawing.Point[] _Points)
        {
            // Stays false on every early return and on the failure branch. It becomes true only
            // after nine dots were found and SetDriverLessCalibrationData was called.
            bool result = false;
            // Settle time in milliseconds, used after each key press and before each reconnect, so
            // the screen and camera have changed before a frame is read.
            int _WaitTimeProcess = 1000;
            float _brightness;
            Rectangle _readrecs;
            // The || short-circuits, so ImagePhotoMode(true) is only called when the video device
            // is already running. If photo mode cannot be entered, nothing else happens.
            if (videoDevice.IsRunning == false || !ImagePhotoMode(true))
                return result;

            Bitmap _isitWhitebitmap;
            int _brightnessLevel;

            // Retries the white capture until a frame with a non-zero average is seen or
            // errorcounter reaches 3. errorcounter is a field and is not cleared before this loop,
            // so it starts from whatever value it already holds.
            do
            {
                // SendWait blocks until the key is processed, and the sleep that follows gives the
                // new pattern time to appear before Paint reads a frame.
                SendKeys.SendWait("W");
                System.Threading.Thread.Sleep(_WaitTimeProcess);
                // The same bitmap is kept in AfterFrameTest and _UVCWhiteBmp. _UVCWhiteBmp is
                // replaced again later if a mask photo mode is applied.
                AfterFrameTest = Paint(NewFrameTest);
                _UVCWhiteBmp = AfterFrameTest;

                if (OutputResult == true)
                {
                    // The name depends only on numericDigital, so a later run with the same value
                    // overwrites this file.
                    _UVCWhiteBmp.Save(Application.StartupPath + "\\" + numericDigital.Value.ToString() + "_White.PNG");
                }
                _brightness = 0;
                // The whole 640x480 frame is the default when SPType is neither 15 nor 12. Because
                // the loop below only reads pixels 1 to 9, the same 81 pixels near the top-left
                // corner are sampled in that case.
                _readrecs = new Rectangle(0, 0, 640, 480);
                // SPType 15 samples a 10x10 patch at x 315, with y 195 in mode 0 and y 295
                // otherwise. SPType 12 uses the patch at 635,245 in both modes.
                if (SPType == 15)
                {
                    if (CMOSProjectorMode == 0)
                    {
                        _readrecs = new Rectangle(315, 195, 10, 10);
                    }
                    else
                    {
                        _readrecs = new Rectangle(315, 295, 10, 10);
                    }


                }
                else if (SPType == 12)
                {

                    if (CMOSProjectorMode == 0)
                    {
                        _readrecs = new Rectangle(635, 245, 10, 10);
                    }
                    else
                    {
                        _readrecs = new Rectangle(635, 245, 10, 10);
                    }
                }

                _isitWhitebitmap = _UVCWhiteBmp.Clone(_readrecs, System.Drawing.Imaging.PixelFormat.Undefined);

                // x and y run from 1 to 9, so 81 pixels are summed and row 0 and column 0 of the
                // patch are skipped. Only the green channel counts toward brightness.
                for (y = 1; y < 10; y++)
                {
                    for (x = 1; x < 10; x++)
                    {
                        _brightness += _isitWhitebitmap.GetPixel(x, y).G;
                    }
                }

                // Divides by the 81 sampled pixels. If all 81 green values are 200, the sum is
                // 16200 and the average is 200.
                _brightness = (_brightness / 81.0F);

                // The cast truncates toward zero, so an average of 190.9 becomes 190, which falls
                // into the band for mode 3 below.
                _brightnessLevel = (int)_brightness;

                // Any non-zero level is treated as a usable white frame and leaves the loop
                // without touching errorcounter.
                if (_brightnessLevel != 0)
                    break;

                do
                {
                    // Reconnecting repeats until UVCConnect reports success; each failed connect
                    // counts as an error, so an absent camera ends it at the third error.
                    UVCdisconnect();
                    System.Threading.Thread.Sleep(_WaitTimeProcess);
                } while (UVCConnect() != true && ++errorcounter < 3);
                // Each zero-brightness pass adds at least one here. Three passes in which the
                // reconnect succeeds at once bring errorcounter from 0 to 3. If the first
                // reconnect fails three times, the inner loop already reaches 3, this step adds a
                // fourth count, and the outer loop ends.
                errorcounter = errorcounter + 1;
            } while (errorcounter < 3);

            // Only a level still at zero after the retries reaches this check. If the dialog
            // returns anything other than OK, execution continues with level 0, which selects mode
            // 4 below.
            if (_brightnessLevel == 0)
            {
                // errorcounter is cleared only on this path, so a later run can retry again.
                errorcounter = 0;
                Cursor.Show();
                var _Result = UserResetBoxFail("Info.", Msg_UVCERROR, OKStr, CancelStr, false, Language);
                if (_Result == DialogResult.OK)
                {
                    // Undoes the calibration setup. The form is minimised, the camera is
                    // disconnected, the calibration form's timer is re-enabled before that form is
                    // closed and disposed, the flags are cleared, photo mode is left, pen or touch
                    // mode is restored and USB is reset. The sleeps space out these device
                    // commands.
                    this.WindowState = FormWindowState.Minimized;
                    disconnectButton_Click(null, null);

                    ImageCalibrationForm.timershow.Enabled = true;
                    ImageCalibrationForm.Close();
                    ImageCalibrationForm.Dispose();
                    MaskOrCalibration = 0;
                    cursorControl = true;
                    IntoCalibration = false;
                    System.Threading.Thread.Sleep(500);

                    ImagePhotoMode(false);

                    System.Threading.Thread.Sleep(500);
                    SwitchPenTouchMode(PenMode, false);

                    calibrationState = 0;
                    System.Threading.Thread.Sleep(1000);
                    // need reset here;
                    buttonResetUSB_Click(null, null);

                    return result;
                }
            }

            // Keeps 0 only if no band matches. A byte average always lies between 0 and 255, so
            // one of the four bands is always taken.
            int _CurrentMode = 0;

            // The bands are 0 to 150 for mode 4, 151 to 190 for mode 3, 191 to 245 for mode 2 and
            // 246 to 255 for mode 1, so a brighter white image gives a lower mode number. In each
            // band a new frame is read 200 ms after MaskPhotoMode, so the white image used for
            // region finding is taken in the chosen mode.
            if (_brightnessLevel <= 150)
            {
                _CurrentMode = 4;
                MaskPhotoMode((byte)_CurrentMode);
                System.Threading.Thread.Sleep(200);
                AfterFrameTest = Paint(NewFrameTest);
                _UVCWhiteBmp = AfterFrameTest;
            }
            else if (_brightnessLevel > 150 && _brightnessLevel <= 190)
            {
                _CurrentMode = 3;
                MaskPhotoMode((byte)_CurrentMode);
                System.Threading.Thread.Sleep(200);
                AfterFrameTest = Paint(NewFrameTest);
                _UVCWhiteBmp = AfterFrameTest;
            }
            else if (_brightnessLevel > 190 && _brightnessLevel <= 245)
            {
                _CurrentMode = 2;
                MaskPhotoMode((byte)_CurrentMode);
                System.Threading.Thread.Sleep(200);
                AfterFrameTest = Paint(NewFrameTest);
                _UVCWhiteBmp = AfterFrameTest;
            }
            else if (_brightnessLevel > 245 && _brightnessLevel <= 255)
            {
                _CurrentMode = 1;
                MaskPhotoMode((byte)_CurrentMode);
                System.Threading.Thread.Sleep(200);
                AfterFrameTest = Paint(NewFrameTest);
                _UVCWhiteBmp = AfterFrameTest;
            }

            // StartKiller3 receives 4000 and is started just before the wait box is shown.
            StartKiller3(4000);
            UserProcessBoxOK("Anto Info.", WaitStr, OKStr, CancelStr, false, Language, EDIGeneric);

            // The dot frame is read one settle time after the S key and is kept in _UVCPointBmp.
            SendKeys.SendWait("S");
            System.Threading.Thread.Sleep(_WaitTimeProcess);

            AfterFrameTest = Paint(NewFrameTest);
            _UVCPointBmp = AfterFrameTest;

            // LevelsLinear stretches each input channel from 30 to 250 over the filter's output
            // range. Values below 30 go to the bottom of that range and values above 250 go to the
            // top.
            LevelsLinear filter = new LevelsLinear();

            filter.InRed = new IntRange(30, 250);
            filter.InGreen = new IntRange(30, 250);
            filter.InBlue = new IntRange(30, 250);

            // When enabled, the same filter is applied in place to both the dot frame and the
            // blank frame so their difference stays comparable. The white frame is never filtered.
            if (EnableStretchfilter == true)
                filter.ApplyInPlace(_UVCPointBmp);

            // The blank frame is read one settle time after the H key. It is the reference that
            // both the white and the dot images are compared with.
            SendKeys.SendWait("H");
            System.Threading.Thread.Sleep(_WaitTimeProcess);

            AfterFrameTest = Paint(NewFrameTest);

            _UVCnoPointBmp = AfterFrameTest;

            if (EnableStretchfilter == true)
                filter.ApplyInPlace(_UVCnoPointBmp);

            string _SaveFileName;

            DateTime _DatetimeProcess = DateTime.Now;
            // The month, day, hour, minute and second are joined without zero padding, so the
            // length of the name varies. The name is used only for debug images.
            _SaveFileName = _DatetimeProcess.Month.ToString() + _DatetimeProcess.Day.ToString() + _DatetimeProcess.Hour.ToString() + _DatetimeProcess.Minute.ToString() + _DatetimeProcess.Second.ToString();


            // The white image is tagged with the chosen mode. The dot and blank images are tagged
            // with the measured brightness level.
            if (OutputResult == true)
            {
                _UVCWhiteBmp.Save(Application.StartupPath + "\\" + _SaveFileName + "_" + _CurrentMode.ToString() + "-White.PNG");
                _UVCPointBmp.Save(Application.StartupPath + "\\" + _SaveFileName + "-" + _brightnessLevel.ToString() + "-ON.PNG");
                _UVCnoPointBmp.Save(Application.StartupPath + "\\" + _SaveFileName + "-" + _brightnessLevel.ToString() + "-OFF.PNG");
            }
            // The camera is disconnected before analysis. Everything after this point works only
            // on the bitmaps already captured.
            ReadyforAuto = false;

            disconnectButton_Click(null, null);

            // The window titled "LightPenIII" is looked up first and "LightPen Plus" only if the
            // first is not found. Message 32791 with zero parameters goes to whichever window is
            // found; if neither is found, no message is sent.
            IntPtr hwnd = Win32Api.FindWindow(null, "LightPenIII");
            if (hwnd != IntPtr.Zero)
            {
                Win32Api.SendMessage(hwnd, 32791u, IntPtr.Zero, IntPtr.Zero);
            }
            else
            {
                hwnd = Win32Api.FindWindow(null, "LightPen Plus");
                if (hwnd != IntPtr.Zero)
                {
                    Win32Api.SendMessage(hwnd, 32791u, IntPtr.Zero, IntPtr.Zero);
                }
            }


            // If either bitmap is null, none of the flags below are reset and false is returned.
            if (_UVCnoPointBmp != null && _UVCPointBmp != null)
            {
                GraphicsPath _roiPath = new GraphicsPath();
                System.Drawing.Point[] _GetROI = new System.Drawing.Point[4];
                // The white and blank frames are compared with 30 as the third argument. The
                // median, the single erosion and the three dilations then remove specks and grow
                // what remains, so the lit area forms one large blob.
                ResearchPICGain = PreImageDeltaProcess(_UVCWhiteBmp, _UVCnoPointBmp, 30);

                Median median2 = new Median(2);
                ResearchPICGain = median2.Apply(ResearchPICGain);

                Erosion _Erosion = new Erosion();
                ResearchPICGain = _Erosion.Apply(ResearchPICGain);

                Dilatation _dilatation = new Dilatation();
                ResearchPICGain = _dilatation.Apply(ResearchPICGain);
                ResearchPICGain = _dilatation.Apply(ResearchPICGain);
                ResearchPICGain = _dilatation.Apply(ResearchPICGain);
                // Blobs smaller than 100 in either direction are dropped. ObjectsOrder.Size puts
                // the largest blob first, so the loop below takes the largest blob that is also
                // over 100 wide and tall.
                BlobCounter _blobcounter = new BlobCounter();
                _blobcounter.MinHeight = 100;
                _blobcounter.MinWidth = 100;
                _blobcounter.ObjectsOrder = ObjectsOrder.Size;
                _blobcounter.ProcessImage(ResearchPICGain);
                Rectangle[] _recs = _blobcounter.GetObjectsRectangles();

                int _minimumSize = 100;

                // Only the first blob larger than 100 in both directions is used, and the loop
                // ends with break. The region polygon is a fixed table for each camera type and
                // mode; the blob itself only sets Active_recs. If no blob qualifies, _roiPath
                // stays empty.
                foreach (Rectangle _foundrec in _recs)
                {
                    if (_foundrec.Width > _minimumSize && _foundrec.Height > _minimumSize)
                    {
                        this.Active_recs = _foundrec;
                        if (SPType == 15)
                        {
                            if (CMOSProjectorMode == 0)
                            {
                                // Corner order is top-left, top-right, bottom-right, bottom-left,
                                // and the same order is used in every table.
                                _GetROI[0].X = 170;
                                _GetROI[0].Y = 24;
                                _GetROI[1].X = 532;
                                _GetROI[1].Y = 22;
                                _GetROI[2].X = 630;
                                _GetROI[2].Y = 300;
                                _GetROI[3].X = 77;
                                _GetROI[3].Y = 315;
                            }
                            else
                            {
                                _GetROI[0].X = 12;
                                _GetROI[0].Y = 154;
                                _GetROI[1].X = 564;
                                _GetROI[1].Y = 144;
                                _GetROI[2].X = 467;
                                _GetROI[2].Y = 453;
                                _GetROI[3].X = 124;
                                _GetROI[3].Y = 452;
                            }
                        }
                        else if (SPType == 12)
                        {
                            if (CMOSProjectorMode == 0)
                            {
                                _GetROI[0].X = 00;
                                _GetROI[0].Y = 00;
                                _GetROI[1].X = 1280;
                                _GetROI[1].Y = 0;
                                _GetROI[2].X = 1280;
                                _GetROI[2].Y = 430;
                                _GetROI[3].X = 00;
                                _GetROI[3].Y = 430;
                            }
                            else
                            {
                                _GetROI[0].X = 0;
                                _GetROI[0].Y = 50;
                                _GetROI[1].X = 1280;
                                _GetROI[1].Y = 50;
                                _GetROI[2].X = 1280;
                                _GetROI[2].Y = 480;
                                _GetROI[3].X = 50;
                                _GetROI[3].Y = 480;
                            }
                        }

                        // The polygon is added once for the first qualifying blob only. RectCenter
                        // later limits its dot search to this path.
                        _roiPath.AddPolygon(_GetROI);
                        break;
                    }
                }

                // The polygon is drawn even when no blob qualified. In that case all four _GetROI
                // points are still (0,0).
                if (OutputResult == true)
                {
                    Graphics _graphicsProcess = Graphics.FromImage(ResearchPICGain);
                    using (Pen color2 = new Pen(Color.Yellow, 1))
                    {
                        _graphicsProcess.DrawPolygon(color2, _GetROI);
                    }
                    _graphicsProcess.Dispose();
                    ResearchPICGain.Save(Application.StartupPath + "\\" + _SaveFileName + "-Region.PNG");
                }

                List<System.Drawing.Point> _listPoint = new List<System.Drawing.Point>();
                // The dot frame minus the blank frame leaves only the dots. The imagedelta
                // threshold and the imagefilter median size are form settings, and the single
                // dilation enlarges each dot before its centre is taken.
                ResearchPIC = PreImageDeltaProcess(_UVCPointBmp, _UVCnoPointBmp, this.imagedelta);

                Median median = new Median(this.imagefilter);
                ResearchPIC = median.Apply(ResearchPIC);

                Dilatation _dilatationResearch = new Dilatation();
                ResearchPIC = _dilatationResearch.Apply(ResearchPIC);


                // RectCenter fills _listPoint with dot centres found inside _roiPath and returns
                // how many it found.
                int _howmanypoints = RectCenter(ResearchPIC, ref _roiPath, ref _listPoint);
                // The path is disposed here and is not used again below.
                _roiPath.Dispose();

                // If the calibration window is open, the calibration form is closed and photo mode
                // ends before any results are applied.
                IntPtr _calibrationWindow = Win32Api.FindWindow(null, "Auto Calibtation");

                // The title is matched exactly as written, "Auto Calibtation". The lens check box
                // is set and calibrationState is cleared whether or not nine dots were found.
                if (_calibrationWindow != IntPtr.Zero)
                {
                    this.WindowState = FormWindowState.Minimized;
                    Cursor.Show();
                    ImageCalibrationForm.timershow.Enabled = true;
                    ImageCalibrationForm.Close();
                    ImageCalibrationForm.Dispose();
                    System.Threading.Thread.Sleep(_WaitTimeProcess);
                    ImagePhotoMode(false);

                    this.checkBoxLens.Checked = true;
                    this.calibrationState = 0;
                }

                // Exactly nine centres are required. Eight or ten found dots both go to the
                // failure branch.
                if (_howmanypoints == 9)
                {
                    // Only indices 0 to 8 are written, and the remaining 21 entries of each array
                    // stay 0.
                    float[] x = new float[10 * 3];
                    float[] y = new float[10 * 3];

                    // The index mapping below depends on the order that SortPointToList leaves in
                    // _listPoint.
                    SortPointToList(true, _listPoint);

                    // The automatic mask is built from the sorted dots only when LE is false,
                    // followed by a wait of three command timeouts.
                    if(LE==false)
                    {
                        DoAutoMask(_listPoint);
                        checkBoxMask_CheckedChanged(null,null);
                        System.Threading.Thread.Sleep(CmdTimeout * 3);
                    }
                    
                    // Each pass handles one found point and first waits two command timeouts, so
                    // the loop waits 18 command timeouts in total. List points 0 to 8 go to output
                    // slots 0, 5, 6, 1, 4, 7, 2, 3 and 8. Each coordinate is multiplied by 16 and
                    // then shifted by an offset that depends on the mode and on NewDistortion.
                    for (int m = 0; m < 9; m++)
                    {
                        System.Threading.Thread.Sleep(CmdTimeout * 2);
                        if (CMOSProjectorMode == 0)
                        {
                           if (m == 0)
                            {
                                if (NewDistortion == true)
                                {
                                    // Example: a first point at (40,30) with NewDistortion gives x
                                    // = 640 - 9 = 631 and y = 480 + 10 = 490.
                                    x[0] = _listPoint[0].X * 16 - 9;
                                    y[0] = _listPoint[0].Y * 16 + 10;
                                }
                                else
                                {
                                    x[0] = _listPoint[0].X * 16 - 10;
                                    y[0] = _listPoint[0].Y * 16 + 12;
                                }
                            }
                            if (m == 2)
                            {
                                if (NewDistortion == true)
                                {
                                    x[6] = _listPoint[2].X * 16;
                                    y[6] = _listPoint[2].Y * 16 + 5;
                                }
                                else
                                {
                                    x[6] = _listPoint[2].X * 16 - 1;
                                    y[6] = _listPoint[2].Y * 16 + 1;
                                }
                            }
                            if (m == 6)
                            {
                                if (NewDistortion == true)
                                {
                                    x[2] = _listPoint[6].X * 16 - 10;
                                    y[2] = _listPoint[6].Y * 16 - 2;
                                }
                                else
                                {
                                    x[2] = _listPoint[6].X * 16;
                                    y[2] = _listPoint[6].Y * 16;
                                }
                            }
                            if (m == 8)
                            {
                                if (NewDistortion == true)
                                {
                                    x[8] = _listPoint[8].X * 16 + 15;
                                    y[8] = _listPoint[8].Y * 16 + 8;
                                }
                                else
                                {
                                    x[8] = _listPoint[8].X * 16 - 10;
                                    y[8] = _listPoint[8].Y * 16;
                                }
                            }

                            if (m == 1)
                            {
                                if (NewDistortion == true)
                                {
                                    x[5] = _listPoint[1].X * 16 - 7;
                                    y[5] = _listPoint[1].Y * 16 + 8;
                                }
                                else
                                {
                                    x[5] = _listPoint[1].X * 16;
                                    y[5] = _listPoint[1].Y * 16 + 10;
                                }

                            }
                            if (m == 3)
                            {
                                if (NewDistortion == true)
                                {
                                    x[1] = _listPoint[3].X * 16 - 8;
                                    y[1] = _listPoint[3].Y * 16 + 10;
                                }
                                else
                                {
                                    x[1] = _listPoint[3].X * 16 - 10;
                                    y[1] = _listPoint[3].Y * 16 + 10;
                                }

                            }
                            if (m == 4)
                            {
                                if (NewDistortion == true)
                                {
                                    x[4] = _listPoint[4].X * 16 - 3;
                                    y[4] = _listPoint[4].Y * 16;
                                }
                                else
                                {
                                    x[4] = _listPoint[4].X * 16;
                                    y[4] = _listPoint[4].Y * 16;
                                }

                            }
                            if (m == 5)
                            {
                                // In mode 0 this point uses the same offsets whether or not
                                // NewDistortion is set.
                                x[7] = _listPoint[5].X * 16 + 5;
                                y[7] = _listPoint[5].Y * 16 + 10;
                            }

                            if (m == 7)
                            {
                                if (NewDistortion == true)
                                {
                                    x[3] = _listPoint[7].X * 16 - 2;
                                    y[3] = _listPoint[7].Y * 16;
                                }
                                else
                                {
                                    x[3] = _listPoint[7].X * 16;
                                    y[3] = _listPoint[7].Y * 16;
                                }

                            }
                        }
                        else
                        {
                            // In the other projector mode most offsets are larger, mostly in y,
                            // and reach up to +40.
                            if (m == 0)
                            {
                                if (NewDistortion == true)
                                {
                                    x[0] = _listPoint[0].X * 16 - 25;
                                    y[0] = _listPoint[0].Y * 16 + 5;
                                }
                                else
                                {
                                    x[0] = _listPoint[0].X * 16;
                                    y[0] = _listPoint[0].Y * 16;
                                }
                            }
                            if (m == 2)
                            {
                                // In this mode this point ignores NewDistortion.
                                x[6] = _listPoint[2].X * 16 - 10;
                                y[6] = _listPoint[2].Y * 16 + 8;
                            }
                            if (m == 6)
                            {
                                if (NewDistortion == true)
                                {
                                    x[2] = _listPoint[6].X * 16 - 25;
                                    y[2] = _listPoint[6].Y * 16 + 33;
                                }
                                else
                                {
                                    x[2] = _listPoint[6].X * 16 - 15;
                                    y[2] = _listPoint[6].Y * 16 + 15;
                                }
                            }
                            if (m == 8)
                            {
                                if (NewDistortion == true)
                                {
                                    x[8] = _listPoint[8].X * 16 - 2;
                                    y[8] = _listPoint[8].Y * 16 + 38;
                                }
                                else
                                {
                                    x[8] = _listPoint[8].X * 16 - 10;
                                    y[8] = _listPoint[8].Y * 16 + 13;
                                }
                            }

                            if (m == 1)
                            {
                                if (NewDistortion == true)
                                {
                                    x[5] = _listPoint[1].X * 16 - 10;
                                    y[5] = _listPoint[1].Y * 16 + 7;
                                }
                                else
                                {
                                    x[5] = _listPoint[1].X * 16;
                                    y[5] = _listPoint[1].Y * 16;
                                }

                            }
                            if (m == 3)
                            {
                                if (NewDistortion == true)
                                {
                                    x[1] = _listPoint[3].X * 16 - 25;
                                    y[1] = _listPoint[3].Y * 16 + 15;
                                }
                                else
                                {
                                    x[1] = _listPoint[3].X * 16 - 13;
                                    y[1] = _listPoint[3].Y * 16 + 11;
                                }

                            }
                            if (m == 4)
                            {
                                if (NewDistortion == true)
                                {
                                    x[4] = _listPoint[4].X * 16 - 3;
                                    y[4] = _listPoint[4].Y * 16 + 18;
                                }
                                else
                                {
                                    x[4] = _listPoint[4].X * 16;
                                    y[4] = _listPoint[4].Y * 16;
                                }

                            }
                            if (m == 5)
                            {
                                if (NewDistortion == true)
                                {
                                    x[7] = _listPoint[5].X * 16 + 5;
                                    y[7] = _listPoint[5].Y * 16 + 25;
                                }
                                else
                                {
                                    x[7] = _listPoint[5].X * 16 - 10;
                                    y[7] = _listPoint[5].Y * 16 + 10;
                                }

                            }
                            if (m == 7)
                            {
                                if (NewDistortion == true)
                                {
                                    x[3] = _listPoint[7].X * 16 - 15;
                                    y[3] = _listPoint[7].Y * 16 + 40;
                                }
                                else
                                {
                                    x[3] = _listPoint[7].X * 16;
                                    y[3] = _listPoint[7].Y * 16 + 10;
                                }

                            }
                        }
                    }

                    // StartKiller2 is started right before the finish box is shown. The data is
                    // sent only after that box returns.
                    StartKiller2();
                    UserResetBoxOK("Anto Info.", AutoFinishStr, OKStr, CancelStr, false, Language);
                    // Nine points are sent. The margin is multiplied by 100 and cast to byte,
                    // which drops any fractional part.
                    SetDriverLessCalibrationData(9, (byte)(this.calibrationMargin * 100), x, y, true);
                    result = true;
                    // jobSave runs on a new thread that is not waited for, so this method returns
                    // true before saving has finished.
                    Thread thread = new Thread(jobSave);
                    thread.Start();
                    // In pen mode 1 the laser sync box is checked after a successful calibration.
                    if (this.PenMode == 1)
                    {
                        checkBoxLaserSync.Checked = true;
                    }
                    this.WindowState = FormWindowState.Normal;
                    this.TopMost = false;
                }
                else
                {
                    //Auto calibration failed
                    this.WindowState = FormWindowState.Normal;
                    this.TopMost = false;
                    DialogResult _result = DialogResult.Cancel;
                    // When LE is true the failure box is shown with false as its fifth argument;
                    // otherwise it gets true. Only an OK result sets RedoCaliflag.
                    if (LE == true )
                    {
                        _result = UserResetBoxFail("Info.", AutoFailStr, OKStr, CancelStr, false, Language);
                    }else
                    {
                        _result = UserResetBoxFail("Info.", AutoFailStr, OKStr, CancelStr, true, Language);
                    }
                    
                    if (_result == DialogResult.OK)
                    {
                        // User wants to recalibration
                        RedoCaliflag = true;
                    }
                }
                // These resets run after both success and failure, provided both bitmaps were
                // present.
                MaskOrCalibration = 0;
                cursorControl = true;
                IntoCalibration = false;
                SwitchPenTouchMode(PenMode, false);


            }
            return result;
        }

        

        /// <summary>
        /// Fills MaskBuffer with fixed corners in the order top-left, top-right, bottom-right,
        /// bottom-left. When FPGA is 4, only entries 0 to 3 are written. For any other value,
        /// entries 4 to 7 are also set to copies of the top-left corner, so MaskBuffer must hold at
        /// least eight points. In mode 0 the FPGA 4 corners lie 200 to 498 farther out in x than
        /// the other set. In the other mode the two sets share the right-hand corners and differ
        /// only on the left, by 400 in x.
        /// </summary>
        private void DoDefaultMask(int FPGA)
        {
            System.Drawing.Point _leftup; 
            System.Drawing.Point _rightup;
            System.Drawing.Point _rightdown;
            System.Drawing.Point _leftdown;
            if(FPGA == 4)
            {
                if(CMOSProjectorMode == 0)
                {
                    _leftup = new System.Drawing.Point(2524, 398);
                    _rightup = new System.Drawing.Point(8516, 366);
                    _rightdown = new System.Drawing.Point(10080, 4809);
                    _leftdown = new System.Drawing.Point(1041, 5049);

                }else
                {
                    _leftup = new System.Drawing.Point(100, 2473);
                    _rightup = new System.Drawing.Point(9037, 2313);
                    _rightdown = new System.Drawing.Point(7480, 7253);
                    _leftdown = new System.Drawing.Point(1794, 7236);
                }
                MaskBuffer[0] = new System.Drawing.Point(_leftup.X, _leftup.Y);
                MaskBuffer[1] = new System.Drawing.Point(_rightup.X, _rightup.Y);
                MaskBuffer[2] = new System.Drawing.Point(_rightdown.X, _rightdown.Y);
                MaskBuffer[3] = new System.Drawing.Point(_leftdown.X, _leftdown.Y);
            }else
            {
                if (CMOSProjectorMode == 0)
                {
                    _leftup = new System.Drawing.Point(2724, 398);
                    _rightup = new System.Drawing.Point(8116, 366);
                    _rightdown = new System.Drawing.Point(9582, 4809);
                    _leftdown = new System.Drawing.Point(1241, 5049);

                }
                else
                {
                    _leftup = new System.Drawing.Point(500, 2473);
                    _rightup = new System.Drawing.Point(9037, 2313);
                    _rightdown = new System.Drawing.Point(7480, 7253);
                    _leftdown = new System.Drawing.Point(2194, 7236);
                }
                MaskBuffer[0] = new System.Drawing.Point(_leftup.X, _leftup.Y);
                MaskBuffer[1] = new System.Drawing.Point(_rightup.X, _rightup.Y);
                MaskBuffer[2] = new System.Drawing.Point(_rightdown.X, _rightdown.Y);
                MaskBuffer[3] = new System.Drawing.Point(_leftdown.X, _leftdown.Y);
                MaskBuffer[4] = new System.Drawing.Point(_leftup.X, _leftup.Y);
                MaskBuffer[5] = new System.Drawing.Point(_leftup.X, _leftup.Y);
                MaskBuffer[6] = new System.Drawing.Point(_leftup.X, _leftup.Y);
                MaskBuffer[7] = new System.Drawing.Point(_leftup.X, _leftup.Y);

            }            
        }
    }
}
