/*
 * Drives an embedded help browser from the shared device model. It loads the help page from a
 * local file and follows the model's language, connection and help-page changes. It also runs a
 * page script that opens the section for the connected device. The constructor subscribes
 * HelpMessageHandler to the model's PropertyChanged, so every model change after construction
 * passes through it. The handler shares the view reference, the current help path and the language
 * suffix with the rest of the class.
 */
using System;
using System.Security;
using System.Threading.Tasks;
using System.ComponentModel;

namespace SB_Setting_Tool.ViewModels
{
    class HelpViewModel : INotifyPropertyChanged
    {
        //PropertyChangedイベントの発火
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        private Models.DeviceControlModel _deviceControlModel;
        public Models.DeviceControlModel deviceControlModel
        {
            get { return _deviceControlModel; }
            set
            {
                _deviceControlModel = value;
            }
        }

        private Views.HelpView _helpView;
        public Views.HelpView helpView
        {
            get { return _helpView; }
            set
            {
                _helpView = value;
            }
        }

        private string _helpUri;
        public string helpUri
        {
            get { return _helpUri; }
            set
            {
                if (_helpUri != value)
                {
                    _helpUri = value;
                }
            }
        }

        /// <summary>
        /// Created fresh in the constructor; the setter raises PropertyChanged so a binding made
        /// before or after construction sees the current instance.
        /// </summary>
        private htmlDownloadInterface _htmlDownloadInterface;
        public htmlDownloadInterface htmlDownloadInterface
        {
            get
            {
                return _htmlDownloadInterface;
            }
            set
            {
                _htmlDownloadInterface = value;
                NotifyPropertyChanged("htmlDownloadInterface");
            }
        }

        /// <summary>
        /// Language suffix kept by HelpMessageHandler from ToolLanguage; it starts as Japanese and
        /// changes only when the model reports a ToolLanguage change.
        /// </summary>
        private string lng = "_ja";

        public HelpViewModel(Models.DeviceControlModel deviceControlModel, Views.HelpView helpView)
        {
            this.deviceControlModel = deviceControlModel;
            this.helpView = helpView;
            this.htmlDownloadInterface = new htmlDownloadInterface();
            // Subscribed before the file check, so a later HelpHtmlUri change still loads a page
            // even when the first path did not exist.
            this.deviceControlModel.PropertyChanged += new PropertyChangedEventHandler(HelpMessageHandler);

            // The page is loaded here only if the path exists on disk at construction; otherwise
            // the browser waits for the model to raise HelpHtmlUri.
            if (System.IO.File.Exists(deviceControlModel.HelpHtmlUri))
            {
                helpUri = deviceControlModel.HelpHtmlUri;
                // The path is turned into an absolute Uri, which the browser control then
                // navigates to.
                helpView.browser.Source = new Uri(helpUri);
            }

        }

        /// <summary>
        /// async void because it is an event handler: the code that raised the model's event gets
        /// no Task back, so it does not wait for the page script to finish.
        /// </summary>
        private async void HelpMessageHandler(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "ToolLanguage":
                    // Any language value other than Japanese or English falls back to the English
                    // suffix.
                    switch (deviceControlModel.ToolLanguage)
                    {
                        case (int)Models.DeviceControlModel.Language.Japanese:
                            lng = "_ja";
                            break;
                        case (int)Models.DeviceControlModel.Language.English:
                            lng = "_en";
                            break;
                        default:
                            lng = "_en";
                            break;
                    }
                    break;

                case "ConnectedModel":
                    // The script runs only after the view's loadCompleted flag is set; a
                    // connection change that arrives before the page finishes loading is not shown
                    // by this handler.
                    if (helpView.loadCompleted)
                    {
                        await displayConnected();
                    }
                    break;
                case "HelpHtmlUri":
                    // Unlike the constructor, this path loads the new path without first checking
                    // that the file exists.
                    helpUri = deviceControlModel.HelpHtmlUri;
                    helpView.browser.Source = new Uri(helpUri);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Maps the connected model to the name of a page script function and runs it in the
        /// browser. A value not in the list leaves the message empty, and that empty script is
        /// still sent.
        /// </summary>
        public async Task displayConnected()
        {
            String message = "";

            switch (deviceControlModel.connectedModel)
            {
                case Models.DeviceControlModel.ConnectedModel.NotConnected:
                    message = "openU()";
                    break;
                case Models.DeviceControlModel.ConnectedModel.SB6X:
                    message = "open6X()";
                    break;
                case Models.DeviceControlModel.ConnectedModel.ONE:
                    message = "openONE()";
                    break;
                case Models.DeviceControlModel.ConnectedModel.SB6XR:
                    message = "open6XR()";
                    break;
                case Models.DeviceControlModel.ConnectedModel.SX1:
                    message = "openSX1()";
                    break;
                default:
                    break;
            }

            await helpView.browser.ExecuteScriptAsync(message);
        }
    }

}
