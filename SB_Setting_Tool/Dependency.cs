using SB_Setting_Tool.Models;

namespace SB_Setting_Tool
{
    /// <summary>
    /// Hands the one DeviceControlModel of the program to the views that the start creates.
    /// </summary>
    public class Dependency
    {
        public DeviceControlModel deviceControlModel { get; }

        public Dependency(DeviceControlModel deviceControlModel)
        {
            this.deviceControlModel = deviceControlModel;
        }
    }
}
