/*
 * Holds the shared DeviceControlModel passed in at construction and exposes it as a property the
 * confirmation window can bind to. The class keeps no other state and subscribes to no model
 * events, so nothing needs detaching when the window closes.
 */
using System.ComponentModel;

namespace SB_Setting_Tool.ViewModels
{
    class ConfirmationWindowViewModel : INotifyPropertyChanged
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

        public ConfirmationWindowViewModel(Models.DeviceControlModel value)
        {
            deviceControlModel = value;
        }
    }
}
