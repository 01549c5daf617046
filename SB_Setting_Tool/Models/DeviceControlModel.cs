/*
 * Drives firmware upgrade and reset of a device with one or two chips, A and B, through the static
 * HidCommandModel, and holds per-model constants. Each chip is reached either on its DFU endpoint
 * or on its HID endpoint, chosen by the IsHid flag of SendConnectCommand. Only one connection is
 * open at a time, because ConnectDevice always disconnects first. upgrade runs upgrade1file; when
 * that returns -12 it rescans with HidSearchModel, puts chips found in HID back into DFU with
 * DfuIn, and tries again. The nested BCOM classes supply PIDs, PS key numbers, defaults and
 * version-gated feature flags through the shared static instances and the bcom field.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace SB_Setting_Tool.Models
{
    using EqualizerMode = EQ.EqualizerMode;

    public sealed partial class DeviceControlModel
    {
        #region Upgrade
        /// <summary>
        /// Flashes one file to the chip selected by IsChipA over its DFU endpoint. It returns 0 on
        /// success, -32 when no PID is available, or the nonzero code of the first HidCommandModel
        /// step that failed.
        /// </summary>
        private async Task<int> upgrade1file(string filename, bool IsChipA)
        {
            int result;
            // Up to 200 connect attempts are made back to back with no delay. The loop stops on
            // the first 0 result or when the counter reaches 0, so after 200 failures result holds
            // the last error code.
            int connectRetry = 200;
            do
            {
                // IsHid is false, so the connection is made to the chip's DFU PID; a chip still
                // running as HID will not answer here.
                result = SendConnectCommand(IsChipA, false);
                connectRetry--;
            } while (connectRetry > 0 && result != 0);

            if (result == 0)
            {
                Logger.LoggerClass.LoggerPush("upgrade1file @ 1", false, false);
                // StartUpgrade is called only on an open DFU connection. The stopwatch starts
                // right after it, so ElapsedMiliSecond measures transfer time and not connect
                // time.
                result = HidCommandModel.StartUpgrade(filename);
                Stopwatch stopwatch = Stopwatch.StartNew();
                if (result == 0)
                {
                    Logger.LoggerClass.LoggerPush("upgrade1file @ 3", false, false);
                    // Progress is polled once a second and copied to ProgressValue as a byte. The
                    // loop has no time limit and ends only when the reported progress is exactly
                    // 100.
                    while ((ProgressValue = (byte)HidCommandModel.GetUpgradeProgress()) != 100)
                    {
                        Logger.LoggerClass.LoggerPush("upgrade1file-" + ProgressValue.ToString() + " @ 7", false, false);
                        // ElapsedMiliSecond is refreshed on each poll and once more after the
                        // loop, so a listener sees the final duration once progress reaches 100.
                        ElapsedMiliSecond = stopwatch.ElapsedMilliseconds;
                        await Task.Delay(1000);
                    }
                    Logger.LoggerClass.LoggerPush("upgrade1file-" + ProgressValue.ToString() + " @ 8", false, false);
                    ElapsedMiliSecond = stopwatch.ElapsedMilliseconds;

                    // The final status comes from GetUpgradeResult, not from the progress value. A
                    // run that reaches 100 can still return a nonzero code, such as the -12 that
                    // upgrade retries on.
                    result = HidCommandModel.GetUpgradeResult();
                    if (result == 0)
                    {
                        Logger.LoggerClass.LoggerPush("upgrade1file-" + ProgressValue.ToString() + " @ 5", false, false);
                    }
                    else
                    {
                        Logger.LoggerClass.LoggerPush("Update Result Error:" + result.ToString() + ", " + HidCommandModel.GetLastError(), false, false);
                    }
                    // The connection is closed on both the success and the error branch. The next
                    // step, a rescan or a reset, opens its own connection.
                    DisconnectDevice();
                    stopwatch.Reset();
                    stopwatch.Stop();
                }
                else
                {
                    Logger.LoggerClass.LoggerPush("Update Start Error:" + result.ToString() + ", " + HidCommandModel.GetLastError(), false, false);
                    // When StartUpgrade fails, the open DFU connection gets a Reset before it is
                    // closed.
                    HidCommandModel.Reset();
                    DisconnectDevice();
                }
            }
            else
            {
                // No DisconnectDevice is called on this branch, because no connect attempt
                // succeeded.
                Logger.LoggerClass.LoggerPush("Update Connection Error:" + result.ToString() + ", " + HidCommandModel.GetLastError(), false, false);
            }
            return result;
        }

        /// <summary>
        /// Upgrades one chip with retries and returns true only when the last upgrade1file call
        /// returned 0. Only the -12 code is retried; any other nonzero code ends the loop at once
        /// and yields false.
        /// </summary>
        private async Task<bool> upgrade(string dfuFilePath, bool isChipA)
        {
            // At most three upgrade1file calls are made. With -12 each time: call 1 makes
            // dfuRetryCount 1, call 2 makes it 2, and call 3 meets 2 >= 2 and breaks with result
            // -12.
            const int maxRetryCount = 2;
            int result = 0;
            // These flags are declared once, outside the retry loop, so their values carry from
            // one retry to the next.
            bool dfuAFound = false;
            bool hidAFound = false;
            bool dfuBFound = false;
            bool hidBFound = false;
            bool needWait = false;
            // dfuRetryCount is a field, not a local, so other code can read the current retry
            // number while the upgrade runs.
            dfuRetryCount = 0;

            while ((result = await upgrade1file(dfuFilePath, isChipA)) == -12)
            {
                if (dfuRetryCount >= maxRetryCount)
                {
                    break;
                }
                dfuRetryCount++;
                Logger.LoggerClass.LoggerPush("Upgrade retry " + dfuRetryCount.ToString() + "/" + maxRetryCount.ToString(), false, false);
                // This delay gives the chips time to re-enumerate after the failed attempt before
                // the device list is scanned.
                await Task.Delay(4000);

                // Models with a single chip have no chip B
                if (!bcom.GetIs2chip())
                {
                    // A single-chip model marks chip B as present, so the search loop below and
                    // the chip B DfuIn step depend on chip A alone.
                    dfuBFound = hidBFound = true;
                }

                int searchCount = 0;
                // The loop runs until each chip is seen on either its DFU or its HID endpoint. It
                // allows five scans, each after a one-second delay, and returns false if the chips
                // are still missing after the fifth.
                while ((!dfuAFound && !hidAFound) || (!dfuBFound && !hidBFound))
                {
                    if (searchCount >= 5)
                    {
                        return false;
                    }
                    await Task.Delay(1000);
                    await HidSearchModel.GetConnectedHidDevice();
                    // HidSearchModel keeps two slots per counter and id array, and the IsEven flag
                    // picks which slot holds the latest scan.
                    int index = HidSearchModel.IsEven ? 0 : 1;

                    switch (connectedModel)
                    {
                        case ConnectedModel.SB6X:
                            // A chip counts as found only when exactly one matching device exists,
                            // its id equals the instance recorded for this connection, and its
                            // error entry is 0. Two devices of the same kind therefore leave it
                            // unfound.
                            dfuAFound = HidSearchModel.Count_SB6X_DFU_A[index] == 1 && HidSearchModel.Id_Dfu_A[index] == ConnectedDeviceInstance_DFU_A && HidSearchModel.Error_Dfu_A[index] == 0;
                            if (!dfuAFound)
                            {
                                // The HID endpoint is checked only when DFU is not found, so at
                                // most one of the pair is true and DFU takes precedence.
                                hidAFound = HidSearchModel.Count_SB6X_HID_A[index] == 1 && HidSearchModel.Id_Hid_A[index] == ConnectedDeviceInstance_HID_A && HidSearchModel.Error_Hid_A[index] == 0;
                            }
                            dfuBFound = HidSearchModel.Count_SB6X_DFU_B[index] == 1 && HidSearchModel.Id_Dfu_B[index] == ConnectedDeviceInstance_DFU_B && HidSearchModel.Error_Dfu_B[index] == 0;
                            if (!dfuBFound)
                            {
                                hidBFound = HidSearchModel.Count_SB6X_HID_B[index] == 1 && HidSearchModel.Id_Hid_B[index] == ConnectedDeviceInstance_HID_B && HidSearchModel.Error_Hid_B[index] == 0;
                            }
                            break;
                        case ConnectedModel.ONE:
                            // The ONE case checks chip A only. Chip B flags set here stay false,
                            // so this loop can finish only when they were already set to true by
                            // the single-chip check above.
                            dfuAFound = HidSearchModel.Count_ONE_DFU[index] == 1 && HidSearchModel.Id_Dfu_A[index] == ConnectedDeviceInstance_DFU_A && HidSearchModel.Error_Dfu_A[index] == 0;
                            if (!dfuAFound)
                            {
                                hidAFound = HidSearchModel.Count_ONE_HID[index] == 1 && HidSearchModel.Id_Hid_A[index] == ConnectedDeviceInstance_HID_A && HidSearchModel.Error_Hid_A[index] == 0;
                            }
                            break;
                        case ConnectedModel.SB6XR:
                            dfuAFound = HidSearchModel.Count_SB6XR_DFU_A[index] == 1 && HidSearchModel.Id_Dfu_A[index] == ConnectedDeviceInstance_DFU_A && HidSearchModel.Error_Dfu_A[index] == 0;
                            if (!dfuAFound)
                            {
                                hidAFound = HidSearchModel.Count_SB6XR_HID_A[index] == 1 && HidSearchModel.Id_Hid_A[index] == ConnectedDeviceInstance_HID_A && HidSearchModel.Error_Hid_A[index] == 0;
                            }
                            dfuBFound = HidSearchModel.Count_SB6XR_DFU_B[index] == 1 && HidSearchModel.Id_Dfu_B[index] == ConnectedDeviceInstance_DFU_B && HidSearchModel.Error_Dfu_B[index] == 0;
                            if (!dfuBFound)
                            {
                                hidBFound = HidSearchModel.Count_SB6XR_HID_B[index] == 1 && HidSearchModel.Id_Hid_B[index] == ConnectedDeviceInstance_HID_B && HidSearchModel.Error_Hid_B[index] == 0;
                            }
                            break;
                        case ConnectedModel.SX1:
                            dfuAFound = HidSearchModel.Count_SX1_DFU_A[index] == 1 && HidSearchModel.Id_Dfu_A[index] == ConnectedDeviceInstance_DFU_A && HidSearchModel.Error_Dfu_A[index] == 0;
                            if (!dfuAFound)
                            {
                                hidAFound = HidSearchModel.Count_SX1_HID_A[index] == 1 && HidSearchModel.Id_Hid_A[index] == ConnectedDeviceInstance_HID_A && HidSearchModel.Error_Hid_A[index] == 0;
                            }
                            dfuBFound = HidSearchModel.Count_SX1_DFU_B[index] == 1 && HidSearchModel.Id_Dfu_B[index] == ConnectedDeviceInstance_DFU_B && HidSearchModel.Error_Dfu_B[index] == 0;
                            if (!dfuBFound)
                            {
                                hidBFound = HidSearchModel.Count_SX1_HID_B[index] == 1 && HidSearchModel.Id_Hid_B[index] == ConnectedDeviceInstance_HID_B && HidSearchModel.Error_Hid_B[index] == 0;
                            }
                            break;
                        default:
                            // A connected model with no case here ends the upgrade as failed and
                            // skips any further retry.
                            return false;
                    }
                    searchCount++;
                }

                // Put the chips found in HID back into DFU mode
                if (!dfuAFound && hidAFound)
                {
                    // DfuIn connects on chip A's HID endpoint and sends the DFU-entry command. A
                    // failure ends the upgrade, because a retry would not find a DFU endpoint.
                    if (DfuIn(true))
                    {
                        needWait = true;
                    }
                    else
                    {
                        return false;
                    }
                    DisconnectDevice();
                }
                // When IsAMD is set and chip A is the one being upgraded, chip B is left as it is;
                // otherwise chip B found in HID is switched to DFU as well.
                if ((!IsAMD || !isChipA) && !dfuBFound && hidBFound)
                {
                    if (DfuIn(false))
                    {
                        needWait = true;
                    }
                    else
                    {
                        return false;
                    }
                    DisconnectDevice();
                }
                if (needWait)
                {
                    // The wait happens only when at least one chip was told to enter DFU, giving
                    // it time to re-enumerate before upgrade1file tries to connect again.
                    await Task.Delay(4000);
                }
            }
            return result == 0;
        }

        /// <summary>
        /// Returns the model to the idle state; it is the only place in this code that sets
        /// updatingPhase to Standby and clears IsUpgrading.
        /// </summary>
        public void UpgradeComplete()
        {
            updatingPhase = UpdatingPhase.Standby;
            IsUpgrading = false;
        }
        #endregion

        #region Reset
        /// <summary>
        /// Tries to reset one chip through its DFU endpoint. If that endpoint does not answer, it
        /// checks the HID endpoint, and a chip already in HID counts as success. It returns false
        /// only when neither endpoint connects or the Reset call fails.
        /// </summary>
        private bool SendResetCommand(bool IsChipA)
        {
            string chip = IsChipA ? "A" : "B";
            bool result = ConnectDevice(IsChipA, false);
            if (result)
            {
                // Reset is sent on the DFU connection, and any nonzero code turns the result to
                // false even though the connection itself succeeded.
                int error = HidCommandModel.Reset();
                if (error != 0)
                {
                    result = false;
                    Logger.LoggerClass.LoggerPush("Send reset " + chip + " command failed:" + error.ToString() + "," + HidCommandModel.GetLastError(), false, false);
                }
                else
                {
                    Logger.LoggerClass.LoggerPush("Send reset " + chip + " command succeeded", false, false);
                }
                DisconnectDevice();
            }
            else
            {
                // A second ConnectDevice call replaces the failed DFU attempt. Its error log line
                // is still written for the DFU attempt first, so a chip already in HID produces
                // one connection-error entry.
                result = ConnectDevice(IsChipA, true);
                if (result)
                {
                    Logger.LoggerClass.LoggerPush("Found " + chip + " already in HID", false, false);
                    DisconnectDevice();
                }
            }
            return result;
        }

        /// <summary>
        /// Reports whether the chip now answers on its HID endpoint, which is how a finished reset
        /// is detected; the probe connection is closed at once.
        /// </summary>
        private bool ConfirmResetDone(bool IsChipA)
        {
            bool result = ConnectDevice(IsChipA, true);
            if (result)
            {
                DisconnectDevice();
                Logger.LoggerClass.LoggerPush("Found " + (IsChipA ? "A" : "B") + " in HID", false, false);
            }
            return result;
        }

        /// <summary>
        /// Resets both chips in two phases of up to ten rounds each, 100 ms apart. Phase one sends
        /// resets, and phase two waits until every chip answers as HID. Either phase stops early
        /// once CheckDeviceBeforeUpdatingStart returns 0.
        /// </summary>
        private async Task resetBoth(bool BeforeUpgrade = true)
        {
            Logger.LoggerClass.LoggerPush("Start DFU reset", false, false);
            int retryCount = 10;
            bool is2chip = bcom.GetIs2chip();
            // A chip starts as done, and is skipped, only before an upgrade and only when the
            // dfuA_found or dfuB_found field is set. On a single-chip model, chip B is always
            // treated as done.
            bool connA = BeforeUpgrade && dfuA_found;
            bool connB = !is2chip || (BeforeUpgrade && dfuB_found);
            bool found = true;

            while (found && (!connA || !connB) && retryCount > 0)
            {
                // Without IsAMD, chip B is reset before chip A. With IsAMD, chip A goes first,
                // followed by a one-second pause before chip B.
                if (!connB && !IsAMD)
                {
                    connB = SendResetCommand(false);
                }
                if (!connA)
                {
                    connA = SendResetCommand(true);
                }
                if (!connB && IsAMD)
                {
                    await Task.Delay(1000);
                    connB = SendResetCommand(false);
                }
                if (!connA || !connB)
                {
                    // A 0 from this check ends both phases. The found flag stays false, so the
                    // confirmation phase below is skipped.
                    if (await CheckDeviceBeforeUpdatingStart() == 0)
                    {
                        found = false;
                    }
                }
                retryCount--;
                await Task.Delay(100);
            }

            if (found)
            {
                retryCount = 10;
                // The confirmation phase starts from the dfu*_found fields alone, whatever
                // BeforeUpgrade was. A chip marked found is not probed for HID.
                connA = dfuA_found;
                connB = !is2chip || dfuB_found;
                while (found && (!connA || !connB) && retryCount > 0)
                {
                    if (!connB)
                    {
                        connB = ConfirmResetDone(false);
                    }
                    if (!connA)
                    {
                        connA = ConfirmResetDone(true);
                    }
                    if (!connA || !connB)
                    {
                        if (await CheckDeviceBeforeUpdatingStart() == 0)
                        {
                            found = false;
                        }
                    }
                    retryCount--;
                    await Task.Delay(100);
                }
            }
            Logger.LoggerClass.LoggerPush("Complete DFU reset", false, false);
        }

        /// <summary>
        /// Resets chip A fully and then chip B, showing the wait cursor meanwhile. Each call to
        /// resetOneAsync finishes only when that chip answers as HID or its DFU connect attempts
        /// run out.
        /// </summary>
        private async Task resetBothAsync()
        {
            Cursor.Current = Cursors.WaitCursor;
            await resetOneAsync(true);
            await resetOneAsync(false);
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Connects to the chip's DFU endpoint with up to ten attempts 100 ms apart. After ten
        /// failures retryCount reaches 0 and the reset is skipped. A connect on the tenth try
        /// leaves retryCount at 1, so the reset still runs.
        /// </summary>
        private async Task resetOneAsync(bool IsChipA)
        {
            int retryCount = 10;
            while (!ConnectDevice(IsChipA, false))
            {
                retryCount--;
                await Task.Delay(100);
                if (retryCount <= 0)
                {
                    retryCount = 0;
                    break;
                }
            }
            if (retryCount > 0)
            {
                // The Reset return code is not checked here. The HID polling below is what shows
                // that the chip came back.
                HidCommandModel.Reset();
                DisconnectDevice();
                // Polls the HID endpoint every 500 ms with no attempt limit. The method returns
                // only when the chip answers there.
                while (true)
                {
                    if (ConnectDevice(IsChipA, true))
                    {
                        DisconnectDevice();
                        break;
                    }
                    await Task.Delay(500);
                }
            }
        }
        #endregion

        #region Connection
        /// <summary>
        /// Returns -32 when GetPID cannot provide a PID for this chip and mode; otherwise it
        /// returns the code of HidCommandModel.Connect, where 0 means connected.
        /// </summary>
        private int SendConnectCommand(bool IsChipA, bool IsHid)
        {
            ushort pid = 0;
            if (!GetPID(IsChipA, IsHid, out pid))
            {
                return -32;
            }
            // The vendor id is fixed and the PID alone picks the chip and the mode, DFU or HID.
            return HidCommandModel.Connect(0x0A12, pid, 0, 0);
        }

        /// <summary>
        /// Any open connection is closed first, so the new handle is the only one and later
        /// commands go to the chip named here.
        /// </summary>
        private bool ConnectDevice(bool IsChipA, bool IsHid)
        {
            HidCommandModel.Disconnect();
            int result = SendConnectCommand(IsChipA, IsHid);
            if (result == 0)
            {
                return true;
            }
            Logger.LoggerClass.LoggerPush("Connection Error  " + IsChipA.ToString() + " " + IsHid.ToString() + " " + result.ToString(), false, false);
            return false;
        }

        private void DisconnectDevice()
        {
            HidCommandModel.Disconnect();
        }

        /// <summary>
        /// The payload is "1" followed by "00000002" padded with '0' to 32 characters, 33
        /// characters in all, which matches the length argument 33u.
        /// </summary>
        private int SendDfuModeInCommand()
        {
            return HidCommandModel.SendCommand("1" + "00000002".PadRight(32, '0'), 33u);
        }

        /// <summary>
        /// Needs the chip's HID endpoint, since the DFU-entry command is sent as HID. On success
        /// the connection is left open, and callers call DisconnectDevice afterwards.
        /// </summary>
        private bool DfuIn(bool IsChipA)
        {
            Logger.LoggerClass.LoggerPush(Caller.GetCallerName("DfuIn") + " starts, " + (IsChipA ? "1" : "0"), false, false);
            if (ConnectDevice(IsChipA, true))
            {
                int result = SendDfuModeInCommand();
                if (result == 0)
                {
                    return true;
                }
                Logger.LoggerClass.LoggerPush("Dfu-In failed in command:" + IsChipA.ToString() + "," + result.ToString() + "," + HidCommandModel.GetLastError(), false, false);
                return false;
            }
            Logger.LoggerClass.LoggerPush("Dfu-In failed in connection:" + IsChipA.ToString() + "," + HidCommandModel.GetLastError(), false, false);
            return false;
        }
        #endregion

        /// <summary>
        /// Root of local files under the user's Personal folder; it ends in a backslash, so file
        /// names can be appended directly.
        /// </summary>
        public static string LocalRoot = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\QuataVio\\B+COM U\\";
        private static string ParentFolder = "";

        /// <summary>
        /// One shared instance per model class. Values set on them, such as latest version,
        /// guidance list and HasDfu, are therefore shared process-wide by all code using the
        /// instance.
        /// </summary>
        private static readonly DISCONN disconn = new DISCONN();
        private static readonly SB6X sb6x = new SB6X();
        private static readonly ONE one = new ONE();
        private static readonly SB6XR sb6xr = new SB6XR();
        private static readonly SX1 sx1 = new SX1();

        #region BCOM Class
        // Abstract Base Class for B+COM
        private abstract class BCOM
        {
            // Some Models have 2 chips
            internal virtual bool GetIs2chip() { return true; }

            // Getter and Setter for properties
            internal abstract string GetModelId();
            /// <summary>
            /// HID and DFU PIDs for chips A and B; each model class supplies its own four values.
            /// </summary>
            internal abstract ushort GetPidHidA();
            internal abstract ushort GetPidHidB();
            internal abstract ushort GetPidDfuA();
            internal abstract ushort GetPidDfuB();
            internal abstract string GetLatestVersion();
            internal abstract void SetLatestVersion(string version);
            internal abstract string GetModelName();
            internal abstract string GetDefaultDeviceName();
            internal abstract List<Definitions.Guidance> GetGuidanceLanguage();
            internal abstract void SetGuidanceLanguage(List<Definitions.Guidance> list);
            internal abstract bool GetHasDfu();
            internal abstract void SetHasDfu(bool param);
            /// <summary>
            /// The certification text can depend on firmware version, so the version is passed in.
            /// </summary>
            internal abstract string GetDefaultCertificationNumber(short versionMajor, short versionMinor);

            // Getter for PsKey
            internal virtual ushort GetPsKeySerialNum() { return 693; }
            /// <summary>
            /// Default PS key numbers for all models; a model with a different key layout overrides
            /// the getter it needs.
            /// </summary>
            internal virtual ushort GetPsKeyBdAddr() { return 1; }
            internal virtual ushort GetPsKeyVersion() { return 694; }
            internal virtual ushort GetPsKeyVol1() { return 660; }
            internal virtual ushort GetPsKeyVol2() { return 661; }
            internal virtual ushort GetPsKeyConfig1() { return 663; }
            internal virtual ushort GetPsKeyConfig2() { return 665; }
            internal virtual ushort GetPsKeyConfig3() { return 10151; }
            internal virtual ushort GetPsKeyDeviceName() { return 664; }
            internal virtual ushort GetPsKeyDisableUnivAG() { return 657; }
            internal virtual ushort GetPsKeyScoQuality() { return 667; }
            internal virtual ushort GetPsKeyCertification() { return 692; }

            // Getter for HidCommand
            internal virtual ReadOnlyCollection<ushort> GetVolBeepStages(short versionMajor, short versionMinor) { return VolBeepStages; }

            /// <summary>
            /// Maps a raw beep volume to stage index 0, 1 or 2 by matching the first three entries
            /// of the version's stage list. With the base list {7, 9, 11}, vol 9 gives 1 and vol 8
            /// matches nothing, so it gives the default stage, 2. The list must hold at least three
            /// entries.
            /// </summary>
            internal virtual ushort GetVolBeepStage(short versionMajor, short versionMinor, ushort vol)
            {
                ReadOnlyCollection<ushort> stages = GetVolBeepStages(versionMajor, versionMinor);
                // Stages of Vol-Beep of B+COM SB6X Ver3.0 or Later or of other models are 3, wide and middle and narrow
                if (vol == stages[0])
                {
                    return 0;
                }
                else if (vol == stages[1])
                {
                    return 1;
                }
                else if (vol == stages[2])
                {
                    return 2;
                }
                else
                {
                    return GetDefaultVolBeepStage();
                }
            }
            internal virtual ushort GetDefaultVolSideToneStage() { return 0; }
            /// <summary>
            /// Base default volumes do not depend on version; the version parameters let a subclass
            /// vary them, as SB6X does.
            /// </summary>
            internal virtual int GetDefaultVolHFP(short versionMajor, short versionMinor) { return 7; }
            internal virtual int GetDefaultVolA2DP() { return 7; }
            internal virtual int GetDefaultVolIC(short versionMajor, short versionMinor) { return 7; }
            internal virtual ushort GetDefaultVolBeepStage() { return 2; }
            internal virtual bool GetDefaultIntercomShare() { return true; }
            internal virtual bool GetDefaultTandemShare() { return true; }
            internal virtual bool GetDefaultGoldwingMode() { return false; }
            internal virtual bool GetDefaultVolumeMemory() { return true; }
            internal virtual bool GetDefaultRedial() { return true; }
            internal virtual bool GetDefaultDualStream() { return false; }
            internal virtual bool GetDefaultBLinkSearchSE() { return true; }
            internal virtual bool GetDefaultMicOffGuidance() { return true; }
            internal virtual ushort GetDefaultIcMicGainStage() { return 0; }
            internal virtual EqualizerMode GetDefaultEqualizerMode() { return EQ.EQ_Off; }
            internal virtual ushort GetDefaultHfMicGainStage() { return 0; }
            internal virtual bool GetDefaultUniversalAgRestliction() { return false; }
            /// <summary>
            /// Base models offer the widest equalizer list; SB6X narrows it by firmware version and
            /// DISCONN returns the empty list.
            /// </summary>
            internal virtual ReadOnlyCollection<EqualizerMode> GetEqualizerModes(short versionMajor, short versionMinor) { return EqualizerModes_Exp01; }

            /// <summary>
            /// Raw volume values for beep stages 0, 1 and 2, in that order, as used by
            /// GetVolBeepStage.
            /// </summary>
            protected static readonly ReadOnlyCollection<ushort> VolBeepStages = Array.AsReadOnly(new ushort[] { 7, 9, 11 });
            protected static readonly ReadOnlyCollection<EqualizerMode> EqualizerModes_No = Array.AsReadOnly(new EqualizerMode[] { });
            /// <summary>
            /// The equalizer lists are nested: each one adds a single mode to the one before, from
            /// none up to EQ_EXP01.
            /// </summary>
            protected static readonly ReadOnlyCollection<EqualizerMode> EqualizerModes_Min = Array.AsReadOnly(new EqualizerMode[] { EQ.EQ_Off, EQ.EQ_Balance, EQ.EQ_Bass });
            protected static readonly ReadOnlyCollection<EqualizerMode> EqualizerModes_SmallSpeaker = Array.AsReadOnly(new EqualizerMode[] { EQ.EQ_Off, EQ.EQ_Balance, EQ.EQ_Bass, EQ.EQ_SmallSpeaker });
            protected static readonly ReadOnlyCollection<EqualizerMode> EqualizerModes_Exp01 = Array.AsReadOnly(new EqualizerMode[] { EQ.EQ_Off, EQ.EQ_Balance, EQ.EQ_Bass, EQ.EQ_SmallSpeaker, EQ.EQ_EXP01 });
            /// <summary>
            /// Version 1.0 as {major, minor}. The *EnableVersion getters return it by default,
            /// meaning the feature has been available from the first version.
            /// </summary>
            protected static readonly ReadOnlyCollection<short> FirstVersion = Array.AsReadOnly(new short[] { 1, 0 });

            /// <summary>
            /// Each feature has a pair: an Enability check for a given version, true by default,
            /// and the version it became available, FirstVersion by default. A subclass overrides
            /// both to gate a feature.
            /// </summary>
            internal virtual bool GetGoldWingEnability(short versionMajor, short versionMinor) { return true; }
            internal virtual ReadOnlyCollection<short> GetGoldWingEnableVersion() { return FirstVersion; }
            internal virtual bool GetTandemShareEnability(short versionMajor, short versionMinor) { return true; }
            internal virtual ReadOnlyCollection<short> GetTandemShareEnableVersion() { return FirstVersion; }
            internal virtual bool GetUnivAGEnability(short versionMajor, short versionMinor) { return true; }
            internal virtual ReadOnlyCollection<short> GetUnivAGEnableVersion() { return FirstVersion; }
            internal virtual bool GetBeepVolEnability(short versionMajor, short versionMinor) { return true; }
            internal virtual ReadOnlyCollection<short> GetBeepVolEnableVersion() { return FirstVersion; }
            internal virtual bool GetSideToneVolEnability(short versionMajor, short versionMinor) { return true; }
            internal virtual ReadOnlyCollection<short> GetSideToneVolEnableVersion() { return FirstVersion; }
            internal virtual bool GetVolumeMemoryEnability(short versionMajor, short versionMinor) { return true; }
            internal virtual ReadOnlyCollection<short> GetVolumeMemoryEnableVersion() { return FirstVersion; }
            internal virtual bool GetRedialEnability(short versionMajor, short versionMinor) { return true; }
            internal virtual ReadOnlyCollection<short> GetRedialEnableVersion() { return FirstVersion; }
            internal virtual bool GetIcMicGainEnability(short versionMajor, short versionMinor) { return true; }
            internal virtual ReadOnlyCollection<short> GetIcMicGainEnableVersion() { return FirstVersion; }
            internal virtual bool GetEqualizerEnability(short versionMajor, short versionMinor) { return true; }
            internal virtual ReadOnlyCollection<short> GetEqualizerEnableVersion() { return FirstVersion; }
            internal virtual bool GetDualStreamEnability(short versionMajor, short versionMinor) { return true; }
            internal virtual ReadOnlyCollection<short> GetDualStreamEnableVersion() { return FirstVersion; }
            internal virtual bool GetBLinkSearchSEEnability(short versionMajor, short versionMinor) { return true; }
            internal virtual ReadOnlyCollection<short> GetBLinkSearchSEEnableVersion() { return FirstVersion; }
            internal virtual bool GetMicOffGuidanceEnability(short versionMajor, short versionMinor) { return true; }
            internal virtual ReadOnlyCollection<short> GetMicOffGuidanceEnableVersion() { return FirstVersion; }
            internal virtual bool GetHfMicGainEnability(short versionMajor, short versionMinor) { return true; }
            internal virtual ReadOnlyCollection<short> GetHfMicGainEnableVersion() { return FirstVersion; }
            internal virtual bool GetPsKeyDeleteEnability(short versionMajor, short versionMinor) { return true; }
            internal virtual ReadOnlyCollection<short> GetPsKeyDeleteEnableVersion() { return FirstVersion; }
            internal virtual bool GetExtendedCommandEnability(short versionMajor, short versionMinor) { return true; }
            internal virtual ReadOnlyCollection<short> GetExtendedCommandEnableVersion() { return FirstVersion; }
            internal enum PsKeyMap { BeforeMaintenance, AfterMaintenance }
            /// <summary>
            /// Chooses which PS key layout applies to a firmware version; the base treats every
            /// version as using the later layout.
            /// </summary>
            internal virtual PsKeyMap GetPsKeyMap(short versionMajor, short versionMinor) { return PsKeyMap.AfterMaintenance; }
            internal virtual ReadOnlyCollection<short> GetPsKeyMapMaintenanceVersion() { return FirstVersion; }
        }
        #endregion

        #region B+COM SB6X
        private partial class SB6X : BCOM
        {
            /// <summary>
            /// Per-instance state; since sb6x is a single static instance, these values are shared
            /// by all code that uses it.
            /// </summary>
            private bool HasDfu = false;
            private string latestVersion = string.Empty;
            private List<Definitions.Guidance> GuidanceLanguage = new List<Definitions.Guidance>();

            internal override string GetModelId() { return "1"; }
            internal override ushort GetPidHidA() { return 0xFFFD; }
            internal override ushort GetPidHidB() { return 0xFFFE; }
            internal override ushort GetPidDfuA() { return 0xFFFA; }
            internal override ushort GetPidDfuB() { return 0xFFFB; }

            internal override string GetLatestVersion() { return latestVersion; }
            internal override void SetLatestVersion(string version) { latestVersion = version; }
            internal override string GetModelName() { return "SB6X"; }
            internal override string GetDefaultDeviceName() { return "B+COM6"; }
            internal override List<Definitions.Guidance> GetGuidanceLanguage() { return GuidanceLanguage; }
            internal override void SetGuidanceLanguage(List<Definitions.Guidance> list) { GuidanceLanguage = list; }

            /// <summary>
            /// Chooses the stage list by firmware version: 3.0 and later use the base list {7, 9,
            /// 11}, and earlier versions use the older list.
            /// </summary>
            internal override ReadOnlyCollection<ushort> GetVolBeepStages(short versionMajor, short versionMinor)
            {
                // Stages of Vol-Beep of B+COM SB6X Ver3.0 or Later are 3(narrow, middle and wide)
                if (DeviceControlModel.FormerVersionIsEqualOrNewer(versionMajor, versionMinor, 3, 0))
                {
                    return VolBeepStages;
                }
                else
                {
                    return VolBeepStagesBeforeV3p0;
                }
            }
            /// <summary>
            /// Same mapping as the base method, but applied to the list chosen by version, so the
            /// same raw volume can map to different stages on firmware before 3.0.
            /// </summary>
            internal override ushort GetVolBeepStage(short versionMajor, short versionMinor, ushort vol)
            {
                ReadOnlyCollection<ushort> stages = GetVolBeepStages(versionMajor, versionMinor);
                if (vol == stages[0])
                {
                    return 0;
                }
                else if (vol == stages[1])
                {
                    return 1;
                }
                else if (vol == stages[2])
                {
                    return 2;
                }
                else
                {
                    return GetDefaultVolBeepStage();
                }
            }

            internal override bool GetHasDfu() { return HasDfu; }
            internal override void SetHasDfu(bool param) { HasDfu = param; }

            /// <summary>
            /// Thresholds are checked from highest to lowest, so the first match wins: 4.2 gives 7,
            /// 3.5 gives 12 and 2.1 gives 10.
            /// </summary>
            internal override int GetDefaultVolHFP(short versionMajor, short versionMinor)
            {
                if (DeviceControlModel.FormerVersionIsEqualOrNewer(versionMajor, versionMinor, 4, 0))
                {
                    return 7;
                }
                else if (DeviceControlModel.FormerVersionIsEqualOrNewer(versionMajor, versionMinor, 3, 0))
                {
                    return 12;
                }
                else
                {
                    return 10;
                }
            }

            /// <summary>
            /// Versions 4.0 and later default to 7; anything older defaults to 10.
            /// </summary>
            internal override int GetDefaultVolIC(short versionMajor, short versionMinor)
            {
                if (DeviceControlModel.FormerVersionIsEqualOrNewer(versionMajor, versionMinor, 4, 0))
                {
                    return 7;
                }
                else
                {
                    return 10;
                }
            }

            /// <summary>
            /// Versions 4.0 and later get the first text and older versions get the second.
            /// </summary>
            internal override string GetDefaultCertificationNumber(short versionMajor, short versionMinor)
            {
                return DeviceControlModel.FormerVersionIsEqualOrNewer(versionMajor, versionMinor, 4, 0) ?
                    "007-AH0197" :
                    "007-AF0021";
            }

            /// <summary>
            /// Each firmware step adds one equalizer mode: 5.4 and later get all five, 5.3 adds
            /// SmallSpeaker, 5.2 has three, and anything before 5.2 has none. For example, 5.3
            /// gives EqualizerModes_SmallSpeaker.
            /// </summary>
            internal override ReadOnlyCollection<EqualizerMode> GetEqualizerModes(short versionMajor, short versionMinor)
            {
                return DeviceControlModel.FormerVersionIsEqualOrNewer(versionMajor, versionMinor, 5, 4) ?
                    EqualizerModes_Exp01 :
                    DeviceControlModel.FormerVersionIsEqualOrNewer(versionMajor, versionMinor, 5, 3) ?
                        EqualizerModes_SmallSpeaker :
                        DeviceControlModel.FormerVersionIsEqualOrNewer(versionMajor, versionMinor, 5, 2) ?
                            EqualizerModes_Min :
                            EqualizerModes_No;
            }
        }
        #endregion

        #region B+COM Disconnect
        /// <summary>
        /// Reports a single chip, zero PIDs, empty identifiers, no equalizer modes and every
        /// feature gate false. Anything that queries features through it finds none available, and
        /// the upgrade and reset code skips chip B.
        /// </summary>
        private class DISCONN : BCOM
        {
            private bool HasDfu = false;
            private string latestVersion = string.Empty;
            private List<Definitions.Guidance> GuidanceLanguage = new List<Definitions.Guidance>();

            /// <summary>
            /// Returning false makes upgrade mark chip B as found and makes resetBoth treat chip B
            /// as already done.
            /// </summary>
            internal override bool GetIs2chip() { return false; }
            internal override string GetModelId() { return string.Empty; }
            internal override ushort GetPidHidA() { return 0; }
            internal override ushort GetPidHidB() { return 0; }
            internal override ushort GetPidDfuA() { return 0; }
            internal override ushort GetPidDfuB() { return 0; }

            internal override string GetLatestVersion() { return latestVersion; }
            internal override void SetLatestVersion(string version) { latestVersion = version; }
            internal override string GetModelName() { return string.Empty; }
            internal override string GetDefaultDeviceName() { return string.Empty; }
            internal override List<Definitions.Guidance> GetGuidanceLanguage() { return GuidanceLanguage; }
            internal override void SetGuidanceLanguage(List<Definitions.Guidance> list) { GuidanceLanguage = list; }

            internal override bool GetHasDfu() { return HasDfu; }
            internal override void SetHasDfu(bool param) { HasDfu = param; }

            internal override string GetDefaultCertificationNumber(short versionMajor, short versionMinor) { return string.Empty; }
            /// <summary>
            /// The empty list agrees with GetEqualizerEnability returning false below.
            /// </summary>
            internal override ReadOnlyCollection<EqualizerMode> GetEqualizerModes(short versionMajor, short versionMinor) { return EqualizerModes_No; }
            internal override bool GetGoldWingEnability(short versionMajor, short versionMinor) { return false; }
            internal override bool GetTandemShareEnability(short versionMajor, short versionMinor) { return false; }
            internal override bool GetUnivAGEnability(short versionMajor, short versionMinor) { return false; }
            internal override bool GetBeepVolEnability(short versionMajor, short versionMinor) { return false; }
            internal override bool GetSideToneVolEnability(short versionMajor, short versionMinor) { return false; }
            internal override bool GetVolumeMemoryEnability(short versionMajor, short versionMinor) { return false; }
            internal override bool GetRedialEnability(short versionMajor, short versionMinor) { return false; }
            internal override bool GetIcMicGainEnability(short versionMajor, short versionMinor) { return false; }
            internal override bool GetEqualizerEnability(short versionMajor, short versionMinor) { return false; }
            internal override bool GetDualStreamEnability(short versionMajor, short versionMinor) { return false; }
            internal override bool GetBLinkSearchSEEnability(short versionMajor, short versionMinor) { return false; }
            internal override bool GetMicOffGuidanceEnability(short versionMajor, short versionMinor) { return false; }
            internal override bool GetHfMicGainEnability(short versionMajor, short versionMinor) { return false; }
            internal override bool GetPsKeyDeleteEnability(short versionMajor, short versionMinor) { return false; }
            internal override bool GetExtendedCommandEnability(short versionMajor, short versionMinor) { return false; }
        }
        #endregion
    }
}
