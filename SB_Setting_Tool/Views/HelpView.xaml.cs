/*
 * Shows the help page in a WebView2 control and connects it to a HelpViewModel. The constructor
 * starts browser setup without awaiting it, then builds the view model. When the browser core is
 * ready, the view model's download interface is exposed to page script. Each finished navigation
 * marks the page as loaded and asks the view model to show the connection state.
 */
using Microsoft.Web.WebView2.Core;
using SB_Setting_Tool.Models;
using SB_Setting_Tool.ViewModels;
using System;
using System.Windows.Controls;

namespace SB_Setting_Tool.Views
{
    /// <summary>
    /// The Help tab: the local help page in WebView2, built like ReleaseNoteView.
    /// </summary>
    public partial class HelpView : UserControl
    {
        /// <summary>
        /// Set once the page has loaded; the view model calls page functions only after that.
        /// </summary>
        public bool loadCompleted;

        private HelpViewModel viewModel;

        public HelpView(DeviceControlModel value)
        {
            InitializeComponent();
            // Async void, so this returns at its first await and the constructor goes on to create
            // viewModel, which the initialization-completed handler later reads.
            InitializeAsync();
            viewModel = new HelpViewModel(value, this);
            DataContext = viewModel;
        }

        private async void InitializeAsync()
        {
            try
            {
                // LocalRoot is passed as the user data folder, so the browser's profile data is
                // kept under the program's local root.
                CoreWebView2Environment environment = await CoreWebView2Environment.CreateAsync(null, DeviceControlModel.LocalRoot);
                await browser.EnsureCoreWebView2Async(environment);
            }
            catch (Exception e)
            {
                // The failure is logged and swallowed, so the view opens without a working browser
                // instead of failing.
                Logger.LoggerClass.LoggerPush("WebView2 initialization failed, " + e.ToString(), false, false);
            }
        }

        private void browser_CoreWebView2InitializationCompleted(object sender, CoreWebView2InitializationCompletedEventArgs e)
        {
            if (browser != null && browser.CoreWebView2 != null)
            {
                browser.CoreWebView2.Settings.IsStatusBarEnabled = false;
                browser.CoreWebView2.Settings.IsZoomControlEnabled = false;
                // Page links call chrome.webview.hostObjects.htmlDownloadInterface.jump(url).
                browser.CoreWebView2.AddHostObjectToScript("htmlDownloadInterface", viewModel.htmlDownloadInterface);
            }
        }

        private async void browser_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            // This is set before displayConnected runs, so page calls the view model makes there
            // already see the page as loaded. It is set again on every later navigation.
            loadCompleted = true;
            await viewModel.displayConnected();
        }
    }
}
