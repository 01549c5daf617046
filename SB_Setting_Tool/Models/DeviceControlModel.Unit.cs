/*
 * Tracks the one unit the program talks to and exposes its state to the views. A search loop polls
 * the device search once a second, and JudgeSearchResult turns the per-model counts into a
 * connection, a multiple-connection error or a disconnection. SetConnected picks the per-model
 * object that supplies PS key numbers, PIDs and version-dependent feature rules. ReadUnit then
 * reads both chips' versions and every setting key, and ApplyUnitWords maps those words onto the
 * read-only unit properties and copies them into the editable pending settings. The bcom field,
 * connectedModel and versionMajor/versionMinor are shared by every query below, so those answers
 * only reflect a unit after it has been read.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace SB_Setting_Tool.Models
{
    using EqualizerMode = EQ.EqualizerMode;

    public sealed partial class DeviceControlModel : INotifyPropertyChanged
    {
        #region Types
        /// <summary>
        /// The numeric values double as indexes into the array CountUnits returns and are recovered
        /// from it with Array.IndexOf. NotConnected must therefore stay 0, and the order must match
        /// CountUnits.
        /// </summary>
        public enum ConnectedModel { NotConnected = 0, SB6X, ONE, SB6XR, SX1 }
        /// <summary>
        /// The search loop stays away from the unit in DfuTransition, DriverCheck and Updating.
        /// JudgeSearchResult, while in ConfirmUpdate, only reacts to the unit going away.
        /// </summary>
        public enum UpdatingPhase { Standby, ChooseVersion, DfuTransition, DriverCheck, ConfirmUpdate, Updating, Error }
        public enum UtilityErrorCode { UpdatePreparationError, UpdateWritingError, FileWritingError, MultiConnectionError, DfuDisconnectError }
        /// <summary>
        /// Values of ToolLanguage: 0 Japanese, 2 English.
        /// </summary>
        public enum Language { Japanese = 0, English = 2 }
        #endregion

        #region Notification
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string info)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(info));
        }

        /// <summary>
        /// Stores the value and raises its name only when it changed.
        /// </summary>
        private void SetValue<T>(ref T field, T value, [CallerMemberName] string name = "")
        {
            // EqualityComparer<T>.Default compares strings by value and copes with null. Assigning
            // "" to a DeviceName that is already "" therefore raises nothing.
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                NotifyPropertyChanged(name);
            }
        }
        #endregion

        #region State
        /// <summary>
        /// Starts as the object GetBcom returns for NotConnected, so the delegating getters below
        /// answer even before any unit has been found.
        /// </summary>
        private BCOM bcom = disconn;
        /// <summary>
        /// Changes only through SetConnected, which raises "ConnectedModel" with a capital C rather
        /// than this property's own name.
        /// </summary>
        public ConnectedModel connectedModel { get; private set; } = ConnectedModel.NotConnected;

        /// <summary>
        /// Holds a Language value stored as an int, starting as Japanese.
        /// </summary>
        private int _toolLanguage = (int)Language.Japanese;
        public int ToolLanguage { get => _toolLanguage; private set => SetValue(ref _toolLanguage, value); }

        private UpdatingPhase _updatingPhase = UpdatingPhase.Standby;
        /// <summary>
        /// Raised on every assignment, so setting the same phase again (Error after a failed log upload) is heard.
        /// </summary>
        public UpdatingPhase updatingPhase { get => _updatingPhase; set { _updatingPhase = value; NotifyPropertyChanged(nameof(updatingPhase)); } }

        private bool _isUpgrading;
        public bool IsUpgrading { get => _isUpgrading; set => SetValue(ref _isUpgrading, value); }
        private bool _isSearching;
        public bool IsSearching { get => _isSearching; private set => SetValue(ref _isSearching, value); }

        private string _deviceVersionA = "";
        public string DeviceVersionA { get => _deviceVersionA; private set => SetValue(ref _deviceVersionA, value); }
        private string _deviceVersionB = "";
        public string DeviceVersionB { get => _deviceVersionB; private set => SetValue(ref _deviceVersionB, value); }

        /// <summary>
        /// A latch that raises the multiple-connection error once per episode. JudgeSearchResult
        /// clears it only when a round sees exactly one unit outside ConfirmUpdate.
        /// </summary>
        private bool multiConnectionRaised;
        public bool MultiConnectionError => multiConnectionRaised;
        /// <summary>
        /// Starts true. JudgeSearchResult sets it false when it raises the error, and
        /// SearchLoopAsync stops searching until something sets it back to true.
        /// </summary>
        public bool MultiConnectionErrorConfirmed { get; set; } = true;

        /// <summary>
        /// Instance IDs of the unit last taken, compared every round so that a different unit of
        /// the same model, or a change between HID and DFU mode, counts as a new connection.
        /// </summary>
        private string ConnectedDeviceInstance_HID_A = "";
        private string ConnectedDeviceInstance_HID_B = "";
        private string ConnectedDeviceInstance_DFU_A = "";
        private string ConnectedDeviceInstance_DFU_B = "";
        /// <summary>
        /// True when the connected unit showed no HID instance ID on either chip. In that case its
        /// settings are not read, and NeedReinstallation reports true.
        /// </summary>
        private bool foundOnlyInDfu;
        /// <summary>
        /// The version read from chip A. Every enability query and the beep-stage conversion use
        /// it, and it is 0.0 when no unit is connected or the read failed.
        /// </summary>
        private short versionMajor;
        private short versionMinor;
        #endregion

        #region Unit values (as read from the unit)
        private ushort _volBeepStage;
        public ushort VolBeepStage { get => _volBeepStage; private set => SetValue(ref _volBeepStage, value); }
        private ushort _volSideToneStage;
        public ushort VolSideToneStage { get => _volSideToneStage; private set => SetValue(ref _volSideToneStage, value); }
        private bool _goldwingMode;
        public bool GoldwingMode { get => _goldwingMode; private set => SetValue(ref _goldwingMode, value); }
        private bool _universalAgRestliction;
        public bool UniversalAgRestliction { get => _universalAgRestliction; private set => SetValue(ref _universalAgRestliction, value); }
        private bool _tandemShare;
        public bool TandemShare { get => _tandemShare; private set => SetValue(ref _tandemShare, value); }
        private bool _volumeMemory;
        public bool VolumeMemory { get => _volumeMemory; private set => SetValue(ref _volumeMemory, value); }
        private bool _redial;
        public bool Redial { get => _redial; private set => SetValue(ref _redial, value); }
        private bool _dualStream;
        public bool DualStream { get => _dualStream; private set => SetValue(ref _dualStream, value); }
        private bool _bLinkSearchSE;
        public bool BLinkSearchSE { get => _bLinkSearchSE; private set => SetValue(ref _bLinkSearchSE, value); }
        private bool _micOffGuidance;
        public bool MicOffGuidance { get => _micOffGuidance; private set => SetValue(ref _micOffGuidance, value); }
        private int _icMicGainStage;
        public int IcMicGainStage { get => _icMicGainStage; private set => SetValue(ref _icMicGainStage, value); }
        private ushort _equalizerMode;
        public ushort EqualizerMode { get => _equalizerMode; private set => SetValue(ref _equalizerMode, value); }
        private int _hfMicGainStage;
        public int HfMicGainStage { get => _hfMicGainStage; private set => SetValue(ref _hfMicGainStage, value); }
        private string _deviceName = "";
        public string DeviceName { get => _deviceName; private set => SetValue(ref _deviceName, value); }
        /// <summary>
        /// Words the program shows no control for (HFP, A2DP and intercom volumes, intercom share); written back as read.
        /// </summary>
        private ushort volHFP, volA2DP, volIC, intercomShare;
        #endregion

        #region Pending settings (edited on the Config tab)
        /// <summary>
        /// Whenever ApplyUnitWords runs with toPending set, it overwrites these with the values
        /// just read. Any edits are therefore lost when a unit is taken, re-read or lost.
        /// </summary>
        private ushort _volBeepStageSetting;
        public ushort VolBeepStageSetting { get => _volBeepStageSetting; set => SetValue(ref _volBeepStageSetting, value); }
        private ushort _volSideToneStageSetting;
        public ushort VolSideToneStageSetting { get => _volSideToneStageSetting; set => SetValue(ref _volSideToneStageSetting, value); }
        private bool _goldwingModeSetting;
        public bool GoldwingModeSetting { get => _goldwingModeSetting; set => SetValue(ref _goldwingModeSetting, value); }
        private bool _universalAgRestlictionSetting;
        public bool UniversalAgRestlictionSetting { get => _universalAgRestlictionSetting; set => SetValue(ref _universalAgRestlictionSetting, value); }
        private bool _tandemShareSetting;
        public bool TandemShareSetting { get => _tandemShareSetting; set => SetValue(ref _tandemShareSetting, value); }
        private bool _volumeMemorySetting;
        public bool VolumeMemorySetting { get => _volumeMemorySetting; set => SetValue(ref _volumeMemorySetting, value); }
        private bool _redialSetting;
        public bool RedialSetting { get => _redialSetting; set => SetValue(ref _redialSetting, value); }
        private bool _dualStreamSetting;
        public bool DualStreamSetting { get => _dualStreamSetting; set => SetValue(ref _dualStreamSetting, value); }
        private bool _bLinkSearchSESetting;
        public bool BLinkSearchSESetting { get => _bLinkSearchSESetting; set => SetValue(ref _bLinkSearchSESetting, value); }
        private bool _micOffGuidanceSetting;
        public bool MicOffGuidanceSetting { get => _micOffGuidanceSetting; set => SetValue(ref _micOffGuidanceSetting, value); }
        private int _icMicGainStageSetting;
        public int IcMicGainStageSetting { get => _icMicGainStageSetting; set => SetValue(ref _icMicGainStageSetting, value); }
        private ushort _equalizerModeSetting;
        public ushort EqualizerModeSetting { get => _equalizerModeSetting; set => SetValue(ref _equalizerModeSetting, value); }
        private int _hfMicGainStageSetting;
        public int HfMicGainStageSetting { get => _hfMicGainStageSetting; set => SetValue(ref _hfMicGainStageSetting, value); }
        private string _deviceNameSetting = "";
        public string DeviceNameSetting { get => _deviceNameSetting; set => SetValue(ref _deviceNameSetting, value); }
        #endregion

        #region Search
        /// <summary>
        /// Searches once a second for as long as the program runs. A search that throws (WMI missing) is logged
        /// and changes nothing. While a multiple-connection error waits for its confirmation, or while an update
        /// drives the unit, the unit is left alone.
        /// </summary>
        public async Task SearchLoopAsync()
        {
            while (true)
            {
                // These phases are the ones in which the update code has the unit, so searching is
                // skipped without touching IsSearching.
                bool quiet = updatingPhase == UpdatingPhase.DfuTransition || updatingPhase == UpdatingPhase.DriverCheck || updatingPhase == UpdatingPhase.Updating;
                if (!IsUpgrading && !quiet && MultiConnectionErrorConfirmed)
                {
                    // IsSearching is reset after the try block, so it goes back to false even when
                    // the search throws.
                    IsSearching = true;
                    try
                    {
                        await HidSearchModel.GetConnectedHidDevice();
                        if (JudgeSearchResult())
                        {
                            // The model data is downloaded only when JudgeSearchResult reports a
                            // newly taken unit, not on every round that still sees the same one.
                            await DownloadModelDataAsync();
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.LoggerClass.LoggerPush("Search failed: " + e.Message, false, false);
                    }
                    IsSearching = false;
                }
                // The delay runs after skipped rounds too, so the loop never spins and polls
                // roughly once a second.
                await Task.Delay(1000);
            }
        }

        /// <summary>
        /// Units of each model found by the latest search, in ConnectedModel order (index 0 unused). A unit counts
        /// once whether its chips show in HID or DFU mode.
        /// </summary>
        private static int[] CountUnits()
        {
            // Picks slot 0 or 1 of each count array from IsEven. JudgeSearchResult picks its ID
            // slot the same way, and the two must agree.
            int i = HidSearchModel.IsEven ? 0 : 1;
            // A two-chip unit shows each chip once, so the larger of the chip A and chip B totals
            // is taken rather than their sum. For example, SB6X with chip A in HID (1) and chip B
            // in DFU (1) gives max(1, 1) = 1 unit. The single-chip ONE simply adds its HID and DFU
            // counts.
            return new int[] {
                0,
                Math.Max(HidSearchModel.Count_SB6X_HID_A[i] + HidSearchModel.Count_SB6X_DFU_A[i], HidSearchModel.Count_SB6X_HID_B[i] + HidSearchModel.Count_SB6X_DFU_B[i]),
                HidSearchModel.Count_ONE_HID[i] + HidSearchModel.Count_ONE_DFU[i],
                Math.Max(HidSearchModel.Count_SB6XR_HID_A[i] + HidSearchModel.Count_SB6XR_DFU_A[i], HidSearchModel.Count_SB6XR_HID_B[i] + HidSearchModel.Count_SB6XR_DFU_B[i]),
                Math.Max(HidSearchModel.Count_SX1_HID_A[i] + HidSearchModel.Count_SX1_DFU_A[i], HidSearchModel.Count_SX1_HID_B[i] + HidSearchModel.Count_SX1_DFU_B[i]),
            };
        }

        private static BCOM GetBcom(ConnectedModel model)
        {
            switch (model)
            {
                case ConnectedModel.SB6X: return sb6x;
                case ConnectedModel.ONE: return one;
                case ConnectedModel.SB6XR: return sb6xr;
                case ConnectedModel.SX1: return sx1;
                default: return disconn;
            }
        }

        /// <summary>
        /// Decides from the latest search result: no unit gives NotConnected, more than one the
        /// multiple-connection error (once, until a round finds at most one), exactly one is read and shown.
        /// During ConfirmUpdate only the loss of the unit is taken. True when a unit was newly connected.
        /// </summary>
        internal bool JudgeSearchResult()
        {
            // This is the same slot CountUnits used, so the IDs read below belong to the counted
            // unit.
            int index = HidSearchModel.IsEven ? 0 : 1;
            int[] units = CountUnits();
            int total = units.Sum();
            // Example: two units give a total of 2. The error is raised on the first such round,
            // and later rounds with two units skip it because multiConnectionRaised stays true.
            // With a total of 1 during ConfirmUpdate, nothing changes and the existing connection
            // is kept.
            if (total != 1 || updatingPhase == UpdatingPhase.ConfirmUpdate)
            {
                if (total > 1 && !multiConnectionRaised)
                {
                    multiConnectionRaised = true;
                    MultiConnectionErrorConfirmed = false;
                    NotifyPropertyChanged(nameof(MultiConnectionError));
                }
                // The model is dropped only when there is not exactly one unit. An update waiting
                // for confirmation keeps its unit for as long as it stays alone.
                if (total != 1 && connectedModel != ConnectedModel.NotConnected)
                {
                    SetConnected(ConnectedModel.NotConnected);
                }
                return false;
            }
            // Reached only with exactly one unit outside ConfirmUpdate, so the multiple-connection
            // error can be raised again if a second unit appears later.
            multiConnectionRaised = false;
            // With a total of 1, exactly one entry is 1, and index 0 is always 0, so the cast
            // yields a real model. For example, counts {0, 0, 1, 0, 0} give index 2, which is ONE.
            ConnectedModel model = (ConnectedModel)Array.IndexOf(units, 1);
            bool onlyDfu = HidSearchModel.Id_Hid_A[index] == "" && HidSearchModel.Id_Hid_B[index] == "";
            // The same unit in the same mode as last round is not re-read, so a steady connection
            // costs one search per second and no PS key traffic.
            if (model == connectedModel && onlyDfu == foundOnlyInDfu
                && HidSearchModel.Id_Hid_A[index] == ConnectedDeviceInstance_HID_A && HidSearchModel.Id_Hid_B[index] == ConnectedDeviceInstance_HID_B
                && HidSearchModel.Id_Dfu_A[index] == ConnectedDeviceInstance_DFU_A && HidSearchModel.Id_Dfu_B[index] == ConnectedDeviceInstance_DFU_B)
            {
                return false;
            }
            // The IDs and the DFU flag are stored before SetConnected, because SetConnected checks
            // foundOnlyInDfu to decide whether to read the unit.
            ConnectedDeviceInstance_HID_A = HidSearchModel.Id_Hid_A[index];
            ConnectedDeviceInstance_HID_B = HidSearchModel.Id_Hid_B[index];
            ConnectedDeviceInstance_DFU_A = HidSearchModel.Id_Dfu_A[index];
            ConnectedDeviceInstance_DFU_B = HidSearchModel.Id_Dfu_B[index];
            foundOnlyInDfu = onlyDfu;
            SetConnected(model);
            return true;
        }

        /// <summary>
        /// Takes the model, reads the unit (when it shows in HID mode) and raises "ConnectedModel".
        /// </summary>
        private void SetConnected(ConnectedModel model)
        {
            // The order matters: ReadUnit and ApplyUnitWords use bcom and connectedModel, so both
            // must point at the new model before any read.
            bcom = GetBcom(model);
            connectedModel = model;
            if (model == ConnectedModel.NotConnected)
            {
                // Clearing the IDs makes the next single-unit round count as a new connection,
                // even for the same unit.
                ConnectedDeviceInstance_HID_A = ConnectedDeviceInstance_HID_B = ConnectedDeviceInstance_DFU_A = ConnectedDeviceInstance_DFU_B = "";
                foundOnlyInDfu = false;
                ClearUnitValues();
            }
            else if (foundOnlyInDfu || !ReadUnit())
            {
                // A unit seen only in DFU mode cannot be read over HID, and a failed read leaves
                // nothing trustworthy. Either way the values are zeroed, but the model stays
                // connected.
                ClearUnitValues();
            }
            // This line is logged on disconnection too, where both versions are empty.
            Logger.LoggerClass.LoggerPush("Connected model: " + connectedModel.ToString() + " " + DeviceVersionA + "/" + DeviceVersionB, false, false);
            NotifyPropertyChanged("ConnectedModel");
        }

        private void ClearUnitValues()
        {
            // Zeroing the version makes every enability query and GetEqualizerModes answer for
            // version 0.0.
            versionMajor = versionMinor = 0;
            DeviceVersionA = DeviceVersionB = "";
            // An empty dictionary makes every Word 0 and the name empty. Passing true clears the
            // pending settings as well.
            ApplyUnitWords(new Dictionary<ushort, ushort[]>(), true);
        }
        #endregion

        #region PS keys
        // How settings sit in the unit's PS keys, as 16-bit words (one place for the whole program; the unit
        // stand-in's data files follow it). Every key but the version is on chip A.
        //   GetPsKeyVersion (each chip)  {major, minor}
        //   GetPsKeyVol1                 {HFP volume, A2DP volume, intercom volume, beep volume (a GetVolBeepStages value)}
        //   GetPsKeyVol2                 {side tone stage}
        //   GetPsKeyConfig1              {goldwing mode, intercom share, tandem share, volume memory, redial}
        //   GetPsKeyConfig2              {dual stream, B-Link search SE, mic-off guidance}
        //   GetPsKeyConfig3              {intercom mic gain stage, equalizer mode, handheld mic gain stage}
        //   GetPsKeyDisableUnivAG        {universal AG restriction}
        //   GetPsKeyDeviceName           one character per word, at most 14
        private ushort[] SettingKeys()
        {
            // The order is free, because ReadUnit stores each key's words in a dictionary keyed by
            // the key number.
            return new ushort[] { bcom.GetPsKeyVol1(), bcom.GetPsKeyVol2(), bcom.GetPsKeyConfig1(), bcom.GetPsKeyConfig2(), bcom.GetPsKeyConfig3(), bcom.GetPsKeyDisableUnivAG(), bcom.GetPsKeyDeviceName() };
        }

        /// <summary>
        /// Reads one PS key of the connected chip. Null when the request or the response fails.
        /// </summary>
        private static ushort[] ReadPsKey(ushort key)
        {
            // 32 bytes hold a 4-byte header plus at most 14 two-byte words (4 + 28).
            byte[] response = new byte[32];
            // The checks short-circuit, so no response is read when the request fails. The
            // response must start with 0x03 and echo the key high byte first. For example, key
            // 0x1234 needs bytes 0x12 and 0x34 at positions 1 and 2.
            if (HidCommandModel.ReadRequest(key) != 0 || HidCommandModel.ReadExtendResponse(response) != 0
                || response[0] != 0x03 || response[1] != (byte)(key >> 8) || response[2] != (byte)(key & 0xff))
            {
                Logger.LoggerClass.LoggerPush("PS key read failed:" + key.ToString() + "," + HidCommandModel.GetLastError(), false, false);
                return null;
            }
            // Byte 3 gives the word count, capped at 14 so the last word uses bytes 30 and 31 and
            // never reads past the buffer.
            ushort[] words = new ushort[Math.Min((int)response[3], 14)];
            for (int i = 0; i < words.Length; i++)
            {
                // Words arrive high byte first. For example, bytes 0x01 and 0x02 give 0x0102.
                words[i] = (ushort)((response[4 + 2 * i] << 8) | response[5 + 2 * i]);
            }
            return words;
        }

        /// <summary>
        /// Builds the mirror of the read layout with 0x04 as the first byte and returns true only
        /// when the request call returns 0; no response is checked. Callers must pass at most 14
        /// words, because a longer array runs past the 32-byte buffer and throws.
        /// </summary>
        private static bool WritePsKey(ushort key, ushort[] words)
        {
            byte[] request = new byte[32];
            request[0] = 0x04;
            request[1] = (byte)(key >> 8);
            request[2] = (byte)(key & 0xff);
            request[3] = (byte)words.Length;
            for (int i = 0; i < words.Length; i++)
            {
                request[4 + 2 * i] = (byte)(words[i] >> 8);
                request[5 + 2 * i] = (byte)(words[i] & 0xff);
            }
            int result = HidCommandModel.WriteExtendRequest(request);
            if (result != 0)
            {
                Logger.LoggerClass.LoggerPush("PS key write failed:" + key.ToString() + "," + result.ToString() + "," + HidCommandModel.GetLastError(), false, false);
            }
            return result == 0;
        }

        private static short[] ReadVersion(ushort key)
        {
            ushort[] words = ReadPsKey(key);
            // Gives null when the read failed or returned fewer than two words. The cast to short
            // turns a word of 0xFFFF into -1.
            return words != null && words.Length >= 2 ? new short[] { (short)words[0], (short)words[1] } : null;
        }

        /// <summary>
        /// Reads the versions of both chips and every setting over HID. False when a chip cannot be read.
        /// </summary>
        private bool ReadUnit()
        {
            // When this first connection fails, nothing is read, and SetConnected clears the
            // values.
            if (!ConnectDevice(true, true))
            {
                return false;
            }
            short[] versionA = ReadVersion(bcom.GetPsKeyVersion());
            var words = new Dictionary<ushort, ushort[]>();
            // A key that fails to read is stored as null. Word turns it into 0, so only the
            // versions decide whether the read as a whole succeeds.
            foreach (ushort key in SettingKeys())
            {
                words[key] = ReadPsKey(key);
            }
            // The first connection is closed before the second chip is opened.
            DisconnectDevice();
            // A single-chip model reuses chip A's version for B, so both version strings match and
            // NeedReinstallation does not flag it.
            short[] versionB = versionA;
            if (bcom.GetIs2chip())
            {
                versionB = ConnectDevice(false, true) ? ReadVersion(bcom.GetPsKeyVersion()) : null;
                DisconnectDevice();
            }
            // On failure no property is touched, so SetConnected's ClearUnitValues is what resets
            // them.
            if (versionA == null || versionB == null)
            {
                return false;
            }
            versionMajor = versionA[0];
            versionMinor = versionA[1];
            // For example, version words {3, 1} give "V3.1".
            DeviceVersionA = "V" + versionA[0] + "." + versionA[1];
            DeviceVersionB = "V" + versionB[0] + "." + versionB[1];
            ApplyUnitWords(words, true);
            return true;
        }

        private static ushort Word(Dictionary<ushort, ushort[]> words, ushort key, int i)
        {
            // Returns 0 for a missing key, a null array from a failed read, or an array too short
            // for index i.
            return words.TryGetValue(key, out ushort[] w) && w != null && w.Length > i ? w[i] : (ushort)0;
        }

        /// <summary>
        /// Sets the unit values from the words of its keys (layout above) and, with toPending, the pending
        /// settings as well.
        /// </summary>
        private void ApplyUnitWords(Dictionary<ushort, ushort[]> words, bool toPending)
        {
            ushort vol1 = bcom.GetPsKeyVol1(), config1 = bcom.GetPsKeyConfig1(), config2 = bcom.GetPsKeyConfig2(), config3 = bcom.GetPsKeyConfig3();
            volHFP = Word(words, vol1, 0);
            volA2DP = Word(words, vol1, 1);
            volIC = Word(words, vol1, 2);
            intercomShare = Word(words, config1, 1);
            // The raw beep word is turned into a stage by the model, using the chip A version. It
            // is forced to 0 with no unit, so bcom is not asked for a stage then.
            VolBeepStage = connectedModel == ConnectedModel.NotConnected ? (ushort)0 : bcom.GetVolBeepStage(versionMajor, versionMinor, Word(words, vol1, 3));
            VolSideToneStage = Word(words, bcom.GetPsKeyVol2(), 0);
            GoldwingMode = Word(words, config1, 0) != 0;
            TandemShare = Word(words, config1, 2) != 0;
            VolumeMemory = Word(words, config1, 3) != 0;
            Redial = Word(words, config1, 4) != 0;
            DualStream = Word(words, config2, 0) != 0;
            BLinkSearchSE = Word(words, config2, 1) != 0;
            MicOffGuidance = Word(words, config2, 2) != 0;
            IcMicGainStage = Word(words, config3, 0);
            EqualizerMode = Word(words, config3, 1);
            HfMicGainStage = Word(words, config3, 2);
            UniversalAgRestliction = Word(words, bcom.GetPsKeyDisableUnivAG(), 0) != 0;
            // Each word becomes one char. A missing or failed name key gives an empty name.
            ushort[] name = words.TryGetValue(bcom.GetPsKeyDeviceName(), out ushort[] n) && n != null ? n : new ushort[0];
            DeviceName = new string(name.Select(c => (char)c).ToArray());
            if (toPending)
            {
                VolBeepStageSetting = VolBeepStage;
                VolSideToneStageSetting = VolSideToneStage;
                GoldwingModeSetting = GoldwingMode;
                UniversalAgRestlictionSetting = UniversalAgRestliction;
                TandemShareSetting = TandemShare;
                VolumeMemorySetting = VolumeMemory;
                RedialSetting = Redial;
                DualStreamSetting = DualStream;
                BLinkSearchSESetting = BLinkSearchSE;
                MicOffGuidanceSetting = MicOffGuidance;
                IcMicGainStageSetting = IcMicGainStage;
                EqualizerModeSetting = EqualizerMode;
                HfMicGainStageSetting = HfMicGainStage;
                DeviceNameSetting = DeviceName;
            }
        }
        #endregion

        #region Reads for the views
        /// <summary>
        /// These simply forward to the current model object. With no unit they answer for the
        /// object GetBcom returns for NotConnected.
        /// </summary>
        public string GetModelName() { return bcom.GetModelName(); }
        public string GetDefaultDeviceName() { return bcom.GetDefaultDeviceName(); }
        public bool GetIs2chip() { return bcom.GetIs2chip(); }

        /// <summary>
        /// A unit found only in DFU mode, or whose chips report different versions, needs its firmware installed again.
        /// </summary>
        public bool NeedReinstallation()
        {
            // Always false with no unit. Example: chips at "V3.1" and "V3.0" give true. After a
            // failed read both strings are "", so only foundOnlyInDfu can make it true.
            return connectedModel != ConnectedModel.NotConnected && (foundOnlyInDfu || DeviceVersionA != DeviceVersionB);
        }

        /// <summary>
        /// All enability queries pass the chip A version. They therefore report for 0.0 until a
        /// unit has been read successfully.
        /// </summary>
        public bool IsGoldwingSettingEnabled() { return bcom.GetGoldWingEnability(versionMajor, versionMinor); }
        public bool IsUnivAGEnabled() { return bcom.GetUnivAGEnability(versionMajor, versionMinor); }
        public bool IsTandemShareSettingEnabled() { return bcom.GetTandemShareEnability(versionMajor, versionMinor); }
        public bool IsBeepVolEnabled() { return bcom.GetBeepVolEnability(versionMajor, versionMinor); }
        public bool IsSideToneVolEnabled() { return bcom.GetSideToneVolEnability(versionMajor, versionMinor); }
        public bool IsVolumeMemoryEnabled() { return bcom.GetVolumeMemoryEnability(versionMajor, versionMinor); }
        public bool IsRedialEnabled() { return bcom.GetRedialEnability(versionMajor, versionMinor); }
        public bool IsDualStreamEnabled() { return bcom.GetDualStreamEnability(versionMajor, versionMinor); }
        public bool IsIcMicGainStageEnabled() { return bcom.GetIcMicGainEnability(versionMajor, versionMinor); }
        public bool IsBLinkSearchSEEnabled() { return bcom.GetBLinkSearchSEEnability(versionMajor, versionMinor); }
        public bool IsMicOffGuidanceEnabled() { return bcom.GetMicOffGuidanceEnability(versionMajor, versionMinor); }
        public bool IsEqualizerEnabled() { return bcom.GetEqualizerEnability(versionMajor, versionMinor); }
        public bool IsHfMicGainStageEnabled() { return bcom.GetHfMicGainEnability(versionMajor, versionMinor); }

        public ReadOnlyCollection<short> GetRedialEnableVersion() { return bcom.GetRedialEnableVersion(); }
        public ReadOnlyCollection<short> GetDualStreamEnableVersion() { return bcom.GetDualStreamEnableVersion(); }
        public ReadOnlyCollection<short> GetIcMicGainEnableVersion() { return bcom.GetIcMicGainEnableVersion(); }
        public ReadOnlyCollection<short> GetBLinkSearchSEEnableVersion() { return bcom.GetBLinkSearchSEEnableVersion(); }
        public ReadOnlyCollection<short> GetMicOffGuidanceEnableVersion() { return bcom.GetMicOffGuidanceEnableVersion(); }
        public ReadOnlyCollection<short> GetEqualizerEnableVersion() { return bcom.GetEqualizerEnableVersion(); }
        public ReadOnlyCollection<short> GetHfMicGainEnableVersion() { return bcom.GetHfMicGainEnableVersion(); }

        /// <summary>
        /// Modes depend on the chip A version, as with the enability queries.
        /// </summary>
        public ReadOnlyCollection<EqualizerMode> GetEqualizerModes() { return bcom.GetEqualizerModes(versionMajor, versionMinor); }
        public ushort GetDefaultEqValue() { return bcom.GetDefaultEqualizerMode().val; }

        /// <summary>
        /// True when version a.b is the version c.d or newer.
        /// </summary>
        private static bool FormerVersionIsEqualOrNewer(short aMajor, short aMinor, int cMajor, int cMinor)
        {
            // Examples against 5.2: 6.0 gives true, 5.2 gives true, and 5.1 gives false because
            // the majors match and 1 < 2.
            return aMajor > cMajor || (aMajor == cMajor && aMinor >= cMinor);
        }

        /// <summary>
        /// The PID of chip A or B of the connected model in HID or DFU mode; false when the model has none.
        /// </summary>
        private bool GetPID(bool IsChipA, bool IsHid, out ushort pid)
        {
            pid = IsChipA ? (IsHid ? bcom.GetPidHidA() : bcom.GetPidDfuA()) : (IsHid ? bcom.GetPidHidB() : bcom.GetPidDfuB());
            // False when the model's PID is 0, or when chip B is asked for on a single-chip model.
            // For ONE, chip B gives PID 0 and false.
            return pid != 0 && (IsChipA || bcom.GetIs2chip());
        }
        #endregion

        #region Models
        private partial class SB6X
        {
            /// <summary>
            /// Beep volumes of versions before 3.0, in stage order.
            /// </summary>
            private static readonly ReadOnlyCollection<ushort> VolBeepStagesBeforeV3p0 = Array.AsReadOnly(new ushort[] { 5, 9, 13 });
            /// <summary>
            /// Stored as {major, minor}, matching the 5, 2 passed to FormerVersionIsEqualOrNewer
            /// below.
            /// </summary>
            private static readonly ReadOnlyCollection<short> EqualizerVersion = Array.AsReadOnly(new short[] { 5, 2 });

            /// <summary>
            /// The equalizer came with 5.2, the first version GetEqualizerModes gives modes for.
            /// </summary>
            internal override bool GetEqualizerEnability(short versionMajor, short versionMinor) { return DeviceControlModel.FormerVersionIsEqualOrNewer(versionMajor, versionMinor, 5, 2); }
            internal override ReadOnlyCollection<short> GetEqualizerEnableVersion() { return EqualizerVersion; }
        }

        /// <summary>
        /// Models that keep their state (latest version, guidance list, HasDfu) like SB6X.
        /// </summary>
        private abstract class BCOMModel : BCOM
        {
            /// <summary>
            /// Each model instance keeps its own copy of this state, so values set for one model do
            /// not show on another.
            /// </summary>
            private bool HasDfu = false;
            private string latestVersion = string.Empty;
            private List<Definitions.Guidance> GuidanceLanguage = new List<Definitions.Guidance>();

            internal override string GetLatestVersion() { return latestVersion; }
            internal override void SetLatestVersion(string version) { latestVersion = version; }
            internal override List<Definitions.Guidance> GetGuidanceLanguage() { return GuidanceLanguage; }
            /// <summary>
            /// The list reference is stored, not a copy, so later changes made through the caller's
            /// list show here.
            /// </summary>
            internal override void SetGuidanceLanguage(List<Definitions.Guidance> list) { GuidanceLanguage = list; }
            internal override bool GetHasDfu() { return HasDfu; }
            internal override void SetHasDfu(bool param) { HasDfu = param; }
            /// <summary>
            /// These models have no default certification number for any version.
            /// </summary>
            internal override string GetDefaultCertificationNumber(short versionMajor, short versionMinor) { return string.Empty; }
        }

        /// <summary>
        /// A single-chip model: its chip B PIDs are 0, which makes GetPID fail for chip B.
        /// </summary>
        private class ONE : BCOMModel
        {
            internal override bool GetIs2chip() { return false; }
            internal override string GetModelId() { return "2"; }
            internal override ushort GetPidHidA() { return 0xFFF9; }
            internal override ushort GetPidHidB() { return 0; }
            internal override ushort GetPidDfuA() { return 0xFFF8; }
            internal override ushort GetPidDfuB() { return 0; }
            internal override string GetModelName() { return "ONE"; }
            internal override string GetDefaultDeviceName() { return "B+COM ONE"; }
        }

        private class SB6XR : BCOMModel
        {
            internal override string GetModelId() { return "3"; }
            internal override ushort GetPidHidA() { return 0xFFF2; }
            internal override ushort GetPidHidB() { return 0xFFF3; }
            internal override ushort GetPidDfuA() { return 0xFFF0; }
            internal override ushort GetPidDfuB() { return 0xFFF1; }
            internal override string GetModelName() { return "SB6XR"; }
            internal override string GetDefaultDeviceName() { return "B+COM6XR"; }
        }

        private class SX1 : BCOMModel
        {
            internal override string GetModelId() { return "4"; }
            internal override ushort GetPidHidA() { return 0xFFEE; }
            internal override ushort GetPidHidB() { return 0xFFEF; }
            internal override ushort GetPidDfuA() { return 0xFFEC; }
            internal override ushort GetPidDfuB() { return 0xFFED; }
            internal override string GetModelName() { return "SX1"; }
            internal override string GetDefaultDeviceName() { return "B+COM SX1"; }
        }
        #endregion
    }
}
