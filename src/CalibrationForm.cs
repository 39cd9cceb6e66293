/*
 * Covers the primary screen with a borderless, topmost black window that paints one of three
 * calibration pictures. OnKeyDown stores the last of the keys W, S or H in screen and repaints,
 * and OnPaint reads it back. The margin is fixed at construction and places the outer spots. The
 * timer is owned by components, so disposing the form disposes it too.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace HIDSP15
{
    /// <summary>
    /// The full-screen calibration window. Key W shows all white, S nine white spots on black and
    /// H black; timershow starts when the window is shown.
    /// </summary>
    public class CalibrationForm : Form
    {
        #region Fields
        public Timer timershow;
        private IContainer components;
        /// <summary>
        /// Share of the client width and height between each edge and the outer spots; 0.1 puts
        /// them at 10% and 90%.
        /// </summary>
        private float margin;
        /// <summary>
        /// Starts at H, which paints nothing over the black BackColor, so the window opens black.
        /// </summary>
        private Keys screen = Keys.H;
        #endregion

        public CalibrationForm(float margin)
        {
            this.margin = margin;
            this.components = new Container();
            this.timershow = new Timer(this.components);
            this.timershow.Interval = 1000;
            this.Text = "Auto Calibtation";
            this.FormBorderStyle = FormBorderStyle.None;
            this.StartPosition = FormStartPosition.Manual;
            this.Bounds = Screen.PrimaryScreen.Bounds;
            this.TopMost = true;
            this.BackColor = Color.Black;
            this.ShowInTaskbar = false;
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // The keys W, S and H go to the active window.
            this.Activate();
            this.timershow.Start();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.W || e.KeyCode == Keys.S || e.KeyCode == Keys.H)
            {
                this.screen = e.KeyCode;
                // Refresh repaints at once, so the new picture is drawn before the key handler
                // returns.
                this.Refresh();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (this.screen == Keys.W)
            {
                e.Graphics.Clear(Color.White);
            }
            else if (this.screen == Keys.S)
            {
                int size = 40;
                // With margin 0.1 on a 1920x1080 client, the spot centres fall at x 192, 960, 1728
                // and y 108, 540, 972; the integer size / 2 centres each 40-pixel circle on them.
                float[] shares = { this.margin, 0.5f, 1 - this.margin };
                foreach (float shareY in shares)
                {
                    foreach (float shareX in shares)
                    {
                        e.Graphics.FillEllipse(Brushes.White, this.ClientSize.Width * shareX - size / 2, this.ClientSize.Height * shareY - size / 2, size, size);
                    }
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
