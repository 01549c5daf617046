/*
 * Runs the server side of DeviceControlModel against an S3 endpoint and bucket. It covers
 * downloading packages and pages, fetching again only the files that changed, uploading the error
 * log, and judging program and runtime updates. Tests seed or change objects through the shared
 * client and then read the model's results, its raised property names, and the files under
 * TestUnit.Root(). Some tests change shared server objects or the model's client, and they put
 * them back in a finally block.
 */
using Amazon;
using Amazon.S3;
using Amazon.S3.Model;
using SB_Setting_Tool.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xunit;

namespace SB_Setting_Tool.Tests
{
    /// <summary>
    /// Against the S3 stand-in (stubs/s3), which tests/run.sh starts and names in AWS_ENDPOINT_URL_S3.
    /// </summary>
    [Collection("unit")]
    public class ServerTests
    {
        /// <summary>
        /// The local folder the downloads land in, as the paths below use it.
        /// </summary>
        private readonly string root = TestUnit.Root();
        private readonly List<string> raised = new List<string>();
        /// <summary>
        /// Shared by all tests to seed and read the bucket directly, separately from the model's
        /// own client.
        /// </summary>
        private static readonly IAmazonS3 bucket = new AmazonS3Client("test", "test", RegionEndpoint.APNortheast1);

        private static async Task Put(string key, string content)
        {
            // The server's dates have whole seconds: a change must come in a later second.
            await Task.Delay(1100);
            await bucket.PutObjectAsync(new PutObjectRequest { BucketName = "bcomu", Key = key, ContentBody = content });
        }

        private DeviceControlModel Model(string unit = null)
        {
            // With a unit, the model is already connected, so downloads cover only that model's
            // packages.
            var dcm = unit == null ? new DeviceControlModel() : TestUnit.Connected(unit);
            dcm.PropertyChanged += (s, e) => raised.Add(e.PropertyName);
            return dcm;
        }

        [Fact]
        public async Task ADownloadBringsTheConnectedModelsPackagesAndItsNewestRelease()
        {
            var dcm = Model("SB6X");

            await dcm.DownloadServerDataAsync();

            string folder = Path.Combine(root, "dfu", "SB6X");
            // Every language of every version is fetched. Ordinal order keeps the comparison
            // independent of culture.
            Assert.Equal(new[] { "SB6X_T5.5_en.zip", "SB6X_T5.5_ja.zip", "SB6X_V5.3_en.zip", "SB6X_V5.3_ja.zip", "SB6X_V5.4_en.zip", "SB6X_V5.4_ja.zip" },
                Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(f => f, StringComparer.Ordinal));
            // T5.5 is higher by number but is not counted as a release, so the newest V version,
            // V5.4, is taken.
            Assert.Equal("V5.4", dcm.DeviceVersionNew);
            Assert.Contains("OnDownloading", raised);
            Assert.False(dcm.OnDownloading);
            // The page paths are built with backslashes and are turned into forward slashes only
            // for this check.
            Assert.True(File.Exists(dcm.HelpHtmlUri.Replace('\\', '/')));
            Assert.True(File.Exists(dcm.ReleaseNoteHtmlUri.Replace('\\', '/')));
        }

        [Fact]
        public async Task OnlyAFileChangedOnTheServerIsFetchedAgain()
        {
            var dcm = Model("SX1");
            await dcm.DownloadServerDataAsync();
            string local = Path.Combine(root, "dfu", "SX1", "SX1_V1.1_en.zip");
            // Overwriting the local copy makes any new fetch visible. The next download keeps it
            // because the server file has not changed.
            File.WriteAllText(local, "kept");

            await dcm.DownloadServerDataAsync();
            Assert.Equal("kept", File.ReadAllText(local));

            // Put waits more than a second first, so the server's date now differs and the next
            // download replaces the local copy.
            await Put("dfu/SX1/V1.1/SX1_V1.1_en.zip", "changed");
            await dcm.DownloadServerDataAsync();
            Assert.Equal("changed", File.ReadAllText(local));
        }

        [Fact]
        public async Task TheLanguageSwitchChangesToolLanguageAndBothPages()
        {
            var dcm = Model();
            string help = dcm.HelpHtmlUri, releaseNote = dcm.ReleaseNoteHtmlUri;

            dcm.LanguageSetToEN();

            Assert.Equal((int)DeviceControlModel.Language.English, dcm.ToolLanguage);
            Assert.EndsWith("help_en.html", dcm.HelpHtmlUri);
            Assert.EndsWith("releasenote_en.html", dcm.ReleaseNoteHtmlUri);
            Assert.Contains("ToolLanguage", raised);
            Assert.Contains("HelpHtmlUri", raised);
            dcm.LanguageSetToJP();
            // Switching back to Japanese restores the paths that a new model starts with.
            Assert.Equal(help, dcm.HelpHtmlUri);
            Assert.Equal(releaseNote, dcm.ReleaseNoteHtmlUri);
        }

