/*
 * Computes the mask corners for the form from a list of calibration points, and provides several
 * borderless pop-up dialogs and two sorters for detected points. DoAutoMask reads SPType,
 * CMOSProjectorMode, FPGAVersion and the four AutoMaskArrayRatio arrays. It writes scaled, clamped
 * corners into the shared MaskBuffer array. Each dialog builder creates its own Form and shows it
 * modally. It returns the DialogResult and disposes the form afterwards. SortPointToList reorders
 * a caller's list in place into row-by-row order and uses the rowBuffer field as scratch space for
 * one row.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using HIDSP15.Properties;

namespace HIDSP15
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Each corner starts at one calibration point and is pushed outward by a share of a span,
        /// then multiplied by 16 and clamped. SPType 15 fills eight MaskBuffer entries and SPType
        /// 12 fills four. For any other SPType, no branch writes anything, so the loop only applies
        /// the lower limits and the Y limit to entries 0 to 7. CMOSProjectorMode picks the ratio
        /// set. FPGAVersion picks whether entries 4 to 7 are copied from entry 0.
        /// </summary>
        private void DoAutoMask(List<Point> PointArray)
        {
            // PointArray must hold at least nine points because index 8 is read below. A shorter
            // list throws ArgumentOutOfRangeException partway through, after some MaskBuffer
            // entries have already been overwritten.
            // upperSpan is the distance between points 0 and 2, and lowerSpan is the distance
            // between points 6 and 4. The top corners are pushed out by a share of the upper span,
            // and the bottom corners by a share of the lower span. The cast truncates toward zero,
            // so a span of 199.9 becomes 199.
            int upperSpan = (int)Math.Sqrt(Math.Pow(PointArray[0].X - PointArray[2].X, 2.0) + Math.Pow(PointArray[0].Y - PointArray[2].Y, 2.0));
            // The bottom corners are anchored at points 6 and 8, not 6 and 4. The ratio slot
            // numbered 4 is applied to point 8.
            int lowerSpan = (int)Math.Sqrt(Math.Pow(PointArray[6].X - PointArray[4].X, 2.0) + Math.Pow(PointArray[6].Y - PointArray[4].Y, 2.0));
            // Each pass first fills in whichever entry belongs to step i, then clamps that entry.
            // That order matters: corner 0 is already limited before a later pass copies it. With
            // type 15, pass i writes entry 0, 6, 1, 7, 2, 4, 3, 5 in turn; otherwise entry i.
            int[] written = this.SPType == 15 ? new int[] { 0, 6, 1, 7, 2, 4, 3, 5 } : new int[] { 0, 1, 2, 3, 4, 5, 6, 7 };
            // The clamp at the end of each pass looks up the entry through written[i]. For SPType
            // 12 the loop leaves at pass 4, so only entries 0 to 3 are ever written or clamped
            // there.
            for (int i = 0; i < 8; i++)
            {
                // Four true corners go into entries 0 to 3. Entries 4 to 7 either copy entry 0 or
                // are left as they were, depending on FPGAVersion.
                if (this.SPType == 15)
                {
                    // When CMOSProjectorMode is 0, the XD and YD ratio arrays are used. Any other
                    // value falls through to the branches below that use the X and Y arrays with
                    // the same formulas.
                    if (this.CMOSProjectorMode == 0)
                    {
                        // With FPGAVersion 4, only passes 0, 2, 4 and 6 write a corner. Passes 1,
                        // 3, 5 and 7 fall through the switch and only clamp entries 6, 7, 4 and 5
                        // as they already stand.
                        if (this.FPGAVersion == 4)
                        {
                            switch (i)
                            {
                                case 0:
                                    // This is a worked example for corner 0. With PointArray[0] at
                                    // (100, 80), upperSpan at 200 and both ratios at 0.1, the
                                    // result is ((100 - 20) * 16, (80 - 8) * 16), which gives
                                    // (1280, 1152). Every result is scaled by 16, so the limits
                                    // below are in the same sixteenth-unit scale.
                                    this.MaskBuffer[0] = new Point((PointArray[0].X - ((int)(upperSpan * this.AutoMaskArrayRatioXD[0]))) * 16, (PointArray[0].Y - ((int)(upperSpan * this.AutoMaskArrayRatioYD[0]))) * 16);
                                    break;

                                // The signs decide the direction of each push. This corner adds to
                                // X and subtracts from Y, while entry 0 subtracts from both. Entry
                                // 3 below subtracts from X and adds to Y, and entry 2 adds to
                                // both.
                                case 2:
                                    this.MaskBuffer[1] = new Point((PointArray[2].X + ((int)(upperSpan * this.AutoMaskArrayRatioXD[2]))) * 16, (PointArray[2].Y - ((int)(upperSpan * this.AutoMaskArrayRatioYD[2]))) * 16);
                                    break;

                                case 6:
                                    this.MaskBuffer[3] = new Point((PointArray[6].X - ((int)(lowerSpan * this.AutoMaskArrayRatioXD[6]))) * 16, (PointArray[6].Y + ((int)(lowerSpan * this.AutoMaskArrayRatioYD[6]))) * 16);
                                    break;

                                // Pass 4 runs before pass 6 in loop order, but it writes entry 2,
                                // so the bottom-right corner is clamped at pass 4 and the
                                // bottom-left at pass 6.
                                case 4:
                                    this.MaskBuffer[2] = new Point((PointArray[8].X + ((int)(lowerSpan * this.AutoMaskArrayRatioXD[4]))) * 16, (PointArray[8].Y + ((int)(lowerSpan * this.AutoMaskArrayRatioYD[4]))) * 16);
                                    break;
                            }
                        }
                        else
                        {
                            // This branch computes the same four corners as the FPGAVersion 4
                            // branch. In the odd passes it also fills entries 4 to 7 with copies
                            // of entry 0.
                            switch (i)
                            {
                                case 0:
                                    this.MaskBuffer[0] = new Point((PointArray[0].X - ((int)(upperSpan * this.AutoMaskArrayRatioXD[0]))) * 16, (PointArray[0].Y - ((int)(upperSpan * this.AutoMaskArrayRatioYD[0]))) * 16);
                                    break;

                                case 1:
                                    // Pass 0 has already clamped entry 0, so this copy takes the
                                    // clamped value. The clamp at the end of pass 1 then checks a
                                    // point that is already in range and leaves it unchanged.
                                    this.MaskBuffer[6] = this.MaskBuffer[0];
                                    break;

                                case 2:
                                    this.MaskBuffer[1] = new Point((PointArray[2].X + ((int)(upperSpan * this.AutoMaskArrayRatioXD[2]))) * 16, (PointArray[2].Y - ((int)(upperSpan * this.AutoMaskArrayRatioYD[2]))) * 16);
                                    break;

                                case 3:
                                    this.MaskBuffer[7] = this.MaskBuffer[0];
                                    break;

                                case 5:
                                    this.MaskBuffer[4] = this.MaskBuffer[0];
                                    break;

                                case 6:
                                    this.MaskBuffer[3] = new Point((PointArray[6].X - ((int)(lowerSpan * this.AutoMaskArrayRatioXD[6]))) * 16, (PointArray[6].Y + ((int)(lowerSpan * this.AutoMaskArrayRatioYD[6]))) * 16);
                                    break;

                                case 7:
                                    this.MaskBuffer[5] = this.MaskBuffer[0];
                                    break;

                                case 4:
                                    this.MaskBuffer[2] = new Point((PointArray[8].X + ((int)(lowerSpan * this.AutoMaskArrayRatioXD[4]))) * 16, (PointArray[8].Y + ((int)(lowerSpan * this.AutoMaskArrayRatioYD[4]))) * 16);
                                    break;
                            }
                        }
                    }
                    else if (this.FPGAVersion == 4)
                    {
                        switch (i)
                        {
                            case 0:
                                this.MaskBuffer[0] = new Point((PointArray[0].X - ((int)(upperSpan * this.AutoMaskArrayRatioX[0]))) * 16, (PointArray[0].Y - ((int)(upperSpan * this.AutoMaskArrayRatioY[0]))) * 16);
                                break;

                            case 2:
                                this.MaskBuffer[1] = new Point((PointArray[2].X + ((int)(upperSpan * this.AutoMaskArrayRatioX[2]))) * 16, (PointArray[2].Y - ((int)(upperSpan * this.AutoMaskArrayRatioY[2]))) * 16);
                                break;

                            case 6:
                                this.MaskBuffer[3] = new Point((PointArray[6].X - ((int)(lowerSpan * this.AutoMaskArrayRatioX[6]))) * 16, (PointArray[6].Y + ((int)(lowerSpan * this.AutoMaskArrayRatioY[6]))) * 16);
                                break;

                            case 4:
                                this.MaskBuffer[2] = new Point((PointArray[8].X + ((int)(lowerSpan * this.AutoMaskArrayRatioX[4]))) * 16, (PointArray[8].Y + ((int)(lowerSpan * this.AutoMaskArrayRatioY[4]))) * 16);
                                break;
                        }
                    }
                    else
                    {
                        // With any FPGAVersion other than 4, entries 6, 7, 4 and 5 again receive
                        // the clamped entry 0 in passes 1, 3, 5 and 7.
                        switch (i)
                        {
                            case 0:
                                this.MaskBuffer[0] = new Point((PointArray[0].X - ((int)(upperSpan * this.AutoMaskArrayRatioX[0]))) * 16, (PointArray[0].Y - ((int)(upperSpan * this.AutoMaskArrayRatioY[0]))) * 16);
                                break;

                            case 1:
                                this.MaskBuffer[6] = this.MaskBuffer[0];
                                break;

                            case 2:
                                this.MaskBuffer[1] = new Point((PointArray[2].X + ((int)(upperSpan * this.AutoMaskArrayRatioX[2]))) * 16, (PointArray[2].Y - ((int)(upperSpan * this.AutoMaskArrayRatioY[2]))) * 16);
                                break;

                            case 3:
                                this.MaskBuffer[7] = this.MaskBuffer[0];
                                break;

                            case 5:
                                this.MaskBuffer[4] = this.MaskBuffer[0];
                                break;

                            case 6:
                                this.MaskBuffer[3] = new Point((PointArray[6].X - ((int)(lowerSpan * this.AutoMaskArrayRatioX[6]))) * 16, (PointArray[6].Y + ((int)(lowerSpan * this.AutoMaskArrayRatioY[6]))) * 16);
                                break;

                            case 7:
                                this.MaskBuffer[5] = this.MaskBuffer[0];
                                break;

                            case 4:
                                this.MaskBuffer[2] = new Point((PointArray[8].X + ((int)(lowerSpan * this.AutoMaskArrayRatioX[4]))) * 16, (PointArray[8].Y + ((int)(lowerSpan * this.AutoMaskArrayRatioY[4]))) * 16);
                                break;
                        }
                    }
                }
                else if (this.SPType == 12)
                {
                    // Returning at pass 4 ends the whole method. Entries 4 to 7 keep whatever they
                    // held before, and they are neither written nor clamped for this type.
                    if (i > 3)
                    {
                        return;
                    }
                    // For SPType 12 the pass number equals the entry number, so written[i] is just
                    // i. The corners go in order: point 0, point 2, point 8, point 6.
                    if (this.CMOSProjectorMode == 0)
                    {
                        switch (i)
                        {
                            case 0:
                                this.MaskBuffer[0] = new Point((PointArray[0].X - ((int)(upperSpan * this.AutoMaskArrayRatioXD[0]))) * 16, (PointArray[0].Y - ((int)(upperSpan * this.AutoMaskArrayRatioYD[0]))) * 16);
                                break;

                            case 1:
                                this.MaskBuffer[1] = new Point((PointArray[2].X + ((int)(upperSpan * this.AutoMaskArrayRatioXD[2]))) * 16, (PointArray[2].Y - ((int)(upperSpan * this.AutoMaskArrayRatioYD[2]))) * 16);
                                break;

                            case 2:
                                // Here is a worked example. PointArray[8] is (500, 400), lowerSpan
                                // is 180, and both slot-4 ratios are 0.25, so the push is 45. The
                                // result is ((500 + 45) * 16, (400 + 45) * 16), which gives (8720,
                                // 7120). Both values are within the SPType 12 limits.
                                this.MaskBuffer[2] = new Point((PointArray[8].X + ((int)(lowerSpan * this.AutoMaskArrayRatioXD[4]))) * 16, (PointArray[8].Y + ((int)(lowerSpan * this.AutoMaskArrayRatioYD[4]))) * 16);
                                break;

                            case 3:
                                this.MaskBuffer[3] = new Point((PointArray[6].X - ((int)(lowerSpan * this.AutoMaskArrayRatioXD[6]))) * 16, (PointArray[6].Y + ((int)(lowerSpan * this.AutoMaskArrayRatioYD[6]))) * 16);
                                break;
                        }
                    }
                    else
                    {
                        switch (i)
                        {
                            case 0:
                                this.MaskBuffer[0] = new Point((PointArray[0].X - ((int)(upperSpan * this.AutoMaskArrayRatioX[0]))) * 16, (PointArray[0].Y - ((int)(upperSpan * this.AutoMaskArrayRatioY[0]))) * 16);
                                break;

                            case 1:
                                this.MaskBuffer[1] = new Point((PointArray[2].X + ((int)(upperSpan * this.AutoMaskArrayRatioX[2]))) * 16, (PointArray[2].Y - ((int)(upperSpan * this.AutoMaskArrayRatioY[2]))) * 16);
                                break;

                            case 2:
                                this.MaskBuffer[2] = new Point((PointArray[8].X + ((int)(lowerSpan * this.AutoMaskArrayRatioX[4]))) * 16, (PointArray[8].Y + ((int)(lowerSpan * this.AutoMaskArrayRatioY[4]))) * 16);
                                break;

                            case 3:
                                this.MaskBuffer[3] = new Point((PointArray[6].X - ((int)(lowerSpan * this.AutoMaskArrayRatioX[6]))) * 16, (PointArray[6].Y + ((int)(lowerSpan * this.AutoMaskArrayRatioY[6]))) * 16);
                                break;
                        }
                    }
                }
                // The X ceiling depends on the type. For type 15 it is 0x2800, which is 10240, or
                // 640 before the ×16 scaling. For type 12 it is 0x5000, which is 20480, or 1280
                // unscaled. Other types get no X ceiling.
                if (this.SPType == 15)
                {
                    if (this.MaskBuffer[written[i]].X > 0x2800)
                    {
                        this.MaskBuffer[written[i]].X = 0x2800;
                    }
                }
                else if ((this.SPType == 12) && (this.MaskBuffer[written[i]].X > 0x5000))
                {
                    this.MaskBuffer[written[i]].X = 0x5000;
                }
                // A corner pushed past the left edge goes negative and is pinned to 0. For
                // example, with point X at 10 and a push of 20, the result is (10 - 20) * 16 =
                // -160, which becomes 0.
                if (this.MaskBuffer[written[i]].X < 0)
                {
                    this.MaskBuffer[written[i]].X = 0;
                }
                // Every type shares the Y ceiling of 0x1E00, which is 7680, or 480 unscaled. With
                // the worked example's push of 45, a point at Y 470 gives (470 + 45) * 16 = 8240,
                // which is cut to 7680.
                if (this.MaskBuffer[written[i]].Y > 0x1e00)
                {
                    this.MaskBuffer[written[i]].Y = 0x1e00;
                }
                if (this.MaskBuffer[written[i]].Y < 0)
                {
                    this.MaskBuffer[written[i]].Y = 0;
                }
            }
        }

        /// <summary>
        /// The method builds a borderless, topmost, centred warning pop-up and blocks until it
        /// closes. It returns the DialogResult of the button used: OK or Cancel. OKCancel decides
        /// whether the Cancel button is shown at all.
        /// </summary>
        public DialogResult UserResetBoxFail(string title, string promptText, string OKText, string CancelText, bool OKCancel, int Langindex)
        {
            Form form = new Form();
            Label label = new Label();
            PictureBox box = new PictureBox();
            Button button = new Button();
            Button button2 = new Button();
            FontFamily family = new FontFamily("Arial");
            // This 11-point Arial font is only a starting value. The Langindex branch below
            // replaces the font of the label and of both buttons.
            Font font = new Font(family, 11f);
            string familyName = "Arial";
            string chineseFamilyName = "新細明體";
            form.Text = title;
            label.Text = promptText;
            label.BackColor = Color.Transparent;
            box.Image = Resources.icon_popup_warning;
            box.BackColor = Color.Transparent;
            // 0x2C is 44, so the warning icon occupies a 50 by 44 area whose top-left corner is at
            // (30, 30).
            box.SetBounds(30, 30, 50, 0x2c);
            button.Text = OKText;
            button2.Text = CancelText;
            button.Font = font;
            button2.Font = font;
            button.Image = Resources.btn_ok_p;
            button2.Image = Resources.btn_cancel_n;
            button.DialogResult = DialogResult.OK;
            button2.DialogResult = DialogResult.Cancel;
            // The label starts at (90, 40) with width 0x174, which is 372. AutoSize is set later,
            // so the final size follows the text and the chosen font.
            label.SetBounds(90, 40, 0x174, 13);
            label.Font = font;
            // A Langindex of exactly 5 switches the label and buttons to the Chinese font family
            // at 11 points. Every other index uses Arial at 10 points.
            if (Langindex != 5)
            {
                label.Font = new Font(familyName, 10f);
                button.Font = new Font(familyName, 10f);
                button2.Font = new Font(familyName, 10f);
            }
            else
            {
                label.Font = new Font(chineseFamilyName, 11f);
                button.Font = new Font(chineseFamilyName, 11f);
                button2.Font = new Font(chineseFamilyName, 11f);
            }
            // Both buttons are 72 by 30 (0x48 wide) on the row y = 100, with OK at x = 200 and
            // Cancel at x = 289 (0x121). The bottom-right anchor moves them when the form is
            // widened at the ClientSize step below.
            button.SetBounds(200, 100, 0x48, 30);
            button2.SetBounds(0x121, 100, 0x48, 30);
            label.AutoSize = true;
            button.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            button2.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            // The base client area is 398 by 156 (0x18E by 0x9C). It must be set before the
            // controls are added so the anchored buttons keep their distance from the right edge
            // when the width changes.
            form.ClientSize = new Size(0x18e, 0x9c);
            // Without OKCancel, only the OK button is placed on the form.
            if (OKCancel)
            {
                form.Controls.AddRange(new Control[] { label, box, button, button2 });
            }
            else
            {
                form.Controls.AddRange(new Control[] { label, box, button });
            }
            // This step runs after the font and AutoSize are set, so label.Right reflects the text
            // width. For example, a label 450 wide at x = 90 ends at 540, which makes the form 550
            // wide. A short label keeps the 398 minimum.
            form.ClientSize = new Size(Math.Max(0x18e, label.Right + 10), form.ClientSize.Height);
            // With no border and no control box, the stretched background image forms the whole
            // visible frame, and the title text is not drawn.
            form.FormBorderStyle = FormBorderStyle.None;
            form.BackgroundImage = Resources.win_popup_warning_1;
            form.BackgroundImageLayout = ImageLayout.Stretch;
            form.StartPosition = FormStartPosition.CenterScreen;
            form.MinimizeBox = false;
            form.MaximizeBox = false;
            // Enter maps to OK and Escape maps to Cancel, so keyboard use returns the same results
            // as the buttons.
            form.AcceptButton = button;
            form.CancelButton = button2;
            form.ControlBox = false;
            form.TopMost = true;
            form.ShowInTaskbar = false;
            // The using block disposes the form, and with it the controls added to it, once
            // ShowDialog returns. The result is returned from inside the block.
            using (form)
            {
                return form.ShowDialog();
            }
        }

        /// <summary>
        /// The method is static, so it can be called without a MainForm instance. It shows a
        /// picture chosen by GenericType next to the prompt. Only the label and picture are added
        /// to the form. The returned value is whatever DialogResult the window holds when something
        /// closes it.
        /// </summary>
        public static DialogResult UserPenTouchBoxOK(string title, string promptText, string OKText, string CancelText, bool OKCancel, int Langindex, bool GenericType)
        {
            Form form = new Form();
            Label label = new Label();
            PictureBox box = new PictureBox();
            Button button = new Button();
            Button button2 = new Button();
            FontFamily family = new FontFamily("Arial");
            Font font = new Font(family, 11f);
            string familyName = "Arial";
            string chineseFamilyName = "新細明體";
            form.Text = title;
            label.Text = promptText;
            label.BackColor = Color.Transparent;
            // GenericType false shows the S2_2_1 image, and true shows S2_2_2. The box is 50 by
            // 50, unlike the 50 by 44 warning icon.
            if (!GenericType)
            {
                box.Image = Resources.S2_2_1;
            }
            else
            {
                box.Image = Resources.S2_2_2;
            }
            box.BackColor = Color.Transparent;
            box.SetBounds(30, 30, 50, 50);
            button.Text = OKText;
            button2.Text = CancelText;
            button.Font = font;
            button2.Font = font;
            button.Image = Resources.btn_ok_p;
            button2.Image = Resources.btn_cancel_n;
            button.DialogResult = DialogResult.OK;
            button2.DialogResult = DialogResult.Cancel;
            // The label sits at (100, 45), slightly further right and lower than in the reset
            // dialogs, leaving room for the larger picture.
            label.SetBounds(100, 0x2d, 0x174, 13);
            label.Font = font;
            if (Langindex != 5)
            {
                label.Font = new Font(familyName, 10f);
                button.Font = new Font(familyName, 10f);
                button2.Font = new Font(familyName, 10f);
            }
            else
            {
                label.Font = new Font(chineseFamilyName, 11f);
                button.Font = new Font(chineseFamilyName, 11f);
                button2.Font = new Font(chineseFamilyName, 11f);
            }
            button.SetBounds(200, 100, 0x48, 30);
            button2.SetBounds(0x121, 100, 0x48, 30);
            label.AutoSize = true;
            button.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            button2.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            form.ClientSize = new Size(0x18e, 0x9c);
            // Only the label and picture go onto the form. The buttons configured above are not
            // among its controls.
            form.Controls.AddRange(new Control[] { label, box });
            form.ClientSize = new Size(Math.Max(0x18e, label.Right + 10), form.ClientSize.Height);
            form.FormBorderStyle = FormBorderStyle.None;
            form.BackgroundImage = Resources.win_popup_warning_1;
            form.BackgroundImageLayout = ImageLayout.Stretch;
            form.StartPosition = FormStartPosition.CenterScreen;
            form.MinimizeBox = false;
            form.MaximizeBox = false;
            form.AcceptButton = button;
            form.CancelButton = button2;
            form.ControlBox = false;
            form.TopMost = true;
            // The shared static form_Load handler is attached here. Because it is static, this
            // static builder can use it without a MainForm instance.
            form.Load += new EventHandler(MainForm.form_Load);
            form.ShowInTaskbar = false;
            using (form)
            {
                return form.ShowDialog();
            }
        }

        /// <summary>
        /// The method is static and has the same layout as UserPenTouchBoxOK, but it uses the fixed
        /// warning icon. It adds only the label and icon, and it blocks until the window is closed
        /// by other means.
        /// </summary>
        public static DialogResult UserProcessBoxWait(string title, string promptText, string OKText, string CancelText, bool OKCancel, int Langindex)
        {
            Form form = new Form();
            Label label = new Label();
            PictureBox box = new PictureBox();
            Button button = new Button();
            Button button2 = new Button();
            FontFamily family = new FontFamily("Arial");
            Font font = new Font(family, 11f);
            string familyName = "Arial";
            string chineseFamilyName = "新細明體";
            form.Text = title;
            label.Text = promptText;
            label.BackColor = Color.Transparent;
            box.Image = Resources.icon_popup_warning;
            box.BackColor = Color.Transparent;
            box.SetBounds(30, 30, 50, 0x2c);
            button.Text = OKText;
            button2.Text = CancelText;
            button.Font = font;
            button2.Font = font;
            button.Image = Resources.btn_ok_p;
            button2.Image = Resources.btn_cancel_n;
            button.DialogResult = DialogResult.OK;
            button2.DialogResult = DialogResult.Cancel;
            label.SetBounds(100, 0x2d, 0x174, 13);
            label.Font = font;
            if (Langindex != 5)
            {
                label.Font = new Font(familyName, 10f);
                button.Font = new Font(familyName, 10f);
                button2.Font = new Font(familyName, 10f);
            }
            else
            {
                label.Font = new Font(chineseFamilyName, 11f);
                button.Font = new Font(chineseFamilyName, 11f);
                button2.Font = new Font(chineseFamilyName, 11f);
            }
            button.SetBounds(200, 100, 0x48, 30);
            button2.SetBounds(0x121, 100, 0x48, 30);
            label.AutoSize = true;
            button.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            button2.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            form.ClientSize = new Size(0x18e, 0x9c);
            form.Controls.AddRange(new Control[] { label, box });
            form.ClientSize = new Size(Math.Max(0x18e, label.Right + 10), form.ClientSize.Height);
            form.FormBorderStyle = FormBorderStyle.None;
            form.BackgroundImage = Resources.win_popup_warning_1;
            form.BackgroundImageLayout = ImageLayout.Stretch;
            form.StartPosition = FormStartPosition.CenterScreen;
            form.MinimizeBox = false;
            form.MaximizeBox = false;
            form.AcceptButton = button;
            form.CancelButton = button2;
            form.ControlBox = false;
            form.TopMost = true;
            form.Load += new EventHandler(MainForm.form_Load);
            form.ShowInTaskbar = false;
            using (form)
            {
                return form.ShowDialog();
            }
        }

        /// <summary>
        /// This is an instance method that shows one of four pictures. OKCancel chooses between the
        /// S5_3 and S1_3 pairs, and GenericType chooses the _1 or _2 image within the pair. As in
        /// the other process dialogs, only the label and picture are added.
        /// </summary>
        public DialogResult UserProcessBoxOK(string title, string promptText, string OKText, string CancelText, bool OKCancel, int Langindex, bool GenericType)
        {
            Form form = new Form();
            Label label = new Label();
            PictureBox box = new PictureBox();
            Button button = new Button();
            Button button2 = new Button();
            FontFamily family = new FontFamily("Arial");
            Font font = new Font(family, 11f);
            string familyName = "Arial";
            string chineseFamilyName = "新細明體";
            form.Text = title;
            label.Text = promptText;
            label.BackColor = Color.Transparent;
            if (OKCancel)
            {
                if (!GenericType)
                {
                    box.Image = Resources.S5_3_1;
                }
                else
                {
                    box.Image = Resources.S5_3_2;
                }
                // StretchImage scales whichever image was chosen into the 40 by 40 box set just
                // below, so images of different sizes occupy the same space.
                box.SizeMode = PictureBoxSizeMode.StretchImage;
                box.BackColor = Color.Transparent;
                box.SetBounds(30, 30, 40, 40);
            }
            else
            {
                if (!GenericType)
                {
                    box.Image = Resources.S1_3_1;
                }
                else
                {
                    box.Image = Resources.S1_3_2;
                }
                box.SizeMode = PictureBoxSizeMode.StretchImage;
                box.BackColor = Color.Transparent;
                box.SetBounds(30, 30, 40, 40);
            }
            button.Text = OKText;
            button2.Text = CancelText;
            button.Font = font;
            button2.Font = font;
            button.Image = Resources.btn_ok_p;
            button2.Image = Resources.btn_cancel_n;
            button.DialogResult = DialogResult.OK;
            button2.DialogResult = DialogResult.Cancel;
            label.SetBounds(100, 0x2d, 0x174, 13);
            label.Font = font;
            if (Langindex != 5)
            {
                label.Font = new Font(familyName, 10f);
                button.Font = new Font(familyName, 10f);
                button2.Font = new Font(familyName, 10f);
            }
            else
            {
                label.Font = new Font(chineseFamilyName, 11f);
                button.Font = new Font(chineseFamilyName, 11f);
                button2.Font = new Font(chineseFamilyName, 11f);
            }
            button.SetBounds(200, 100, 0x48, 30);
            button2.SetBounds(0x121, 100, 0x48, 30);
            label.AutoSize = true;
            button.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            button2.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            form.ClientSize = new Size(0x18e, 0x9c);
            form.Controls.AddRange(new Control[] { label, box });
            form.ClientSize = new Size(Math.Max(0x18e, label.Right + 10), form.ClientSize.Height);
            form.FormBorderStyle = FormBorderStyle.None;
            form.BackgroundImage = Resources.win_popup_warning_1;
            form.BackgroundImageLayout = ImageLayout.Stretch;
            form.StartPosition = FormStartPosition.CenterScreen;
            form.MinimizeBox = false;
            form.MaximizeBox = false;
            form.AcceptButton = button;
            form.CancelButton = button2;
            form.ControlBox = false;
            form.TopMost = true;
            form.Load += new EventHandler(MainForm.form_Load);
            form.ShowInTaskbar = false;
            using (form)
            {
                return form.ShowDialog();
            }
        }

        /// <summary>
        /// This Load handler is shared by UserPenTouchBoxOK, UserProcessBoxWait and
        /// UserProcessBoxOK. It is static so that the static builders can subscribe it.
        /// </summary>
        private static void form_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The layout matches UserResetBoxFail, including the optional Cancel button, but it shows
        /// the ins_ico_done image in place of the warning icon. The OK or Cancel result is returned
        /// in the same way.
        /// </summary>
        public DialogResult UserResetBoxOK(string title, string promptText, string OKText, string CancelText, bool OKCancel, int Langindex)
        {
            Form form = new Form();
            Label label = new Label();
            PictureBox box = new PictureBox();
            Button button = new Button();
            Button button2 = new Button();
            FontFamily family = new FontFamily("Arial");
            Font font = new Font(family, 11f);
            string familyName = "Arial";
            string chineseFamilyName = "新細明體";
            form.Text = title;
            label.Text = promptText;
            label.BackColor = Color.Transparent;
            box.Image = Resources.ins_ico_done;
            box.BackColor = Color.Transparent;
            box.SetBounds(30, 30, 50, 0x2c);
            button.Text = OKText;
            button2.Text = CancelText;
            button.Font = font;
            button2.Font = font;
            button.Image = Resources.btn_ok_p;
            button2.Image = Resources.btn_cancel_n;
            button.DialogResult = DialogResult.OK;
            button2.DialogResult = DialogResult.Cancel;
            label.SetBounds(90, 40, 0x174, 13);
            label.Font = font;
            if (Langindex != 5)
            {
                label.Font = new Font(familyName, 10f);
                button.Font = new Font(familyName, 10f);
                button2.Font = new Font(familyName, 10f);
            }
            else
            {
                label.Font = new Font(chineseFamilyName, 11f);
                button.Font = new Font(chineseFamilyName, 11f);
                button2.Font = new Font(chineseFamilyName, 11f);
            }
            button.SetBounds(200, 100, 0x48, 30);
            button2.SetBounds(0x121, 100, 0x48, 30);
            label.AutoSize = true;
            button.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            button2.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            form.ClientSize = new Size(0x18e, 0x9c);
            if (OKCancel)
            {
                form.Controls.AddRange(new Control[] { label, box, button, button2 });
            }
            else
            {
                form.Controls.AddRange(new Control[] { label, box, button });
            }
            form.ClientSize = new Size(Math.Max(0x18e, label.Right + 10), form.ClientSize.Height);
            form.FormBorderStyle = FormBorderStyle.None;
            form.BackgroundImage = Resources.win_popup_warning_1;
            form.BackgroundImageLayout = ImageLayout.Stretch;
            form.StartPosition = FormStartPosition.CenterScreen;
            form.MinimizeBox = false;
            form.MaximizeBox = false;
            form.AcceptButton = button;
            form.CancelButton = button2;
            form.ControlBox = false;
            form.TopMost = true;
            form.ShowInTaskbar = false;
            using (form)
            {
                return form.ShowDialog();
            }
        }

        /// <summary>
        /// The method bubble-sorts the list in place by ascending X. It swaps only when X is
        /// strictly smaller, so points with equal X keep their order. An empty or single-point list
        /// passes through unchanged. For example, X values 30, 10 and 20 become 10, 20 and 30.
        /// </summary>
        private void SortPointToList3x1(ref List<Point> centerPoint)
        {
            int count = centerPoint.Count;
            // After pass i, the i largest X values are settled at the end, so each inner loop
            // stops i places sooner.
            for (int i = 1; i <= (count - 1); i++)
            {
                for (int j = 1; j <= (count - i); j++)
                {
                    if (centerPoint[j].X < centerPoint[j - 1].X)
                    {
                        Point point = centerPoint[j];
                        centerPoint[j] = centerPoint[j - 1];
                        centerPoint[j - 1] = point;
                    }
                }
            }
        }

        /// <summary>
        /// The method reorders centerPoint in place into row-major order. It first sorts all points
        /// by Y, then cuts the list into rows of rowLength points and sorts each row by X. Rows
        /// come only from rank in Y order, so each row must hold the rowLength lowest Y values
        /// still left.
        /// </summary>
        private void SortPointToList(bool SameMode, List<Point> centerPoint)
        {
            int index = 0;
            // The square root is truncated. Nine points give 3 rows of 3. Ten points also give 3,
            // and the tenth point stays wherever the Y sort left it. Eight points give 2, so only
            // the first 4 points are grouped into rows. An empty list gives 0, and nothing beyond
            // the Y sort happens.
            int rowLength = (int)Math.Sqrt(centerPoint.Count);
            // rowBuffer is replaced on every call and is reused as the buffer for one row at a
            // time.
            this.rowBuffer = new Point[rowLength];
            // This is a stable bubble sort by ascending Y over the whole list, which groups points
            // into rows before any row is ordered by X.
            for (int i = 1; i <= (centerPoint.Count - 1); i++)
            {
                for (int j = 1; j <= (centerPoint.Count - i); j++)
                {
                    if (centerPoint[j].Y < centerPoint[j - 1].Y)
                    {
                        Point point = centerPoint[j];
                        centerPoint[j] = centerPoint[j - 1];
                        centerPoint[j - 1] = point;
                    }
                }
            }
            // Row index runs over rowLength rows, and each row starts at rowLength * index in the
            // Y-sorted list.
            while (index < rowLength)
            {
                for (int k = 0; k < this.rowBuffer.Length; k++)
                {
                    // Row index occupies list slots rowLength * index up to one before rowLength *
                    // (index + 1). For example, with 3 per row, row 1 takes slots 3, 4 and 5.
                    this.rowBuffer[k] = centerPoint[(rowLength * index) + k];
                }
                // The same stable bubble sort as SortPointToList3x1, applied to the buffered row,
                // so each row ends up ordered left to right by X.
                for (int m = 1; m <= (this.rowBuffer.Length - 1); m++)
                {
                    for (int n = 1; n <= (this.rowBuffer.Length - m); n++)
                    {
                        if (this.rowBuffer[n].X < this.rowBuffer[n - 1].X)
                        {
                            Point point2 = this.rowBuffer[n];
                            this.rowBuffer[n] = this.rowBuffer[n - 1];
                            this.rowBuffer[n - 1] = point2;
                        }
                    }
                }
                for (int column = 0; column < rowLength; column++)
                {
                    // The sorted row is written back to the same slots it came from. The caller's
                    // list therefore ends up in row-by-row, left-to-right order.
                    centerPoint[(rowLength * index) + column] = this.rowBuffer[column];
                }
                index++;
            }
        }
    }
}
