/*
 * Keeps the main window's panels, language flags and close button in step with a shared
 * DeviceControlModel. The constructor subscribes to the model's PropertyChanged, then sets the
 * first state from the model's current values. After that, MainWindowMessageHandler changes it in
 * response to each notification. Most changes go out as this class's own PropertyChanged
 * notifications for the view to bind to. The language dictionary, flag button opacity, dialogs and
 * window closing are instead changed directly on the MainWindowView passed in. When the model
 * reports that a utility update is ready, UpdateAnnounceAsync shows the updating panel and asks
 * the model to restart two seconds later.
 */
using Microsoft.Win32;
using SB_Setting_Tool.Models;
using SB_Setting_Tool.Properties;
using SB_Setting_Tool.Views;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using static SB_Setting_Tool.Models.DeviceControlModel;

namespace SB_Setting_Tool.ViewModels
{
    internal class MainWindowViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Has no change notification. The event subscription is made on the instance passed to the
        /// constructor, so assigning a new model through the setter later does not move the handler
        /// to it.
        /// </summary>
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

        /// <summary>
        /// Needed because the handler and changeFlagOpacity work on the view's controls directly:
        /// ButtonJP, ButtonEN, dictionary, Resources and closeWindow.
        /// </summary>
        private MainWindowView mainWindowView;

        private bool _closeButtonEnability;
        public bool closeButtonEnability
        {
            get { return _closeButtonEnability; }
            private set
            {
                _closeButtonEnability = value;
                // The string must match the property name exactly for bindings to update.
                // downloadNotice uses nameof, which is safe under renaming; these literals are
                // not.
                this.NotifyPropertyChanged("closeButtonEnability");
            }
        }

        private Visibility _startingVisibility;
        /// <summary>
        /// Every constructor path sets this, and no code here ever makes it Visible again. It only
        /// goes to Hidden or Collapsed.
        /// </summary>
        public Visibility startingVisibility
        {
            get
            {
                return _startingVisibility;
            }
            private set
            {
                _startingVisibility = value;
                this.NotifyPropertyChanged("startingVisibility");
            }
        }

        private Visibility _disconnectedVisibility;
        public Visibility disconnectedVisibility
        {
            get
            {
                return _disconnectedVisibility;
            }
            private set
            {
                _disconnectedVisibility = value;
                this.NotifyPropertyChanged("disconnectedVisibility");
            }
        }

        private Visibility _connectedVisibility;
        public Visibility connectedVisibility
        {
            get
            {
                return _connectedVisibility;
            }
            private set
            {
                _connectedVisibility = value;
                this.NotifyPropertyChanged("connectedVisibility");
            }
        }

        private Visibility _connectedVisibility_6X;
        /// <summary>
        /// The four per-model panels are normally written together by SetConnectedVisibility, which
        /// leaves at most one of them Visible.
        /// </summary>
        public Visibility connectedVisibility_6X
        {
            get
            {
                return _connectedVisibility_6X;
            }
            private set
            {
                _connectedVisibility_6X = value;
                this.NotifyPropertyChanged("connectedVisibility_6X");
            }
        }

        private Visibility _connectedVisibility_ONE;
        public Visibility connectedVisibility_ONE
        {
            get
            {
                return _connectedVisibility_ONE;
            }
            private set
            {
                _connectedVisibility_ONE = value;
                this.NotifyPropertyChanged("connectedVisibility_ONE");
            }
        }

        private Visibility _connectedVisibility_6XR;
        public Visibility connectedVisibility_6XR
        {
            get
            {
                return _connectedVisibility_6XR;
            }
            private set
            {
                _connectedVisibility_6XR = value;
                this.NotifyPropertyChanged("connectedVisibility_6XR");
            }
        }

        private Visibility _connectedVisibility_SX1;
        public Visibility connectedVisibility_SX1
        {
            get
            {
                return _connectedVisibility_SX1;
            }
            private set
            {
                _connectedVisibility_SX1 = value;
                this.NotifyPropertyChanged("connectedVisibility_SX1");
            }
        }

