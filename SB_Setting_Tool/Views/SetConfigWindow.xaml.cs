/*
 * Dialog window for configuration steps that picks its content from two flags. It shows
 * ResetConfirmView only when the reset button was pushed and no result is being shown; any other
 * case shows ConfigCompleteView with the reset and success flags. When closed, it logs a label
 * based on the type of content it held.
 */
using Logger;
using SB_Setting_Tool.Models;
using SB_Setting_Tool.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SB_Setting_Tool.Views
{
    public partial class SetConfigWindow : Window
    {
        #region Constructor
        public SetConfigWindow(DeviceControlModel value, Boolean IsPushedResetButton, Boolean IsResult, Boolean ConfigSuccess)
        {
            InitializeComponent();

            // The window binds its own view model before choosing content, and each content view
            // also gets this window.
            DataContext = new SetConfigWindowViewModel(value, this);

            // For example, (reset true, result false) gives the reset confirmation, while (true,
            // true) or (false, false) gives ConfigCompleteView.
            if (IsResult == false && IsPushedResetButton == true)
            {
                SetConfigWindowControl.Content = new ResetConfirmView(value, this);
            }
            else
            {
                SetConfigWindowControl.Content = new ConfigCompleteView(value, this, IsPushedResetButton, ConfigSuccess);
            };
        }

        #endregion Constructor

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            string contentType;
            // Matching relies on the full type name of the content, so renaming or moving either
            // view class sends it to the default label.
            switch (SetConfigWindowControl.Content.GetType().FullName)
            {
                case "SB_Setting_Tool.Views.ResetConfirmView":
                    contentType = "Config Reset Confirmation";
                    break;
                case "SB_Setting_Tool.Views.ConfigCompleteView":
                    contentType = "Config Complete";
                    break;
                default:
                    contentType = "Config";
                    break;
            }

            // For example, ResetConfirmView content logs "Config Reset Confirmation Window
            // Closed".
            LoggerClass.LoggerPush(contentType + " Window Closed", false, false);
        }
    }
}
