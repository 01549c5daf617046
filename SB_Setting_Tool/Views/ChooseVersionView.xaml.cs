/*
 * Builds the version-selection panel that sits inside a confirmation window. It logs the opening
 * and keeps the shared device model and host window. It then binds a view model that receives the
 * model, the window and this control. Last, it picks a language resource file and a window title
 * from the model's tool language. Because the host window's title is changed here, whichever panel
 * is built last decides the title that window shows.
 */
using SB_Setting_Tool.Models;
using SB_Setting_Tool.ViewModels;
using System;
using System.Windows.Controls;

namespace SB_Setting_Tool.Views
{
    /// <summary>
    /// ChooseVersionView.xaml の相互作用ロジック
    /// </summary>
    public partial class ChooseVersionView : UserControl
    {
        DeviceControlModel deviceControlModel;
        ConfirmationWindowView confirmationWindowView;

        // データ格納先のフォルダ名
        string dfufolder = "dfu";

        // リソースディレクトリのインスタンス
        public System.Windows.ResourceDictionary dictionary;
        public ChooseVersionView(DeviceControlModel deviceControlModel, ConfirmationWindowView confirmationWindowView)
        {
            Logger.LoggerClass.LoggerPush("Choose Version Window Open", false, false);
            this.deviceControlModel = deviceControlModel;
            this.confirmationWindowView = confirmationWindowView;
            InitializeComponent();
            this.DataContext = new ChooseVersionViewModel(deviceControlModel, confirmationWindowView, this);
            dictionary = new System.Windows.ResourceDictionary();
            // Any language other than Japanese and English falls back to English.
            switch (deviceControlModel.ToolLanguage)
            {
                // 日本語
                case (int)DeviceControlModel.Language.Japanese:
                    dictionary.Source = new Uri("Resources/Lng_ja_ChooseVersionResource.xaml", UriKind.Relative);
                    this.confirmationWindowView.Title = "バージョン選択";
                    break;

                // 英語
                case (int)DeviceControlModel.Language.English:
                    dictionary.Source = new Uri("Resources/Lng_en_ChooseVersionResource.xaml", UriKind.Relative);
                    this.confirmationWindowView.Title = "Update Version Select";
                    break;

                default:
                    // 初期値は英語にする
                    dictionary.Source = new Uri("Resources/Lng_en_ChooseVersionResource.xaml", UriKind.Relative);
                    this.confirmationWindowView.Title = "Update Version Select";
                    break;
            }
            // Keys in the chosen dictionary become visible to this control's resource lookups only
            // after the dictionary is merged here. Its Source has to be set first, because
            // assigning Source is what loads the file.
            this.Resources.MergedDictionaries.Add(dictionary);
        }
    }
}
