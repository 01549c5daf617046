/*
 * Content view for SendLogConfirmationWindowView. It sets the host window's title, merges the
 * string resource file for ToolLanguage and then binds a SendLogConfirmationViewModel that is
 * given both the model and the host window.
 */
using Logger;
using SB_Setting_Tool.Models;
using SB_Setting_Tool.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;

namespace SB_Setting_Tool.Views
{
    public partial class SendLogConfirmationView : UserControl
    {
        public ResourceDictionary dictionary;

        /// <summary>
        /// SendLogConfirmationの表示
        /// </summary>
        /// <param name="deviceControlModel"></param>
        /// <param name="sendLogWindowView"></param>
        public SendLogConfirmationView(DeviceControlModel deviceControlModel, SendLogConfirmationWindowView sendLogWindowView)
        {
            InitializeComponent();

            // テキスト読込
            dictionary = new ResourceDictionary();
            // Only Japanese selects Japanese text; English and every unknown value fall back to English.
            switch (deviceControlModel.ToolLanguage)
            {
                case (int)DeviceControlModel.Language.Japanese:
                    sendLogWindowView.Title = "ログ送信選択";
                    dictionary.Source = new Uri("Resources/Lng_ja_SendLogConfirmationResource.xaml", UriKind.Relative);
                    break;
                case (int)DeviceControlModel.Language.English:
                default:
                    // Both branches set the same title; only the resource file changes.
                    sendLogWindowView.Title = "ログ送信選択";
                    dictionary.Source = new Uri("Resources/Lng_en_SendLogConfirmationResource.xaml", UriKind.Relative);
                    break;
            }
            // The dictionary is merged after InitializeComponent, so only later-resolved lookups
            // such as DynamicResource see these strings.
            this.Resources.MergedDictionaries.Add(dictionary);

            // The host window goes to the view model as well.
            DataContext = new SendLogConfirmationViewModel(deviceControlModel, sendLogWindowView);
        }
    }
}
