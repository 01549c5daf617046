/*
 * Builds the update-confirmation panel. It logs the default device name and the version to
 * install, and stores the device model and host window. It then loads a Japanese or English
 * resource dictionary based on the model's tool language and retitles the host window to match.
 * Finally it binds a view model built from the same model and window.
 */
using SB_Setting_Tool.Models;
using SB_Setting_Tool.ViewModels;
using System;
using System.Windows.Controls;

namespace SB_Setting_Tool.Views
{
    /// <summary>
    /// ConfirmationView.xaml の相互作用ロジック
    /// </summary>
    public partial class ConfirmationView : UserControl
    {
        DeviceControlModel deviceControlModel;
        ConfirmationWindowView confirmationWindowView;

        // リソースディレクトリのインスタンス
        public System.Windows.ResourceDictionary dictionary;
        public ConfirmationView(DeviceControlModel deviceControlModel, ConfirmationWindowView confirmationWindowView)
        {
            // The log line reads GetDefaultDeviceName and InstallVersion first, so the model must
            // already hold those values when this view is created.
            Logger.LoggerClass.LoggerPush("Confirm Window Open:" + deviceControlModel.GetDefaultDeviceName() + "," + deviceControlModel.InstallVersion, false, false);
            this.deviceControlModel = deviceControlModel;
            this.confirmationWindowView = confirmationWindowView;
            InitializeComponent();
            dictionary = new System.Windows.ResourceDictionary();
            // Any language other than Japanese and English falls back to English.
            switch (deviceControlModel.ToolLanguage)
            {
                // 日本語
                case (int)DeviceControlModel.Language.Japanese:
                    dictionary.Source = new Uri("Resources/Lng_ja_ConfirmationResource.xaml", UriKind.Relative);
                    this.confirmationWindowView.Title = "アップデート確認";
                    break;

                // 英語
                case (int)DeviceControlModel.Language.English:
                    dictionary.Source = new Uri("Resources/Lng_en_ConfirmationResource.xaml", UriKind.Relative);
                    this.confirmationWindowView.Title = "Update Confirmation";
                    break;

                default:
                    // 初期値は英語にする
                    dictionary.Source = new Uri("Resources/Lng_en_ConfirmationResource.xaml", UriKind.Relative);
                    this.confirmationWindowView.Title = "Update Confirmation";
                    break;
            }
            this.Resources.MergedDictionaries.Add(dictionary);
            // Unlike the version-selection panel, the view model here is attached only after the
            // language dictionary has been merged.
            this.DataContext = new ConfirmationViewModel(deviceControlModel, confirmationWindowView);
        }
    }
}
