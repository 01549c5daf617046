/*
 * Window that hosts SendLogConfirmationView. It binds its own SendLogConfirmationWindowViewModel
 * and then creates the content view, passing itself so the content can set this window's title.
 */
using Logger;
using SB_Setting_Tool.Models;
using SB_Setting_Tool.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SB_Setting_Tool.Views
{
    /// <summary>
    /// SendLogConfirmationWindowView.xaml の相互作用ロジック
    /// </summary>
    public partial class SendLogConfirmationWindowView : Window
    {
        /// <summary>
        /// SendLogConfirmationWindowの初期化
        /// </summary>
        public SendLogConfirmationWindowView(DeviceControlModel deviceControlModel)
        {
            InitializeComponent();

            DataContext = new SendLogConfirmationWindowViewModel();

            // SendLogConfirmationWindowControl exists only after InitializeComponent, so the
            // content can be placed only after that call.
            SendLogConfirmationWindowControl.Content = new SendLogConfirmationView(deviceControlModel, this);
        }

        //　Windowを移動
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Lets the window be dragged from any spot that passes the left click through.
            this.DragMove();
        }

        //　閉じるボタンが押された時の処理
        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
        }
    }
}
