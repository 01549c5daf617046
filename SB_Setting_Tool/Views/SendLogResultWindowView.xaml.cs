/*
 * Window that hosts SendLogResultView. It binds its own SendLogResultWindowViewModel and hands
 * itself and the send result to the content view, which sets this window's title.
 */
using Logger;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SB_Setting_Tool.Models;
using SB_Setting_Tool.ViewModels;

namespace SB_Setting_Tool.Views
{
    public partial class SendLogResultWindowView : Window
    {
        /// <summary>
        /// SendLogResulWindowの初期化
        /// </summary>
        /// <param name="deviceControlModel"></param>
        /// <param name="result">送信結果 true:成功、false:失敗</param>
        public SendLogResultWindowView(DeviceControlModel deviceControlModel, bool result)
        {
            InitializeComponent();

            DataContext = new SendLogResultWindowViewModel();

            // This runs after InitializeComponent, which creates SendLogResultWindowControl;
            // result passes through unchanged.
            SendLogResultWindowControl.Content = new SendLogResultView(deviceControlModel, this, result);
        }

        //　Windowを移動
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Lets the window be dragged by the left mouse button.
            this.DragMove();
        }

        //　閉じるボタンが押された時の処理
        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
        }
    }
}