        private static async Task<string> ErrorLog()
        {
            // Pushes a unique line with saveError set and waits up to five seconds until an
            // errorlog1_ file holds it, so the upload has that line to send.
            string folder = Logger.LoggerClass.GetLogDirectoryPath().Replace('\\', '/');
            Directory.CreateDirectory(folder);
            string line = "error " + Guid.NewGuid();
            await Logger.LoggerClass.LoggerPush(line, false, true);
            for (int i = 0; i < 50 && !Directory.GetFiles(folder, "errorlog1_*").Any(f => File.ReadAllText(f).Contains(line)); i++)
            {
                await Task.Delay(100);
            }
            return line;
        }

        [Fact]
        public async Task TheErrorLogIsZippedAndUploaded()
        {
            var dcm = Model();
            string line = await ErrorLog();

            await dcm.UploadErrorLog();

            Assert.True(dcm.Result_UploadErrorLog);
            Assert.Contains("FinishedSendingErrorLog", raised);
            // The last key under log/ in sorted order is taken as this upload.
            var newest = (await bucket.ListObjectsV2Async(new ListObjectsV2Request { BucketName = "bcomu", Prefix = "log/" })).S3Objects.OrderBy(o => o.Key).Last();
            using (var response = await bucket.GetObjectAsync("bcomu", newest.Key))
            using (var memory = new MemoryStream())
            {
                await response.ResponseStream.CopyToAsync(memory);
                using (var zip = new ZipArchive(memory))
                {
                    // Single fails the test unless exactly one errorlog1_ entry in the uploaded
                    // zip contains the line.
                    var entry = zip.Entries.Single(e => e.Name.StartsWith("errorlog1_") && new StreamReader(e.Open()).ReadToEnd().Contains(line));
                }
            }
        }

        [Fact]
        public async Task WithTheServerStoppedTheUploadFailsAndStillFinishes()
        {
            var dcm = Model();
            await ErrorLog();
            FieldInfo client = typeof(Models.AWS).GetField("client", BindingFlags.NonPublic | BindingFlags.Static);
            object server = client.GetValue(null);
            // Reflection swaps the private static client for one aimed at port 9 on the local
            // machine with no retries, so the upload fails at once.
            client.SetValue(null, new AmazonS3Client("test", "test", new AmazonS3Config { ServiceURL = "http://127.0.0.1:9", MaxErrorRetry = 0 }));
            try
            {
                await dcm.UploadErrorLog();
            }
            finally
            {
                // The client is restored even when the call throws, so later tests in the
                // collection reach the server again.
                client.SetValue(null, server);
            }

            Assert.False(dcm.Result_UploadErrorLog);
            Assert.Contains("FinishedSendingErrorLog", raised);
        }

        /// <summary>
        /// The columns are name, method, value and location. {0} is the program version to compare,
        /// and {1} is the file whose presence shows that the runtime is installed.
        /// </summary>
        private const string Rules = "name,method,value,location\nSB_Setting_Tool,version,{0},utility/SB_Setting_Tool_Setup.exe\nWebView2 Runtime,file,{1},utility/MicrosoftEdgeWebview2Setup.exe\n";

        [Fact]
        public async Task ANewerProgramVersionDownloadsItsInstallerAndAnEqualOneDoesNot()
        {
            var dcm = Model();
            await dcm.DownloadServerDataAsync();
            Assert.False(dcm.UtilityUpdateReady);

            // 9.9.9 is newer than the program, and the test assembly's own path exists, so only
            // the installer is due.
            await Put("utility/UpdateJudgment.csv", string.Format(Rules, "9.9.9", typeof(ServerTests).Assembly.Location));
            try
            {
                await dcm.DownloadServerDataAsync();
            }
            finally
            {
                // Writes back the rules the other tests rely on: a version not newer than the
                // program, and a runtime path that is absent here, so the runtime counts as
                // missing.
                await Put("utility/UpdateJudgment.csv", string.Format(Rules, "1.0.0", @"C:\Program Files (x86)\Microsoft\EdgeWebView\Application\msedgewebview2.exe"));
            }

            Assert.True(dcm.UtilityUpdateReady);
            Assert.Contains("UtilityUpdateReady", raised);
            Assert.True(File.Exists(Path.Combine(root, "utility", "SB_Setting_Tool_Setup.exe")));
            Assert.Empty(dcm.runtimeList);
        }

        [Fact]
        public async Task AMissingRuntimeIsListedAndAnnouncedOnceTheMainWindowIsOpen()
        {
            var dcm = Model();
            await dcm.DownloadServerDataAsync();

            Assert.Equal("WebView2 Runtime", dcm.runtimeList.Single().name);
            // The runtime's installer is already downloaded to its location, even though nothing
            // has been announced yet.
            Assert.True(File.Exists(dcm.runtimeList.Single().location.Replace('\\', '/')));
            Assert.DoesNotContain("NeedRuntimeInstall", raised);
            dcm.MainWindowIsOpened = true;
            // Setting the flag a second time does not announce the missing runtime again.
            dcm.MainWindowIsOpened = true;
            Assert.Single(raised.FindAll(n => n == "NeedRuntimeInstall"));
        }
    }
}
