/*
 * Shows the result of a settings write or reset inside the settings window. Two flags pick one of
 * four title-and-message pairs, and the OK button closes the window that was passed in.
 */
using SB_Setting_Tool.Models;
using System.Windows;
using System.Windows.Controls;

namespace SB_Setting_Tool.Views
{
    /// <summary>
    /// ConfigCompleteView.xaml の相互作用ロジック
    /// </summary>
    public partial class ConfigCompleteView : UserControl
    {
        /// <summary>
        /// Kept so the OK handler closes the same window whose title the constructor set.
        /// </summary>
        public SetConfigWindow window;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ConfigCompleteView(DeviceControlModel value, SetConfigWindow windowvalue, bool IsPushedResetButton, bool ConfigSuccess)
        {
            Logger.LoggerClass.LoggerPush("Config Complete Window Open", false, false);
            InitializeComponent();
            window = windowvalue;
            // 日本語
            if (value.ToolLanguage == (int)DeviceControlModel.Language.Japanese)
            {
                // 初期化
                if (IsPushedResetButton == true)
                {
                    if (ConfigSuccess == true)
                    {
                        windowvalue.Title = "初期化実行";
                        CompleteTextBlock.Text = "設定が初期化されました";
                    }
                    else
                    {
                        windowvalue.Title = "初期化実行";
                        CompleteTextBlock.Text = "設定初期化が中断されました";
                    }
                }
                // 設定書き込み
                else
                {
                    if (ConfigSuccess == true)
                    {
                        windowvalue.Title = "設定変更";
                        CompleteTextBlock.Text = "設定が変更されました";
                    }
                    else
                    {
                        windowvalue.Title = "設定変更";
                        CompleteTextBlock.Text = "設定変更に失敗しました";
                    }
                }
            }
        }
        // OKボタン押下
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            window.Close();
        }
    }

}
