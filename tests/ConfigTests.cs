/*
 * Checks writing, resetting and enabling of the unit's settings on a connected unit prepared by
 * TestUnit. Each test changes the ...Setting properties, then calls WriteConfig or ResetConfig and
 * checks the result flags and the raised property names. A second, freshly searched model then
 * reads the values back, which shows they reached the unit. The "unit" collection runs these tests
 * one after another with the others that share the unit's state.
 */
using SB_Setting_Tool.Models;
using System.Collections.Generic;
using Xunit;

namespace SB_Setting_Tool.Tests
{
    [Collection("unit")]
    public class ConfigTests
    {
        public ConfigTests() { TestUnit.Root(); }

        [Fact]
        public void ChangedSettingsAreWrittenToTheUnitAndReadBack()
        {
            var raised = new List<string>();
            // Connected also records every property name the model raises into raised.
            var dcm = TestUnit.Connected("SB6X", raised);
            dcm.RedialSetting = true;
            dcm.VolBeepStageSetting = 2;
            dcm.DeviceNameSetting = "NEWNAME";

            dcm.WriteConfig();

            Assert.True(dcm.Result_WriteConfig);
            Assert.Contains("WriteConfigComplete", raised);
            Assert.False(dcm.GetSetConfigEnabled());
            Assert.True(dcm.Redial);
            // A new model holds none of the first model's settings, so what JudgeSearchResult
            // reads here comes from the unit itself.
            var again = new DeviceControlModel();
            again.JudgeSearchResult();
            Assert.True(again.Redial);
            Assert.Equal((ushort)2, again.VolBeepStage);
            Assert.Equal("NEWNAME", again.DeviceName);
            // TandemShare was not changed, so the write keeps the unit's existing false value.
            Assert.False(again.TandemShare);
        }

        [Fact]
        public void AWriteTheUnitRefusesGivesFalse()
        {
            var dcm = TestUnit.Connected("SB6X", fail: "write");
            dcm.RedialSetting = true;

            dcm.WriteConfig();

            Assert.False(dcm.Result_WriteConfig);
            Assert.False(dcm.Redial);
            // The refused write leaves RedialSetting different from Redial, so Set stays enabled
            // for another try.
            Assert.True(dcm.GetSetConfigEnabled());
        }

        [Fact]
        public void ResetWritesTheModelsDefaultsForTheUnitsVersion()
        {
            var raised = new List<string>();
            var dcm = TestUnit.Connected("SB6X", raised);

            dcm.ResetConfig();

            Assert.True(dcm.Result_ResetConfig);
            Assert.Contains("ResetConfigComplete", raised);
            var again = new DeviceControlModel();
            again.JudgeSearchResult();
            Assert.Equal("B+COM6", again.DeviceName);
            Assert.Equal((ushort)2, again.VolBeepStage);
            Assert.False(again.GoldwingMode);
            Assert.True(again.TandemShare);
            Assert.True(again.Redial);
            Assert.False(again.DualStream);
            Assert.False(again.UniversalAgRestliction);
            Assert.Equal((ushort)0, again.EqualizerMode);
            // Reset also copies the defaults into the ...Setting properties of the model that made
            // the call.
            Assert.Equal("B+COM6", dcm.DeviceNameSetting);
        }

        [Fact]
        public void SetIsEnabledOnlyWhileAnAllowedSettingDiffers()
        {
            var dcm = TestUnit.Connected("SB6X");
            Assert.False(dcm.GetSetConfigEnabled());
            Assert.True(dcm.GetResetConfigEnabled());
            dcm.MicOffGuidanceSetting = false;
            Assert.True(dcm.GetSetConfigEnabled());
            dcm.MicOffGuidanceSetting = true;
            Assert.False(dcm.GetSetConfigEnabled());
            // While the update flow is choosing a version, Reset is disabled even though a unit is
            // connected.
            dcm.updatingPhase = DeviceControlModel.UpdatingPhase.ChooseVersion;
            Assert.False(dcm.GetResetConfigEnabled());

            // These lines make both chips report a version below the equalizer's enable version.
            // An equalizer change is then not an allowed setting, and Set stays disabled.
            var old = TestUnit.Connected("SB6X", extraLines: "A 694 5 1\nB 694 5 1");
            old.EqualizerModeSetting = 4;
            Assert.False(old.GetSetConfigEnabled());
        }
    }
}
