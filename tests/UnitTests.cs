using SB_Setting_Tool.Models;
using System.Collections.Generic;
using Xunit;

namespace SB_Setting_Tool.Tests
{
    [Collection("unit")]
    public class UnitTests
    {
        public UnitTests() { TestUnit.Root(); }

        [Fact]
        public void TwoChipUnitIsRecognisedWithItsVersionsNameAndSettings()
        {
            var raised = new List<string>();
            var dcm = TestUnit.Connected("SB6X", raised);

            Assert.Equal(DeviceControlModel.ConnectedModel.SB6X, dcm.connectedModel);
            Assert.Contains("ConnectedModel", raised);
            Assert.Equal("V5.4", dcm.DeviceVersionA);
            Assert.Equal("V5.4", dcm.DeviceVersionB);
            Assert.Equal("RIDER1", dcm.DeviceName);
            Assert.Equal("RIDER1", dcm.DeviceNameSetting);
            Assert.Equal((ushort)1, dcm.VolBeepStage);        // beep volume 9 is stage 1
            Assert.Equal((ushort)1, dcm.VolSideToneStageSetting);
            Assert.True(dcm.GoldwingModeSetting);
            Assert.False(dcm.TandemShareSetting);
            Assert.True(dcm.VolumeMemorySetting);
            Assert.False(dcm.RedialSetting);
            Assert.True(dcm.DualStreamSetting);
            Assert.False(dcm.BLinkSearchSESetting);
            Assert.Equal(1, dcm.IcMicGainStageSetting);
            Assert.Equal((ushort)2, dcm.EqualizerModeSetting);
            Assert.Equal(3, dcm.HfMicGainStageSetting);
            Assert.True(dcm.UniversalAgRestlictionSetting);
            Assert.False(dcm.NeedReinstallation());
            Assert.True(dcm.GetIs2chip());
        }
    }
}
