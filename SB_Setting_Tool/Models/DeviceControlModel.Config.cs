using System.Collections.Generic;
using System.Linq;

namespace SB_Setting_Tool.Models
{
    public sealed partial class DeviceControlModel
    {
        public bool Result_WriteConfig { get; private set; }
        public bool Result_ResetConfig { get; private set; }

        /// <summary>
        /// A usable unit is connected and neither an update nor a download runs.
        /// </summary>
        public bool GetResetConfigEnabled()
        {
            return connectedModel != ConnectedModel.NotConnected && !NeedReinstallation()
                && updatingPhase == UpdatingPhase.Standby && !IsUpgrading && !OnDownloading;
        }

        /// <summary>
        /// As GetResetConfigEnabled, and some pending setting that the unit allows differs from the unit.
        /// </summary>
        public bool GetSetConfigEnabled()
        {
            return GetResetConfigEnabled() && !SettingWords(false).SequenceEqual(SettingWords(true), new WordsComparer());
        }

        /// <summary>
        /// The words of every setting key (layout in DeviceControlModel.Unit.cs): the pending values where the
        /// model and version allow the setting and pending is asked for, the unit's values otherwise.
        /// </summary>
        private Dictionary<ushort, ushort[]> SettingWords(bool pending)
        {
            ushort B(bool unit, bool setting, bool enabled) => (ushort)((pending && enabled ? setting : unit) ? 1 : 0);
            ushort stage = pending && IsBeepVolEnabled() ? VolBeepStageSetting : VolBeepStage;
            var stages = bcom.GetVolBeepStages(versionMajor, versionMinor);
            string name = pending ? DeviceNameSetting : DeviceName;
            return new Dictionary<ushort, ushort[]>
            {
                [bcom.GetPsKeyVol1()] = new ushort[] { volHFP, volA2DP, volIC, stages[stage < stages.Count ? stage : bcom.GetDefaultVolBeepStage()] },
                [bcom.GetPsKeyVol2()] = new ushort[] { pending && IsSideToneVolEnabled() ? VolSideToneStageSetting : VolSideToneStage },
                [bcom.GetPsKeyConfig1()] = new ushort[] { B(GoldwingMode, GoldwingModeSetting, IsGoldwingSettingEnabled()), intercomShare,
                    B(TandemShare, TandemShareSetting, IsTandemShareSettingEnabled()), B(VolumeMemory, VolumeMemorySetting, IsVolumeMemoryEnabled()),
                    B(Redial, RedialSetting, IsRedialEnabled()) },
                [bcom.GetPsKeyConfig2()] = new ushort[] { B(DualStream, DualStreamSetting, IsDualStreamEnabled()),
                    B(BLinkSearchSE, BLinkSearchSESetting, IsBLinkSearchSEEnabled()), B(MicOffGuidance, MicOffGuidanceSetting, IsMicOffGuidanceEnabled()) },
                [bcom.GetPsKeyConfig3()] = new ushort[] { (ushort)(pending && IsIcMicGainStageEnabled() ? IcMicGainStageSetting : IcMicGainStage),
                    pending && IsEqualizerEnabled() ? EqualizerModeSetting : EqualizerMode,
                    (ushort)(pending && IsHfMicGainStageEnabled() ? HfMicGainStageSetting : HfMicGainStage) },
                [bcom.GetPsKeyDisableUnivAG()] = new ushort[] { B(UniversalAgRestliction, UniversalAgRestlictionSetting, IsUnivAGEnabled()) },
                [bcom.GetPsKeyDeviceName()] = (name ?? "").Take(14).Select(c => (ushort)c).ToArray(),
            };
        }

        private class WordsComparer : IEqualityComparer<KeyValuePair<ushort, ushort[]>>
        {
            public bool Equals(KeyValuePair<ushort, ushort[]> x, KeyValuePair<ushort, ushort[]> y) { return x.Key == y.Key && x.Value.SequenceEqual(y.Value); }
            public int GetHashCode(KeyValuePair<ushort, ushort[]> obj) { return obj.Key; }
        }

        /// <summary>
        /// Writes the words to chip A, reads them back and takes what was read as the unit's values (and, with
        /// toPending, as the pending settings). True only when every key was written and read back equal.
        /// </summary>
        private bool WriteSettingWords(Dictionary<ushort, ushort[]> words, bool toPending)
        {
            if (!ConnectDevice(true, true))
            {
                return false;
            }
            bool result = words.All(w => WritePsKey(w.Key, w.Value));
            var read = words.Keys.ToDictionary(key => key, key => ReadPsKey(key));
            DisconnectDevice();
            result = result && words.All(w => read[w.Key] != null && read[w.Key].SequenceEqual(w.Value));
            ApplyUnitWords(read.Where(r => r.Value != null).ToDictionary(r => r.Key, r => r.Value), toPending);
            return result;
        }

        /// <summary>
        /// Writes the pending settings into the unit and raises "WriteConfigComplete" with Result_WriteConfig.
        /// </summary>
        public void WriteConfig()
        {
            Result_WriteConfig = WriteSettingWords(SettingWords(true), false);
            Logger.LoggerClass.LoggerPush("Write config result:" + Result_WriteConfig.ToString(), false, false);
            NotifyPropertyChanged("WriteConfigComplete");
        }

        /// <summary>
        /// Writes the model's defaults for the unit's version (the default name included), takes what the unit
        /// then holds as the pending settings too, and raises "ResetConfigComplete" with Result_ResetConfig.
        /// </summary>
        public void ResetConfig()
        {
            short major = versionMajor, minor = versionMinor;
            ushort On(bool value) => (ushort)(value ? 1 : 0);
            var words = new Dictionary<ushort, ushort[]>
            {
                [bcom.GetPsKeyVol1()] = new ushort[] { (ushort)bcom.GetDefaultVolHFP(major, minor), (ushort)bcom.GetDefaultVolA2DP(), (ushort)bcom.GetDefaultVolIC(major, minor),
                    bcom.GetVolBeepStages(major, minor)[bcom.GetDefaultVolBeepStage()] },
                [bcom.GetPsKeyVol2()] = new ushort[] { bcom.GetDefaultVolSideToneStage() },
                [bcom.GetPsKeyConfig1()] = new ushort[] { On(bcom.GetDefaultGoldwingMode()), On(bcom.GetDefaultIntercomShare()), On(bcom.GetDefaultTandemShare()),
                    On(bcom.GetDefaultVolumeMemory()), On(bcom.GetDefaultRedial()) },
                [bcom.GetPsKeyConfig2()] = new ushort[] { On(bcom.GetDefaultDualStream()), On(bcom.GetDefaultBLinkSearchSE()), On(bcom.GetDefaultMicOffGuidance()) },
                [bcom.GetPsKeyConfig3()] = new ushort[] { bcom.GetDefaultIcMicGainStage(), bcom.GetDefaultEqualizerMode().val, bcom.GetDefaultHfMicGainStage() },
                [bcom.GetPsKeyDisableUnivAG()] = new ushort[] { On(bcom.GetDefaultUniversalAgRestliction()) },
                [bcom.GetPsKeyDeviceName()] = bcom.GetDefaultDeviceName().Select(c => (ushort)c).ToArray(),
            };
            Result_ResetConfig = WriteSettingWords(words, true);
            Logger.LoggerClass.LoggerPush("Reset config result:" + Result_ResetConfig.ToString(), false, false);
            NotifyPropertyChanged("ResetConfigComplete");
        }
    }
}
