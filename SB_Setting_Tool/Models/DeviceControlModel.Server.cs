using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CsvHelper;
using CsvHelper.Configuration;
using Microsoft.Win32;
using SB_Setting_Tool.Definitions;

namespace SB_Setting_Tool.Models
{
    public sealed partial class DeviceControlModel
    {
        #region Server state
        private bool _onDownloading;
        public bool OnDownloading { get => _onDownloading; private set => SetValue(ref _onDownloading, value); }
        private string _releaseNoteHtmlUri = "";
        public string ReleaseNoteHtmlUri { get => _releaseNoteHtmlUri; private set => SetValue(ref _releaseNoteHtmlUri, value); }
        private string _helpHtmlUri = "";
        public string HelpHtmlUri { get => _helpHtmlUri; private set => SetValue(ref _helpHtmlUri, value); }

        /// <summary>
        /// Raised (as "FileWritingError") when a downloaded file cannot be written.
        /// </summary>
        public bool FileWritingError { get; private set; }
        public bool Result_UploadErrorLog { get; private set; }

        private bool _utilityUpdateReady;
        public bool UtilityUpdateReady { get => _utilityUpdateReady; private set => SetValue(ref _utilityUpdateReady, value); }
        private string utilityInstaller = "";
        public bool UtilityShutDown { get; private set; }
        /// <summary>
        /// Runtimes the program needs and misses, each with its downloaded installer as location.
        /// </summary>
        public List<UpdateJudgment> runtimeList { get; } = new List<UpdateJudgment>();
        public bool NeedRuntimeInstall { get; private set; }
        private bool _mainWindowIsOpened;
        /// <summary>
        /// Set by the main window once it is shown; missing runtimes are announced only from then on.
        /// </summary>
        public bool MainWindowIsOpened { get => _mainWindowIsOpened; set { _mainWindowIsOpened = value; AnnounceRuntimes(); } }
        #endregion

        public DeviceControlModel()
        {
            SetHtmlUris();
        }

        /// <summary>
        /// The program's own work once its window is up: the server data, then the search for the unit.
        /// </summary>
        public async Task StartAsync()
        {
            await DownloadServerDataAsync();
            await SearchLoopAsync();
        }

        #region Language
        public void LanguageSetToJP() { ToolLanguage = (int)Language.Japanese; SetHtmlUris(); }
        public void LanguageSetToEN() { ToolLanguage = (int)Language.English; SetHtmlUris(); }

        private void SetHtmlUris()
        {
            string lang = ToolLanguage == (int)Language.Japanese ? "ja" : "en";
            ReleaseNoteHtmlUri = LocalRoot + @"releasenote\releasenote_" + lang + ".html";
            HelpHtmlUri = LocalRoot + @"help\help_" + lang + ".html";
        }
        #endregion

        #region Downloads
        private string FileModifiedDatePath() { return LocalRoot + "FileModifiedDate.csv"; }

        private Dictionary<string, string> ReadFileModifiedDates()
        {
            if (!File.Exists(FileModifiedDatePath()))
            {
                return new Dictionary<string, string>();
            }
            using (var reader = new CsvReader(new StreamReader(FileModifiedDatePath()), new CsvConfiguration(CultureInfo.InvariantCulture) { HasHeaderRecord = false }))
            {
                reader.Context.RegisterClassMap<FileModifiedDateMap>();
                return reader.GetRecords<FileModifiedDate>().GroupBy(r => r.FileName).ToDictionary(g => g.Key, g => g.Last().LastModifiedDate);
            }
        }

        private void WriteFileModifiedDates(Dictionary<string, string> dates)
        {
            using (var writer = new CsvWriter(new StreamWriter(FileModifiedDatePath()), new CsvConfiguration(CultureInfo.InvariantCulture) { HasHeaderRecord = false }))
            {
                writer.Context.RegisterClassMap<FileModifiedDateMap>();
                writer.WriteRecords(dates.Select(d => new FileModifiedDate { FileName = d.Key, LastModifiedDate = d.Value }));
            }
        }

