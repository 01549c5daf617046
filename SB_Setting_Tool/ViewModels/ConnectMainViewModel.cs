using SB_Setting_Tool.Models;
using SB_Setting_Tool.Views;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace SB_Setting_Tool.ViewModels
{
    /// <summary>
    /// The Connect tab: starts an update to the newest or to a chosen version, and after an update error offers
    /// to send the error log and shows the result.
    /// </summary>
    class ConnectMainViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string info)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(info));
        }

        private DeviceControlModel deviceControlModel;
        private ConnectMainView connectMainView;

        private bool _updateEnability;
        public bool updateEnability
        {
            get { return _updateEnability; }
            set { _updateEnability = value; NotifyPropertyChanged("updateEnability"); }
        }

        public ICommand PushUpdateNewest { get; }
        public ICommand PushChooseVersion { get; }

        public ConnectMainViewModel(DeviceControlModel deviceControlModel, ConnectMainView connectMainView)
        {
            this.deviceControlModel = deviceControlModel;
            this.connectMainView = connectMainView;
            setUpdateEnability();
            deviceControlModel.PropertyChanged += NotifyHandler;

            PushUpdateNewest = new RelayCommand(() =>
            {
                Logger.LoggerClass.LoggerPush("Update Newest Button Pressed", false, false);
                deviceControlModel.InstallVersion = deviceControlModel.DeviceVersionNew;
                deviceControlModel.updatingPhase = DeviceControlModel.UpdatingPhase.DfuTransition;
                showConfirmationWindow(true);
            });
            PushChooseVersion = new RelayCommand(() =>
            {
                Logger.LoggerClass.LoggerPush("Choose Version Button Pressed", false, false);
                deviceControlModel.updatingPhase = DeviceControlModel.UpdatingPhase.ChooseVersion;
                showConfirmationWindow(false);
            });
        }

        private void showConfirmationWindow(bool newest)
        {
            // Index 1 of the combo is English; anything else installs the Japanese package.
            deviceControlModel.InstallLanguage = connectMainView.combo.SelectedIndex == 1 ? "en" : "ja";
            var window = new ConfirmationWindowView(deviceControlModel, newest) { Owner = Application.Current.MainWindow };
            window.ShowDialog();
        }

        /// <summary>
        /// Enabled for a usable unit in Standby with no download and a release package to list; while a search
        /// runs the value is kept.
        /// </summary>
        private void setUpdateEnability()
        {
            if (deviceControlModel.IsSearching)
            {
                return;
            }
            updateEnability = deviceControlModel.connectedModel != DeviceControlModel.ConnectedModel.NotConnected
                && deviceControlModel.updatingPhase == DeviceControlModel.UpdatingPhase.Standby
                && !deviceControlModel.IsUpgrading && !deviceControlModel.OnDownloading
                && deviceControlModel.DeviceVersionNew.Length > 0;
        }

        /// <summary>
        /// Opens the window once the window that raised the change has closed, so the dialogs follow each other.
        /// </summary>
        private void showLater(Func<Window> window)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                Window shown = window();
                shown.Owner = Application.Current.MainWindow;
                shown.ShowDialog();
            }));
        }

        private void NotifyHandler(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "ConnectedModel":
                case "IsSearching":
                case "OnDownloading":
                case "IsUpgrading":
                case "DeviceVersionNew":
                    setUpdateEnability();
                    break;
                case "updatingPhase":
                    setUpdateEnability();
                    if (deviceControlModel.updatingPhase == DeviceControlModel.UpdatingPhase.Error)
                    {
                        showLater(() => new SendLogConfirmationWindowView(deviceControlModel));
                    }
                    break;
                case "ToolLanguage":
                    // The same swap as the tab's dictionary in TabControlViewModel.
                    connectMainView.Resources.MergedDictionaries.Clear();
                    connectMainView.dictionary.Source = new Uri(deviceControlModel.ToolLanguage == (int)DeviceControlModel.Language.Japanese
                        ? "Resources/Lng_ja_ConnectMainResource.xaml" : "Resources/Lng_en_ConnectMainResource.xaml", UriKind.Relative);
                    connectMainView.Resources.MergedDictionaries.Add(connectMainView.dictionary);
                    break;
                case "FinishedSendingErrorLog":
                    showLater(() => new SendLogResultWindowView(deviceControlModel, deviceControlModel.Result_UploadErrorLog));
                    break;
            }
        }
    }
}
