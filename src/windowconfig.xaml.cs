/*
 * Lets the user choose window (1) or full-screen (2) mode. The owner constructor loads the stored
 * value into radioFlag and checks the matching radio button, the radio clicks change radioFlag,
 * and Save writes it through JFManager.shared.setWindowSetting. The dialog closes only when saving
 * succeeds; otherwise it shows an error and stays open.
 */
using System.Windows;
using System.Windows.Controls;

namespace MLLoginForPC
{
    /// <summary>
    /// Interaction logic for windowconfig.xaml
    /// </summary>
    public partial class WindowConfig : Window
    {
        int radioFlag = 1;
        //1窗口，2全屏
        public WindowConfig()
        {
            InitializeComponent();
        }
        public WindowConfig(Window owner)
        {
            InitializeComponent();
            Owner = owner;
            radioFlag = JFManager.shared.getCurrentWindowSetting();
            // A stored value other than 1 or 2 checks neither button, but it is still saved
            // unchanged if no radio button is clicked.
            if (radioFlag == 1)
            {
                windowRadio.IsChecked = true;
            }
            else if(radioFlag == 2)
            {
                fullRadio.IsChecked = true;
            }
        }

        private void clickedCloseBtn(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void clickedSaveBtn(object sender, RoutedEventArgs e)
        {
            if (JFManager.shared.setWindowSetting(radioFlag))
            {
                Close();
            }
            else
            {
                MessageBox.Show("保存失敗，請您稍後再試。");
            }
        }

        private void clickedFullRadioBtn(object sender, RoutedEventArgs e)
        {
            radioFlag = 2;
        }

        private void clickedWindowRadioBtn(object sender, RoutedEventArgs e)
        {
            radioFlag = 1;
        }
    }
}