        private Visibility _updatingVisibility;
        /// <summary>
        /// Made Visible only by UpdateAnnounceAsync. Nothing here hides it again, because the model
        /// restarts the utility afterwards.
        /// </summary>
        public Visibility updatingVisibility
        {
            get
            {
                return _updatingVisibility;
            }
            private set
            {
                _updatingVisibility = value;
                this.NotifyPropertyChanged("updatingVisibility");
            }
        }

        private Visibility _connectedImage;
        public Visibility connectedImage
        {
            get
            {
                return _connectedImage;
            }
            private set
            {
                _connectedImage = value;
                this.NotifyPropertyChanged("connectedImage");
            }
        }

        private Visibility _downloadNotice;
        public Visibility downloadNotice
        {
            get { return _downloadNotice; }
            set
            {
                _downloadNotice = value;
                this.NotifyPropertyChanged(nameof(downloadNotice));
            }
        }

        /// <summary>
        /// These commands only call the model's language setters. The window redraws in the new
        /// language only through the ToolLanguage case of MainWindowMessageHandler, once the model
        /// raises that notification.
        /// </summary>
        public System.Windows.Input.ICommand AppearanceEN { get; }
        public System.Windows.Input.ICommand AppearanceJP { get;  }



        public MainWindowViewModel(DeviceControlModel value, MainWindowView mainWindowView)
        {
            deviceControlModel = value;
            this.mainWindowView = mainWindowView;
            // Subscribing first means a model notification raised while the rest of the
            // constructor runs is handled as well.
            deviceControlModel.PropertyChanged += MainWindowMessageHandler;

            // 初期表示設定
            if (deviceControlModel.UtilityUpdateReady)
            {
                // The result is discarded. The async method runs synchronously up to its
                // Task.Delay, so the updating panel is already set before SetConnectedVisibility
                // below runs. The restart happens about 2000 ms later, after the constructor has
                // returned.
                _ = UpdateAnnounceAsync();
            }
            else if (deviceControlModel.connectedModel != ConnectedModel.NotConnected)
            {
                // A device is attached: show the connected panel and hide the others. Which model
                // panel is shown is chosen right after by SetConnectedVisibility.
                startingVisibility = Visibility.Hidden;
                connectedVisibility = Visibility.Visible;
                disconnectedVisibility = Visibility.Hidden;
                updatingVisibility = Visibility.Hidden;
            }
            else
            {
                startingVisibility = Visibility.Hidden;
                connectedVisibility = Visibility.Hidden;
                disconnectedVisibility = Visibility.Visible;
                updatingVisibility = Visibility.Hidden;
            }
            // 機種ごとの表示
            SetConnectedVisibility(deviceControlModel.connectedModel);

            // ダウンロード中表示制御
            if (deviceControlModel.OnDownloading)
            {
                // Matches the OnDownloading case in the handler, so the notice is correct even if
                // downloading began before this window was created.
                downloadNotice = Visibility.Visible;
            }
            else
            {
                downloadNotice = Visibility.Collapsed;
            }


            AppearanceEN = new RelayCommand(() =>
            {
                deviceControlModel.LanguageSetToEN();
            });

            AppearanceJP = new RelayCommand(() =>
            {
                deviceControlModel.LanguageSetToJP();
            });

            // Only sets the flag button opacity. Unlike the ToolLanguage case, it does not clear
            // or reload the resource dictionary.
            changeFlagOpacity();

            // 閉じるボタンの有効無効設定
            closeButtonEnability = !deviceControlModel.IsUpgrading;

            // Set last, once the subscription and all initial state are in place.
            deviceControlModel.MainWindowIsOpened = true;
        }

        private async Task UpdateAnnounceAsync()
        {
            // Collapsed removes these panels from layout entirely, so the updating panel is the
            // only one left taking space.
            startingVisibility = Visibility.Collapsed;
            connectedVisibility = Visibility.Collapsed;
            connectedVisibility_6X = Visibility.Collapsed;
            connectedVisibility_ONE = Visibility.Collapsed;
            disconnectedVisibility = Visibility.Collapsed;
            updatingVisibility = Visibility.Visible;

            await Task.Delay(2000);

            // Reached only after the two-second pause, which gives the user time to read the
            // update message.
            deviceControlModel.UtilityUpdateRestart();
        }

