/*
 * Window shown while required runtime programs are installed, bound to a
 * RuntimeInstallWindowViewModel that receives this window. closeWindow and showError go through
 * Dispatcher.Invoke, so they can be called from a thread other than the UI thread. showError
 * switches the window to a failure message, sizes it to the runtime list and enables the OK
 * button.
 */
using Logger;
using Microsoft.Win32;
using SB_Setting_Tool.Models;
using SB_Setting_Tool.ViewModels;
using SB_Setting_Tool.Views;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SB_Setting_Tool.Views
{
    public partial class RuntimeInstallWindowView : Window
    {
        // コントロールクラスオブジェクト
        DeviceControlModel deviceControlModel;

        // コンストラクタ
        public RuntimeInstallWindowView(DeviceControlModel value)
        {
            InitializeComponent();
            // Kept so showError can read runtimeList.Count.
            deviceControlModel = value;
            DataContext = new RuntimeInstallWindowViewModel(value, this);
        }

        // ウィンドウを閉じる
        public void closeWindow()
        {
            // Invoke blocks the caller until Close has run on the UI thread.
            this.Dispatcher.Invoke(() =>
            {
                Close();
            });
        }

        // エラーを表示する
        public void showError()
        {
            this.Dispatcher.Invoke(() =>
            {
                // The texts below are fixed and ignore the language setting.
                // Height grows 20 per runtime entry over a base of 130, for example 3 runtimes
                // gives 190.
                this.Height = 130 + 20 * deviceControlModel.runtimeList.Count;
                NotificationText.Text = "アプリの実行に必要な下記プログラムのインストールに失敗しました。";
                ErrorText.Text = "一部機能がご利用いただけない状態です。アプリを再起動し、再度\r\nプログラムのインストールをお試しください。";
                RuntimeInstallButton.Content = "OK";
                RuntimeInstallButton.IsEnabled = true;
            });
        }

        // 移動
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button held down, which this handler's event ensures.
            this.DragMove();
        }

        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            LoggerClass.LoggerPush("Runtime install window closed", false, false);
        }
    }
}
