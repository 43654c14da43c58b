/*
 * Thin wrapper over the WPF MessageBox; the two-argument form puts the note on a second line.
 */
using System.Windows;

namespace MLLoginForPC
{
    internal static class JFMessageBox
    {
        public static void Show(string message)
        {
            MessageBox.Show(message);
        }

        public static void Show(string message, string note)
        {
            MessageBox.Show(message + "\n" + note);
        }
    }
}
