/*
 * Buffers timestamped log lines in a fixed ring and appends them one at a time to a small set of
 * rotating text files in a per-user folder. LoggerPush stamps each line with the time since
 * process start, stores it in Buf under sem_push and then calls InitiateWrite. InitiateWrite
 * starts a single background WriteLogAsync loop, guarded by sem_drain. That loop pops lines with
 * LoggerPop and passes each to WritingAsync along with the paths GetLogPath picks, so file
 * rotation is rechecked before every line. Lines marked as errors also cause copies of the current
 * and previous log files, and RenewAllLog moves every log aside to a .old name.
 */
using System;
using System.Threading;
using System.Diagnostics;
using System.IO;
using System.Collections.Generic;

namespace Logger
{
    public class LoggerClass
    {
        /// <summary>
        /// Ring size. One slot is kept empty to tell a full ring from an empty one, so at most 255
        /// lines can wait at once.
        /// </summary>
        private const uint Buf_Len = 256;
        /// <summary>
        /// One queued entry: the formatted line, and whether writing it should also produce
        /// errorlog copies.
        /// </summary>
        public struct LogBuffer
        {
            public string str;
            public bool err;
        }

        /// <summary>
        /// Once set, lines pushed with for_debug are kept and the rotation size limit doubles to
        /// 1048576 bytes; nothing in this class clears it again.
        /// </summary>
        public static void LoggerDebugEnable()
        {
            debug_enability = true;
        }

        /// <summary>
        /// Advances a ring index with wrap-around; for example, 255 becomes 0 and 7 becomes 8.
        /// </summary>
        private static uint GetNextIndex(uint present)
        {
            return (++present % Buf_Len);
        }

        /// <summary>
        /// Queues one line and returns once it is stored or dropped. The file write happens later
        /// on the drain task, so awaiting this does not mean the line is on disk.
        /// </summary>
        public static async System.Threading.Tasks.Task LoggerPush(string log, bool for_debug = false, bool save_error = false)
        {
            if(for_debug == true && debug_enability == false)
            {
                return;
            }

            DateTime now = DateTime.Now;
            Process myProcess = Process.GetCurrentProcess();
            // Lines are stamped with time since process start, not wall-clock time; for example, 1
            // hour 2 minutes 3.456 seconds after start gives "01:02:03.456", and 1 day 2 hours
            // gives "26:00:00.000".
            TimeSpan span = now - myProcess.StartTime;

            // sem_push lets only one caller at a time check for room, fill a slot and advance
            // buf_next.
            await sem_push.WaitAsync().ConfigureAwait(false);
            // The ring is full when advancing buf_next would reach buf_first. The new line is then
            // dropped rather than waited for, and the semaphore must be released before returning.
            if(buf_first == GetNextIndex(buf_next))
            {
                sem_push.Release();
                return;
            }
            // Whole hours are written with at least two digits, so 100 hours gives
            // "100:00:00.000".
            Buf[buf_next].str = ((int)span.TotalHours).ToString("00") + span.ToString(@"\:mm\:ss\.fff") + " " + log;
            Buf[buf_next].err = save_error;
            buf_next = GetNextIndex(buf_next);
            sem_push.Release();
            // Each push tries to start draining; if a drain loop already holds sem_drain, no second
            // one is started here.
            InitiateWrite(save_error);
        }

        /// <summary>
        /// Removes the oldest entry without taking sem_push. It relies on being called only from
        /// the drain loop, which holds sem_drain, and only after checking that buf_first differs
        /// from buf_next. On an empty ring it would return a stale slot and move buf_first past
        /// buf_next.
        /// </summary>
        private static LogBuffer LoggerPop()
        {
            LogBuffer temp = Buf[buf_first];
            buf_first = GetNextIndex(buf_first);
            return temp;
        }

        private static void InitiateWrite(bool save_error)
        {
            // sem_drain is taken here and held by the one drain loop until it ends; the drain task
            // is started without being awaited.
            if(sem_drain.Wait(0))
            {
                WriteLogAsync(save_error);
            }
        }

