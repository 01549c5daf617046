/*
 * Drives the version-selection step of the firmware update in a confirmation window. The
 * constructor subscribes to the shared DeviceControlModel's PropertyChanged and defines the OK and
 * Cancel commands. It then fills the view's combo box with version names taken from firmware zip
 * files in the model's local dfu folder. OK moves the phase from ChooseVersion to DfuTransition,
 * stores the chosen version on the model and swaps the window content to ConfirmationView. Cancel,
 * or a disconnect while choosing, returns the phase to Standby and closes the window. Each of
 * these exits detaches NotifyHandler first, and chooseVersionEnability follows the phase and
 * IsSearching.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Input;
using Logger;
using SB_Setting_Tool.Models;
using SB_Setting_Tool.Views;

namespace SB_Setting_Tool.ViewModels
{
    class ChooseVersionViewModel : INotifyPropertyChanged
    {
        //プロパティチェンジイベントハンドラ
        public event PropertyChangedEventHandler PropertyChanged;

        //バリュープロパティ変更通知用
        private void NotifyPropertyChanged(string info)
        {
            // With no binding subscribed, PropertyChanged is null and the notification is skipped.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        //バインドプロパティ
        private DeviceControlModel _deviceControlModel;
        /// <summary>
        /// Raises no change notification; it is assigned once, in the constructor.
        /// </summary>
        public DeviceControlModel deviceControlModel
        {
            get { return _deviceControlModel; }
            set { _deviceControlModel = value; }
        }
        private string _installVersion;
        public string installVersion
        {
            get { return _installVersion; }
            set
            {
                _installVersion = value;
                // Notifies on every set, even when the new value equals the old one.
                NotifyPropertyChanged("installVersion");
            }
        }
        private bool _chooseVersionEnability;
        public bool chooseVersionEnability
        {
            get { return _chooseVersionEnability; }
            set
            {
                _chooseVersionEnability = value;
                NotifyPropertyChanged("chooseVersionEnability");
            }
        }

        //コマンドプロパティ
        public ICommand PushOK { get; }
        public ICommand PushCancel { get; }

        private ConfirmationWindowView confirmationWindowView;
        private ChooseVersionView chooseVersionView;
        private string dfufolder = "dfu";

        //コンストラクタ
        public ChooseVersionViewModel(DeviceControlModel deviceControlModel, ConfirmationWindowView confirmationWindowView, ChooseVersionView chooseVersionView)
        {
            this.deviceControlModel = deviceControlModel;
            this.confirmationWindowView = confirmationWindowView;
            this.chooseVersionView = chooseVersionView;

            // Computes the initial enable state before subscribing, so the binding starts with a
            // correct value.
            setChooseVersionEnability();
            // Every path that leaves this screen (OK, Cancel, disconnect) removes this
            // subscription again.
            deviceControlModel.PropertyChanged += NotifyHandler;

            //OKボタンが押されたらアップデート開始
            PushOK = new RelayCommand(() =>
            {
                // ログ出力
                LoggerClass.LoggerPush("Update Version " + chooseVersionView.combo.SelectedValue?.ToString() + " Selected", false, false);
                // With nothing selected, or outside ChooseVersion, the press does nothing more.
                if (this.deviceControlModel.updatingPhase == DeviceControlModel.UpdatingPhase.ChooseVersion && chooseVersionView.combo.SelectedValue != null)
                {
                    // The phase and InstallVersion are set before ConfirmationView is built,
                    // because ConfirmationViewModel's constructor reads the phase to choose its
                    // text and buttons; DfuTransition gives the "preparing" text with both buttons
                    // disabled.
                    this.deviceControlModel.updatingPhase = DeviceControlModel.UpdatingPhase.DfuTransition;
                    this.deviceControlModel.InstallVersion = chooseVersionView.combo.SelectedValue.ToString();
                    // Detached before the content swap, so this view model stops reacting once the
                    // confirmation view takes over the same window.
                    this.deviceControlModel.PropertyChanged -= NotifyHandler;
                    // The window stays open; only its content is replaced.
                    this.confirmationWindowView.ConfirmationWindowControl.Content = new ConfirmationView(deviceControlModel, confirmationWindowView);
                }
            });
            //キャンセルボタンが押されたら画面を閉じる
            PushCancel = new RelayCommand(() =>
            {
                // ログ出力
                LoggerClass.LoggerPush("Update Version Select Canceled", false, false);
                if (this.deviceControlModel.updatingPhase == DeviceControlModel.UpdatingPhase.ChooseVersion)
                {
                    // Cancel only acts in ChooseVersion; in any other phase the press is logged
                    // and nothing else happens.
                    this.deviceControlModel.updatingPhase = DeviceControlModel.UpdatingPhase.Standby;
                    this.deviceControlModel.PropertyChanged -= NotifyHandler;
                    this.confirmationWindowView.Close();
                }
            });

            //InstallVersionコンボボックスをセット
            string modelName = deviceControlModel.GetModelName();
            // LocalRoot is joined without adding a separator, so it must already end with one. If
            // the folder is missing, the combo stays empty and OK does nothing, because
            // SelectedValue is null.
            string ModelFirmwarePath = DeviceControlModel.LocalRoot + @"dfu\" + modelName + @"\";
            if (Directory.Exists(ModelFirmwarePath))
            {
                IEnumerable<string> files = deviceControlModel.EnumerateFiles(ModelFirmwarePath);
                // The arrays grow by one element per matching file, with the counters holding
                // their current lengths.
                string[] avVersions = new string[] { };
                string[] testVersions = new string[] { };
                int avLength = 0;
                int testLength = 0;

                // Fixed to "ja" regardless of ToolLanguage, so only names containing "ja.zip" are
                // listed.
                string lang = "ja";

                foreach (string file in files)
                {
                    // Names containing ".tmp" are skipped even if they also contain the zip
                    // suffix.
                    if (file.IndexOf(".tmp") == -1 && file.IndexOf(lang + ".zip") != -1)
                    {
                        char patt;
                        // A name without "_V" counts as a test build and is cut from its last 'T';
                        // otherwise it is a release cut from its last 'V'.
                        if (file.IndexOf(@"_V") == -1)
                        {
                            patt = 'T';
                            Array.Resize(ref testVersions, ++testLength);
                            testVersions[testLength - 1] = file.Substring(file.LastIndexOf(patt), file.LastIndexOf('_') - file.LastIndexOf(patt));
                        }
                        else
                        {
                            patt = 'V';
                            Array.Resize(ref avVersions, ++avLength);
                            // Example: "fw_V1.2.3_ja.zip" gives start at 'V' and end at the last
                            // '_', so "V1.2.3" is stored.
                            avVersions[avLength - 1] = file.Substring(file.LastIndexOf(patt), file.LastIndexOf('_') - file.LastIndexOf(patt));
                        }
                    }
                }
                // Release versions go into the combo first, then test versions, and each group is
                // ordered by SortVersionArray.
                deviceControlModel.SortVersionArray(ref avVersions);
                foreach (string avVersion in avVersions)
                {
                    this.chooseVersionView.combo.Items.Add(avVersion);
                }
                deviceControlModel.SortVersionArray(ref testVersions);
                foreach (string testVersion in testVersions)
                {
                    this.chooseVersionView.combo.Items.Add(testVersion);
                }
                // Preselects the last release entry. With no release versions the index is -1, so
                // nothing is selected and OK does nothing.
                this.chooseVersionView.combo.SelectedIndex = avVersions.Length - 1;
            }
        }


        //バリューチェンジHandler
        void NotifyHandler(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // The case strings must match the exact property names the model raises, including
                // their capitalisation.
                case "ConnectedModel":
                    // A disconnect (model NotConnected) while choosing resets to Standby, detaches
                    // and closes. Other model changes are ignored.
                    if (this.deviceControlModel.updatingPhase == DeviceControlModel.UpdatingPhase.ChooseVersion && this.deviceControlModel.connectedModel == DeviceControlModel.ConnectedModel.NotConnected)
                    {
                        this.deviceControlModel.updatingPhase = DeviceControlModel.UpdatingPhase.Standby;
                        deviceControlModel.PropertyChanged -= NotifyHandler;
                        confirmationWindowView.Close();
                    }
                    break;
                // A change to either property recomputes whether the controls are enabled.
                case "updatingPhase":
                case "IsSearching":
                    setChooseVersionEnability();
                    break;
            }
        }

        /// <summary>
        /// Enabled only in Standby or ChooseVersion while not searching.
        /// </summary>
        private void setChooseVersionEnability()
        {
            // Example: in Standby with IsSearching true, the result is false; in DfuTransition it
            // is false whatever IsSearching is.
            switch (deviceControlModel.updatingPhase)
            {
                case DeviceControlModel.UpdatingPhase.Standby:
                case DeviceControlModel.UpdatingPhase.ChooseVersion:
                    chooseVersionEnability = !deviceControlModel.IsSearching;
                    break;
                default:
                    chooseVersionEnability = false;
                    break;
            }
        }
    }
}
