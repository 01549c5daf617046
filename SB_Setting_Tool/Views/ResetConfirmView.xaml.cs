/*
 * Fills a SetConfigWindow with the reset confirmation content. It logs the opening, binds a
 * ResetConfirmViewModel that receives both the model and the host window, sets the window title
 * and merges a string resource file chosen by ToolLanguage.
 */
using Logger;
using SB_Setting_Tool.Models;
using SB_Setting_Tool.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;

namespace SB_Setting_Tool.Views
{
    public partial class ResetConfirmView : UserControl
    {
        public ResourceDictionary dictionary;

        #region Constructor

        public ResetConfirmView(DeviceControlModel value, SetConfigWindow window)
        {
            LoggerClass.LoggerPush("Reset Confirm Window Open", false, false);
            
            InitializeComponent();
            
            // The view model gets the host window as well as the model.
            DataContext = new ResetConfirmViewModel(value, window);
            dictionary = new ResourceDictionary();

            // Only Japanese picks the Japanese resource file; any other language value, English
            // included, falls to the English file.
            switch (value.ToolLanguage)
            {
                case (int)DeviceControlModel.Language.Japanese:
                    window.Title = "初期化";
                    dictionary.Source = new Uri("Resources/Lng_ja_ResetConfirmResource.xaml", UriKind.Relative);
                    break;
                case (int)DeviceControlModel.Language.English:
                default:
                    // Both branches set the same title; only the resource file differs.
                    window.Title = "初期化";
                    dictionary.Source = new Uri("Resources/Lng_en_ResetConfirmResource.xaml", UriKind.Relative);
                    break;
            }

            // The dictionary is merged after InitializeComponent, so only lookups that resolve
            // later, such as DynamicResource, can use these strings.
            this.Resources.MergedDictionaries.Add(dictionary);
        }

        #endregion Constructor

    }
}