        private static async System.Threading.Tasks.Task WriteLogAsync(bool save_error)
        {
            try
            {
                while(buf_first != buf_next)
                {
                    // Paths are recomputed for every line, so a file that grows past the size
                    // limit is rotated before the next line is written. A popped line is gone from
                    // the ring even if the write then fails.
                    await WritingAsync(LoggerPop(), GetLogPath());
                }
            }
            finally
            {
                // Released in finally so that an exception from WritingAsync or GetLogPath does
                // not leave sem_drain held, which would stop every later push from starting a
                // drain.
                sem_drain.Release();
            }
            // A line pushed after the last check above found sem_drain still held, so it is
            // drained here.
            if(buf_first != buf_next)
            {
                InitiateWrite(save_error);
            }
        }

        private static async System.Threading.Tasks.Task WritingAsync(LogBuffer buffer, FilePath filePath)
        {
            // sem_write serialises appends and errorlog copies, and every return path below
            // releases it.
            await sem_write.WaitAsync().ConfigureAwait(false);
            // An empty newFilePath means GetLogPath could not delete or create a file; the line is
            // then skipped.
            if(filePath.newFilePath.Length > 0 && System.IO.File.Exists(filePath.newFilePath))
            {
                try
                {
                    using (StreamWriter sw = File.AppendText(filePath.newFilePath))
                    {
                        await System.Threading.Tasks.Task.Run(() =>
                        {
                            sw.WriteLine(buffer.str);
                            sw.Close();
                        });
                    }
                }
                catch (System.IO.IOException)
                {
                    // Ignore
                    sem_write.Release();
                    return;
                }
                catch (System.UnauthorizedAccessException)
                {
                    // Ignore
                    sem_write.Release();
                    return;
                }

                // For an error line, the previous and current log files are copied after the
                // append into errorlog2_ and errorlog1_ files named by local time to the second.
                // Two error lines in the same second overwrite the same copies.
                if (buffer.err == true)
                {
                    try
                    {
                        DateTime now = DateTime.Now;
                        if (filePath.oldFilePath.Length > 0 && System.IO.File.Exists(filePath.oldFilePath))
                        {
                            System.IO.File.Copy(filePath.oldFilePath, LogDirectoryPath + "errorlog2_" + now.ToString("yyMMddHHmmss") + ".txt", true);
                        }
                        System.IO.File.Copy(filePath.newFilePath, LogDirectoryPath + "errorlog1_" + now.ToString("yyMMddHHmmss") + ".txt", true);
                    }
                    catch (System.IO.IOException)
                    {
                        // Ignore
                        sem_write.Release();
                        return;
                    }
                    catch (System.UnauthorizedAccessException)
                    {
                        // Ignore
                        sem_write.Release();
                        return;
                    }
                }
            }
            sem_write.Release();
        }

        /// <summary>
        /// Result of GetLogPath: the file to append to and the file before it; either may be empty.
        /// </summary>
        public struct FilePath
        {
            public string newFilePath;
            public string oldFilePath;
        }

        /// <summary>
        /// Ends with a backslash so file names can be appended directly; all log, errorlog and .old
        /// files live in this one folder.
        /// </summary>
        private static string LogDirectoryPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\SygnHouse\B+COM U\";

        /// <summary>
        /// The folder of the log files (and of the errorlog copies).
        /// </summary>
        public static string GetLogDirectoryPath()
        {
            return LogDirectoryPath;
        }

        /// <summary>
        /// Guards the ring slot write and the advance of buf_next among concurrent pushers.
        /// </summary>
        private static System.Threading.SemaphoreSlim sem_push = new System.Threading.SemaphoreSlim(1, 1);
        /// <summary>
        /// Serialises file appends and errorlog copies.
        /// </summary>
        private static System.Threading.SemaphoreSlim sem_write = new System.Threading.SemaphoreSlim(1, 1);
        /// <summary>
        /// Held for the whole life of a drain loop, so at most one loop pops from the ring at a
        /// time.
        /// </summary>
        private static System.Threading.SemaphoreSlim sem_drain = new System.Threading.SemaphoreSlim(1, 1);

