/*
 * Checks how DeviceControlModel.JudgeSearchResult turns the HID search results into a connected
 * model, versions, name and settings. It also covers no unit, two units, a unit seen only in DFU
 * mode, and chip versions that differ or are too old for a feature. TestUnit.Connected returns a
 * model already judged against a prepared unit. TestUnit.Search and direct writes to
 * HidSearchModel's static counts change what the next JudgeSearchResult sees. The "unit"
 * collection runs these tests one after another because that state is static.
 */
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
            // The name setting starts equal to the name read from the unit, so nothing counts as
            // changed yet.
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
            // Both chips report V5.4, so no reinstallation is needed.
            Assert.False(dcm.NeedReinstallation());
            Assert.True(dcm.GetIs2chip());
        }

        [Fact]
        public void SingleChipUnitIsRecognised()
        {
            var dcm = TestUnit.Connected("ONE");

            Assert.Equal(DeviceControlModel.ConnectedModel.ONE, dcm.connectedModel);
            Assert.False(dcm.GetIs2chip());
            Assert.Equal("V1.1", dcm.DeviceVersionA);
            Assert.False(dcm.NeedReinstallation());
            // This model reads an empty name, while GetDefaultDeviceName still gives the model's
            // default.
            Assert.Equal("", dcm.DeviceName);
            Assert.Equal("B+COM ONE", dcm.GetDefaultDeviceName());
            Assert.Equal((ushort)4, dcm.EqualizerModeSetting);
        }

        [Fact]
        public void TwoUnitsRaiseTheMultipleConnectionErrorOnceUntilOneIsLeft()
        {
            var raised = new List<string>();
            var dcm = TestUnit.Connected("SB6X", raised);
            TestUnit.Search("SB6X", 2);
            dcm.JudgeSearchResult();
            // After the first error, the confirmation flag keeps a second search with two units
            // from raising it again.
            dcm.MultiConnectionErrorConfirmed = true;
            dcm.JudgeSearchResult();

            Assert.Single(raised.FindAll(n => n == nameof(DeviceControlModel.MultiConnectionError)));
            // With two units present, neither is taken as connected.
            Assert.Equal(DeviceControlModel.ConnectedModel.NotConnected, dcm.connectedModel);

            // Dropping to one unit clears the condition, so two units again raise the error a
            // second time.
            TestUnit.Search("SB6X", 1);
            dcm.JudgeSearchResult();
            TestUnit.Search("SB6X", 2);
            dcm.JudgeSearchResult();
            Assert.Equal(2, raised.FindAll(n => n == nameof(DeviceControlModel.MultiConnectionError)).Count);
        }

        [Fact]
        public void NoUnitGivesNotConnectedAndClearsTheValues()
        {
            var raised = new List<string>();
            var dcm = TestUnit.Connected("SB6X");
            dcm.PropertyChanged += (s, e) => raised.Add(e.PropertyName);
            TestUnit.Search("SB6X", 0);
            dcm.JudgeSearchResult();

            Assert.Equal(DeviceControlModel.ConnectedModel.NotConnected, dcm.connectedModel);
            Assert.Contains("ConnectedModel", raised);
            Assert.Equal("", dcm.DeviceVersionA);
            Assert.Equal("", dcm.DeviceName);
            // Feature checks also return false once nothing is connected.
            Assert.False(dcm.IsRedialEnabled());
        }

        [Fact]
        public void AUnitOnlyInDfuModeOrWithChipsOfDifferentVersionsNeedsReinstallation()
        {
            // This line gives chip B a version different from chip A, which alone calls for
            // reinstallation.
            var dcm = TestUnit.Connected("SB6X", extraLines: "B 694 5 3");
            Assert.True(dcm.NeedReinstallation());

            // Clears all counts so that only the DFU counts and id below remain. The unit is then
            // seen only in DFU mode, yet it is still judged as its model.
            HidSearchModel.HidConnectCountInit(0);
            HidSearchModel.Count_SB6X_DFU_A[0] = HidSearchModel.Count_SB6X_DFU_B[0] = 1;
            HidSearchModel.Id_Dfu_A[0] = "DFU A";
            dcm.JudgeSearchResult();
            Assert.Equal(DeviceControlModel.ConnectedModel.SB6X, dcm.connectedModel);
            Assert.True(dcm.NeedReinstallation());
        }

        [Fact]
        public void AVersionBelowAFeaturesEnableVersionDisablesIt()
        {
            var dcm = TestUnit.Connected("SB6X", extraLines: "A 694 5 1\nB 694 5 1");

            // The equalizer needs version 5.2 or later, given as major and minor parts. Below it,
            // the feature is disabled and its mode list is empty, while redial stays enabled.
            Assert.Equal(new short[] { 5, 2 }, dcm.GetEqualizerEnableVersion());
            Assert.False(dcm.IsEqualizerEnabled());
            Assert.Empty(dcm.GetEqualizerModes());
            Assert.True(dcm.IsRedialEnabled());

            var current = TestUnit.Connected("SB6X");
            Assert.True(current.IsEqualizerEnabled());
            // At the prepared unit's version, all five equalizer modes are offered.
            Assert.Equal(5, current.GetEqualizerModes().Count);
        }
    }
}
