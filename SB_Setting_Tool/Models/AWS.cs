/*
 * Wraps one static S3 client for four operations against one fixed bucket: listing the files or
 * subdirectories under a key prefix, reading an object's last-write time, and downloading or
 * uploading one object through TransferUtility. The Server class forwards its calls here after
 * replacing null keys with empty strings. Listing and timestamp lookups run the SDK's blocking
 * calls on a pool thread. Any exception is logged and turned into an error code or a null result
 * instead of being rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Net;
using System.IO;
using System.Reflection;
using Amazon.S3;
using Amazon.S3.IO;
using static Logger.LoggerClass;
using Amazon.S3.Transfer;

namespace SB_Setting_Tool.Models
{
    public class AWS
    {
        private AmazonS3Config config = new AmazonS3Config()
        {
            ServiceURL = "https://s3.amazonaws.com",
        };
        /// <summary>
        /// Shared by every method here; its region comes from the Constants AWS class.
        /// </summary>
        private static IAmazonS3 client = new AmazonS3Client(
                                        "YOUR_AWS_ACCESS_KEY_ID",
                                        "YOUR_AWS_SECRET_ACCESS_KEY",
                                        Constants.AWS.BucketRegion);

        #region directory & files list acquisition

        public static async Task<Server.DirectoryList> GetListInDirectory(
            string directory, Server.MatchPattern matchPattern, Server.SearchTarget target)
        {
            // The error code starts as success and only the catch blocks below overwrite it; the
            // list is still returned on failure, holding whatever entries were added before the
            // exception.
            Server.DirectoryList response;
            List<string> ret = new List<string>();
            response.errorCode = Server.ErrorCode.CompleteWithoutError;

            // Entry names come back from FullName with backslash separators, so the parsing below
            // splits on backslashes.
            S3DirectoryInfo s3Directory = new S3DirectoryInfo(client, "bcomu", directory);
            // Enumeration and matching are blocking SDK calls, so they run on a pool thread.
            await Task.Run(() =>
            {
                try
                {
                    if (target == Server.SearchTarget.File)
                    {
                        var files = s3Directory.EnumerateFiles();
                        if (files.Any())
                        {
                            foreach (var file in files)
                            {
                                // Index just past the last backslash, which is the start of the
                                // file name; with no backslash, LastIndexOf gives -1 and the whole
                                // string is used.
                                int location = file.FullName.LastIndexOf("\\") + 1;
                                // Only the name's first character is tested, e.g. V1.0.zip passes
                                // under Version, and .hidden fails under All.
                                if (Server.CheckListMatch(Convert.ToChar(file.FullName.Substring(location, 1)), matchPattern))
                                {
                                    ret.Add(file.FullName.Substring(location));
                                }
                            }
                        }
                    }
                    else if (target == Server.SearchTarget.Directory)
                    {
                        var files = s3Directory.EnumerateDirectories();
                        if (files.Any())
                        {
                            foreach (var file in files)
                            {
                                // Directory names end in a backslash, so the search starts before
                                // it: for ...\base\V2\ the location lands on V.
                                int location = file.FullName.LastIndexOf("\\", file.FullName.Length - 2) + 1;
                                if (Server.CheckListMatch(Convert.ToChar(file.FullName.Substring(location, 1)), matchPattern))
                                {
                                    // Stores the path relative to the listed directory by cutting
                                    // its FullName prefix and the trailing backslash, so the
                                    // example above yields V2.
                                    ret.Add(file.FullName.Substring(s3Directory.FullName.Length, file.FullName.Length - s3Directory.FullName.Length - 1));
                                }
                            }
                        }
                    }
                }
                catch (WebException ex)
                {
                    LoggerPush("WebException:" + ex.ToString() + ", " + directory);
                    response.errorCode = Server.ErrorCode.WebExceptionError;
                }
                catch (AmazonS3Exception ex)
                {
                    LoggerPush("S3Exception:" + ex.ErrorCode + ", " + directory);
                    response.errorCode = Server.ErrorCode.S3Exception;
                }
                catch (TargetInvocationException ex)
                {
                    LoggerPush("TargetInvocationException:" + ex.ToString() + ", " + directory);
                    response.errorCode = Server.ErrorCode.TargetInvocationException;
                }
                catch (Exception ex)
                {
                    LoggerPush("Exception:" + ex.ToString() + ", " + directory);
                    response.errorCode = Server.ErrorCode.UnspecifiedException;
                }
            });
            // Sorted with the default string comparer after the task completes, so callers get a
            // consistent order even for partial results.
            ret.Sort();
            response.list = ret;
            return response;
        }

        #endregion // directory & files list acquisition
        #region last modified acquisition

        public static async Task<DateTime?> GetLastModified(string file)
        {
            // Server.GetLastModified turns null into an empty key first, so this early return only
            // applies to direct callers.
            if (file == null) return null;
            DateTime? ret = null;
            S3FileInfo s3File = new S3FileInfo(client, "bcomu", file);
            await Task.Run(() =>
            {
                try
                {
                    // Reading LastWriteTime queries S3; any exception leaves ret null, so a
                    // missing object and a failed request look the same to the caller.
                    ret = s3File.LastWriteTime;
                }
                catch (WebException ex)
                {
                    LoggerPush("WebException:" + ex.ToString() + ", " + file);
                }
                catch (AmazonS3Exception ex)
                {
                    LoggerPush("S3Exception:" + ex.ToString() + ", " + file);
                }
                catch (TargetInvocationException ex)
                {
                    LoggerPush("TargetInvocationException:" + ex.ToString() + ", " + file);
                }
                catch (Amazon.Runtime.AmazonServiceException ex)
                {
                    LoggerPush("AmazonServiceException:" + ex.ToString() + ", " + file);
                }
                catch (Exception ex)
                {
                    LoggerPush("Exception:" + ex.ToString() + ", " + file);
                }
            });
            return ret;
        }

        #endregion // last modified acquisition
        #region files download or upload Async

        /// <summary>
        /// Download the file with the specified name to the specified location 
        /// </summary>
        public static async Task<Server.ErrorCode> DownloadFile(string file, string path)
        {
            TransferUtility utility = new TransferUtility(client);
            try
            {
                // file is the object key and path is the local destination; every exception
                // collapses to UnspecifiedException, with details only in the log.
                await utility.DownloadAsync(path, "bcomu", file);
                return Server.ErrorCode.CompleteWithoutError;
            }
            catch (Exception ex)
            {
                LoggerPush(ex.ToString() + ", " + file + ", " + path);
                return Server.ErrorCode.UnspecifiedException;
            }
        }

        public static async Task<Server.ErrorCode> UploadFile(string path, string file)
        {
            TransferUtility utility = new TransferUtility(client);
            try
            {
                // path is the local source file and file is the object key; failures are reported
                // the same way as in DownloadFile.
                await utility.UploadAsync(path, "bcomu", file);
                return Server.ErrorCode.CompleteWithoutError;
            }
            catch (Exception ex)
            {
                LoggerPush(ex.ToString() + ", " + file + ", " + path);
                return Server.ErrorCode.UnspecifiedException;
            }
        }

        #endregion // files download or upload Async
    }
}
