/*
 * Modal notice window owned by the main window, showing a title and text.
 */
using System.Windows;

namespace MLLoginForPC
{
    /// <summary>
    /// Interaction logic for JFNotiBox.xaml
    /// </summary>
    public partial class JFNotiBox : Window
    {
        public JFNotiBox(string title, string content)
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            titleText.Text = title;
            contentText.Text = content;
        }

        //確定返回 false（繼續），× 返回 true（停止）
        public static bool? Show(string title, string content)
        {
            // ShowDialog returns DialogResult; closing the window any other way leaves it unset
            // and yields false, so only the × button gives true.
            return new JFNotiBox(title, content).ShowDialog();
        }

        private void clickedOKBtn(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult also closes the dialog.
            DialogResult = false;
        }

        private void clickedCloseBtn(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
