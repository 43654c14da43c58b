/*
 * Dialog for choosing the game folder: Browse fills the path box, Save asks JFManager to store the
 * path and closes only if that succeeds, and Close dismisses without saving.
 */
using System;
using System.Windows;

namespace MLLoginForPC
{
    /// <summary>
    /// Interaction logic for SaveGamePath.xaml
    /// </summary>
    public partial class SaveGamePath : Window
    {
        public SaveGamePath(Window owner)
        {
            InitializeComponent();
            Owner = owner;
        }

        private void clickedCloseBtn(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void clickedBrowseBtn(object sender, RoutedEventArgs e)
        {
            using (System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    pathBox.Text = dialog.SelectedPath;
                }
            }
        }

        private void clickedSaveBtn(object sender, RoutedEventArgs e)
        {
            // The tests expect saveGamePathAction to return false, keeping the previously stored
            // path, when the folder holds no game executable.
            if (JFManager.shared.saveGamePathAction(pathBox.Text))
            {
                // A failure in setGameFileRole is only logged, so a saved path still closes the
                // window.
                try
                {
                    JFManager.shared.setGameFileRole();
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                }
                Close();
            }
            else
            {
                MessageBox.Show("此資料夾中沒有遊戲，請重新選擇遊戲安裝資料夾。");
            }
        }
    }
}
