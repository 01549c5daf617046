/*
 * Drives the confirmation step of the firmware update inside the confirmation window. The
 * constructor subscribes to the shared DeviceControlModel, sets the text, visibilities and button
 * states for the current phase, and only then calls PrepareDfuUpdating. Phase and version changes
 * re-run setConfirmationViewContent. IsUpgrading becoming true swaps the window content to
 * ProgressView, while a disconnect, a preparation error or a DFU disconnect error closes the
 * window. Cancel only disables the buttons and calls QuitDfu; the window closes once the model
 * reports Standby. Every exit detaches NotifyHandler before leaving.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using SB_Setting_Tool.Models;
using SB_Setting_Tool.Views;

namespace SB_Setting_Tool.ViewModels
{
    class ConfirmationViewModel : INotifyPropertyChanged
    {
        //プロパティチェンジイベントハンドラ
        public event PropertyChangedEventHandler PropertyChanged;

        //バリュープロパティ変更通知用
        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        //バインドプロパティ
        private DeviceControlModel _deviceControlModel;
        public DeviceControlModel deviceControlModel
        {
            get { return _deviceControlModel; }
            set { _deviceControlModel = value; }
        }

        private string _installText;
        public string installText
        {
            get { return _installText; }
            set
            {
                _installText = value;
                NotifyPropertyChanged("installText");
            }
        }
        private Visibility _oldVersionVisibility;
        public Visibility oldVersionVisibility
        {
            get { return _oldVersionVisibility; }
            set
            {
                _oldVersionVisibility = value;
                NotifyPropertyChanged("oldVersionVisibility");
            }
        }
        private Visibility _newVersionVisibility;
        public Visibility newVersionVisibility
        {
            get { return _newVersionVisibility; }
            set
            {
                _newVersionVisibility = value;
                NotifyPropertyChanged("newVersionVisibility");
            }
        }
        private bool _confirmOKEnability;
        public bool confirmOKEnability
        {
            get { return _confirmOKEnability; }
            set
            {
                _confirmOKEnability = value;
                NotifyPropertyChanged("confirmOKEnability");
            }
        }
        private bool _confirmCancelEnability;
        public bool confirmCancelEnability
        {
            get { return _confirmCancelEnability; }
            set
            {
                _confirmCancelEnability = value;
                NotifyPropertyChanged("confirmCancelEnability");
            }
        }

        //コマンドプロパティ
        public ICommand PushOK { get; }
        public ICommand PushCancel { get; }

        private ConfirmationWindowView confirmationWindowView;

        //コンストラクタ
        public ConfirmationViewModel(DeviceControlModel deviceControlModel, ConfirmationWindowView confirmationWindowView)
        {
            this.deviceControlModel = deviceControlModel;
            this.confirmationWindowView = confirmationWindowView;

            // Attached before PrepareDfuUpdating runs, so phase and version changes raised during
            // preparation already reach NotifyHandler.
            this.deviceControlModel.PropertyChanged += NotifyHandler;

            //OKボタンが押されたらアップデート開始
            PushOK = new RelayCommand(() =>
            {
                // ログ出力
                Logger.LoggerClass.LoggerPush("Update Start Button Pressed", false, false);
                if (this.deviceControlModel.updatingPhase == DeviceControlModel.UpdatingPhase.ConfirmUpdate)
                {
                    // OK acts only in ConfirmUpdate; presses during DfuTransition or DriverCheck
                    // are logged and ignored.
                    this.deviceControlModel.StartUpdating(false);
                }
            });
            //キャンセルボタンが押されたら画面とWindow戻す
            PushCancel = new RelayCommand(() =>
            {
                // ログ出力
                Logger.LoggerClass.LoggerPush("Update Cancel Button Pressed", false, false);
                // Both buttons are disabled at once. The window is not closed here; it closes when
                // the model's phase becomes Standby and setConfirmationViewContent sees it.
                confirmOKEnability = false;
                confirmCancelEnability = false;
                deviceControlModel.QuitDfu();
            });

            // Runs before preparation starts, so the DfuTransition text and disabled buttons show
            // first.
            setConfirmationViewContent();
            this.deviceControlModel.PrepareDfuUpdating(false);
        }

        private void setConfirmationViewContent()
        {
            if (deviceControlModel.updatingPhase == DeviceControlModel.UpdatingPhase.ConfirmUpdate)
            {
                // The "up to date" text appears only when the chosen version, DeviceVersionA and
                // DeviceVersionB all equal DeviceVersionNew. Example: A "V1.0", B "V1.0",
                // InstallVersion "V1.0", New "V1.0" gives it; if B is "V0.9", the install prompt
                // appears instead.
                if (deviceControlModel.InstallVersion == deviceControlModel.DeviceVersionNew
                    && deviceControlModel.DeviceVersionA == deviceControlModel.DeviceVersionNew
                    && deviceControlModel.DeviceVersionB == deviceControlModel.DeviceVersionNew)
                {
                    oldVersionVisibility = Visibility.Hidden;
                    newVersionVisibility = Visibility.Visible;
                    // For a ToolLanguage other than Japanese or English, installText keeps its
                    // previous value.
                    switch (deviceControlModel.ToolLanguage)
                    {
                        case (int)DeviceControlModel.Language.Japanese:
                            installText = @"お使いのB+COMは最新の状態です。アップデートの必要はありません。";
                            break;
                        case (int)DeviceControlModel.Language.English:
                            installText = @"Your B+COM is up-to-date.";
                            break;
                    }
                }
                else
                {
                    oldVersionVisibility = Visibility.Visible;
                    newVersionVisibility = Visibility.Hidden;
                    switch (deviceControlModel.ToolLanguage)
                    {
                        case (int)DeviceControlModel.Language.Japanese:
                            // The first character is replaced by "V", so a test version "T5" is
                            // shown as "V5". InstallVersion must be non-empty here.
                            installText = @"V" + deviceControlModel.InstallVersion.Substring(1) + @"をインストールします。よろしいですか?";
                            break;
                        case (int)DeviceControlModel.Language.English:
                            installText = @"V" + deviceControlModel.InstallVersion.Substring(1) + " will be installed. If correct, press Enter.";
                            break;
                    }
                }
                // Both buttons are enabled in both ConfirmUpdate branches, so OK still calls
                // StartUpdating when the device is already up to date.
                confirmOKEnability = true;
                confirmCancelEnability = true;
            }
            else if (deviceControlModel.updatingPhase == DeviceControlModel.UpdatingPhase.DfuTransition)
            {
                oldVersionVisibility = Visibility.Visible;
                newVersionVisibility = Visibility.Hidden;
                switch (deviceControlModel.ToolLanguage)
                {
                    case (int)DeviceControlModel.Language.Japanese:
                        installText = @"インストールの準備中です。B+COMとパソコンを接続したままお待ち下さい。";
                        break;
                    case (int)DeviceControlModel.Language.English:
                        installText = @"Preparing for installation. Please wait with the B+COM connected to the PC.";
                        break;
                }
                confirmOKEnability = false;
                confirmCancelEnability = false;
            }
            else if (deviceControlModel.updatingPhase == DeviceControlModel.UpdatingPhase.DriverCheck)
            {
                // DriverCheck only re-enables Cancel; the text, visibilities and OK state keep
                // whatever the previous phase set.
                confirmCancelEnability = true;
            }
            else if (deviceControlModel.updatingPhase == DeviceControlModel.UpdatingPhase.Standby)
            {
                // Standby ends this screen. Phases not handled above leave the display unchanged.
                deviceControlModel.PropertyChanged -= NotifyHandler;
                confirmationWindowView.Close();
            }
        }

        //バリューチェンジHandler
        void NotifyHandler(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "IsUpgrading":
                    // Only the switch to true hands over to ProgressView; a change to false is
                    // ignored.
                    if (deviceControlModel.IsUpgrading == true)
                    {
                        deviceControlModel.PropertyChanged -= NotifyHandler;
                        // Detached before the swap, so the progress view's own view model takes
                        // over reacting to the model.
                        confirmationWindowView.ConfirmationWindowControl.Content = new ProgressView(deviceControlModel, confirmationWindowView);
                    }
                    break;
                case "DeviceVersionA":
                case "DeviceVersionB":
                case "InstallVersion":
                case "DeviceVersionNew":
                    setConfirmationViewContent();
                    break;
                case "ConnectedModel":
                    // A disconnect is acted on only in ConfirmUpdate or Standby; in DfuTransition
                    // or DriverCheck the window stays open.
                    if ((deviceControlModel.updatingPhase == DeviceControlModel.UpdatingPhase.ConfirmUpdate || deviceControlModel.updatingPhase == DeviceControlModel.UpdatingPhase.Standby)
                        && this.deviceControlModel.connectedModel == DeviceControlModel.ConnectedModel.NotConnected)
                    {
                        deviceControlModel.updatingPhase = DeviceControlModel.UpdatingPhase.Standby;
                        deviceControlModel.PropertyChanged -= NotifyHandler;
                        confirmationWindowView.Close();
                    }
                    break;
                case "updatingPhase":
                    setConfirmationViewContent();
                    break;
                case "UpdatePreparationError":
                    // The error window is presented with the confirmation window passed in, before
                    // that window is closed.
                    ErrorWindowView.PresentErrorMessage(confirmationWindowView, DeviceControlModel.UtilityErrorCode.UpdatePreparationError, deviceControlModel.ToolLanguage, deviceControlModel.InstallVersion);
                    deviceControlModel.PropertyChanged -= NotifyHandler;
                    confirmationWindowView.Close();
                    break;
                case "DfuDisconnectError":
                    ErrorWindowView.PresentErrorMessage(confirmationWindowView, DeviceControlModel.UtilityErrorCode.DfuDisconnectError, deviceControlModel.ToolLanguage, "");
                    deviceControlModel.PropertyChanged -= NotifyHandler;
                    confirmationWindowView.Close();
                    break;
            }
        }
    }
}
