/*
 * Keeps the tab view's localized resource dictionary in step with the model's language setting.
 * The constructor caches the view and its config tab and content controls, then subscribes to the
 * model's PropertyChanged. Each change named "ToolLanguage" clears the view's merged dictionaries,
 * points the view's dictionary at the Japanese or English tab resource file, and merges it back.
 * Unity sets the region manager as a property after construction.
 */
using Prism.Regions;
using SB_Setting_Tool.Models;
using SB_Setting_Tool.Views;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace SB_Setting_Tool.ViewModels
{
    internal class TabControlViewModel 
    {
        public DeviceControlModel deviceControlModel
        {
            get { return _deviceControlModel; }
            set { _deviceControlModel = value; }
        }

        private DeviceControlModel _deviceControlModel;
        private TabControlView tabControlView;
        private TabItem configTab;
        private ContentControl connectControl;
        private ContentControl configControl;

        /// <summary>
        /// Unity fills this property through the Dependency attribute, so it is not yet set while
        /// the constructor runs.
        /// </summary>
        [Unity.Dependency]
        public IRegionManager regionManager { get; set; }

        /// <summary>
        /// The view must already expose dictionary, ConfigTab, ConnectControl and ConfigControl when this runs.
        /// </summary>
        public TabControlViewModel(DeviceControlModel modelValue, TabControlView viewValue)
        {
            deviceControlModel = modelValue;
            tabControlView = viewValue;
            configTab = viewValue.ConfigTab;
            connectControl = viewValue.ConnectControl;
            configControl = viewValue.ConfigControl;

            // The model keeps a reference to this handler from here on.
            deviceControlModel.PropertyChanged += DeviceControlModel_PropertyChanged;
        }

        private void DeviceControlModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Changes to any other property are ignored.
            if(e.PropertyName == "ToolLanguage")
            {
                // Clearing removes every merged dictionary, so after the switch the view holds
                // only the chosen language dictionary.
                tabControlView.Resources.MergedDictionaries.Clear();

                switch (deviceControlModel.ToolLanguage)
                {
                    // Japanese selects the Japanese dictionary; English and every other value fall
                    // back to English.
                    case (int)DeviceControlModel.Language.Japanese:
                        tabControlView.dictionary.Source = new Uri("Resources/Lng_ja_TabResource.xaml", UriKind.Relative);
                        break;
                    case (int)DeviceControlModel.Language.English:
                        tabControlView.dictionary.Source = new Uri("Resources/Lng_en_TabResource.xaml", UriKind.Relative);
                        break;

                    default:
                        tabControlView.dictionary.Source = new Uri("Resources/Lng_en_TabResource.xaml", UriKind.Relative);
                        break;
                }
                // Adding the dictionary after its Source is set makes the view's resources come
                // from the newly chosen file.
                tabControlView.Resources.MergedDictionaries.Add(tabControlView.dictionary);
            }

        }

    }
}