        /// <summary>
        /// Fetches the server file to localPath when it is missing there or the server's date differs from the one
        /// recorded. True when a new copy was written. A file that cannot be written raises "FileWritingError".
        /// </summary>
        private async Task<bool> DownloadIfChanged(string file, string localPath)
        {
            DateTime? lastModified = await Server.GetLastModified(file);
            if (lastModified == null)
            {
                return false;
            }
            string date = lastModified.Value.ToUniversalTime().ToString("o", CultureInfo.InvariantCulture);
            Dictionary<string, string> dates = ReadFileModifiedDates();
            if (File.Exists(localPath) && dates.TryGetValue(file, out string recorded) && recorded == date)
            {
                return false;
            }
            if (FileModel.ConfirmDirectory(localPath) != FileModel.DirectoryError.ErrorNone)
            {
                RaiseFileWritingError();
                return false;
            }
            if (await Server.DownloadFile(file, localPath + ".tmp") != Server.ErrorCode.CompleteWithoutError)
            {
                return false;
            }
            if (FileModel.FileMove(localPath + ".tmp", localPath) != FileModel.MoveError.ErrorNone)
            {
                RaiseFileWritingError();
                return false;
            }
            dates[file] = date;
            WriteFileModifiedDates(dates);
            Logger.LoggerClass.LoggerPush("Downloaded " + file, false, false);
            return true;
        }

        private void RaiseFileWritingError()
        {
            FileWritingError = true;
            NotifyPropertyChanged(nameof(FileWritingError));
        }

