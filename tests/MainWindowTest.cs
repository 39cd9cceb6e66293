using System;
using UsbHid;

namespace HIDSP15.Tests
{
    /// <summary>
    /// A main window of its own for each test, shown, and the sensor it talks to.
    /// </summary>
    public abstract class MainWindowTest : IDisposable
    {
        protected readonly MainForm form;
        protected readonly HidDevice sensor;

        protected MainWindowTest()
        {
            this.form = Ui.Run(() =>
            {
                MainForm mainForm = new MainForm();
                mainForm.Show();
                return mainForm;
            });
            this.sensor = Ui.Get<HidDevice>(this.form, "sensor");
        }

        public void Dispose()
        {
            Ui.Run(() => this.form.Dispose());
        }
    }
}
