/*
 * Gives script code a COM-visible object whose jump method accepts only absolute http or https
 * addresses and hands them to Process.Start. Failures go to the console instead of being thrown to
 * the caller.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace SB_Setting_Tool.Views
{
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class JsToCs
    {
        public void jump(string str)
        {
            try
            {
                Uri uri;
                if (!Uri.TryCreate(str, UriKind.Absolute, out uri) ||
                    (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
                {
                    return;
                }
                Process.Start(uri.AbsoluteUri);
            }
            catch (System.ComponentModel.Win32Exception e)
            {
                // A Win32Exception with any other error code is ignored without output.
                if (e.ErrorCode == -2147467259)
                {
                    Console.WriteLine(e.Message);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }
    }
}
