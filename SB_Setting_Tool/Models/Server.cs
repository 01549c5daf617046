/*
 * Fronts the S3 operations with null-safe entry points: the list, timestamp, download and upload
 * calls replace a null key or path with an empty string, forward to the AWS class and return its
 * results unchanged. It also defines the result structs, the filter and target enums and the error
 * codes those operations share. It also holds the first-character filter used during listing and a
 * basic network availability check.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Net.NetworkInformation;
using Amazon.S3;

namespace SB_Setting_Tool.Models
{
    public class Server
    {
        public struct DateTime_W_Error
        {
            public ErrorCode errorCode;
            public DateTime? dateTime;
        }

        public struct DirectoryList
        {
            public ErrorCode errorCode;
            public List<string> list;
        }

        public enum MatchPattern
        {
            All = 0,
            Version = 1
        }

        public enum SearchTarget
        {
            File = 0,
            Directory = 1
        }

        public enum ErrorCode
        {
            CompleteWithoutError        = 0,
            WebExceptionError           = 1,
            TimeOutError                = 2,
            IOExceptionError            = 3,
            AuthenticationError         = 4,
            S3Exception                 = 5,
            TargetInvocationException   = 6,
            UnspecifiedException        = 7
        }

        #region Network Check

        private static bool CheckNetworkConnected()
        {
            // True when any non-loopback interface is up; it does not prove S3 is reachable.
            return NetworkInterface.GetIsNetworkAvailable();
        }

        /// <summary>
        /// All rejects names starting with a dot, while Version accepts only a leading uppercase V
        /// or T; any other enum value falls back to the All rule.
        /// </summary>
        public static bool CheckListMatch(char ch, MatchPattern matchPattern)
        {
            switch (matchPattern)
            {
                case MatchPattern.All:
                    return ch != '.';

                case MatchPattern.Version:
                    return (ch == 'V' || ch == 'T');
            }
            return (ch != '.');
        }
        /// <summary>
        /// Returns false, after logging and writing to the console, only when no network interface
        /// is available.
        /// </summary>
        public static async Task<bool> JudgeOnlineCheckAsync()
        {
            if (!CheckNetworkConnected())
            {
                Logger.LoggerClass.LoggerPush("Network Disconnected");
                System.Console.WriteLine("Network disconnected");
                return false;
            }
            return true;
        }
        #endregion

        #region directory & files list acquisition

        public static async Task<DirectoryList> GetDirectoryList(
            string path, MatchPattern matchPattern, SearchTarget target)
        {
            // A null path lists from the bucket root.
            path = path ?? "";
            return await AWS.GetListInDirectory(path, matchPattern, target);
        }

        #endregion // directory & files list acquisition
        #region last modified acquisition

        public static async Task<DateTime?> GetLastModified(string file)
        {
            // Null becomes an empty key, so it reaches the S3 lookup instead of the null shortcut
            // in AWS.GetLastModified.
            file = file ?? "";
            return await AWS.GetLastModified(file);
        }

        #endregion // last modified acquisition
        #region files download Async

        public static async Task<ErrorCode> DownloadFile(string file, string path)
        {
            // Only the key is normalized; a null local path goes through to TransferUtility.
            return await AWS.DownloadFile(file ?? "", path);
        }

        public static async Task<ErrorCode> UploadFile(string path, string file)
        {
            return await AWS.UploadFile(path, file ?? "");
        }

        #endregion // files download Async
        #region Disconnect

        public static async Task Disconnect()
        {
        }

        #endregion // Disconnect
    }
}
