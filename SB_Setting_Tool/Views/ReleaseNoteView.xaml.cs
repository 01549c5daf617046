/*
 * Hosts a WebView2 browser for the release notes and ties it to a ReleaseNoteViewModel built from
 * the shared DeviceControlModel. The constructor starts the browser setup without waiting for it,
 * using DeviceControlModel.LocalRoot as the WebView2 user data folder. Once the core is ready, the
 * status bar and zoom are turned off and a script-callable object is registered. Each finished
 * navigation raises loadCompleted, asks the view model to display its content and blocks the
 * page's context menu.
 */
using Logger;
using Microsoft.Web.WebView2.Core;
using SB_Setting_Tool.Models;
using SB_Setting_Tool.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace SB_Setting_Tool.Views
{
    public partial class ReleaseNoteView : UserControl
    {
        #region Public Property

        /// <summary>
        /// WebBrowserのURI
        /// </summary>
        public string uri;

        /// <summary>
        /// CoreWebViewロード完了フラグ
        /// </summary>
        public bool loadCompleted;

        #endregion Public Property

        #region Private Property

        /// <summary>
        /// コントロールクラスオブジェクト
        /// </summary>
        private DeviceControlModel deviceControlModel;

        /// <summary>
        /// WebView画面制御クラスオブジェクト
        /// </summary>
        private ReleaseNoteViewModel viewModel;

        #endregion Private Property

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="value">コントロールクラスオブジェクト</param>
        public ReleaseNoteView(DeviceControlModel value)
        {
            InitializeComponent();
            // InitializeAsync is async void, so the constructor does not wait for it, and any
            // failure is seen only through the log entry its catch block writes.
            InitializeAsync();

            deviceControlModel = value;

            viewModel = new ReleaseNoteViewModel(deviceControlModel, this);

            DataContext = viewModel;
        }

        private async void InitializeAsync()
        {
            try
            {
                // A null first argument keeps the installed WebView2 runtime; the second sets
                // where the browser keeps its profile data.
                CoreWebView2Environment environment = await CoreWebView2Environment.CreateAsync(null, DeviceControlModel.LocalRoot);
                await browser.EnsureCoreWebView2Async(environment);
            }
            catch (Exception e)
            {
                Logger.LoggerClass.LoggerPush("WebView2 initialization failed, " + e.ToString(), false, false);
            }
        }

        /// <summary>
        /// CoreWebView2 can still be null here if initialization did not succeed, which the check
        /// covers.
        /// </summary>
        private void browser_CoreWebView2InitializationCompleted(object sender, CoreWebView2InitializationCompletedEventArgs e)
        {
            if (browser != null && browser.CoreWebView2 != null)
            {
                browser.CoreWebView2.Settings.IsStatusBarEnabled = false;
                browser.CoreWebView2.Settings.IsZoomControlEnabled = false;
                // Page links call chrome.webview.hostObjects.jsToCs.jump(url).
                browser.CoreWebView2.AddHostObjectToScript("jsToCs", new JsToCs());
            }
        }


        private async void browser_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            // The flag is set before the await, so it already reads true while displayConnected is
            // still running.
            loadCompleted = true;

            // リリースノート表示処理
            await viewModel.displayConnected();

            // 初期化後の場合
            if (browser != null && browser.CoreWebView2 != null)
            {
                // 右クリックの無効処理
                await browser.CoreWebView2.ExecuteScriptAsync(
                    @"window.addEventListener('contextmenu', window => {window.preventDefault();});"
                );
            }
        }

        private void browser_SourceChanged(object sender, CoreWebView2SourceChangedEventArgs e)
        {
        }

        /// <summary>
        /// Runs the same display step as a finished navigation whenever this binding update event
        /// fires.
        /// </summary>
        private async void browser_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            if (browser != null)
            {
                await viewModel.displayConnected();
            }
        }
    }
}
