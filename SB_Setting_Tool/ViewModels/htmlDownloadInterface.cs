using System.Runtime.InteropServices;

namespace SB_Setting_Tool.ViewModels
{
    /// <summary>
    /// Host object of the help page's script (registered by HelpView); page links go through JsToCs.jump.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class htmlDownloadInterface : Views.JsToCs
    {
    }
}
