using SB_Setting_Tool.Models;
using SB_Setting_Tool.Views;
using System.Windows.Input;

namespace SB_Setting_Tool.ViewModels
{
    /// <summary>
    /// Asks before the settings go back to the model's defaults. OK closes the question and resets; the model
    /// then raises "ResetConfigComplete" and the Config tab shows the result.
    /// </summary>
    class ResetConfirmViewModel
    {
        public ICommand PushOK { get; }
        public ICommand PushCancel { get; }

        public ResetConfirmViewModel(DeviceControlModel deviceControlModel, SetConfigWindow window)
        {
            PushOK = new RelayCommand(() =>
            {
                Logger.LoggerClass.LoggerPush("Reset Config OK Button Pressed", false, false);
                window.Close();
                deviceControlModel.ResetConfig();
            });
            PushCancel = new RelayCommand(() =>
            {
                Logger.LoggerClass.LoggerPush("Reset Config Cancel Button Pressed", false, false);
                window.Close();
            });
        }
    }
}
