/*
 * Content view for SendLogResultWindowView that shows a send-log outcome. The window title comes
 * from result alone. The string file comes from ToolLanguage, and result is also passed to the
 * SendLogResultViewModel.
 */
using Logger;
using SB_Setting_Tool.Models;
using SB_Setting_Tool.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;

namespace SB_Setting_Tool.Views
{
    public partial class SendLogResultView : UserControl
    {
        public ResourceDictionary dictionary;

        /// <summary>
        /// SendLogResulの表示
        /// </summary>
        /// <param name="deviceControlModel"></param>
        /// <param name="sendLogResultWindowView"></param>
        /// <param name="result">送信結果 true:成功、false:失敗</param>
        public SendLogResultView(DeviceControlModel deviceControlModel, SendLogResultWindowView sendLogResultWindowView, bool result)
        {
            InitializeComponent();

            // テキスト読込
            dictionary = new ResourceDictionary();
            // Here English is the only value with its own case; Japanese and every unknown value
            // fall to the Japanese file, which is the reverse of the confirmation view.
            switch (deviceControlModel.ToolLanguage)
            {
                case (int)DeviceControlModel.Language.English:
                    // For example, result false sets the title "送信失敗" in either language branch.
                    sendLogResultWindowView.Title = result ? "送信成功" : "送信失敗";
                    dictionary.Source = new Uri("Resources/Lng_en_SendLogResultResource.xaml", UriKind.Relative);
                    break;
                case (int)DeviceControlModel.Language.Japanese:
                default:
                    sendLogResultWindowView.Title = result ? "送信成功" : "送信失敗";
                    dictionary.Source = new Uri("Resources/Lng_ja_SendLogResultResource.xaml", UriKind.Relative);
                    break;
            }
            // The dictionary is merged after InitializeComponent, so only later-resolved lookups
            // can use it.
            this.Resources.MergedDictionaries.Add(dictionary);

            DataContext = new SendLogResultViewModel(deviceControlModel, sendLogResultWindowView, result);
        }
    }
}
