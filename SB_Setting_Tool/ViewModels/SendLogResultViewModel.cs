/*
 * Shows the outcome of an error-log upload. The result flag given by the caller picks which of two
 * messages is visible. The OK button logs the flag as 1 or 0, sets the model's updatingPhase and
 * closes the window. The class subscribes to no model events, so nothing needs detaching.
 */
using System.Security;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows;

namespace SB_Setting_Tool.ViewModels
{
    class SendLogResultViewModel : INotifyPropertyChanged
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

        public ICommand PushOK { get; }

        private Visibility _sendErrorLogSuccessVisibility;
        public Visibility sendErrorLogSuccessVisibility
        {
            get
            {
                return _sendErrorLogSuccessVisibility;
            }
            set
            {
                if (_sendErrorLogSuccessVisibility != value)
                {
                    _sendErrorLogSuccessVisibility = value;
                    NotifyPropertyChanged("sendErrorLogSuccessVisibility");
                }
            }
        }

        private Visibility _sendErrorLogFailVisibility;
        public Visibility sendErrorLogFailVisibility
        {
            get
            {
                return _sendErrorLogFailVisibility;
            }
            set
            {
                if (_sendErrorLogFailVisibility != value)
                {
                    _sendErrorLogFailVisibility = value;
                    NotifyPropertyChanged("sendErrorLogFailVisibility");
                }
            }
        }

        public SendLogResultViewModel(Models.DeviceControlModel deviceControlModel, Views.SendLogResultWindowView sendLogResultWindowView, bool result)
        {
            //表示設定
            sendErrorLogSuccessVisibility = result ? Visibility.Visible : Visibility.Hidden;
            // The two visibilities are always opposite, so exactly one message shows.
            sendErrorLogFailVisibility = result ? Visibility.Hidden : Visibility.Visible;

            PushOK = new RelayCommand(() =>
            {
                Logger.LoggerClass.LoggerPush("Sending Log Result OK Button Pressed:" + (result ? "1" : "0"), false, false);
                // A successful upload returns the model to Standby and a failed one puts it in
                // Error; for example, result false logs ":0" and sets Error.
                deviceControlModel.updatingPhase = (result) ? Models.DeviceControlModel.UpdatingPhase.Standby : Models.DeviceControlModel.UpdatingPhase.Error;
                sendLogResultWindowView.Close();
            });
        }
    }
}
