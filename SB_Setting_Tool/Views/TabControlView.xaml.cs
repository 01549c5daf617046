/*
 * Hosts the four main tabs (Connect, Config, ReleaseNote, Help), each filled with its own content
 * view sharing the DeviceControlModel taken from Dependency. The constructor loads a language
 * resource dictionary chosen by ToolLanguage. On each selection change, the previously selected
 * header (tracked in selectedTabIndex) is drawn grey and the newly selected one black.
 * RowCollapseConverter turns a bool into a grid row height, zero when true and Length otherwise.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Logger;
using Unity;
using Unity.Lifetime;
using SB_Setting_Tool.Models;
using SB_Setting_Tool.ViewModels;

namespace SB_Setting_Tool.Views
{
    // タブメニューが選択されているか否か
    public class RowCollapseConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Unboxes value as bool, so a non-bool throws InvalidCastException and null throws
        /// NullReferenceException.
        /// </summary>
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if ((bool)value)
                return new System.Windows.GridLength(0);
            else
                return Length;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return new System.NotImplementedException();
        }

        /// <summary>
        /// The row height returned for false; zero height is returned for true.
        /// </summary>
        public System.Windows.GridLength Length { get; set; }
    }

    public partial class TabControlView : UserControl
    {
        // 各タブ用のデバイスコントローラー初期化
        private Dependency dependency;
        private DeviceControlModel _deviceControlModel;
        public DeviceControlModel deviceControlModel
        {
            get { return _deviceControlModel; }
            set { _deviceControlModel = value; }
        }

        // 言語辞書の初期化
        public ResourceDictionary dictionary;

        // 選択中のタブインデックス
        private int selectedTabIndex;

        private UnityContainer container = new UnityContainer();

        //コンストラクタ
        public TabControlView(Dependency value)
        {
            this.dependency = value;
            this.deviceControlModel = value.deviceControlModel;
            // Must name the tab that starts out drawn black (the Connect tab in the XAML), because the first
            // SelectionChanged greys whichever tab this index names.
            this.selectedTabIndex = 0;
            // The named XAML elements used below, such as ConnectText, are only set once
            // InitializeComponent has run.
            InitializeComponent();

            // タブテキストを黒に設定
            this.ConnectText.Foreground = new SolidColorBrush(Color.FromArgb(0xFF, 0x00, 0x00, 0x00));
            // Grey 0x72 is the same colour SelectionChanged gives a deselected header.
            this.ConfigText.Foreground = new SolidColorBrush(Color.FromArgb(0xFF, 0x72, 0x72, 0x72));
            this.HelpText.Foreground = new SolidColorBrush(Color.FromArgb(0xFF, 0x72, 0x72, 0x72));
            this.ReleaseNoteText.Foreground = new SolidColorBrush(Color.FromArgb(0xFF, 0x72, 0x72, 0x72));

            // 言語辞書の読込
            this.dictionary = new ResourceDictionary();
            // Any language value other than Japanese falls back to the English dictionary.
            switch (value.deviceControlModel.ToolLanguage)
            {
                case (int)DeviceControlModel.Language.Japanese:
                    this.dictionary.Source = new System.Uri("Resources/Lng_ja_TabResource.xaml", UriKind.Relative);
                    break;
                case (int)DeviceControlModel.Language.English:
                    this.dictionary.Source = new System.Uri("Resources/Lng_en_TabResource.xaml", UriKind.Relative);
                    break;
                default:
                    this.dictionary.Source = new System.Uri("Resources/Lng_en_TabResource.xaml", UriKind.Relative);
                    break;
            }
            // Merged before the child views are created on the lines below.
            this.Resources.MergedDictionaries.Add(this.dictionary);

            TabControlViewModel tabControlViewModel = new TabControlViewModel(this.deviceControlModel, this);

            container.RegisterType<DeviceControlModel>(new ContainerControlledLifetimeManager());

            // The Connect view receives the whole Dependency, and the others only the model; all
            // four share the same DeviceControlModel instance.
            this.ConnectControl.Content = new ConnectMainView(this.dependency);
            this.ConfigControl.Content = new ConfigMainView(this.deviceControlModel);
            this.ReleaseNoteControl.Content = new ReleaseNoteView(this.deviceControlModel);
            this.HelpControl.Content = new HelpView(this.deviceControlModel);
        }

        // ユーザーコントロールが選択されたら呼ばれるイベント
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // 選択中のタブ
            switch (this.selectedTabIndex)
            {
                // Indices are taken as 0 Connect, 1 Config, 2 ReleaseNote, 3 Help, which must
                // match the tab order in the XAML.
                case 0:
                    this.ConnectImage.Source = new BitmapImage(new Uri(@"../images/icon_connection_gray.gif", UriKind.Relative));
                    this.ConnectText.Foreground = new SolidColorBrush(Color.FromArgb(0xFF, 0x72, 0x72, 0x72));
                    break;
                case 1:
                    this.ConfigImage.Source = new BitmapImage(new Uri(@"../images/icon_config_gray.gif", UriKind.Relative));
                    this.ConfigText.Foreground = new SolidColorBrush(Color.FromArgb(0xFF, 0x72, 0x72, 0x72));
                    break;
                case 2:
                    this.ReleaseNoteImage.Source = new BitmapImage(new Uri(@"../images/icon_release_gray.gif", UriKind.Relative));
                    this.ReleaseNoteText.Foreground = new SolidColorBrush(Color.FromArgb(0xFF, 0x72, 0x72, 0x72));
                    break;
                case 3:
                    this.HelpImage.Source = new BitmapImage(new Uri(@"../images/icon_help_gray.gif", UriKind.Relative));
                    this.HelpText.Foreground = new SolidColorBrush(Color.FromArgb(0xFF, 0x72, 0x72, 0x72));
                    break;
            }

            //選択されたタブを黒に
            switch (((TabControl)sender).SelectedIndex)
            {
                // Example: moving from Config (1) to Help (3) greys Config, blackens Help, stores
                // 3 and logs "Tab No.4 Selected". A SelectedIndex of -1 matches no case, leaving
                // every header grey and storing -1, so the next change greys nothing.
                case 0:
                    this.ConnectImage.Source = new BitmapImage(new Uri(@"../images/icon_connection_black.gif", UriKind.Relative));
                    this.ConnectText.Foreground = new SolidColorBrush(Color.FromArgb(0xFF, 0x00, 0x00, 0x00));
                    break;
                case 1:
                    this.ConfigImage.Source = new BitmapImage(new Uri(@"../images/icon_config_black.gif", UriKind.Relative));
                    this.ConfigText.Foreground = new SolidColorBrush(Color.FromArgb(0xFF, 0x00, 0x00, 0x00));
                    break;
                case 2:
                    this.ReleaseNoteImage.Source = new BitmapImage(new Uri(@"../images/icon_release_black.gif", UriKind.Relative));
                    this.ReleaseNoteText.Foreground = new SolidColorBrush(Color.FromArgb(0xFF, 0x00, 0x00, 0x00));
                    break;
                case 3:
                    this.HelpImage.Source = new BitmapImage(new Uri(@"../images/icon_help_black.gif", UriKind.Relative));
                    this.HelpText.Foreground = new SolidColorBrush(Color.FromArgb(0xFF, 0x00, 0x00, 0x00));
                    break;
            }

            // 選択されているタブインデックスを更新
            this.selectedTabIndex = ((TabControl)sender).SelectedIndex;

            // ログ出力
            LoggerClass.LoggerPush("Tab No." + (this.selectedTabIndex + 1).ToString() + " Selected", false, false);
        }
    }
}