        /// <summary>
        /// At start: the update rules, the release notes and help pages, and the packages of a unit already found.
        /// Offline, the local copies are used.
        /// </summary>
        public async Task DownloadServerDataAsync()
        {
            OnDownloading = true;
            if (await Server.JudgeOnlineCheckAsync())
            {
                await JudgeUtilityUpdateAsync();
                foreach (string name in new string[] { "releasenote", "help" })
                {
                    string zip = LocalRoot + name + @"\" + name + ".zip";
                    if (await DownloadIfChanged(name + "/" + name + ".zip", zip) || !File.Exists(LocalRoot + name + @"\" + name + "_ja.html"))
                    {
                        await FileModel.ZipExtractAsync(zip, LocalRoot + name);
                    }
                }
                await DownloadPackagesAsync();
            }
            SetDeviceVersionNew();
            OnDownloading = false;
            // Raised again so the pages load now that they are there.
            NotifyPropertyChanged(nameof(ReleaseNoteHtmlUri));
            NotifyPropertyChanged(nameof(HelpHtmlUri));
        }

        /// <summary>
        /// After a unit of a model is connected: that model's packages.
        /// </summary>
        private async Task DownloadModelDataAsync()
        {
            if (OnDownloading)
            {
                return;
            }
            OnDownloading = true;
            if (await Server.JudgeOnlineCheckAsync())
            {
                await DownloadPackagesAsync();
            }
            SetDeviceVersionNew();
            OnDownloading = false;
        }

        /// <summary>
        /// Every version of the connected model's packages, in both languages, into the local dfu folder.
        /// </summary>
        private async Task DownloadPackagesAsync()
        {
            if (connectedModel == ConnectedModel.NotConnected)
            {
                return;
            }
            string model = GetModelName();
            Server.DirectoryList versions = await Server.GetDirectoryList(@"dfu\" + model, Server.MatchPattern.Version, Server.SearchTarget.Directory);
            foreach (string version in versions.list)
            {
                foreach (string lang in new string[] { "ja", "en" })
                {
                    string name = model + "_" + version + "_" + lang + ".zip";
                    await DownloadIfChanged("dfu/" + model + "/" + version + "/" + name, PackageFolder() + name);
                }
            }
        }
        #endregion

        #region Error log
        /// <summary>
        /// Zips the error logs the Logger kept (errorlog1_*, errorlog2_*) and uploads the zip under log/. Keeps the
        /// result in Result_UploadErrorLog and raises "FinishedSendingErrorLog" either way.
        /// </summary>
        public async Task UploadErrorLog()
        {
            string stamp = DateTime.Now.ToString("yyMMddHHmmss");
            string copy = LocalRoot + @"log\errorlog_" + stamp;
            string zip = copy + ".zip";
            string logFolder = Logger.LoggerClass.GetLogDirectoryPath();
            string[] logs = Directory.Exists(logFolder) ? Directory.GetFiles(logFolder).Where(f => Path.GetFileName(f.Replace('\\', '/')).StartsWith("errorlog")).ToArray() : new string[0];
            bool result = logs.Length > 0;
            foreach (string log in logs)
            {
                result = result && FileModel.FileCopy(log, copy + @"\" + Path.GetFileName(log.Replace('\\', '/'))) == FileModel.CopyError.ErrorNone;
            }
            result = result && FileModel.ZipCreateFromDirectory(copy, zip) == FileModel.ZipCreateError.ErrorNone
                && await Server.UploadFile(zip, "log/errorlog_" + stamp + ".zip") == Server.ErrorCode.CompleteWithoutError;
            FileModel.DirectoryDelete(copy);
            Result_UploadErrorLog = result;
            Logger.LoggerClass.LoggerPush("Error log upload result:" + result.ToString(), false, false);
            NotifyPropertyChanged("FinishedSendingErrorLog");
        }
        #endregion

        #region The program's own update and its runtimes
        /// <summary>
        /// Reads utility/UpdateJudgment.csv (name, method, value, location). The row of method "version" names the
        /// program's newest version: a newer one downloads its installer and sets UtilityUpdateReady. Each other row
        /// is a runtime, present when the file (method "file") or the registry value (method "registry", value
        /// "KEY\name") in value exists; a missing one downloads its installer into runtimeList.
        /// </summary>
        private async Task JudgeUtilityUpdateAsync()
        {
            string rules = LocalRoot + @"utility\UpdateJudgment.csv";
            await DownloadIfChanged("utility/UpdateJudgment.csv", rules);
            if (!File.Exists(rules))
            {
                return;
            }
            List<UpdateJudgment> rows;
            using (var reader = new CsvReader(new StreamReader(rules), CultureInfo.InvariantCulture))
            {
                reader.Context.RegisterClassMap<UpdateJudgmentMap>();
                rows = reader.GetRecords<UpdateJudgment>().ToList();
            }
            runtimeList.Clear();
            foreach (UpdateJudgment row in rows)
            {
                string installer = LocalRoot + @"utility\" + Path.GetFileName(row.location);
                if (row.method == "version")
                {
                    if (Version.TryParse(row.value, out Version newest) && newest > typeof(DeviceControlModel).Assembly.GetName().Version)
                    {
                        await DownloadIfChanged(row.location, installer);
                        utilityInstaller = installer;
                        UtilityUpdateReady = File.Exists(installer);
                    }
                }
                else if (!RuntimePresent(row))
                {
                    await DownloadIfChanged(row.location, installer);
                    runtimeList.Add(new UpdateJudgment { name = row.name, method = row.method, value = row.value, location = installer });
                }
            }
            AnnounceRuntimes();
        }

        private static bool RuntimePresent(UpdateJudgment row)
        {
            if (row.method == "registry")
            {
                int split = row.value.LastIndexOf('\\');
                try
                {
                    return split > 0 && Registry.GetValue(row.value.Substring(0, split), row.value.Substring(split + 1), null) != null;
                }
                catch (Exception e)
                {
                    Logger.LoggerClass.LoggerPush("Registry check failed: " + e.Message, false, false);
                    return false;
                }
            }
            return File.Exists(row.value);
        }

        private void AnnounceRuntimes()
        {
            if (MainWindowIsOpened && runtimeList.Count > 0 && !NeedRuntimeInstall)
            {
                NeedRuntimeInstall = true;
                NotifyPropertyChanged(nameof(NeedRuntimeInstall));
            }
        }

        /// <summary>
        /// Starts the downloaded installer of the program and asks the main window to close.
        /// </summary>
        public void UtilityUpdateRestart()
        {
            Process.Start(utilityInstaller);
            UtilityShutDown = true;
            NotifyPropertyChanged(nameof(UtilityShutDown));
        }
        #endregion
    }
}
