using SB_Setting_Tool.Models;
using SB_Setting_Tool.Views;
using System.IO;
using System.Windows;

namespace SB_Setting_Tool
{
    /// <summary>
    /// The start: one DeviceControlModel for the whole program, handed to the main window through a Dependency.
    /// </summary>
    public partial class App : Application
    {
        private async void Application_Startup(object sender, StartupEventArgs e)
        {
            // The Logger writes nothing until its folder exists.
            Directory.CreateDirectory(Logger.LoggerClass.GetLogDirectoryPath());
            Logger.LoggerClass.LoggerPush("Start");

            var model = new DeviceControlModel();
            var window = new MainWindowView(new Dependency(model));
            MainWindow = window;
            window.Show();
            // Started from the UI thread, so the model's notifications come on it.
            await model.StartAsync();
        }
    }
}
