/*
 * Backs the error-log send prompt. Both buttons start enabled, and pressing either one disables
 * both so neither can run twice. Sending asks the model to upload the log and keeps the window
 * open until the model raises FinishedSendingErrorLog. Cancelling returns the model to Standby and
 * closes at once. Both paths remove the handler from the model's PropertyChanged before the window
 * closes.
 */
using System.Security;
using System.ComponentModel;
using System.Windows.Input;

namespace SB_Setting_Tool.ViewModels
{
    class SendLogConfirmationViewModel : INotifyPropertyChanged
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

        private bool _sendErrorLogEnability;
        public bool sendErrorLogEnability
        {
            get
            {
                return _sendErrorLogEnability;
            }
            set
            {
                if (_sendErrorLogEnability != value)
                {
                    _sendErrorLogEnability = value;
                    NotifyPropertyChanged("sendErrorLogEnability");
                }
            }
        }

        private bool _cancelSendErrorLogEnability;
        public bool cancelSendErrorLogEnability
        {
            get
            {
                return _cancelSendErrorLogEnability;
            }
            set
            {
                if (_cancelSendErrorLogEnability != value)
                {
                    _cancelSendErrorLogEnability = value;
                    NotifyPropertyChanged("cancelSendErrorLogEnability");
                }
            }
        }

        public ICommand PushSendLog { get; }
        public ICommand PushCancelSendLog { get; }

        private Models.DeviceControlModel deviceControlModel;
        private Views.SendLogConfirmationWindowView sendLogWindowView;

        public SendLogConfirmationViewModel(Models.DeviceControlModel deviceControlModel, Views.SendLogConfirmationWindowView sendLogWindowView)
        {
            this.deviceControlModel = deviceControlModel;
            this.sendLogWindowView = sendLogWindowView;

            //通信開始通知イベントの登録
            this.deviceControlModel.PropertyChanged += new PropertyChangedEventHandler(NotifyHandler);

            //初期化
            sendErrorLogEnability = true;
            cancelSendErrorLogEnability = true;

            // Send leaves the window open and the model's updatingPhase unchanged; closing is left
            // to NotifyHandler once the upload reports that it has finished.
            PushSendLog = new RelayCommand(() =>
            {
                Logger.LoggerClass.LoggerPush("Send Error Log Button Pressed", false, false);
                sendErrorLogEnability = false;
                cancelSendErrorLogEnability = false;
                deviceControlModel.UploadErrorLog();
            });

            PushCancelSendLog = new RelayCommand(() =>
            {
                Logger.LoggerClass.LoggerPush("Cancel Sending Error Log Button Pressed", false, false);
                sendErrorLogEnability = false;
                cancelSendErrorLogEnability = false;
                // Cancel sets Standby directly because no upload will report back on this path;
                // the handler is detached before Close so later model changes do not reach a
                // closed window.
                this.deviceControlModel.updatingPhase = Models.DeviceControlModel.UpdatingPhase.Standby;
                this.deviceControlModel.PropertyChanged -= new PropertyChangedEventHandler(NotifyHandler);
                this.sendLogWindowView.Close();
            });
        }

        //エラーログ送信終了通知
        private void NotifyHandler(object sender, PropertyChangedEventArgs e)
        {
            // Only the end of the upload closes the window; every other model change is ignored.
            switch (e.PropertyName)
            {
                case "FinishedSendingErrorLog":
                    // Detached first, so no further model changes arrive while the window closes.
                    deviceControlModel.PropertyChanged -= new PropertyChangedEventHandler(NotifyHandler);
                    sendLogWindowView.Close();
                    break;
                default:
                    break;
            }
        }
    }
}
