/*
 * Checks the Logger class's file rules: which log_ file is current, rotation past 512 KiB, copying
 * to errorlog files, and that lines pushed at the same time are written exactly once. Pushed lines
 * are written in the background, so the tests poll the files for up to five seconds instead of
 * reading once. The constructor empties the shared log folder. The "logger" collection runs these
 * tests one after another.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Logger;
using Xunit;

namespace SB_Setting_Tool.Tests
{
    [Collection("logger")]
    public class LoggerTests
    {
        readonly string dir = LoggerClass.GetLogDirectoryPath().Replace('\\', Path.DirectorySeparatorChar);
        /// <summary>
        /// A unique line for each test instance, so a match cannot come from an earlier test's
        /// output.
        /// </summary>
        readonly string line = "line " + Guid.NewGuid().ToString("N");

        public LoggerTests()
        {
            Directory.CreateDirectory(dir);
            Thread.Sleep(200); // let lines queued by earlier tests drain first
            foreach (var f in Directory.GetFiles(dir, "log*.txt*").Concat(Directory.GetFiles(dir, "errorlog*")))
                File.Delete(f);
        }

        string F(string name) => Path.Combine(dir, name);

        static bool Has(string path, string text) => File.Exists(path) && File.ReadAllText(path).Contains(text);

        void PushAndWait(string expectIn, bool saveError = false)
        {
            LoggerClass.LoggerPush(line, false, saveError).Wait();
            // Polls every 100 ms, at most 50 times, which is about five seconds.
            for (int i = 0; i < 50 && !Has(expectIn, line); i++) Thread.Sleep(100);
            Assert.True(Has(expectIn, line), "line not written to " + expectIn);
        }

        [Fact]
        public void FirstLineCreatesLogA()
        {
            PushAndWait(F("log_a.txt"));
        }

        [Fact]
        public void LinesPushedFromTwoThreadsWhileWritingAreWrittenOnce()
        {
            var lines = Enumerable.Range(0, 1000).Select(i => line + "_" + i).ToArray();
            long size = 0;
            for (int r = 0; r < lines.Length; r += 100)
            {
                // Two threads push in step, a pair every 2 ms, while the logger writes; a round of 100
                // stays within the 255-line buffer.
                var barrier = new Barrier(2);
                System.Threading.Tasks.Task.WaitAll(Enumerable.Range(0, 2).Select(t => System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    // Thread 0 takes the even indices and thread 1 the odd ones, 50 each per
                    // round. The barrier releases both threads together before each push.
                    for (int i = r + t; i < r + 100; i += 2) { barrier.SignalAndWait(); LoggerClass.LoggerPush(lines[i]).Wait(); Thread.Sleep(2); }
                }, System.Threading.Tasks.TaskCreationOptions.LongRunning)).ToArray());
                // Waits by file size ("hh:mm:ss.fff " + line + newline each), not by reading: Mono
                // refuses the logger's append while the test has the file open.
                size += lines.Skip(r).Take(100).Sum(l => 13 + l.Length + Environment.NewLine.Length);
                for (int i = 0; i < 50 && !(File.Exists(F("log_a.txt")) && new FileInfo(F("log_a.txt")).Length >= size); i++) Thread.Sleep(100);
            }
            // A short pause so that nothing still queued lands after the file is read.
            Thread.Sleep(300);
            var written = File.ReadAllLines(F("log_a.txt"));
            // Each line must appear exactly once, after the space that ends the time stamp. A lost
            // or doubled line fails here.
            Assert.All(lines, l => Assert.Single(written, w => w.EndsWith(" " + l)));
        }

        [Fact]
        public void FileOver512KiBRotatesToNextFileAndKeepsPrevious()
        {
            // 600000 bytes is more than 512 KiB (524288 bytes), so the next line starts log_b and
            // log_a keeps its size.
            File.WriteAllBytes(F("log_a.txt"), new byte[600000]);
            PushAndWait(F("log_b.txt"));
            Assert.Equal(600000, new FileInfo(F("log_a.txt")).Length);
        }

        [Fact]
        public void WithBAndCPresentCIsCurrent()
        {
            File.WriteAllText(F("log_b.txt"), "b\n");
            File.WriteAllText(F("log_c.txt"), "c\n");
            // When several files exist, the later letter is taken as the current file.
            PushAndWait(F("log_c.txt"));
            Assert.False(Has(F("log_b.txt"), line));
        }

        [Fact]
        public void SaveErrorCopiesCurrentAndPreviousFiles()
        {
            File.WriteAllText(F("log_a.txt"), "previous\n");
            File.WriteAllText(F("log_b.txt"), "current\n");
            PushAndWait(F("log_b.txt"), saveError: true);
            string[] e1 = null, e2 = null;
            for (int i = 0; i < 50; i++)
            {
                e1 = Directory.GetFiles(dir, "errorlog1_*.txt");
                e2 = Directory.GetFiles(dir, "errorlog2_*.txt");
                if (e1.Length > 0 && e2.Length > 0 && Has(e1[0], line)) break;
                Thread.Sleep(100);
            }
            // Twelve digits follow each prefix. errorlog1 is the current file with the new line,
            // and errorlog2 is a copy of the previous file, log_a.
            Assert.Matches(@"^errorlog1_\d{12}\.txt$", Path.GetFileName(Assert.Single(e1)));
            Assert.True(Has(e1[0], line));
            Assert.Matches(@"^errorlog2_\d{12}\.txt$", Path.GetFileName(Assert.Single(e2)));
            Assert.Equal("previous\n", File.ReadAllText(e2[0]));
        }
    }
}
