using SB_Setting_Tool.Models;
using System.Windows;
using System.Windows.Controls;

namespace SB_Setting_Tool.Views
{
    /// <summary>
    /// The Config tab: the unit's settings, bound to ConfigMainViewModel.
    /// </summary>
    public partial class ConfigMainView : UserControl
    {
        public ConfigMainView(DeviceControlModel value)
        {
            InitializeComponent();
            DataContext = viewModel = new ConfigMainViewModel(value);
        }

        private ConfigMainViewModel viewModel;

        // The name's placeholder hides while the box has the focus.
        private void DeviceName_GotFocus(object sender, RoutedEventArgs e) => viewModel.HideDefaultDeviceName.Execute(null);

        private void DeviceName_LostFocus(object sender, RoutedEventArgs e) => viewModel.ShowDefaultDeviceName.Execute(null);
    }
}