        /// <summary>
        /// Ring storage shared by the push and drain sides. buf_first is the oldest unwritten slot
        /// and buf_next is the next free one; they are equal only when the ring is empty.
        /// </summary>
        public static LogBuffer[] Buf = new LogBuffer[Buf_Len];

        private static uint buf_first = 0;
        private static uint buf_next = 0;

        private static bool debug_enability = false;
        /// <summary>
        /// Picks the file to append to (newFilePath), the previous file (oldFilePath) and the next
        /// file to rotate into (storeFilePath). The files log_a, log_b and log_c rotate in the
        /// order a, b, c, a; normally at most two exist, and the one after the missing one is the
        /// newest.
        /// </summary>
        private static FilePath GetLogPath()
        {
            FilePath filePath;
            filePath.newFilePath = "";
            filePath.oldFilePath = "";
            string storeFilePath = "";
            int fileCount = 0;
            int flagFile_Log     = (File.Exists(LogDirectoryPath + "log.txt")   ? 1:0);
            int flagFile_Log_A   = (File.Exists(LogDirectoryPath + "log_a.txt") ? 1:0);
            int flagFile_Log_B   = (File.Exists(LogDirectoryPath + "log_b.txt") ? 1:0);
            int flagFile_Log_C   = (File.Exists(LogDirectoryPath + "log_c.txt") ? 1:0);
            // More than two files means an earlier rotation left an extra file. log.txt is deleted
            // first, then log_a if all three lettered files remain, so at most two are left. A
            // failed delete returns empty paths, and the line is not written.
            if(flagFile_Log + flagFile_Log_A + flagFile_Log_B + flagFile_Log_C > 2)
            {
                if(flagFile_Log == 1)
                {
                    if(DeleteLog(LogDirectoryPath + "log.txt") == false)
                    {
                        return filePath;
                    }
                    flagFile_Log = 0;
                }
                if(flagFile_Log_A + flagFile_Log_B + flagFile_Log_C > 2)
                {
                    if(DeleteLog(LogDirectoryPath + "log_a.txt") == false)
                    {
                        return filePath;
                    }
                    flagFile_Log_A = 0;
                }
            }
            fileCount = flagFile_Log + flagFile_Log_A + flagFile_Log_B + flagFile_Log_C;
            switch(fileCount)
            {
                // If log.txt is present, it is the older file and the lettered file is the newer.
                // Otherwise the missing letter fixes the order: if log_a and log_b are present,
                // log_c is missing, so log_a is old, log_b is new and log_c is next.
                case 2:
                    if(flagFile_Log == 1)
                    {
                        filePath.oldFilePath = LogDirectoryPath + "log.txt";
                        if(flagFile_Log_A == 1)
                        {
                            filePath.newFilePath = LogDirectoryPath + "log_a.txt";
                            storeFilePath = LogDirectoryPath + "log_b.txt";
                        }
                        else if(flagFile_Log_B == 1)
                        {
                            filePath.newFilePath = LogDirectoryPath + "log_b.txt";
                            storeFilePath = LogDirectoryPath + "log_c.txt";
                        }
                        else if(flagFile_Log_C == 1)
                        {
                            filePath.newFilePath = LogDirectoryPath + "log_c.txt";
                            storeFilePath = LogDirectoryPath + "log_a.txt";
                        }
                    }
                    else if(flagFile_Log_A == 0)
                    {
                        filePath.oldFilePath = LogDirectoryPath + "log_b.txt";
                        filePath.newFilePath = LogDirectoryPath + "log_c.txt";
                        storeFilePath = LogDirectoryPath + "log_a.txt";
                    }
                    else if(flagFile_Log_B == 0)
                    {
                        filePath.oldFilePath = LogDirectoryPath + "log_c.txt";
                        filePath.newFilePath = LogDirectoryPath + "log_a.txt";
                        storeFilePath = LogDirectoryPath + "log_b.txt";
                    }
                    else if(flagFile_Log_C == 0)
                    {
                        filePath.oldFilePath = LogDirectoryPath + "log_a.txt";
                        filePath.newFilePath = LogDirectoryPath + "log_b.txt";
                        storeFilePath = LogDirectoryPath + "log_c.txt";
                    }
                    break;
                // A single file becomes the current one with no previous file; log.txt rotates
                // into log_a.
                case 1:
                    if(flagFile_Log == 1)
                    {
                        filePath.newFilePath = LogDirectoryPath + "log.txt";
                        storeFilePath = LogDirectoryPath + "log_a.txt";
                    }
                    else if(flagFile_Log_A == 1)
                    {
                        filePath.newFilePath = LogDirectoryPath + "log_a.txt";
                        storeFilePath = LogDirectoryPath + "log_b.txt";
                    }
                    else if(flagFile_Log_B == 1)
                    {
                        filePath.newFilePath = LogDirectoryPath + "log_b.txt";
                        storeFilePath = LogDirectoryPath + "log_c.txt";
                    }
                    else if(flagFile_Log_C == 1)
                    {
                        filePath.newFilePath = LogDirectoryPath + "log_c.txt";
                        storeFilePath = LogDirectoryPath + "log_a.txt";
                    }
                    break;
                // With no log at all, log_a is created empty. If that fails, empty paths are
                // returned.
                case 0:
                    filePath.newFilePath = LogDirectoryPath + "log_a.txt";
                    storeFilePath = LogDirectoryPath + "log_b.txt";
                    try
                    {
                        File.Create(filePath.newFilePath).Close();
                    }
                    catch (System.IO.IOException)
                    {
                        return filePath;
                    }
                    catch (System.UnauthorizedAccessException)
                    {
                        return filePath;
                    }
                    break;
            }
            if(filePath.newFilePath.Length > 0 && System.IO.File.Exists(filePath.newFilePath))
            {
                System.IO.FileInfo fileInfo;
                try
                {
                    fileInfo = new System.IO.FileInfo(filePath.newFilePath);
                }
                catch (System.UnauthorizedAccessException)
                {
                    return filePath;
                }
                // The limit is 1048576 bytes with debug enabled and 524288 without; for example, a
                // 600000-byte log_b with debug off is rotated.
                if(fileInfo.Length > 1048576 / (debug_enability == true ? 1 : 2))
                {
                    // The previous file is deleted, the current one becomes the previous one, and
                    // the next file is created empty, leaving two files again. An empty
                    // oldFilePath counts as deleted.
                    if(DeleteLog(filePath.oldFilePath) == false)
                    {
                        return filePath;
                    }
                    filePath.oldFilePath = filePath.newFilePath;
                    filePath.newFilePath = storeFilePath;
                    try
                    {
                        File.Create(filePath.newFilePath).Close();
                    }
                    catch (System.IO.IOException)
                    {
                        return filePath;
                    }
                    catch (System.UnauthorizedAccessException)
                    {
                        return filePath;
                    }
                }
            }
            return filePath;
        }
        /// <summary>
        /// Returns true when the path is empty, the file is absent or it was deleted. Returns false
        /// only when the delete throws an IO or access error.
        /// </summary>
        private static bool DeleteLog(string filePath)
        {
            if(filePath.Length > 0 && System.IO.File.Exists(filePath))
            {
                try
                {
                    System.IO.File.Delete(filePath);
                }
                catch (System.IO.IOException)
                {
                    return false;
                }
                catch (System.UnauthorizedAccessException)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Renames each of the four log files to a .old name after deleting any earlier .old copy,
        /// ignoring any failure. With no logs left, the next write starts again from a new log_a.
        /// </summary>
        public static void RenewAllLog()
        {
            List<string> allLogList = new List<string>();
            allLogList.Add(LogDirectoryPath + "log.txt");
            allLogList.Add(LogDirectoryPath + "log_a.txt");
            allLogList.Add(LogDirectoryPath + "log_b.txt");
            allLogList.Add(LogDirectoryPath + "log_c.txt");
            foreach (string filePath in allLogList)
            {
                DeleteLog(filePath + ".old");
                if (File.Exists(filePath))
                {
                    try
                    {
                        File.Move(filePath, filePath + ".old");
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

    }

}
