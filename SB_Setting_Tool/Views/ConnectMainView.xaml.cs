/*
 * Builds the connection screen. It picks a language resource dictionary from the model's
 * ToolLanguage and merges it into the control's resources. It then sets a ConnectMainViewModel,
 * given the model and this view, as DataContext, and fills the language combo box.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using SB_Setting_Tool.Models;
using SB_Setting_Tool.ViewModels;

namespace SB_Setting_Tool.Views
{
    /// <summary>
    /// ConnectMainView.xaml の相互作用ロジック
    /// </summary>
    public partial class ConnectMainView : UserControl
    {
        public ResourceDictionary dictionary;

        public ConnectMainView(Dependency value)
        {
            InitializeComponent();
            dictionary = new ResourceDictionary();

            // Japanese loads Japanese. English and any other value fall back to English.
            switch (value.deviceControlModel.ToolLanguage) {
                case (int)DeviceControlModel.Language.Japanese:
                    dictionary.Source = new Uri("Resources/Lng_ja_ConnectMainResource.xaml", UriKind.Relative);
                    break;
                case (int)DeviceControlModel.Language.English:
                default:
                    dictionary.Source = new Uri("Resources/Lng_en_ConnectMainResource.xaml", UriKind.Relative);
                    break;
            }
            // Merged after InitializeComponent, so only references resolved later, such as dynamic
            // resource lookups, see these entries.
            Resources.MergedDictionaries.Add(dictionary);

            DataContext = new ConnectMainViewModel(value.deviceControlModel,this);

            combo.Items.Add("日本語");
            combo.Items.Add("英語");
        }
    }
}
