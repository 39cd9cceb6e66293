/*
 * Exposes each embedded PNG as a static Bitmap property. Every get calls Load again, which reads
 * the manifest stream and builds a new Bitmap, so each read returns a separate image for the
 * caller to dispose.
 */
using System.Drawing;

namespace HIDSP15.Properties
{
    /// <summary>
    /// The program's images, embedded in the exe from Properties\*.png (blank placeholders).
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap btn_cancel_n
        {
            get { return Load("btn_cancel_n"); }
        }

        internal static Bitmap btn_ok_p
        {
            get { return Load("btn_ok_p"); }
        }

        internal static Bitmap icon_popup_warning
        {
            get { return Load("icon_popup_warning"); }
        }

        internal static Bitmap ins_ico_done
        {
            get { return Load("ins_ico_done"); }
        }

        internal static Bitmap S1_3_1
        {
            get { return Load("S1_3_1"); }
        }

        internal static Bitmap S1_3_2
        {
            get { return Load("S1_3_2"); }
        }

        internal static Bitmap S2_2_1
        {
            get { return Load("S2_2_1"); }
        }

        internal static Bitmap S2_2_2
        {
            get { return Load("S2_2_2"); }
        }

        internal static Bitmap S5_3_1
        {
            get { return Load("S5_3_1"); }
        }

        internal static Bitmap S5_3_2
        {
            get { return Load("S5_3_2"); }
        }

        internal static Bitmap win_popup_warning_1
        {
            get { return Load("win_popup_warning_1"); }
        }

        private static Bitmap Load(string name)
        {
            // The manifest name is the fixed prefix, then name, then .png, so S1_3_1 is looked up
            // as HIDSP15.Properties.S1_3_1.png; if no resource has that name the stream is null
            // and the Bitmap constructor throws.
            return new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("HIDSP15.Properties." + name + ".png"));
        }
    }
}
