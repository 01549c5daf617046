/*
 * Builds the list of missing runtimes from the model's runtimeList, one name per line, and a
 * single command that disables the button and runs every installer on a worker thread. When all
 * the installers succeed the window closes; otherwise the view shows its error and the failed flag
 * makes the next press close the window instead. Enumerable.All stops at the first installer that
 * fails, so later runtimes are not run in that attempt.
 */
using SB_Setting_Tool.Models;
using SB_Setting_Tool.Views;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace SB_Setting_Tool.ViewModels
{
    /// <summary>
    /// Lists the runtimes the program misses and runs their installers, one after the other.
    /// </summary>
    class RuntimeInstallWindowViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string info)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(info));
        }

        public string runtimeNames { get; }

        private bool _installEnability = true;
        public bool installEnability
        {
            get { return _installEnability; }
            set { _installEnability = value; NotifyPropertyChanged("installEnability"); }
        }

        public ICommand PushInstall { get; }

        private bool failed;

        public RuntimeInstallWindowViewModel(DeviceControlModel deviceControlModel, RuntimeInstallWindowView view)
        {
            // The names are joined with CR LF so each runtime appears on its own line.
            runtimeNames = string.Join("\r\n", deviceControlModel.runtimeList.Select(r => r.name));
            PushInstall = new RelayCommand(async () =>
            {
                // After a failure the button only closes the window.
                if (failed)
                {
                    view.closeWindow();
                    return;
                }
                installEnability = false;
                // Task.Run keeps the waiting for installers off the UI thread, and the installers
                // run one after another in list order.
                failed = !await Task.Run(() => deviceControlModel.runtimeList.All(r => Install(r.location)));
                if (failed)
                {
                    view.showError();
                }
                else
                {
                    view.closeWindow();
                }
            });
        }

        private static bool Install(string installer)
        {
            try
            {
                // Any exception thrown while starting or waiting for the installer is logged and
                // counts as a failure.
                using (Process process = Process.Start(installer))
                {
                    process.WaitForExit();
                    Logger.LoggerClass.LoggerPush("Runtime installer " + installer + " exit " + process.ExitCode, false, false);
                    // Only exit code 0 counts as a successful install.
                    return process.ExitCode == 0;
                }
            }
            catch (Exception e)
            {
                Logger.LoggerClass.LoggerPush("Runtime installer " + installer + " failed: " + e.Message, false, false);
                return false;
            }
        }
    }
}
