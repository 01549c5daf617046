/*
 * Hosts the confirmation dialog: the constructor binds a ConfirmationWindowViewModel to the shared
 * DeviceControlModel and places either a confirmation view or a version-choice view inside
 * ConfirmationWindowControl, passing both the model and this window to it. When the window closes,
 * the view hosted at that moment picks the label written to the log.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Logger;
using SB_Setting_Tool.Models;
using SB_Setting_Tool.ViewModels;

namespace SB_Setting_Tool.Views
{
    /// <summary>
    /// ConfirmationWindowView.xaml の相互作用ロジック
    /// </summary>
    public partial class ConfirmationWindowView : Window
    {
        DeviceControlModel deviceControlModel;

        public ConfirmationWindowView(DeviceControlModel value,bool PushedIsNewest)
        {
            InitializeComponent();
            deviceControlModel = value;

            DataContext = new ConfirmationWindowViewModel(deviceControlModel);

            // True goes straight to the update confirmation; false shows version selection first.
            if (PushedIsNewest){
                ConfirmationWindowControl.Content = new ConfirmationView(deviceControlModel, this);
            }
            else
            {
                ConfirmationWindowControl.Content = new ChooseVersionView(deviceControlModel, this);
            }
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove only works while the left button is held, which is why it runs from this
            // handler; it moves the window from any point that raises the event.
            DragMove();
        }

        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            string content;
            // Matches the hosted view's string form against full type names; content of any other
            // type is logged as a plain confirmation window.
            switch (ConfirmationWindowControl.Content.ToString())
            {
                case "SB_Setting_Tool.Views.ChooseVersionView":
                    content = "Version Select";
                    break;
                case "SB_Setting_Tool.Views.ConfirmationView":
                    content = "Update Confirmation";
                    break;
                case "SB_Setting_Tool.Views.ProgressView":
                    content = "Update";
                    break;
                default:
                    content = "Confirmation";
                    break;
            }
            LoggerClass.LoggerPush(content + " Window Closed", false, false);
        }

    }
}
