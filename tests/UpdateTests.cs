/*
 * Drives the firmware update flow of DeviceControlModel: PrepareDfuUpdating, then StartUpdating or
 * QuitDfu, then UpgradeComplete. After each step the tests read updatingPhase and the raised
 * property names. Package writes the zip the flow reads, and Prepared gives a connected model with
 * the version and language already chosen. InHid tells whether each chip can be opened over HID at
 * that moment.
 */
using SB_Setting_Tool.Models;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using Xunit;

namespace SB_Setting_Tool.Tests
{
    [Collection("unit")]
    public class UpdateTests
    {
        private readonly string root = TestUnit.Root();
        private readonly List<string> raised = new List<string>();

        /// <summary>
        /// Puts a package of the version into LocalRoot\dfu\SB6X\ as the download would; an empty chip file fails.
        /// </summary>
        private void Package(string version, string chipB = "firmware B")
        {
            string folder = Path.Combine(root, "dfu", "SB6X");
            Directory.CreateDirectory(folder);
            using (var zip = ZipFile.Open(Path.Combine(folder, "SB6X_" + version + "_ja.zip"), ZipArchiveMode.Create))
            {
                using (var w = new StreamWriter(zip.CreateEntry("SB6X_" + version + "_A.dfu").Open())) { w.Write("firmware A"); }
                using (var w = new StreamWriter(zip.CreateEntry("SB6X_" + version + "_B.dfu").Open())) { w.Write(chipB); }
            }
        }

        private DeviceControlModel Prepared(string version)
        {
            var dcm = TestUnit.Connected("SB6X", raised);
            dcm.InstallVersion = version;
            dcm.InstallLanguage = "ja";
            return dcm;
        }

        private static bool InHid(bool chipA)
        {
            // A return value of 0 from Connect counts as reachable, and the connection is closed
            // again at once.
            bool result = HidCommandModel.Connect(0x0A12, chipA ? (ushort)0xFFFD : (ushort)0xFFFE, 0, 0) == 0;
            HidCommandModel.Disconnect();
            return result;
        }

        [Fact]
        public async Task PrepareThenStartUpdatesBothChipsAndReturnsTheUnitToHid()
        {
            Package("V5.4");
            var dcm = Prepared("V5.4");

            await dcm.PrepareDfuUpdating(false);
            Assert.Equal(DeviceControlModel.UpdatingPhase.ConfirmUpdate, dcm.updatingPhase);
            // After preparing, chip A no longer answers over HID, so preparing has to come before
            // StartUpdating.
            Assert.False(InHid(true));
            await dcm.StartUpdating(false);

            Assert.Equal(2, dcm.DfuNumber);
            Assert.Equal((ushort)100, dcm.ProgressValue);
            Assert.False(dcm.IsUpgrading);
            Assert.True(InHid(true) && InHid(false));
            Assert.Equal("V5.4", dcm.DeviceVersionA);
            // Both dfu files hold 10 characters, "firmware A" and "firmware B", so the A to B size
            // ratio is 10 / 10 = 1.0.
            Assert.Equal(1.0, dcm.DfuSizeAperBRatio);
            dcm.UpgradeComplete();
            Assert.Equal(DeviceControlModel.UpdatingPhase.Standby, dcm.updatingPhase);
        }

        [Fact]
        public async Task AMissingPackageRaisesUpdatePreparationError()
        {
            var dcm = Prepared("V9.9");
            // What the call raises on this thread before it returns: the confirmation window is not shown yet then.
            var early = new List<string>();
            // Records only the names raised on the calling thread before PrepareDfuUpdating hands
            // back its task.
            int caller = System.Environment.CurrentManagedThreadId;
            bool returned = false;
            dcm.PropertyChanged += (s, e) => { if (!returned && System.Environment.CurrentManagedThreadId == caller) early.Add(e.PropertyName); };

            Task preparing = dcm.PrepareDfuUpdating(false);
            returned = true;
            await preparing;

            // Nothing may be raised before the call returns, so the preparation error is raised
            // only after that point.
            Assert.Empty(early);
            Assert.Contains("UpdatePreparationError", raised);
            Assert.Equal(DeviceControlModel.UpdatingPhase.Standby, dcm.updatingPhase);
            // A failed preparation leaves the unit reachable over HID.
            Assert.True(InHid(true));
        }

        [Fact]
        public async Task AFailingWriteRaisesUpdateWritingErrorAndEndsInError()
        {
            Package("V5.4");
            var dcm = Prepared("V5.4");
            await dcm.PrepareDfuUpdating(false);
            // The unit is plugged in again with its upgrade set to fail, and preparation runs
            // again for the re-plugged unit.
            TestUnit.Plug("SB6X", "upgrade");
            await dcm.PrepareDfuUpdating(false);

            await dcm.StartUpdating(false);

            Assert.Contains("UpdateWritingError", raised);
            Assert.Equal(DeviceControlModel.UpdatingPhase.Error, dcm.updatingPhase);
            Assert.False(dcm.IsUpgrading);
        }

        [Fact]
        public async Task QuitAtTheConfirmationReturnsToStandbyWithTheUnitInHid()
        {
            Package("V5.4");
            var dcm = Prepared("V5.4");
            await dcm.PrepareDfuUpdating(false);

            // Quitting at ConfirmUpdate returns both chips to HID.
            await dcm.QuitDfu();

            Assert.Equal(DeviceControlModel.UpdatingPhase.Standby, dcm.updatingPhase);
            Assert.True(InHid(true) && InHid(false));
        }

        [Fact]
        public void VersionsSortByNumberNotByText()
        {
            var dcm = new DeviceControlModel();
            string[] versions = { "V5.10", "V5.9", "V4.12" };
            dcm.SortVersionArray(ref versions);
            // Compared as numbers, 9 < 10 puts V5.9 before V5.10. Compared as text, '1' < '9'
            // would reverse them.
            Assert.Equal(new[] { "V4.12", "V5.9", "V5.10" }, versions);
        }
    }
}
