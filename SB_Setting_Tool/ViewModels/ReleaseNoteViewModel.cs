/*
 * Shows a release-note HTML file in the release note view's browser and keeps it in step with a
 * shared DeviceControlModel. The constructor subscribes to the model's PropertyChanged and loads
 * the current file if it exists on disk. After that, ReleaseNoteMessageHandler reloads the page
 * when the file location changes and tracks a language suffix. Once the view reports that loading
 * is complete, it also calls a page script that matches the connected model.
 */
using SB_Setting_Tool.Models;
using SB_Setting_Tool.Views;
using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace SB_Setting_Tool.ViewModels
{
    internal class ReleaseNoteViewModel : INotifyPropertyChanged
    {
        #region プロパティ変更通知
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion

        #region DeviceControlModel
        private DeviceControlModel _deviceControlModel;
        public DeviceControlModel deviceControlModel
        {
            get
            {
                return _deviceControlModel;
            }
            set
            {
                _deviceControlModel = value;
            }
        }
        #endregion

        #region ReleaseNoteView
        private ReleaseNoteView releaseNoteView;
        #endregion

        private string _releaseNoteUri;
        public string releaseNoteUri
        {
            get
            {
                return _releaseNoteUri;
            }
            set
            {
                _releaseNoteUri = value;
            }
        }

        /// <summary>
        /// Starts as "_ja" whatever the model's current language is, and changes only when a
        /// ToolLanguage notification arrives.
        /// </summary>
        private string lng = "_ja";

        public ReleaseNoteViewModel(DeviceControlModel value, ReleaseNoteView releaseNoteView)
        {
            deviceControlModel = value;
            this.releaseNoteView = releaseNoteView;
            deviceControlModel.PropertyChanged += ReleaseNoteMessageHandler;

            // 起動時： 現在リリースノートリソースのURIがあれば
            if (System.IO.File.Exists(deviceControlModel.ReleaseNoteHtmlUri))
            {
                releaseNoteUri = deviceControlModel.ReleaseNoteHtmlUri;
                releaseNoteView.browser.Source = new Uri(releaseNoteUri);
            } 
        }

        /// <summary>
        /// モデルのデータ受信を受けビューを切り替える(モデル→ビューマネージャ)
        /// </summary>
        private async void ReleaseNoteMessageHandler(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(DeviceControlModel.ToolLanguage):
                    switch (deviceControlModel.ToolLanguage)
                    {
                        case (int)DeviceControlModel.Language.Japanese:
                            lng = "_ja";
                            break;
                        case (int)DeviceControlModel.Language.English:
                            lng = "_en";
                            break;
                        default:
                            lng = "_en";
                            break;
                    }
                    break;

                case nameof(DeviceControlModel.ConnectedModel):

                    // Skipped while the page is still loading, so a model change that arrives
                    // before loadCompleted is not passed to the page through this path.
                    if (releaseNoteView.loadCompleted)
                    {
                        // 現在機種をリリースノートに反映
                        await displayConnected();
                    }
                    break;

                case nameof(DeviceControlModel.ReleaseNoteHtmlUri):
                    // リリースノートの解凍先URIが変更されたらリロード
                    releaseNoteUri = deviceControlModel.ReleaseNoteHtmlUri;
                    // Reloads on every notification, without the File.Exists check that the
                    // constructor makes.
                    releaseNoteView.browser.Source = new Uri(releaseNoteUri);
                    break;
            }
        }

        /// <summary>
        /// Maps the connected model to a page function; SB6X, for example, runs "open6X()". A value
        /// not listed leaves the script empty, and that empty string is still executed.
        /// </summary>
        public async Task displayConnected()
        {
            // 機種切り替え　javascript呼び出し
            string script = "";
            switch(deviceControlModel.connectedModel)
            {
                case DeviceControlModel.ConnectedModel.NotConnected:
                    script = "openU()";
                    break;

                case DeviceControlModel.ConnectedModel.SB6X:
                    script = "open6X()";
                    break;

                case DeviceControlModel.ConnectedModel.ONE:
                    script = "openONE()";
                    break;

                case DeviceControlModel.ConnectedModel.SB6XR:
                    script = "open6XR()";
                    break;

                case DeviceControlModel.ConnectedModel.SX1:
                    script = "openSX1()";
                    break;
            }
            await releaseNoteView.browser.ExecuteScriptAsync(script);
        }
    }

}
