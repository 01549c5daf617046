/*
 * Wraps file-system, zip and binary-serialization operations so that each one returns its own
 * result enum instead of throwing, and logs the reason before any failure return. Every operation
 * that writes to a path first calls ConfirmDirectory. ConfirmDirectory walks up the
 * backslash-separated path to the nearest existing folder, then creates the missing folders below
 * it. Copy, move and zip extraction clear their targets first, because the library calls they use
 * refuse to overwrite an existing file; extraction does this by renaming each existing file to a
 * ".old" name. No state is shared between calls: every method is static and works only on the
 * paths it receives.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security;
using System.Threading.Tasks;

namespace SB_Setting_Tool.Models
{
    /// <summary>
    /// All members are static, so callers use the class without an instance. In every result enum,
    /// ErrorNone is the first member and so the default value zero; the other members name the kind
    /// of exception that ended the call.
    /// </summary>
    class FileModel
    {
        /// <summary>
        /// Writes the whole byte array to pathFile, replacing any file already there, after making
        /// sure its folder exists. A zero-length array still creates or truncates the file and
        /// returns ErrorNone.
        /// </summary>
        public static FileWriteError FileWrite(string pathFile, byte[] content)
        {
            // A null array is refused here, before ConfirmDirectory can create any folder.
            if (content == null)
            {
                Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.FileWrite)) + " null content", false, false);
                return FileWriteError.OtherError;
            }

            // ErrorNone matches no case and falls out of the switch, so only the three failure
            // values return early; the same pattern recurs in every method that calls
            // ConfirmDirectory.
            switch (ConfirmDirectory(pathFile))
            {
                case DirectoryError.IOExceptionError:
                    Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.FileWrite)) + " directory IOException", false, false);
                    return FileWriteError.IOExceptionError;
                case DirectoryError.UnauthorizedAccessExceptionError:
                    Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.FileWrite)) + " directory UnauthorizedAccessException", false, false);
                    return FileWriteError.UnauthorizedAccessExceptionError;
                case DirectoryError.OtherError:
                    Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.FileWrite)) + " directory Exception", false, false);
                    return FileWriteError.OtherError;
            }

            try
            {
                // File.Create truncates an existing file to zero length, so a failure during Write
                // leaves an empty or partly written file in place of the old contents.
                using (FileStream fileStream = File.Create(pathFile))
                {
                    // The inner handlers cover only Write, so the outer handlers see only failures
                    // to create or open the file. The using block still disposes the stream when
                    // an inner handler returns.
                    try
                    {
                        fileStream.Write(content, 0, content.Length);
                    }
                    catch (IOException e)
                    {
                        Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.FileWrite)) + " file write IOException, " + e.ToString(), false, false);
                        return FileWriteError.IOExceptionError;
                    }
                    catch (Exception e)
                    {
                        Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.FileWrite)) + " file write Exception, " + e.ToString(), false, false);
                        return FileWriteError.OtherError;
                    }
                }
            }
            catch (IOException e)
            {
                Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.FileWrite)) + " file create IOException, " + e.ToString(), false, false);
                return FileWriteError.IOExceptionError;
            }
            catch (UnauthorizedAccessException e)
            {
                Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.FileWrite)) + " file create UnauthorizedAccessException, " + e.ToString(), false, false);
                return FileWriteError.UnauthorizedAccessExceptionError;
            }
            catch (Exception e)
            {
                Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.FileWrite)) + " file create Exception, " + e.ToString(), false, false);
                return FileWriteError.OtherError;
            }
            return FileWriteError.ErrorNone;
        }
        /// <summary>
        /// Result of FileWrite; each operation has its own enum with the same leading values, so a
        /// caller switches on exactly one type per method.
        /// </summary>
        public enum FileWriteError
        {
            ErrorNone,
            IOExceptionError,
            UnauthorizedAccessExceptionError,
            OtherError,
        };

        /// <summary>
        /// Deletes one file. A path with no file on it counts as success, so callers can run this
        /// unconditionally before writing. DirectoryDelete behaves differently and reports a
        /// missing directory as OtherError.
        /// </summary>
        public static FileDeleteError FileDelete(string pathFile)
        {
            if (File.Exists(pathFile))
            {
                try
                {
                    // Reached only after File.Exists returned true; the file can still vanish or
                    // be locked in between, and that case lands in the handlers below.
                    File.Delete(pathFile);
                }
                catch (IOException e)
                {
                    Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.FileDelete)) + " IOException, " + e.ToString(), false, false);
                    return FileDeleteError.IOExceptionError;
                }
                catch (UnauthorizedAccessException e)
                {
                    Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.FileDelete)) + " UnauthorizedAccessException, " + e.ToString(), false, false);
                    return FileDeleteError.UnauthorizedAccessExceptionError;
                }
                catch (Exception e)
                {
                    Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.FileDelete)) + " Exception, " + e.ToString(), false, false);
                    return FileDeleteError.OtherError;
                }
            }
            return FileDeleteError.ErrorNone;
        }
        public enum FileDeleteError
        {
            ErrorNone,
            IOExceptionError,
            UnauthorizedAccessExceptionError,
            OtherError
        }

        /// <summary>
        /// Copies pathFrom to pathTo, replacing any file at pathTo. The steps run in a fixed order:
        /// ensure the target folder, delete the old target, then copy. File.Copy is called without
        /// the overwrite flag and throws IOException when the target exists, which is why the
        /// delete must come first.
        /// </summary>
        public static CopyError FileCopy(string pathFrom, string pathTo)
        {
            switch (ConfirmDirectory(pathTo))
            {
                case DirectoryError.IOExceptionError:
                    Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.FileCopy)) + " directory IOException", false, false);
                    return CopyError.IOExceptionError;
                case DirectoryError.UnauthorizedAccessExceptionError:
                    Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.FileCopy)) + " directory UnauthorizedAccessException", false, false);
                    return CopyError.UnauthorizedAccessExceptionError;
                case DirectoryError.OtherError:
                    Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.FileCopy)) + " directory Exception", false, false);
                    return CopyError.OtherError;
            }

            // The target is deleted before the source is checked. A missing source therefore still
            // leaves pathTo deleted, and the call then returns OtherError at the end.
            if (File.Exists(pathTo))
            {
                switch (FileDelete(pathTo))
                {
                    case FileDeleteError.IOExceptionError:
                        Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.FileCopy)) + " delete IOException", false, false);
                        return CopyError.IOExceptionError;
                    case FileDeleteError.UnauthorizedAccessExceptionError:
                        Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.FileCopy)) + " delete UnauthorizedAccessException", false, false);
                        return CopyError.UnauthorizedAccessExceptionError;
                    case FileDeleteError.OtherError:
                        Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.FileCopy)) + " delete Exception", false, false);
                        return CopyError.OtherError;
                }
            }

            if (File.Exists(pathFrom))
            {
                try
                {
                    // On success both files exist and hold the same bytes; pathFrom is left
                    // untouched.
                    File.Copy(pathFrom, pathTo);
                }
                catch (IOException e)
                {
                    Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.FileCopy)) + " copy IOException, " + e.ToString(), false, false);
                    return CopyError.IOExceptionError;
                }
                catch (UnauthorizedAccessException e)
                {
                    Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.FileCopy)) + " copy UnauthorizedAccessException, " + e.ToString(), false, false);
                    return CopyError.UnauthorizedAccessExceptionError;
                }
                catch (Exception e)
                {
                    Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.FileCopy)) + " copy Exception, " + e.ToString(), false, false);
                    return CopyError.OtherError;
                }
                return CopyError.ErrorNone;
            }

            // Reached only when pathFrom does not exist. Any earlier steps, folder creation and
            // target deletion, have already taken effect.
            Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.FileCopy)) + " source file not found", false, false);
            return CopyError.OtherError;
        }
        public enum CopyError
        {
            ErrorNone,
            IOExceptionError,
            UnauthorizedAccessExceptionError,
            OtherError
        }

        /// <summary>
        /// Follows the same order as FileCopy: folder, target delete, then File.Move, which also
        /// refuses an existing target. After ErrorNone, pathFrom no longer exists. ZipExtractAsync
        /// uses this method to rename a file to its ".old" name.
        /// </summary>
        public static MoveError FileMove(string pathFrom, string pathTo)
        {
            switch (FileModel.ConfirmDirectory(pathTo))
            {
                case DirectoryError.IOExceptionError:
                    Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.FileMove)) + " directory IOException", false, false);
                    return MoveError.IOExceptionError;
                case DirectoryError.UnauthorizedAccessExceptionError:
                    Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.FileMove)) + " directory UnauthorizedAccessException", false, false);
                    return MoveError.UnauthorizedAccessExceptionError;
                case DirectoryError.OtherError:
                    Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.FileMove)) + " directory Exception", false, false);
                    return MoveError.OtherError;
            }

            if (File.Exists(pathTo))
            {
                switch (FileDelete(pathTo))
                {
                    case FileDeleteError.IOExceptionError:
                        Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.FileMove)) + " delete IOException", false, false);
                        return MoveError.IOExceptionError;
                    case FileDeleteError.UnauthorizedAccessExceptionError:
                        Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.FileMove)) + " delete UnauthorizedAccessException", false, false);
                        return MoveError.UnauthorizedAccessExceptionError;
                    case FileDeleteError.OtherError:
                        Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.FileMove)) + " delete Exception", false, false);
                        return MoveError.OtherError;
                }
            }

            if (File.Exists(pathFrom))
            {
                try
                {
                    // File.Move can rename within one folder or move across folders. The
                    // destination folder was already ensured above, so only source, lock or
                    // permission problems remain.
                    File.Move(pathFrom, pathTo);
                }
                catch (IOException e)
                {
                    Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.FileMove)) + " move IOException, " + e.ToString(), false, false);
                    return MoveError.IOExceptionError;
                }
                catch (UnauthorizedAccessException e)
                {
                    Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.FileMove)) + " move UnauthorizedAccessException, " + e.ToString(), false, false);
                    return MoveError.UnauthorizedAccessExceptionError;
                }
                catch (Exception e)
                {
                    Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.FileMove)) + " move Exception, " + e.ToString(), false, false);
                    return MoveError.OtherError;
                }
                return MoveError.ErrorNone;
            }

            Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.FileMove)) + " source file not found", false, false);
            return MoveError.OtherError;
        }
        /// <summary>
        /// Result of FileMove; ZipExtractAsync maps these values onto its own ZipExtractError
        /// values.
        /// </summary>
        public enum MoveError
        {
            ErrorNone,
            IOExceptionError,
            UnauthorizedAccessExceptionError,
            OtherError
        }

        /// <summary>
        /// Sets path_dir to the parent folder of an existing file or directory. path_dir is set to
        /// an empty string first, so it is defined on every return. A path that names nothing on
        /// disk returns OtherError without writing to the log.
        /// </summary>
        public static ParentError GetParent(string path, out string path_dir)
        {
            path_dir = "";
            if (File.Exists(path) || Directory.Exists(path))
            {
                try
                {
                    // Example: "C:\a\b.txt" gives "C:\a". Directory.GetParent returns null for a
                    // root such as "C:\"; ToString then throws NullReferenceException, and the
                    // last handler turns that into OtherError.
                    path_dir = Directory.GetParent(path).ToString();
                }
                catch (IOException e)
                {
                    Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.GetParent)) + " IOException, " + e.ToString(), false, false);
                    return ParentError.IOExceptionError;
                }
                catch (UnauthorizedAccessException e)
                {
                    Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.GetParent)) + " UnauthorizedAccessException, " + e.ToString(), false, false);
                    return ParentError.UnauthorizedAccessExceptionError;
                }
                catch (Exception e)
                {
                    Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.GetParent)) + " Exception, " + e.ToString(), false, false);
                    return ParentError.OtherError;
                }
                return ParentError.ErrorNone;
            }
            return ParentError.OtherError;
        }
        public enum ParentError
        {
            ErrorNone,
            IOExceptionError,
            UnauthorizedAccessExceptionError,
            OtherError
        }

        /// <summary>
        /// Treats path as a file path: everything after its last backslash is dropped, and the
        /// folder before it is created along with any missing ancestors. Only "\" separates
        /// segments, so a path with no backslash returns OtherError. When the folder already
        /// exists, nothing is created and the result is ErrorNone.
        /// </summary>
        public static DirectoryError ConfirmDirectory(string path)
        {
            // dirs collects candidate folders from deepest to shallowest. It grows by one slot
            // each time a candidate is missing, and ptr indexes its last filled slot.
            string[] dirs = new string[1];
            int ptr = 0;
            int ptr_path = path.LastIndexOf("\\");

            if (ptr_path < 0)
            {
                Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.ConfirmDirectory)) + " invalid path", false, false);
                return DirectoryError.OtherError;
            }

            dirs[ptr] = path.Substring(0, ptr_path);
            // Trace for "C:\a\b\f.txt" when only "C:\a" exists. The last backslash is at index 6,
            // so dirs[0] is "C:\a\b". That folder is missing, so the walk looks for the backslash
            // before index 6 and finds it at 4. dirs[1] becomes "C:\a", which exists, so the loop
            // ends with ptr at 1.
            while (!Directory.Exists(dirs[ptr]))
            {
                Array.Resize(ref dirs, (++ptr) + 1);
                // The ptr_path > 0 guard keeps the start index passed to LastIndexOf from going
                // below zero. A result of -1 means no ancestors are left to test, and the path is
                // reported as invalid.
                ptr_path = ptr_path > 0 ? path.LastIndexOf("\\", ptr_path - 1) : -1;
                if (ptr_path < 0)
                {
                    Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.ConfirmDirectory)) + " invalid path", false, false);
                    return DirectoryError.OtherError;
                }
                dirs[ptr] = path.Substring(0, ptr_path);
            }

            // The loop starts one below ptr because dirs[ptr] is the folder found to exist.
            // Continuing the trace, ptr becomes 0 and only "C:\a\b" is created. Folders are
            // created shallowest first, so a failure part way through leaves the shallower folders
            // already in place.
            for (ptr--; ptr >= 0; ptr--)
            {
                try
                {
                    Directory.CreateDirectory(dirs[ptr]);
                }
                catch (IOException e)
                {
                    Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.ConfirmDirectory)) + " failed, " + e.ToString(), false, false);
                    return DirectoryError.IOExceptionError;
                }
                catch (UnauthorizedAccessException e)
                {
                    Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.ConfirmDirectory)) + " failed, " + e.ToString(), false, false);
                    return DirectoryError.UnauthorizedAccessExceptionError;
                }
                catch (Exception e)
                {
                    Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.ConfirmDirectory)) + " failed, " + e.ToString(), false, false);
                    return DirectoryError.OtherError;
                }
            }
            return DirectoryError.ErrorNone;
        }
        /// <summary>
        /// Result of ConfirmDirectory; every caller maps it onto its own enum and returns before
        /// touching any file when it is not ErrorNone.
        /// </summary>
        public enum DirectoryError
        {
            ErrorNone,
            IOExceptionError,
            UnauthorizedAccessExceptionError,
            OtherError
        }

        /// <summary>
        /// Deletes a directory and everything beneath it, because the recursive flag is true. A
        /// missing directory is logged and reported as OtherError rather than treated as success.
        /// </summary>
        public static DirectoryDeleteError DirectoryDelete(string pathDir)
        {
            if (Directory.Exists(pathDir))
            {
                try
                {
                    Directory.Delete(pathDir, true);
                }
                catch (IOException e)
                {
                    Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.DirectoryDelete)) + " IOException, " + e.ToString(), false, false);
                    return DirectoryDeleteError.IOExceptionError;
                }
                catch (UnauthorizedAccessException e)
                {
                    Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.DirectoryDelete)) + " UnauthorizedAccessException, " + e.ToString(), false, false);
                    return DirectoryDeleteError.UnauthorizedAccessExceptionError;
                }
                catch (Exception e)
                {
                    Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.DirectoryDelete)) + " Exception, " + e.ToString(), false, false);
                    return DirectoryDeleteError.OtherError;
                }
                return DirectoryDeleteError.ErrorNone;
            }
            Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.DirectoryDelete)) + " directory not found", false, false);
            return DirectoryDeleteError.OtherError;
        }
        public enum DirectoryDeleteError
        {
            ErrorNone,
            IOExceptionError,
            UnauthorizedAccessExceptionError,
            OtherError
        }

        /// <summary>
        /// Returns the full paths of the files directly inside pathDir, without recursing into
        /// subfolders. files starts as an empty sequence, so callers can iterate it safely after a
        /// failure return.
        /// </summary>
        public static EnumFileError EnumerateFiles(string pathDir, out IEnumerable<string> files)
        {
            files = Enumerable.Empty<string>();
            if (!Directory.Exists(pathDir))
            {
                Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.EnumerateFiles)) + " no directory path", false, false);
                return EnumFileError.OtherError;
            }
            try
            {
                // The returned sequence is read lazily. An error raised while the caller iterates
                // it surfaces at the caller, not in these handlers, which cover only starting the
                // enumeration.
                files = Directory.EnumerateFiles(pathDir);
            }
            catch (IOException e)
            {
                Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.EnumerateFiles)) + " IOException, " + e.ToString(), false, false);
                return EnumFileError.IOExceptionError;
            }
            catch (UnauthorizedAccessException e)
            {
                Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.EnumerateFiles)) + " UnauthorizedAccessException, " + e.ToString(), false, false);
                return EnumFileError.UnauthorizedAccessExceptionError;
            }
            catch (SecurityException e)
            {
                Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.EnumerateFiles)) + " SecurityException, " + e.ToString(), false, false);
                return EnumFileError.SecurityExceptionError;
            }
            catch (Exception e)
            {
                Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.EnumerateFiles)) + " Exception, " + e.ToString(), false, false);
                return EnumFileError.OtherError;
            }
            return EnumFileError.ErrorNone;
        }
        /// <summary>
        /// SecurityExceptionError appears only in the enumeration and serialization enums, where
        /// the calls can raise SecurityException.
        /// </summary>
        public enum EnumFileError
        {
            ErrorNone,
            IOExceptionError,
            UnauthorizedAccessExceptionError,
            SecurityExceptionError,
            OtherError
        }

        /// <summary>
        /// Same contract as EnumerateFiles, but yields the immediate subfolders of pathDir. dirs is
        /// empty on every failure.
        /// </summary>
        public static EnumDirError EnumerateDirectories(string pathDir, out IEnumerable<string> dirs)
        {
            dirs = Enumerable.Empty<string>();
            if (!Directory.Exists(pathDir))
            {
                Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.EnumerateDirectories)) + " no directory path", false, false);
                return EnumDirError.OtherError;
            }
            try
            {
                dirs = Directory.EnumerateDirectories(pathDir);
            }
            catch (IOException e)
            {
                Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.EnumerateDirectories)) + " IOException, " + e.ToString(), false, false);
                return EnumDirError.IOExceptionError;
            }
            catch (UnauthorizedAccessException e)
            {
                Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.EnumerateDirectories)) + " UnauthorizedAccessException, " + e.ToString(), false, false);
                return EnumDirError.UnauthorizedAccessExceptionError;
            }
            catch (SecurityException e)
            {
                Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.EnumerateDirectories)) + " SecurityException, " + e.ToString(), false, false);
                return EnumDirError.SecurityExceptionError;
            }
            catch (Exception e)
            {
                Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.EnumerateDirectories)) + " Exception, " + e.ToString(), false, false);
                return EnumDirError.OtherError;
            }
            return EnumDirError.ErrorNone;
        }
        public enum EnumDirError
        {
            ErrorNone,
            IOExceptionError,
            UnauthorizedAccessExceptionError,
            SecurityExceptionError,
            OtherError
        }

        /// <summary>
        /// Extracts the archive at path_src into path_dest_folder using two passes over the same
        /// archive. The first pass runs on the calling thread. It renames every file the archive
        /// would overwrite to that name plus ".old", replacing any earlier ".old" file. The second
        /// pass runs ZipFile.ExtractToDirectory on a thread-pool thread and can write every entry
        /// because no target file remains. A failure in the first pass returns at once, and files
        /// renamed before it keep their ".old" names.
        /// </summary>
        public static async Task<ZipExtractError> ZipExtractAsync(string path_src, string path_dest_folder)
        {
            var result = ZipExtractError.ErrorNone;

            var is_exist_src = File.Exists(path_src);
            // ConfirmDirectory drops the last path segment. For "C:\x\out" it ensures "C:\x"
            // exists and leaves "out" for ExtractToDirectory to create. A destination with no
            // backslash makes is_exist_dest_folder false.
            var is_exist_dest_folder = ConfirmDirectory(path_dest_folder) == DirectoryError.ErrorNone;
            if (!is_exist_src || !is_exist_dest_folder)
            {
                // The two digits record the source check and the folder check, 1 for passed and 0
                // for failed. For example, "0, 1" means the archive was missing.
                Logger.LoggerClass.LoggerPush("ZipExtract NotFoundError : " + (is_exist_src ? 1 : 0).ToString() + ", " + (is_exist_dest_folder ? 1 : 0).ToString(), false, false);
                return ZipExtractError.NotFoundError;
            }

            try
            {
                using (var archive = ZipFile.OpenRead(path_src))
                {
                    foreach (var entry in archive.Entries)
                    {
                        // Directory entries have an empty Name because their FullName ends with
                        // "/". Only file entries are checked for collisions.
                        if (entry.Name.Length > 0)
                        {
                            // Zip entry names use "/" as the separator; replacing it with "\"
                            // makes destpath match the file ExtractToDirectory will write.
                            // Example: "data/cfg.bin" under "C:\x\out" becomes
                            // "C:\x\out\data\cfg.bin".
                            var destpath = path_dest_folder + "\\" + entry.FullName.Replace("/", "\\");
                            // An entry whose path climbs out of the destination folder is refused
                            // before any file is renamed.
                            if (!Path.GetFullPath(destpath).StartsWith(Path.GetFullPath(path_dest_folder + "\\"), StringComparison.OrdinalIgnoreCase))
                            {
                                Logger.LoggerClass.LoggerPush("ZipExtract entry outside destination : " + entry.FullName, false, false);
                                return ZipExtractError.IOExceptionError;
                            }
                            // Only entries whose file already exists are renamed. FileDelete
                            // returns ErrorNone when there is no earlier ".old" file to remove.
                            if (File.Exists(destpath))
                            {
                                switch (FileDelete(destpath + ".old"))
                                {
                                    case FileDeleteError.IOExceptionError:
                                        Logger.LoggerClass.LoggerPush("ZipExtract Delete IOException", false, false);
                                        return ZipExtractError.IOExceptionError;
                                    case FileDeleteError.UnauthorizedAccessExceptionError:
                                        Logger.LoggerClass.LoggerPush("ZipExtract Delete UnauthorizedAccessException", false, false);
                                        return ZipExtractError.UnauthorizedAccessError;
                                    case FileDeleteError.OtherError:
                                        Logger.LoggerClass.LoggerPush("ZipExtract Delete Exception", false, false);
                                        return ZipExtractError.OtherError;
                                }
                                // After this move destpath is free. ExtractToDirectory, which
                                // throws IOException on an existing file, can then write the entry
                                // there.
                                switch (FileMove(destpath, destpath + ".old"))
                                {
                                    case MoveError.IOExceptionError:
                                        Logger.LoggerClass.LoggerPush("ZipExtract Move IOException", false, false);
                                        return ZipExtractError.IOExceptionError;
                                    case MoveError.UnauthorizedAccessExceptionError:
                                        Logger.LoggerClass.LoggerPush("ZipExtract Move UnauthorizedAccessException", false, false);
                                        return ZipExtractError.UnauthorizedAccessError;
                                    case MoveError.OtherError:
                                        Logger.LoggerClass.LoggerPush("ZipExtract Move Exception", false, false);
                                        return ZipExtractError.OtherError;
                                }
                            }
                        }
                    }
                }
            }
            catch (InvalidDataException e)
            {
                // These handlers record the result instead of returning, so the ErrorNone check
                // below skips extraction. OpenRead throws InvalidDataException when the file is
                // not a readable zip archive.
                result = ZipExtractError.InvalidDataError;
                Logger.LoggerClass.LoggerPush("ZipExtract Read InvalidDataError : " + e.ToString(), false, false);
            }
            catch (IOException e)
            {
                result = ZipExtractError.IOExceptionError;
                Logger.LoggerClass.LoggerPush("ZipExtract Read IOExceptionError : " + e.ToString(), false, false);
            }
            catch (UnauthorizedAccessException e)
            {
                result = ZipExtractError.UnauthorizedAccessError;
                Logger.LoggerClass.LoggerPush("ZipExtract Read UnauthorizedAccessError : " + e.ToString(), false, false);
            }
            catch (Exception e)
            {
                result = ZipExtractError.OtherError;
                Logger.LoggerClass.LoggerPush("ZipExtract Read Error : " + e.ToString(), false, false);
            }

            // Extraction runs only when the whole rename pass finished; by then the using block
            // has closed the first archive handle.
            if (result == ZipExtractError.ErrorNone)
            {
                // The lambda assigns to the captured result, and the await guarantees that
                // assignment has finished before result is returned. ExtractToDirectory opens
                // path_src again on its own.
                await Task.Run(() =>
                {
                    try
                    {
                        ZipFile.ExtractToDirectory(path_src, path_dest_folder);
                    }
                    catch (InvalidDataException e)
                    {
                        result = ZipExtractError.InvalidDataError;
                        Logger.LoggerClass.LoggerPush("ZipExtract Extract InvalidDataError : " + e.ToString(), false, false);
                    }
                    catch (IOException e)
                    {
                        result = ZipExtractError.IOExceptionError;
                        Logger.LoggerClass.LoggerPush("ZipExtract Extract IOExceptionError : " + e.ToString(), false, false);
                    }
                    catch (UnauthorizedAccessException e)
                    {
                        result = ZipExtractError.UnauthorizedAccessError;
                        Logger.LoggerClass.LoggerPush("ZipExtract Extract UnauthorizedAccessError : " + e.ToString(), false, false);
                    }
                    catch (Exception e)
                    {
                        result = ZipExtractError.OtherError;
                        Logger.LoggerClass.LoggerPush("ZipExtract Extract Error : " + e.ToString(), false, false);
                    }
                });
            }

            return result;
        }
        /// <summary>
        /// NotFoundError covers both a missing archive and a destination parent that
        /// ConfirmDirectory could not ensure.
        /// </summary>
        public enum ZipExtractError
        {
            ErrorNone,
            NotFoundError,
            InvalidDataError,
            IOExceptionError,
            UnauthorizedAccessError,
            OtherError
        }

        /// <summary>
        /// Packs the contents of pathDir into a new archive at pathZip after ensuring pathZip's
        /// folder exists. CreateFromDirectory throws IOException when pathZip already exists, and
        /// nothing here deletes it first, so that case returns IOExceptionError. A missing pathDir
        /// raises DirectoryNotFoundException, a subclass of IOException, and gives the same value.
        /// </summary>
        public static ZipCreateError ZipCreateFromDirectory(string pathDir, string pathZip)
        {
            switch (ConfirmDirectory(pathZip))
            {
                case DirectoryError.IOExceptionError:
                    Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.ZipCreateFromDirectory)) + " confirm directory IOException", false, false);
                    return ZipCreateError.IOExceptionError;
                case DirectoryError.UnauthorizedAccessExceptionError:
                    Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.ZipCreateFromDirectory)) + " confirm directory UnauthorizedAccessException", false, false);
                    return ZipCreateError.UnauthorizedAccessError;
                case DirectoryError.OtherError:
                    Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.ZipCreateFromDirectory)) + " confirm directory Exception", false, false);
                    return ZipCreateError.OtherError;
            }

            try
            {
                // Entries are stored relative to pathDir, without the folder's own name as a
                // prefix.
                ZipFile.CreateFromDirectory(pathDir, pathZip);
            }
            catch (IOException e)
            {
                Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.ZipCreateFromDirectory)) + " create IOException, " + e.ToString(), false, false);
                return ZipCreateError.IOExceptionError;
            }
            catch (UnauthorizedAccessException e)
            {
                Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.ZipCreateFromDirectory)) + " create UnauthorizedAccessException, " + e.ToString(), false, false);
                return ZipCreateError.UnauthorizedAccessError;
            }
            catch (Exception e)
            {
                Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.ZipCreateFromDirectory)) + " create Exception, " + e.ToString(), false, false);
                return ZipCreateError.OtherError;
            }
            return ZipCreateError.ErrorNone;
        }
        public enum ZipCreateError
        {
            ErrorNone,
            IOExceptionError,
            UnauthorizedAccessError,
            OtherError
        }

        /// <summary>
        /// Writes obj to pathFile with BinaryFormatter, replacing any existing file. The
        /// IsSerializable check covers only the object's own type. A field whose type cannot be
        /// serialized fails inside Serialize and is logged as OtherError.
        /// </summary>
        public static SerializeError Serialize(string pathFile, object obj)
        {
            if (obj == null || !obj.GetType().IsSerializable)
            {
                Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.Serialize)) + " object not serializable", false, false);
                return SerializeError.OtherError;
            }

            switch (ConfirmDirectory(pathFile))
            {
                case DirectoryError.IOExceptionError:
                    Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.Serialize)) + " directory IOException", false, false);
                    return SerializeError.IOExceptionError;
                case DirectoryError.UnauthorizedAccessExceptionError:
                    Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.Serialize)) + " directory UnauthorizedAccessException", false, false);
                    return SerializeError.UnauthorizedAccessExceptionError;
                case DirectoryError.OtherError:
                    Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.Serialize)) + " directory Exception", false, false);
                    return SerializeError.OtherError;
            }

            var binaryFormatter = new BinaryFormatter();

            try
            {
                // FileMode.Create truncates an existing file, so a failure during serialization
                // leaves a partial file behind. SecurityException is caught both inside and
                // outside because it can come from serializing or from opening the stream.
                using (var fileStream = new FileStream(pathFile, FileMode.Create, FileAccess.Write))
                {
                    try
                    {
                        binaryFormatter.Serialize(fileStream, obj);
                    }
                    catch (SecurityException e)
                    {
                        Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.Serialize)) + " serialize SecurityException, " + e.ToString(), false, false);
                        return SerializeError.SecurityExceptionError;
                    }
                    catch (Exception e)
                    {
                        Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.Serialize)) + " serialize Exception, " + e.ToString(), false, false);
                        return SerializeError.OtherError;
                    }
                }
            }
            catch (IOException e)
            {
                Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.Serialize)) + " filestream IOException, " + e.ToString(), false, false);
                return SerializeError.IOExceptionError;
            }
            catch (UnauthorizedAccessException e)
            {
                Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.Serialize)) + " filestream UnauthorizedAccessException, " + e.ToString(), false, false);
                return SerializeError.UnauthorizedAccessExceptionError;
            }
            catch (SecurityException e)
            {
                Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.Serialize)) + " filestream SecurityException, " + e.ToString(), false, false);
                return SerializeError.SecurityExceptionError;
            }
            catch (Exception e)
            {
                Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.Serialize)) + " filestream Exception, " + e.ToString(), false, false);
                return SerializeError.OtherError;
            }
            return SerializeError.ErrorNone;
        }
        public enum SerializeError
        {
            ErrorNone,
            IOExceptionError,
            UnauthorizedAccessExceptionError,
            SecurityExceptionError,
            OtherError
        }

        /// <summary>
        /// Reads one object graph back from pathFile. obj is null on every failure and on success
        /// holds whatever the file contained, so the caller must cast it to the type it expects.
        /// </summary>
        public static DeserializeError Deserialize(string pathFile, out object obj)
        {
            obj = null;
            if (!File.Exists(pathFile))
            {
                Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.Deserialize)) + " file not found", false, false);
                return DeserializeError.OtherError;
            }

            // Only the program's own types are read back; any other type in the file is a
            // SerializationException.
            var binaryFormatter = new BinaryFormatter { Binder = new ProgramTypesBinder() };

            try
            {
                using (var fileStream = new FileStream(pathFile, FileMode.Open, FileAccess.Read))
                {
                    try
                    {
                        // A type refused by ProgramTypesBinder is reported here as
                        // SerializationException and so becomes SerializationExceptionError.
                        obj = binaryFormatter.Deserialize(fileStream);
                    }
                    catch (SerializationException e)
                    {
                        Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.Deserialize)) + " deserialize SerializationException, " + e.ToString(), false, false);
                        return DeserializeError.SerializationExceptionError;
                    }
                    catch (SecurityException e)
                    {
                        Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.Deserialize)) + " deserialize SecurityException, " + e.ToString(), false, false);
                        return DeserializeError.SecurityExceptionError;
                    }
                    catch (Exception e)
                    {
                        Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.Deserialize)) + " deserialize Exception, " + e.ToString(), false, false);
                        return DeserializeError.OtherError;
                    }
                }
            }
            catch (IOException e)
            {
                Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.Deserialize)) + " filestream IOException, " + e.ToString(), false, false);
                return DeserializeError.IOExceptionError;
            }
            catch (UnauthorizedAccessException e)
            {
                Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.Deserialize)) + " filestream UnauthorizedAccessException, " + e.ToString(), false, false);
                return DeserializeError.UnauthorizedAccessExceptionError;
            }
            catch (SecurityException e)
            {
                Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.Deserialize)) + " filestream SecurityException, " + e.ToString(), false, false);
                return DeserializeError.SecurityExceptionError;
            }
            catch (Exception e)
            {
                Logger.LoggerClass.LoggerPush(Caller.GetCallerName(nameof(FileModel.Deserialize)) + " filestream Exception, " + e.ToString(), false, false);
                return DeserializeError.OtherError;
            }
            return DeserializeError.ErrorNone;
        }
        /// <summary>
        /// SerializationExceptionError covers both corrupt data and types refused by the binder;
        /// the log text tells them apart.
        /// </summary>
        public enum DeserializeError
        {
            ErrorNone,
            IOExceptionError,
            UnauthorizedAccessExceptionError,
            SecurityExceptionError,
            SerializationExceptionError,
            OtherError
        }
        /// <summary>
        /// Limits deserialization to types defined in the assembly that contains FileModel. Only
        /// the simple assembly name is compared, so version, culture and public key token in the
        /// stored name are ignored.
        /// </summary>
        private class ProgramTypesBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                var assembly = typeof(FileModel).Assembly;
                var type = new System.Reflection.AssemblyName(assemblyName).Name == assembly.GetName().Name ? assembly.GetType(typeName) : null;
                // Assembly.GetType returns null for a name it does not define. A foreign assembly
                // and an unknown type name therefore both end in this SerializationException,
                // whose message carries both names for the log.
                return type ?? throw new SerializationException("type not allowed : " + typeName + ", " + assemblyName);
            }
        }
    }
}
