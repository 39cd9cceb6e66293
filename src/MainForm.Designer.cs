namespace HIDSP15
{
    public partial class MainForm
    {
        #region Windows Form Designer generated code
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.buttonAutoCalibration = new System.Windows.Forms.Button();
            this.checkBoxMask = new System.Windows.Forms.CheckBox();
            this.buttonRegionGain = new System.Windows.Forms.Button();
            this.checkBoxLens = new System.Windows.Forms.CheckBox();
            this.checkBoxShutter = new System.Windows.Forms.CheckBox();
            this.checkBoxLaserSync = new System.Windows.Forms.CheckBox();
            this.checkBoxPenMode = new System.Windows.Forms.CheckBox();
            this.numericDigital = new System.Windows.Forms.NumericUpDown();
            this.disconnectButton = new System.Windows.Forms.Button();
            this.buttonResetUSB = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // buttonAutoCalibration
            // 
            this.buttonAutoCalibration.Location = new System.Drawing.Point(12, 12);
            this.buttonAutoCalibration.Name = "buttonAutoCalibration";
            this.buttonAutoCalibration.Size = new System.Drawing.Size(200, 30);
            this.buttonAutoCalibration.Text = "Auto Calibration";
            this.buttonAutoCalibration.Click += new System.EventHandler(this.buttonAutoCalibration_Click);
            // 
            // checkBoxMask
            // 
            this.checkBoxMask.Checked = true;
            this.checkBoxMask.Location = new System.Drawing.Point(12, 50);
            this.checkBoxMask.Name = "checkBoxMask";
            this.checkBoxMask.Size = new System.Drawing.Size(200, 24);
            this.checkBoxMask.Text = "Mask";
            this.checkBoxMask.CheckedChanged += new System.EventHandler(this.checkBoxMask_CheckedChanged);
            // 
            // buttonRegionGain
            // 
            this.buttonRegionGain.Location = new System.Drawing.Point(12, 80);
            this.buttonRegionGain.Name = "buttonRegionGain";
            this.buttonRegionGain.Size = new System.Drawing.Size(200, 30);
            this.buttonRegionGain.Text = "Region Gain";
            this.buttonRegionGain.Click += new System.EventHandler(this.buttonRegionGain_Click);
            // 
            // checkBoxLens
            // 
            this.checkBoxLens.Location = new System.Drawing.Point(12, 118);
            this.checkBoxLens.Name = "checkBoxLens";
            this.checkBoxLens.Size = new System.Drawing.Size(200, 24);
            this.checkBoxLens.Text = "Lens";
            this.checkBoxLens.CheckedChanged += new System.EventHandler(this.checkBoxLens_CheckedChanged);
            // 
            // checkBoxShutter
            // 
            this.checkBoxShutter.Location = new System.Drawing.Point(12, 148);
            this.checkBoxShutter.Name = "checkBoxShutter";
            this.checkBoxShutter.Size = new System.Drawing.Size(200, 24);
            this.checkBoxShutter.Text = "Shutter";
            this.checkBoxShutter.CheckedChanged += new System.EventHandler(this.checkBoxShutter_CheckedChanged);
            // 
            // checkBoxLaserSync
            // 
            this.checkBoxLaserSync.Location = new System.Drawing.Point(12, 178);
            this.checkBoxLaserSync.Name = "checkBoxLaserSync";
            this.checkBoxLaserSync.Size = new System.Drawing.Size(200, 24);
            this.checkBoxLaserSync.Text = "Laser Sync";
            this.checkBoxLaserSync.CheckedChanged += new System.EventHandler(this.checkBoxLaserSync_CheckedChanged);
            // 
            // checkBoxPenMode
            // 
            this.checkBoxPenMode.Checked = this.PenMode == 1;
            this.checkBoxPenMode.Location = new System.Drawing.Point(12, 208);
            this.checkBoxPenMode.Name = "checkBoxPenMode";
            this.checkBoxPenMode.Size = new System.Drawing.Size(200, 24);
            this.checkBoxPenMode.Text = "Pen (off: touch)";
            this.checkBoxPenMode.CheckedChanged += new System.EventHandler(this.checkBoxPenMode_CheckedChanged);
            // 
            // numericDigital
            // 
            this.numericDigital.Location = new System.Drawing.Point(12, 238);
            this.numericDigital.Name = "numericDigital";
            this.numericDigital.Size = new System.Drawing.Size(200, 24);
            // 
            // disconnectButton
            // 
            this.disconnectButton.Location = new System.Drawing.Point(12, 270);
            this.disconnectButton.Name = "disconnectButton";
            this.disconnectButton.Size = new System.Drawing.Size(200, 30);
            this.disconnectButton.Text = "Disconnect";
            this.disconnectButton.Click += new System.EventHandler(this.disconnectButton_Click);
            // 
            // buttonResetUSB
            // 
            this.buttonResetUSB.Location = new System.Drawing.Point(12, 308);
            this.buttonResetUSB.Name = "buttonResetUSB";
            this.buttonResetUSB.Size = new System.Drawing.Size(200, 30);
            this.buttonResetUSB.Text = "Reset USB";
            this.buttonResetUSB.Click += new System.EventHandler(this.buttonResetUSB_Click);
            // 
            // MainForm
            // 
            this.ClientSize = new System.Drawing.Size(224, 350);
            this.Controls.AddRange(new System.Windows.Forms.Control[] { this.buttonAutoCalibration, this.checkBoxMask, this.buttonRegionGain, this.checkBoxLens, this.checkBoxShutter, this.checkBoxLaserSync, this.checkBoxPenMode, this.numericDigital, this.disconnectButton, this.buttonResetUSB });
            this.Name = "MainForm";
            this.Text = "Sensor Setup";
            this.ResumeLayout(false);
        }
        #endregion

        private System.Windows.Forms.Button buttonAutoCalibration;
        private System.Windows.Forms.CheckBox checkBoxMask;
        private System.Windows.Forms.Button buttonRegionGain;
        private System.Windows.Forms.CheckBox checkBoxLens;
        private System.Windows.Forms.CheckBox checkBoxShutter;
        private System.Windows.Forms.CheckBox checkBoxLaserSync;
        private System.Windows.Forms.CheckBox checkBoxPenMode;
        private System.Windows.Forms.NumericUpDown numericDigital;
        private System.Windows.Forms.Button disconnectButton;
        private System.Windows.Forms.Button buttonResetUSB;
    }
}
