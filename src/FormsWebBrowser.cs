/*
 * Embeds a WinForms WebBrowser in a WPF Border through a WindowsFormsHost and exposes the control
 * for navigation; the host is remeasured whenever the Viewbox changes size.
 */
using System.Windows.Controls;
using System.Windows.Forms.Integration;

namespace MLLoginForPC
{
    /// <summary>
    /// 把 WinForms 的 WebBrowser 放進主窗口的 Border 中
    /// </summary>
    internal class FormsWebBrowser
    {
        public System.Windows.Forms.WebBrowser WebBrowser { get; private set; }

        public FormsWebBrowser(Border host, Viewbox box)
        {
            WebBrowser = new System.Windows.Forms.WebBrowser();
            // Pages' script error dialogs are not shown.
            WebBrowser.ScriptErrorsSuppressed = true;
            WindowsFormsHost formsHost = new WindowsFormsHost();
            formsHost.Child = WebBrowser;
            host.Child = formsHost;
            //Viewbox 縮放後重新排版，讓網頁隨之縮放並填滿 Border
            box.SizeChanged += (sender, e) => formsHost.InvalidateMeasure();
        }
    }
}