        /// <summary>
        /// Opens the runtime install window as a modal dialog owned by the application's main
        /// window, passing it the same model.
        /// </summary>
        private void showRuntimeInstallWindow()
        {
            // ランタイム導入ウィンドウ呼び出し
            RuntimeInstallWindowView window = new RuntimeInstallWindowView(deviceControlModel);
            window.Owner = Window.GetWindow(Application.Current.MainWindow);
            // ShowDialog blocks until the dialog closes, so MainWindowMessageHandler does not
            // return until then.
            window.ShowDialog();
        }

        #region プロパティ変更通知
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string info)
        {
            // Without subscribers the event is null, and this check avoids a
            // NullReferenceException.
            if (PropertyChanged != null)
            {
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion

        /// <summary>
        /// 機種ごとの表示切り替え
        /// </summary>
        /// <param name="model"></param>
        private void SetConnectedVisibility(DeviceControlModel.ConnectedModel model)
        {
            // For SB6X, only connectedVisibility_6X becomes Visible. NotConnected and any unlisted
            // value fall to default and hide all four. Hidden keeps each panel's layout space,
            // unlike Collapsed.
            switch (model)
            {
                case ConnectedModel.SB6X:
                    connectedVisibility_6X = Visibility.Visible;
                    connectedVisibility_ONE = Visibility.Hidden;
                    connectedVisibility_6XR = Visibility.Hidden;
                    connectedVisibility_SX1 = Visibility.Hidden;
                    break;
                case ConnectedModel.ONE:
                    connectedVisibility_6X = Visibility.Hidden;
                    connectedVisibility_ONE = Visibility.Visible;
                    connectedVisibility_6XR = Visibility.Hidden;
                    connectedVisibility_SX1 = Visibility.Hidden;
                    break;
                case ConnectedModel.SB6XR:
                    connectedVisibility_6X = Visibility.Hidden;
                    connectedVisibility_ONE = Visibility.Hidden;
                    connectedVisibility_6XR = Visibility.Visible;
                    connectedVisibility_SX1 = Visibility.Hidden;
                    break;
                case ConnectedModel.SX1:
                    connectedVisibility_6X = Visibility.Hidden;
                    connectedVisibility_ONE = Visibility.Hidden;
                    connectedVisibility_6XR = Visibility.Hidden;
                    connectedVisibility_SX1 = Visibility.Visible;
                    break;
                default:
                    connectedVisibility_6X = Visibility.Hidden;
                    connectedVisibility_ONE = Visibility.Hidden;
                    connectedVisibility_6XR = Visibility.Hidden;
                    connectedVisibility_SX1 = Visibility.Hidden;
                    break;
            }
        }

        /// <summary>
        /// モデルのデータ受信を受けビューを切り替える(モデル→ビューマネージャ)
        /// </summary>
        private void MainWindowMessageHandler(object sender, PropertyChangedEventArgs e)
        {
            // Dispatches on the notified property name. Names not listed are ignored. Several
            // cases act on every notification without reading the new value.
            switch(e.PropertyName)
            {
                case nameof(DeviceControlModel.UtilityUpdateReady):
                    if (deviceControlModel.UtilityUpdateReady)
                    {
                        // Acts only when the flag is true; a notification that clears it does
                        // nothing.
                        _ = UpdateAnnounceAsync();
                    }
                    break;

                case nameof(DeviceControlModel.NeedRuntimeInstall):
                    // Runs on every NeedRuntimeInstall notification without checking its value.
                    showRuntimeInstallWindow();
                    break;

                case nameof(DeviceControlModel.UtilityShutDown):
                    mainWindowView.closeWindow();
                    break;

                // nameof gives "ConnectedModel", the enum's name. The model must raise exactly
                // that string for this case to run; the value itself is then read from the
                // connectedModel property.
                case nameof(DeviceControlModel.ConnectedModel):
                    // 機種により表示が変わる箇所
                    if (deviceControlModel.connectedModel != ConnectedModel.NotConnected)
                    {
                        startingVisibility = Visibility.Collapsed;
                        connectedVisibility = Visibility.Visible;
                        disconnectedVisibility = Visibility.Hidden;
                    }
                    else
                    {
                        // startingVisibility is left as it is here, so losing the connection does
                        // not bring the starting panel back.
                        connectedVisibility = Visibility.Hidden;
                        disconnectedVisibility = Visibility.Visible;
                    }
                    // 機種ごとの表示切り替え
                    SetConnectedVisibility(deviceControlModel.connectedModel);

                    break;

                case nameof(DeviceControlModel.ToolLanguage):
                    // Clearing first leaves only the language dictionary merged after the Add
                    // below. It also drops any other dictionary merged into the window's
                    // resources.
                    mainWindowView.Resources.MergedDictionaries.Clear();
                    // ボタンフラグの透過　対応言語のみ透過をオフにする
                    switch (deviceControlModel.ToolLanguage)
                    {
                        case (int)Language.Japanese:
                            mainWindowView.dictionary.Source = new Uri("Resources/Lng_ja_WindowResource.xaml", UriKind.Relative);
                            mainWindowView.ButtonJP.Opacity = 1;
                            mainWindowView.ButtonEN.Opacity = 0.5;
                            break;

                        case (int)Language.English:
                            mainWindowView.dictionary.Source = new Uri("Resources/Lng_en_WindowResource.xaml", UriKind.Relative);
                            mainWindowView.ButtonJP.Opacity = 0.5;
                            mainWindowView.ButtonEN.Opacity = 1;
                            break;

                        default:
                            mainWindowView.dictionary.Source = new Uri("Resources/Lng_en_WindowResource.xaml", UriKind.Relative);
                            mainWindowView.ButtonJP.Opacity = 0.5;
                            mainWindowView.ButtonEN.Opacity = 1;
                            break;
                    }
                    // Re-adds the same dictionary object, now pointing at the chosen language
                    // file. Any language value other than Japanese falls back to English.
                    mainWindowView.Resources.MergedDictionaries.Add(mainWindowView.dictionary);

                    break;

                case nameof(DeviceControlModel.FileWritingError):
                    ErrorWindowView.PresentErrorMessage(mainWindowView, UtilityErrorCode.FileWritingError, deviceControlModel.ToolLanguage, "");
                    break;

                case nameof(DeviceControlModel.MultiConnectionError):
                    ErrorWindowView.PresentErrorMessage(mainWindowView, UtilityErrorCode.MultiConnectionError, deviceControlModel.ToolLanguage, "");
                    // Recorded on the model once the error presentation call has returned.
                    deviceControlModel.MultiConnectionErrorConfirmed = true;
                    break;

                case nameof(DeviceControlModel.OnDownloading):
                    if (deviceControlModel.OnDownloading)
                    {
                        downloadNotice = Visibility.Visible;
                    }
                    else
                    {
                        downloadNotice = Visibility.Collapsed;
                    }
                    break;

                case nameof(DeviceControlModel.IsUpgrading):
                    // Mirrors the constructor: the button is enabled exactly when no upgrade is
                    // running.
                    closeButtonEnability = !deviceControlModel.IsUpgrading;
                    break;
            }
        }


        /// <summary>
        /// 言語ボタンの透過設定
        /// </summary>
        private void changeFlagOpacity()
        {
            // The active language's flag gets opacity 1 and the other gets 0.5. Any value that is
            // not Japanese is treated as English.
            switch (deviceControlModel.ToolLanguage)
            {
                case (int)Language.Japanese:
                    mainWindowView.ButtonJP.Opacity = 1;
                    mainWindowView.ButtonEN.Opacity = 0.5;
                    break;

                case (int)Language.English:
                    mainWindowView.ButtonJP.Opacity = 0.5;
                    mainWindowView.ButtonEN.Opacity = 1;
                    break;

                default:
                    mainWindowView.ButtonJP.Opacity = 0.5;
                    mainWindowView.ButtonEN.Opacity = 1;
                    break;
            }
        }

    }
}
