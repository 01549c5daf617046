/*
 * Closes the config window whenever the shared device model reports a ConnectedModel change, and
 * holds that model for the window's bindings. The subscription is made in the constructor and
 * removed by the window's Closed event, so each window instance adds exactly one handler.
 */
using System.Security;
using System.ComponentModel;

namespace SB_Setting_Tool.ViewModels
{
    class SetConfigWindowViewModel : INotifyPropertyChanged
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
        private Views.SetConfigWindow setConfigWindow;

        public SetConfigWindowViewModel(Models.DeviceControlModel value, Views.SetConfigWindow viewValue)
        {
            deviceControlModel = value;
            setConfigWindow = viewValue;
            // Any change of connection, including a disconnect, therefore ends this window. The
            // handler is detached when the window closes, however it closes.
            deviceControlModel.PropertyChanged += new PropertyChangedEventHandler(NotifyHandler);
            setConfigWindow.Closed += (sender, e) => deviceControlModel.PropertyChanged -= NotifyHandler;
        }

        /// <summary>
        /// Only the property name is matched and the new connection value is not read, so
        /// reconnecting the same kind of device still closes the window.
        /// </summary>
        private void NotifyHandler(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "ConnectedModel":
                    setConfigWindow.Close();
                    break;
                default:
                    break;
            }
        }
    }
}
