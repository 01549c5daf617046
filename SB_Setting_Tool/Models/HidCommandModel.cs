/*
 * Wraps the native HidDfu.dll entry points through P/Invoke with the stdcall convention, covering
 * connection, firmware upgrade with progress and result polling, plain commands and extended byte
 * requests. Connect, SendCommand, SendExtendRequest and ReadExtendResponse retry the native call,
 * treating a return of 0 as success, while the other wrappers return the native code unchanged.
 * ReadRequest and WriteExtendRequest build extended requests and send them through the retrying
 * SendExtendRequest. The class keeps no fields of its own, so any connection state lives inside
 * the native library.
 */
using System.Text;

namespace SB_Setting_Tool.Models
{
    public class HidCommandModel
    {
        /************************************************************/
        /*  win10 x86                                               */
        /*  HidDfu.dll 上位IF関数を宣言                             */
        /************************************************************/
        [System.Runtime.InteropServices.DllImport("HidDfu.dll",
            EntryPoint = "hidDfuGetVersion",
            CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        static extern int hidDfuGetVersion(ref byte major, ref byte minor, ref byte release, ref byte build);

        /// <summary>
        /// Opens the device matching the vendor ID, product ID, usage and usage page; Connect adds
        /// retries on top of it.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("HidDfu.dll",
            EntryPoint = "hidDfuConnect",
            CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        static extern int hidDfuConnect(ushort vid, ushort pid, ushort usage, ushort usagePage);

        [System.Runtime.InteropServices.DllImport("HidDfu.dll",
            EntryPoint = "hidDfuDisconnect",
            CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        static extern int hidDfuDisconnect();

        /// <summary>
        /// CharSet.Unicode marshals the firmware file name as a UTF-16 string.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("HidDfu.dll",
            EntryPoint = "hidDfuUpgrade",
            CharSet = System.Runtime.InteropServices.CharSet.Unicode,
            CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        static extern int hidDfuUpgrade(string fileName);

        [System.Runtime.InteropServices.DllImport("HidDfu.dll",
            EntryPoint = "hidDfuResetDevice",
            CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        static extern int hidDfuResetDevice();

        [System.Runtime.InteropServices.DllImport("HidDfu.dll",
            EntryPoint = "hidDfuGetProgress",
            CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        static extern int hidDfuGetProgress();

        [System.Runtime.InteropServices.DllImport("HidDfu.dll",
            EntryPoint = "hidDfuGetResult",
            CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        static extern int hidDfuGetResult();

        /// <summary>
        /// No CharSet is given here, so the string uses the default ANSI marshalling, unlike the
        /// Unicode entries for upgrade and last error.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("HidDfu.dll",
            EntryPoint = "hidDfuSendCommand",
            CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        private static extern int hidDfuSendCommand(string data, uint length);

        /// <summary>
        /// The native side fills the StringBuilder, which uses the same default ANSI marshalling as
        /// hidDfuSendCommand.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("HidDfu.dll",
            EntryPoint = "hidDfuReceiveData",
            CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        private static extern int hidDfuReceiveData(StringBuilder data, uint length);

        /// <summary>
        /// Writes at most len characters of the last error text into str as UTF-16.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("HidDfu.dll",
            EntryPoint = "hidDfuGetLastError",
            CharSet = System.Runtime.InteropServices.CharSet.Unicode,
            CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        private static extern void hidDfuGetLastError(int len, StringBuilder str);

        /// <summary>
        /// The byte array is passed as a pointer to its data together with a separate length count.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("HidDfu.dll",
            EntryPoint = "hidDfuSendExtendRequest",
            CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        private static extern int hidDfuSendExtendRequest(byte[] data, uint length);

        /// <summary>
        /// Only the array is passed and no size goes with it.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("HidDfu.dll",
            EntryPoint = "hidDfuReadExtendResponse",
            CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        private static extern int hidDfuReadExtendResponse(byte[] data);


        /**********************************************************/
        /*  上位IF関数ラッパー                                    */
        /*  呼出側でtry catchを書いてエラーハンドリングすること  　*/
        /**********************************************************/
        public static int Connect(ushort vid, ushort pid, ushort usage, ushort usagePage)
        {
            // Up to five attempts are made, with a 20 ms wait after every failed attempt,
            // including the last one. A device that never answers with 0 costs about 100 ms of
            // waiting, and the last nonzero code is returned.
            int max_retry_count = 5;

            int ret = 0;
            for (int retry_count = 0; retry_count < max_retry_count; retry_count++)
            {
                ret = hidDfuConnect(vid, pid, usage, usagePage);
                if (ret == 0) break;
                // Wait blocks the calling thread for the delay, so a UI thread calling this stalls
                // during retries.
                System.Threading.Tasks.Task.Delay(20).Wait();
            }
            return ret;
        }
        public static int Disconnect()
        {
            // Single attempt with no retry; the native code is returned as is.
            return hidDfuDisconnect();
        }

        public static int StartUpgrade(string fileName)
        {
            // Starts the upgrade from the given file; its progress and final outcome are read
            // later through GetUpgradeProgress and GetUpgradeResult.
            return hidDfuUpgrade(fileName);
        }

        public static int Reset()
        {
            return hidDfuResetDevice();
        }

        /// <summary>
        /// One native read per call; a caller that wants to follow the upgrade has to call this
        /// repeatedly.
        /// </summary>
        public static int GetUpgradeProgress()
        {
            return hidDfuGetProgress();
        }

        public static int GetUpgradeResult()
        {
            return hidDfuGetResult();
        }

        public static int SendCommand(string data, uint length)
        {
            int max_retry_count = 5;

            int ret = 0;
            for (int retry_count = 0; retry_count < max_retry_count; retry_count++)
            {
                // length goes to the native side unchanged and is not checked against the string's
                // length.
                ret = hidDfuSendCommand(data, length);
                if (ret == 0) break;
                System.Threading.Tasks.Task.Delay(20).Wait();
            }
            return ret;
        }

        public static int ReceiveData(StringBuilder data, uint length)
        {
            return hidDfuReceiveData(data, length);
        }

        public static string GetLastError()
        {
            // The builder capacity and the len argument are both 256, so the native side is never
            // told it may write more than the builder holds.
            StringBuilder message = new StringBuilder(256);
            hidDfuGetLastError(256, message);
            return message.ToString();
        }

        public static int SendExtendRequest(byte[] data, uint length)
        {
            int max_retry_count = 5;

            int ret = 0;
            for (int retry_count = 0; retry_count < max_retry_count; retry_count++)
            {
                // Same retry scheme as Connect: at most five tries with 20 ms waits, stopping at
                // the first 0.
                ret = hidDfuSendExtendRequest(data, length);
                if (ret == 0) break;
                System.Threading.Tasks.Task.Delay(20).Wait();
            }
            return ret;
        }

        public static int ReadExtendResponse(byte[] data)
        {
            int max_retry_count = 5;

            int ret = 0;
            for (int retry_count = 0; retry_count < max_retry_count; retry_count++)
            {
                // Retried like the other extended calls; on a failed try the array may already
                // hold partial data from that attempt.
                ret = hidDfuReadExtendResponse(data);
                if (ret == 0) break;
                System.Threading.Tasks.Task.Delay(20).Wait();
            }
            return ret;
        }


		/**********************************************************/
        /*  拡張リクエストラッパー                                */
        /**********************************************************/
        public static int ReadRequest(ushort PsKey)
		{
			// Builds a three-byte request: 0x03, then PsKey high byte, then low byte. For example,
			// PsKey 0x1234 gives {0x03, 0x12, 0x34} with length 3.
			return SendExtendRequest(new byte[] {0x03, (byte)(PsKey >> 8), (byte)(PsKey & 0xff)}, 3);
		}
		
		public static int WriteExtendRequest(byte[] data)
		{
			// The length sent is always 32, whatever data.Length is.
			return SendExtendRequest(data, 32);
		}
    }
}
