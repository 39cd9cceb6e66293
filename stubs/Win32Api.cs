// Stand-in for the Win32 calls FindWindow and SendMessage (Windows only): it finds only this
// program's own open forms, by title, and knows one message, WM_CLOSE.
using System;
using System.Windows.Forms;

namespace HIDSP15
{
    public static class Win32Api
    {
        public const uint WM_CLOSE = 0x0010;

        /// <summary>
        /// The handle of this program's open form titled windowName, else zero.
        /// </summary>
        public static IntPtr FindWindow(string className, string windowName)
        {
            foreach (Form form in Application.OpenForms)
            {
                if (form.Text == windowName)
                {
                    return form.Handle;
                }
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Closes the form on WM_CLOSE; other messages are ignored.
        /// </summary>
        public static IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam)
        {
            Form form = Control.FromHandle(hWnd) as Form;
            if (msg == WM_CLOSE && form != null)
            {
                form.Close();
            }
            return IntPtr.Zero;
        }
    }
}
