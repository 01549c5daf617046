using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace SB_Setting_Tool.Models
{
    public sealed partial class DeviceControlModel
    {
        #region Update state
        private ushort _progressValue;
        public ushort ProgressValue { get => _progressValue; private set => SetValue(ref _progressValue, value); }
        private long _elapsedMiliSecond;
        /// <summary>
        /// Raised on every assignment: each poll of the upgrade progress is a tick for the progress view.
        /// </summary>
        public long ElapsedMiliSecond { get => _elapsedMiliSecond; private set { _elapsedMiliSecond = value; NotifyPropertyChanged(nameof(ElapsedMiliSecond)); } }
        private int _dfuRetryCount;
        public int dfuRetryCount { get => _dfuRetryCount; private set => SetValue(ref _dfuRetryCount, value); }
        public int DfuNumber { get; private set; }
        public long Size_A { get; private set; }
        public long Size_B { get; private set; }
        public double DfuSizeAperBRatio { get; private set; }

        private string _installVersion = "";
        public string InstallVersion { get => _installVersion; set => SetValue(ref _installVersion, value); }
        private string _deviceVersionNew = "";
        public string DeviceVersionNew { get => _deviceVersionNew; private set => SetValue(ref _deviceVersionNew, value); }
        /// <summary>
        /// Language of the package to install, "ja" or "en" (the Connect tab's combo).
        /// </summary>
        public string InstallLanguage { get; set; } = "ja";

        /// <summary>
        /// An AMD processor, as the system reports its vendor; its USB needs chip B reset after chip A.
        /// </summary>
        private readonly bool IsAMD = (Environment.GetEnvironmentVariable("PROCESSOR_IDENTIFIER") ?? "").Contains("AuthenticAMD");
        private bool dfuA_found;
        private bool dfuB_found;
        private string firmwareFileA = "";
        private string firmwareFileB = "";
        #endregion

        #region Versions and packages
        public IEnumerable<string> EnumerateFiles(string pathDir)
        {
            FileModel.EnumerateFiles(pathDir, out IEnumerable<string> files);
            return files.ToArray();
        }

        private static int[] VersionNumbers(string version)
        {
            string[] parts = version.Substring(1).Split('.');
            return new int[] { int.TryParse(parts[0], out int major) ? major : 0, parts.Length > 1 && int.TryParse(parts[1], out int minor) ? minor : 0 };
        }

        /// <summary>
        /// Sorts versions such as "V5.4" ascending by major, then minor number, so V5.10 follows V5.9.
        /// </summary>
        public void SortVersionArray(ref string[] versions)
        {
            versions = versions.OrderBy(v => VersionNumbers(v)[0]).ThenBy(v => VersionNumbers(v)[1]).ToArray();
        }

        private string PackageFolder() { return LocalRoot + @"dfu\" + GetModelName() + @"\"; }

        /// <summary>
        /// The newest release version among the connected model's local packages, or "".
        /// </summary>
        private void SetDeviceVersionNew()
        {
            string[] versions = connectedModel == ConnectedModel.NotConnected ? new string[0] : EnumerateFiles(PackageFolder())
                .Select(f => Path.GetFileName(f.Replace('\\', '/'))).Where(f => !f.Contains(".tmp") && f.EndsWith(".zip") && f.Contains("_V"))
                .Select(f => f.Substring(f.IndexOf("_V") + 1, f.LastIndexOf('_') - f.IndexOf("_V") - 1)).Distinct().ToArray();
            SortVersionArray(ref versions);
            DeviceVersionNew = versions.LastOrDefault() ?? "";
        }
        #endregion

        #region Update
        /// <summary>
        /// The number of units the search finds; -1 when the search itself fails.
        /// </summary>
        private async Task<int> CheckDeviceBeforeUpdatingStart()
        {
            try
            {
                await HidSearchModel.GetConnectedHidDevice();
                return CountUnits().Sum();
            }
            catch (Exception e)
            {
                Logger.LoggerClass.LoggerPush("Search before updating failed: " + e.Message, false, false);
                return -1;
            }
        }

        /// <summary>
        /// Extracts the package of InstallVersion and InstallLanguage, switches each chip into DFU and confirms it
        /// there (DriverCheck while a chip does not show up), then ends in ConfirmUpdate. A missing or broken
        /// package raises "UpdatePreparationError", a unit lost meanwhile "DfuDisconnectError"; both end in Standby.
        /// Nothing is raised before the caller gets the task back, so the results reach a window shown meanwhile.
        /// </summary>
        public async Task PrepareDfuUpdating(bool retry)
        {
            await Task.Yield();
            Logger.LoggerClass.LoggerPush("Prepare DFU " + InstallVersion + " " + InstallLanguage + (retry ? " (retry)" : ""), false, false);
            updatingPhase = UpdatingPhase.DfuTransition;
            string package = GetModelName() + "_" + InstallVersion + "_" + InstallLanguage;
            string folder = PackageFolder() + package;
            firmwareFileA = folder + @"\" + GetModelName() + "_" + InstallVersion + "_A.dfu";
            firmwareFileB = folder + @"\" + GetModelName() + "_" + InstallVersion + "_B.dfu";
            FileModel.DirectoryDelete(folder);
            if (await FileModel.ZipExtractAsync(PackageFolder() + package + ".zip", folder) != FileModel.ZipExtractError.ErrorNone
                || !File.Exists(firmwareFileA) || (GetIs2chip() && !File.Exists(firmwareFileB)))
            {
                Logger.LoggerClass.LoggerPush("Update package not usable: " + package, false, true);
                NotifyPropertyChanged("UpdatePreparationError");
                updatingPhase = UpdatingPhase.Standby;
                return;
            }
            Size_A = new FileInfo(firmwareFileA).Length;
            Size_B = GetIs2chip() ? new FileInfo(firmwareFileB).Length : 0;
            DfuSizeAperBRatio = Size_A > 0 ? (double)Size_B / Size_A : 0;

            dfuA_found = SwitchToDfu(true);
            dfuB_found = GetIs2chip() && SwitchToDfu(false);
            bool ready = false;
            for (int round = 0; round < 30 && updatingPhase != UpdatingPhase.Standby; round++)
            {
                await Task.Delay(1000);
                if (ready = InDfu(true) && (!GetIs2chip() || InDfu(false)))
                {
                    break;
                }
                if (await CheckDeviceBeforeUpdatingStart() == 0)
                {
                    break;
                }
                if (updatingPhase == UpdatingPhase.DfuTransition)
                {
                    updatingPhase = UpdatingPhase.DriverCheck;
                }
            }
            if (updatingPhase == UpdatingPhase.Standby)
            {
                return;
            }
            if (!ready)
            {
                Logger.LoggerClass.LoggerPush("Unit lost while preparing the update", false, true);
                NotifyPropertyChanged("DfuDisconnectError");
                updatingPhase = UpdatingPhase.Standby;
                return;
            }
            updatingPhase = UpdatingPhase.ConfirmUpdate;
        }

        private bool InDfu(bool IsChipA)
        {
            bool result = ConnectDevice(IsChipA, false);
            DisconnectDevice();
            return result;
        }

        /// <summary>
        /// Sends the DFU-in command to a chip in HID. True when the chip was in DFU already.
        /// </summary>
        private bool SwitchToDfu(bool IsChipA)
        {
            if (InDfu(IsChipA))
            {
                return true;
            }
            DfuIn(IsChipA);
            DisconnectDevice();
            return false;
        }

        /// <summary>
        /// Writes chip A, then chip B, and resets both back to HID. Success leaves ProgressValue at 100,
        /// clears IsUpgrading and reads the unit again; a failure raises "UpdateWritingError" and ends in Error.
        /// </summary>
        public async Task StartUpdating(bool retry)
        {
            Logger.LoggerClass.LoggerPush("Start updating " + InstallVersion + (retry ? " (retry)" : ""), false, false);
            IsUpgrading = true;
            updatingPhase = UpdatingPhase.Updating;
            ProgressValue = 0;
            DfuNumber = 1;
            bool result = await upgrade(firmwareFileA, true);
            if (result && GetIs2chip())
            {
                ProgressValue = 0;
                DfuNumber = 2;
                result = await upgrade(firmwareFileB, false);
            }
            await resetBoth(false);
            if (result)
            {
                ProgressValue = 100;
                IsUpgrading = false;
                SetConnected(connectedModel);
                return;
            }
            Logger.LoggerClass.LoggerPush("Update writing failed: " + InstallVersion, false, true);
            NotifyPropertyChanged("UpdateWritingError");
            IsUpgrading = false;
            updatingPhase = UpdatingPhase.Error;
        }

        /// <summary>
        /// Cancels at the confirmation: resets the chips back to HID and returns to Standby.
        /// </summary>
        public async Task QuitDfu()
        {
            await resetBoth(true);
            dfuA_found = dfuB_found = false;
            updatingPhase = UpdatingPhase.Standby;
        }
        #endregion
    }
}
