/*
 * Exercises the static file helpers of FileModel and the server list filter, using a fresh
 * temporary folder for each test. Each test builds its input with ordinary file calls through P
 * and passes backslash paths from W to the helper under test. It then checks the returned error
 * value and the files left on disk. Dispose removes the folder and ignores an IOException, so a
 * file still held open cannot fail the run.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using SB_Setting_Tool.Models;
using Xunit;
using static SB_Setting_Tool.Models.FileModel;

namespace SB_Setting_Tool.Tests
{
    public class FileRulesTests : IDisposable
    {
        // Real path for the test's own file work; W() gives the backslash form the code builds.
        readonly string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Example: W("a/b/f.txt") gives root followed by "\a\b\f.txt".
        /// </summary>
        string W(string rel) => root + "\\" + rel.Replace("/", "\\");
        string P(string rel) => Path.Combine(root, rel);

        public FileRulesTests() { Directory.CreateDirectory(root); }
        public void Dispose() { try { Directory.Delete(root, true); } catch (IOException) { } }

        /// <summary>
        /// With Version, only names starting with an upper-case V or T pass, and lower case does
        /// not. All passes any name except one starting with a dot.
        /// </summary>
        [Theory]
        [InlineData('V', Server.MatchPattern.Version, true)]
        [InlineData('T', Server.MatchPattern.Version, true)]
        [InlineData('v', Server.MatchPattern.Version, false)]
        [InlineData('A', Server.MatchPattern.Version, false)]
        [InlineData('A', Server.MatchPattern.All, true)]
        [InlineData('.', Server.MatchPattern.All, false)]
        public void CheckListMatchKeepsVersionNamesAndHidesDotNames(char first, Server.MatchPattern pattern, bool kept)
        {
            Assert.Equal(kept, Server.CheckListMatch(first, pattern));
        }

        [Fact]
        public void ConfirmDirectoryCreatesMissingFoldersUpToLastBackslash()
        {
            // The part after the last backslash is taken as a file name, so only the folders a and
            // b are created.
            Assert.Equal(DirectoryError.ErrorNone, ConfirmDirectory(W("a/b/f.txt")));
            Assert.True(Directory.Exists(P("a/b")));
            Assert.False(File.Exists(P("a/b/f.txt")) || Directory.Exists(P("a/b/f.txt")));
        }

        [Fact]
        public void ConfirmDirectoryRejectsPathWithoutBackslash()
        {
            // With no backslash there is no folder part to create, and this is reported as
            // OtherError rather than as success.
            Assert.Equal(DirectoryError.OtherError, ConfirmDirectory("f.txt"));
        }

        [Fact]
        public async Task ZipExtractKeepsExistingFileAsOldAndWritesNewContent()
        {
            Directory.CreateDirectory(P("out/sub"));
            File.WriteAllText(P("out/sub/f.txt"), "old");
            using (var zip = ZipFile.Open(P("z.zip"), ZipArchiveMode.Create))
            using (var w = new StreamWriter(zip.CreateEntry("sub/f.txt").Open()))
                w.Write("new");

            // The file already at the target is renamed with an .old suffix before the entry's
            // content is written in its place.
            Assert.Equal(ZipExtractError.ErrorNone, await ZipExtractAsync(W("z.zip"), W("out")));
            Assert.Equal("old", File.ReadAllText(P("out/sub/f.txt.old")));
            Assert.Equal("new", File.ReadAllText(P("out/sub/f.txt")));
        }

        [Fact]
        public async Task ZipExtractReportsMissingZipAndNonZipFile()
        {
            File.WriteAllText(P("bad.zip"), "not a zip");
            // A missing archive and a file that is not a zip give separate error values, so
            // callers can tell them apart.
            Assert.Equal(ZipExtractError.NotFoundError, await ZipExtractAsync(W("none.zip"), W("out")));
            Assert.Equal(ZipExtractError.InvalidDataError, await ZipExtractAsync(W("bad.zip"), W("out")));
        }

        [Fact]
        public async Task ZipExtractRefusesEntryOutsideDestinationAndRenamesNothing()
        {
            Directory.CreateDirectory(P("out"));
            File.WriteAllText(P("keep.txt"), "outside");
            using (var zip = ZipFile.Open(P("z.zip"), ZipArchiveMode.Create))
            using (var w = new StreamWriter(zip.CreateEntry("../keep.txt").Open()))
                w.Write("new");

            // The entry name climbs out of the destination folder. Extraction stops with
            // IOExceptionError before anything is written or renamed, as the two checks below
            // show.
            Assert.Equal(ZipExtractError.IOExceptionError, await ZipExtractAsync(W("z.zip"), W("out")));
            Assert.Equal("outside", File.ReadAllText(P("keep.txt")));
            Assert.False(File.Exists(P("keep.txt.old")));
        }

        [Fact]
        public void ZipCreateMakesMissingTargetFolder()
        {
            Directory.CreateDirectory(P("src"));
            File.WriteAllText(P("src/a.txt"), "A");
            // Both missing folders, new and dir, are created before the archive is written. The
            // single entry name is relative to the source folder.
            Assert.Equal(ZipCreateError.ErrorNone, ZipCreateFromDirectory(W("src"), W("new/dir/a.zip")));
            using (var zip = ZipFile.OpenRead(P("new/dir/a.zip")))
                Assert.Equal("a.txt", Assert.Single(zip.Entries).FullName);
        }

        [Fact]
        public void DeserializeReadsProgramTypesAndRefusesOthers()
        {
            Assert.Equal(SerializeError.ErrorNone, Serialize(W("own.bin"), new Definitions.FileModifiedDate { FileName = "f", LastModifiedDate = "d" }));
            Assert.Equal(DeserializeError.ErrorNone, Deserialize(W("own.bin"), out object own));
            Assert.Equal("d", Assert.IsType<Definitions.FileModifiedDate>(own).LastModifiedDate);

            Assert.Equal(SerializeError.ErrorNone, Serialize(W("other.bin"), new Version(1, 2)));
            // Only the program's own types are read back. System.Version is written without error
            // but refused on reading, and the out value is left null.
            Assert.Equal(DeserializeError.SerializationExceptionError, Deserialize(W("other.bin"), out object other));
            Assert.Null(other);
        }

        [Fact]
        public void FileMoveReplacesExistingTarget()
        {
            File.WriteAllText(P("a.txt"), "A");
            File.WriteAllText(P("b.txt"), "B");
            // An existing target is overwritten rather than causing an error.
            Assert.Equal(MoveError.ErrorNone, FileMove(W("a.txt"), W("b.txt")));
            Assert.False(File.Exists(P("a.txt")));
            Assert.Equal("A", File.ReadAllText(P("b.txt")));
        }

        [Fact]
        public void FileMoveWithMissingSourceIsOtherError()
        {
            Assert.Equal(MoveError.OtherError, FileMove(W("none.txt"), W("c.txt")));
        }
    }
}
