/*
 * Scans the HID-class Plug and Play devices through WMI and, for each of fourteen known VID/PID
 * pairs, counts how many are present. It also records the ID and Config Manager error code of the
 * last match into shared A/B HID and DFU slots. All results live in static two-element arrays used
 * as a double buffer. Each scan flips IsEven and fills the other element, so the previous scan
 * stays available for comparison, and any difference between the two is logged. GetChipACount and
 * GetChipBCount sum the counts from the slot that the most recent scan selected.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Threading.Tasks;

namespace SB_Setting_Tool.Models
{
    class HidSearchModel
    {
        // フラグ
        public static bool IsEven = false;

        // 接続指標
        public static ushort[] Count_SB6X_HID_A = new ushort[2];
        /// <summary>
        /// Each counter matches one query in GetDeviceQueryList, and both of its elements are slots
        /// chosen by IsEven: 0 when it is true, 1 when it is false.
        /// </summary>
        public static ushort[] Count_SB6X_HID_B = new ushort[2];
        public static ushort[] Count_SB6X_DFU_A = new ushort[2];
        public static ushort[] Count_SB6X_DFU_B = new ushort[2];
        public static ushort[] Count_ONE_HID = new ushort[2];
        public static ushort[] Count_ONE_DFU = new ushort[2];
        public static ushort[] Count_SB6XR_HID_A = new ushort[2];
        public static ushort[] Count_SB6XR_HID_B = new ushort[2];
        public static ushort[] Count_SB6XR_DFU_A = new ushort[2];
        public static ushort[] Count_SB6XR_DFU_B = new ushort[2];
        public static ushort[] Count_SX1_HID_A = new ushort[2];
        public static ushort[] Count_SX1_HID_B = new ushort[2];
        public static ushort[] Count_SX1_DFU_A = new ushort[2];
        public static ushort[] Count_SX1_DFU_B = new ushort[2];

        // デバイスID
        public static string[] Id_Hid_A = new string[2];
        /// <summary>
        /// Several models share each ID slot. For example, Id_Hid_A receives IDs from SB6X HID A,
        /// ONE HID, SB6XR HID A and SX1 HID A, and the last device matched in a scan wins.
        /// </summary>
        public static string[] Id_Hid_B = new string[2];
        public static string[] Id_Dfu_A = new string[2];
        public static string[] Id_Dfu_B = new string[2];

        // エラー値
        public static uint[] Error_Hid_A = new uint[2];
        /// <summary>
        /// Holds the ConfigManagerErrorCode of the same device whose ID was stored in the matching
        /// Id slot, so the ID and error stay paired.
        /// </summary>
        public static uint[] Error_Hid_B = new uint[2];
        public static uint[] Error_Dfu_A = new uint[2];
        public static uint[] Error_Dfu_B = new uint[2];

        /// <summary>
        /// Clears only the given slot and leaves the other slot, which holds the previous scan,
        /// untouched for the comparison at the end of GetConnectedHidDevice. Counters must start at
        /// 0 because the scan increments them.
        /// </summary>
        public static void HidConnectCountInit(int index)
        {
            Count_SB6X_HID_A[index] = 0;
            Count_SB6X_HID_B[index] = 0;
            Count_SB6X_DFU_A[index] = 0;
            Count_SB6X_DFU_B[index] = 0;
            Count_ONE_HID[index] = 0;
            Count_ONE_DFU[index] = 0;
            Count_SB6XR_HID_A[index] = 0;
            Count_SB6XR_HID_B[index] = 0;
            Count_SB6XR_DFU_A[index] = 0;
            Count_SB6XR_DFU_B[index] = 0;
            Count_SX1_HID_A[index] = 0;
            Count_SX1_HID_B[index] = 0;
            Count_SX1_DFU_A[index] = 0;
            Count_SX1_DFU_B[index] = 0;
            Id_Hid_A[index] = "";
            Id_Hid_B[index] = "";
            Id_Dfu_A[index] = "";
            Id_Dfu_B[index] = "";
            Error_Hid_A[index] = 0;
            Error_Hid_B[index] = 0;
            Error_Dfu_A[index] = 0;
            Error_Dfu_B[index] = 0;
        }

        /************************************************************/
        /*  structure for search devices                            */
        /************************************************************/
        struct SearchDeviceQuery
        {
            /// <summary>
            /// Plain value pair of vendor ID and product ID used to build the device ID prefixes.
            /// </summary>
            public SearchDeviceQuery(ushort v, ushort p)
            {
                vid = v;
                pid = p;
            }
            public ushort vid;
            public ushort pid;
        }

        /************************************************************/
        /*  device queries for search                               */
        /************************************************************/
        static List<SearchDeviceQuery> GetDeviceQueryList()
        {
            // All queries share VID 0x0A12 and differ only in PID.
            var query_sb6x_hid_a = new SearchDeviceQuery(0x0A12, 0xFFFD);
            var query_sb6x_hid_b = new SearchDeviceQuery(0x0A12, 0xFFFE);
            var query_sb6x_dfu_a = new SearchDeviceQuery(0x0A12, 0xFFFA);
            var query_sb6x_dfu_b = new SearchDeviceQuery(0x0A12, 0xFFFB);
            var query_one_hid = new SearchDeviceQuery(0x0A12, 0xFFF9);
            var query_one_dfu = new SearchDeviceQuery(0x0A12, 0xFFF8);
            var query_sb6xr_hid_a = new SearchDeviceQuery(0x0A12, 0xFFF2);
            var query_sb6xr_hid_b = new SearchDeviceQuery(0x0A12, 0xFFF3);
            var query_sb6xr_dfu_a = new SearchDeviceQuery(0x0A12, 0xFFF0);
            var query_sb6xr_dfu_b = new SearchDeviceQuery(0x0A12, 0xFFF1);
            var query_sx1_hid_a = new SearchDeviceQuery(0x0A12, 0xFFEE);
            var query_sx1_hid_b = new SearchDeviceQuery(0x0A12, 0xFFEF);
            var query_sx1_dfu_a = new SearchDeviceQuery(0x0A12, 0xFFEC);
            var query_sx1_dfu_b = new SearchDeviceQuery(0x0A12, 0xFFED);

            // The position in this list is the index i that GetConnectedHidDevice uses to choose
            // which counter and slot to update. Reordering or inserting an entry shifts every
            // mapping after it.
            List<SearchDeviceQuery> query_list = new List<SearchDeviceQuery>
            {
                query_sb6x_hid_a,
                query_sb6x_hid_b,
                query_sb6x_dfu_a,
                query_sb6x_dfu_b,
                query_one_hid,
                query_one_dfu,
                query_sb6xr_hid_a,
                query_sb6xr_hid_b,
                query_sb6xr_dfu_a,
                query_sb6xr_dfu_b,
                query_sx1_hid_a,
                query_sx1_hid_b,
                query_sx1_dfu_a,
                query_sx1_dfu_b
            };
            return query_list;
        }

        /******************************************************************/
        /*  WMI経由でUSB情報を取得                                        */
        /*  IDそのものが上書きで消えるため、VIDを取得するようにした        */
        /******************************************************************/
        public static async Task GetConnectedHidDevice()
        {
            // The flip comes before the reset, so the new scan writes into the slot the previous
            // scan did not use. IsEven starts as false, so the first call uses slot 0, the second
            // slot 1, the third slot 0 again.
            IsEven = !IsEven;
            int index = IsEven ? 0 : 1;

            // Resets the slot about to be filled, because the counts below are accumulated with
            // ++.
            HidConnectCountInit(index);
            List<SearchDeviceQuery> query_list = GetDeviceQueryList();

            // SearchDeviceQueryをid文字列に変換しておく
            List<string> modelIDList = new List<string>();
            // Each prefix has the form HID\VID_0A12&PID_FFFD\, where X4 gives four upper-case hex
            // digits with leading zeros. The trailing backslash means only IDs with the backslash
            // right after the PID can match, so an ID with an extra suffix such as &MI_00 after
            // the PID does not.
            foreach (var query in query_list)
            {
                modelIDList.Add(@"HID\VID_" + query.vid.ToString("X4") + @"&PID_" + query.pid.ToString("X4") + @"\");
            }

            // The WMI query and matching run on a thread-pool thread, and the static arrays are
            // written from there. The code after the await runs only once that work has finished.
            await Task.Run(() =>
            {
                try
                {
                    // ClassGuid, DeviceID, ConfigManagerErrorCodeのみ使用する
                    string[] property_names = { "ClassGuid", "DeviceID", "ConfigManagerErrorCode" };

                    using ManagementObjectSearcher searcher = new ManagementObjectSearcher(new SelectQuery("Win32_PnPEntity", "ClassGuid='{745a17a0-74d3-11d0-b6fe-00a0c90f57da}'", property_names));
                    using ManagementObjectCollection hid_devices = searcher.Get();

                    // The query returns Win32_PnPEntity rows filtered to one device class GUID and
                    // fetches just the three listed properties.
                    foreach (ManagementObject hid_dev in hid_devices)
                    {
                        // Each device object holds a native WMI object, released when this pass ends.
                        using ManagementObject dev = hid_dev;
                        object dev_id_object;
                        // Devices whose DeviceID is null are skipped entirely and are not counted.
                        if ((dev_id_object = hid_dev.GetPropertyValue("DeviceID")) != null)
                        {
                            string dev_id = dev_id_object.ToString();

                            object dev_error_object;
                            if ((dev_error_object = hid_dev.GetPropertyValue("ConfigManagerErrorCode")) != null)
                            {
                                // A value that does not parse as an unsigned integer throws here
                                // and is handled by the general catch below, which rethrows.
                                uint dev_error = UInt32.Parse(dev_error_object.ToString());

                                // SB6xのVID/PID一覧と完全一致のデバイスIDがあるか調べる
                                int i = 0;

                                // Tries each prefix in list order, and the first match ends the
                                // search for this device.
                                foreach (string modelID in modelIDList)
                                {
                                    // The length check keeps Substring from throwing for IDs
                                    // shorter than the prefix.
                                    if (dev_id.Length >= modelID.Length)
                                    {
                                        // String equality here is ordinal and case-sensitive. An
                                        // ID such as HID\VID_0A12&PID_FFFE\… matches at i == 1 and
                                        // is counted as SB6X HID B.
                                        if (modelID == dev_id.Substring(0, modelID.Length))
                                        {
                                            // SB6x
                                            if (i == 0)
                                            {
                                                // HID_A_SB6x
                                                Count_SB6X_HID_A[index]++;
                                                // A later matching device of any model that maps to
                                                // this slot overwrites the ID and error, while the
                                                // count keeps the total.
                                                Id_Hid_A[index] = dev_id;
                                                Error_Hid_A[index] = dev_error;
                                            }
                                            else if (i == 1)
                                            {
                                                // HID_B_SB6x
                                                Count_SB6X_HID_B[index]++;
                                                Id_Hid_B[index] = dev_id;
                                                Error_Hid_B[index] = dev_error;
                                            }
                                            else if (i == 2)
                                            {
                                                // DFU_A_SB6x
                                                Count_SB6X_DFU_A[index]++;
                                                Id_Dfu_A[index] = dev_id;
                                                Error_Dfu_A[index] = dev_error;
                                            }
                                            else if (i == 3)
                                            {
                                                // DFU_B_SB6x
                                                Count_SB6X_DFU_B[index]++;
                                                Id_Dfu_B[index] = dev_id;
                                                Error_Dfu_B[index] = dev_error;
                                            }
                                            else if (i == 4)
                                            {
                                                // HID_ONE
                                                Count_ONE_HID[index]++;
                                                // The ONE entries have no B side, so they write into
                                                // the A-side ID and error slots.
                                                Id_Hid_A[index] = dev_id;
                                                Error_Hid_A[index] = dev_error;
                                            }
                                            else if (i == 5)
                                            {
                                                // DFU_ONE
                                                Count_ONE_DFU[index]++;
                                                Id_Dfu_A[index] = dev_id;
                                                Error_Dfu_A[index] = dev_error;
                                            }
                                            else if (i == 6)
                                            {
                                                // HID_SB6XR_A
                                                Count_SB6XR_HID_A[index]++;
                                                Id_Hid_A[index] = dev_id;
                                                Error_Hid_A[index] = dev_error;
                                            }
                                            else if (i == 7)
                                            {
                                                // HID_SB6XR_B
                                                Count_SB6XR_HID_B[index]++;
                                                Id_Hid_B[index] = dev_id;
                                                Error_Hid_B[index] = dev_error;
                                            }
                                            else if (i == 8)
                                            {
                                                // DFU_SB6XR_A
                                                Count_SB6XR_DFU_A[index]++;
                                                Id_Dfu_A[index] = dev_id;
                                                Error_Dfu_A[index] = dev_error;
                                            }
                                            else if (i == 9)
                                            {
                                                // DFU_SB6XR_B
                                                Count_SB6XR_DFU_B[index]++;
                                                Id_Dfu_B[index] = dev_id;
                                                Error_Dfu_B[index] = dev_error;
                                            }
                                            else if (i == 10)
                                            {
                                                // HID_SX1_A
                                                Count_SX1_HID_A[index]++;
                                                Id_Hid_A[index] = dev_id;
                                                Error_Hid_A[index] = dev_error;
                                            }
                                            else if (i == 11)
                                            {
                                                // HID_SX1_B
                                                Count_SX1_HID_B[index]++;
                                                Id_Hid_B[index] = dev_id;
                                                Error_Hid_B[index] = dev_error;
                                            }
                                            else if (i == 12)
                                            {
                                                // DFU_SX1_A
                                                Count_SX1_DFU_A[index]++;
                                                Id_Dfu_A[index] = dev_id;
                                                Error_Dfu_A[index] = dev_error;
                                            }
                                            else if (i == 13)
                                            {
                                                // DFU_SX1_B
                                                Count_SX1_DFU_B[index]++;
                                                Id_Dfu_B[index] = dev_id;
                                                Error_Dfu_B[index] = dev_error;
                                            }

                                            // Leaving the loop here skips i++, so each device is
                                            // counted at most once.
                                            break;
                                        }
                                    }
                                    // i advances only past prefixes that did not match, so it
                                    // stays equal to the position in modelIDList.
                                    i++;
                                }
                            }
                        }
                    }
                }
                catch (NullReferenceException)
                {
                    // A null reference is only logged and not rethrown, so the slot keeps whatever
                    // was counted before it. The comparison and log below still run.
                    Logger.LoggerClass.LoggerPush("null reference in search of devices");
                }
                catch (Exception ex)
                {
                    // Any other exception is logged with its message and stack trace and then
                    // rethrown. It then surfaces from the await, and the comparison below is
                    // skipped.
                    Logger.LoggerClass.LoggerPush("exception occurred in search of devices");
                    Logger.LoggerClass.LoggerPush(ex.Message);
                    Logger.LoggerClass.LoggerPush(ex.StackTrace);
                    throw;
                }
            });

            // Compares every counter, ID and error across the two slots. On the first call, slot 1
            // still holds the default null IDs while slot 0 holds "", so the first scan always
            // logs.
            if (Count_SB6X_HID_A[0] != Count_SB6X_HID_A[1] || Count_SB6X_HID_B[0] != Count_SB6X_HID_B[1] ||
                Count_SB6X_DFU_A[0] != Count_SB6X_DFU_A[1] || Count_SB6X_DFU_B[0] != Count_SB6X_DFU_B[1] ||
                Count_ONE_HID[0] != Count_ONE_HID[1] || Count_ONE_DFU[0] != Count_ONE_DFU[1] ||
                Count_SB6XR_HID_A[0] != Count_SB6XR_HID_A[1] || Count_SB6XR_HID_B[0] != Count_SB6XR_HID_B[1] ||
                Count_SB6XR_DFU_A[0] != Count_SB6XR_DFU_A[1] || Count_SB6XR_DFU_B[0] != Count_SB6XR_DFU_B[1] ||
                Count_SX1_HID_A[0] != Count_SX1_HID_A[1] || Count_SX1_HID_B[0] != Count_SX1_HID_B[1] ||
                Count_SX1_DFU_A[0] != Count_SX1_DFU_A[1] || Count_SX1_DFU_B[0] != Count_SX1_DFU_B[1] ||
                Id_Hid_A[0] != Id_Hid_A[1] || Id_Hid_B[0] != Id_Hid_B[1] ||
                Id_Dfu_A[0] != Id_Dfu_A[1] || Id_Dfu_B[0] != Id_Dfu_B[1] ||
                Error_Hid_A[0] != Error_Hid_A[1] || Error_Hid_B[0] != Error_Hid_B[1] ||
                Error_Dfu_A[0] != Error_Dfu_A[1] || Error_Dfu_B[0] != Error_Dfu_B[1])
            {
                // Logs only the current slot: the fourteen counts in query-list order, then the
                // four error codes. The IDs are not included.
                Logger.LoggerClass.LoggerPush("Found Devices : "
                    + Count_SB6X_HID_A[index].ToString() + ","
                    + Count_SB6X_HID_B[index].ToString() + ","
                    + Count_SB6X_DFU_A[index].ToString() + ","
                    + Count_SB6X_DFU_B[index].ToString() + ","
                    + Count_ONE_HID[index].ToString() + ","
                    + Count_ONE_DFU[index].ToString() + ","
                    + Count_SB6XR_HID_A[index].ToString() + ","
                    + Count_SB6XR_HID_B[index].ToString() + ","
                    + Count_SB6XR_DFU_A[index].ToString() + ","
                    + Count_SB6XR_DFU_B[index].ToString() + ","
                    + Count_SX1_HID_A[index].ToString() + ","
                    + Count_SX1_HID_B[index].ToString() + ","
                    + Count_SX1_DFU_A[index].ToString() + ","
                    + Count_SX1_DFU_B[index].ToString() + ","
                    + Error_Hid_A[index].ToString() + "," + Error_Hid_B[index].ToString() + ","
                    + Error_Dfu_A[index].ToString() + "," + Error_Dfu_B[index].ToString(),
                    false);
            }
        }

        /// <summary>
        /// Reads the slot chosen by the latest flip of IsEven. If this runs while a scan is still
        /// counting, the slot is only partly filled.
        /// </summary>
        public static ushort GetChipACount()
        {
            int index = IsEven ? 0 : 1;
            // Sums the eight A-side counters, including both ONE counters. For example, one SB6X
            // HID A device plus one ONE DFU device gives 2. The int sum is cast to ushort.
            return (ushort)
                (Count_SB6X_HID_A[index] + Count_SB6X_DFU_A[index] + Count_ONE_HID[index]
            + Count_ONE_DFU[index] + Count_SB6XR_HID_A[index] + Count_SB6XR_DFU_A[index]
            + Count_SX1_HID_A[index] + Count_SX1_DFU_A[index]);
        }

        public static ushort GetChipBCount()
        {
            int index = IsEven ? 0 : 1;
            // Sums the six B-side counters; the ONE models have no B counter and are not included.
            return (ushort)
                (Count_SB6X_HID_B[index] + Count_SB6X_DFU_B[index] + Count_SB6XR_HID_B[index]
            + Count_SB6XR_DFU_B[index] + Count_SX1_HID_B[index] + Count_SX1_DFU_B[index]);
        }
    }
}
