/*
 * Runs ParallelTreeCopy from a small generated card tree into temporary destination folders. It
 * checks the copies, the backup folder numbering, the checks that refuse a backup before anything
 * is copied, and verification after copying. Each test builds the tree with Card and wraps
 * destination paths with Dests. It sets up the copy as the backup screen does: destinations and
 * folder number through Utility.SetDestinations, then PreCopyCheck. It then runs the copy and
 * compares the result with AssertSameTree or the reported events. Copies land under each
 * destination in a folder named from Day's date in yyyyMMdd form, an underscore and a three-digit
 * number.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Sony.MemoryCardManagementUtility.Lib.Backup;
using Sony.MemoryCardManagementUtility.SxS.BackUp;
using Xunit;

namespace Sony.MemoryCardManagementUtility.Tests.Backup
{
    public class TreeCopyTests : IDisposable
    {
        /// <summary>
        /// Only the date part of Day shows in the folder names these tests expect; the time does
        /// not.
        /// </summary>
        static readonly DateTime Day = new DateTime(2024, 1, 2, 10, 0, 0);
        /// <summary>
        /// xUnit makes a new instance for every test, so each test gets its own random folder,
        /// which Dispose deletes with everything in it.
        /// </summary>
        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        string folder(string name)
        {
            return Directory.CreateDirectory(Path.Combine(dir, name)).FullName;
        }

        /// <summary>
        /// A small card tree: nested clips, one over the 1 MB verify block, and an empty folder.
        /// </summary>
        internal string Card()
        {
            string card = folder("card");
            Directory.CreateDirectory(Path.Combine(card, "Clip", "Sub"));
            Directory.CreateDirectory(Path.Combine(card, "Empty"));
            // Five bytes over 1 MB make this file span two 1 MB blocks; the fixed seed gives the
            // same content on every run.
            var data = new byte[1024 * 1024 + 5];
            new Random(3).NextBytes(data);
            File.WriteAllBytes(Path.Combine(card, "Clip", "C0001.MXF"), data);
            File.WriteAllText(Path.Combine(card, "Clip", "Sub", "C0001M01.XML"), "<meta/>");
            File.WriteAllText(Path.Combine(card, "MEDIAPRO.XML"), "<media/>");
            return card;
        }

        internal static List<BackupDestination> Dests(params string[] paths)
        {
            // Destination i gets number i and the message name "dest" plus i + 1, so the second
            // path is reported as dest2; the path is passed as both the first and the last
            // argument.
            return paths.Select((path, i) => new BackupDestination(path, "dest" + (i + 1), i, path)).ToList();
        }

        static ParallelTreeCopy prepare(string source, List<BackupDestination> dests, bool verify = false)
        {
            var cp = new ParallelTreeCopy(source) { IsVerifyRequired = verify, FinishedMessage = "done", FailedMessage = "failed:\n{0}", FailedCode = "1004" };
            // The returned folder number is ignored here; with fresh destinations it is 0, so the
            // copy goes to the folder ending in _000.
            Utility.SetDestinations(cp, dests, Day, 0);
            cp.PreCopyCheck();
            return cp;
        }

        internal static void AssertSameTree(string source, string copy)
        {
            // Entries are compared as sorted paths relative to each root, so the empty folder and
            // the nested folders must exist in the copy too, not only the files.
            var expected = Directory.GetFileSystemEntries(source, "*", SearchOption.AllDirectories).Select(p => p.Substring(source.Length)).OrderBy(p => p);
            Assert.Equal(expected, Directory.GetFileSystemEntries(copy, "*", SearchOption.AllDirectories).Select(p => p.Substring(copy.Length)).OrderBy(p => p));
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(copy + file.Substring(source.Length)));
            }
        }

        [Fact]
        public void BacksUpATreeToTwoDestinationsWithVerifyUnderTheFirstFreeNumber()
        {
            string card = Card();
            var dests = Dests(folder("a"), folder("b"));
            // Number 0 of the day is taken in the second destination only: both get number 1.
            Directory.CreateDirectory(Path.Combine(dir, "b", "20240102_000"));
            var cp = new ParallelTreeCopy(card) { IsVerifyRequired = true, FinishedMessage = "done" };
            // The returned number is the one both destinations are then given.
            Assert.Equal(1, Utility.SetDestinations(cp, dests, Day, 0));
            cp.PreCopyCheck();
            string finished = null;
            int steps = 0;
            cp.OnFinish += message => finished = message;
            cp.OnError += (message, code) => Assert.Fail(message);
            cp.OnProgress += message => steps++;

            // The tree holds three files. With verify on there are six steps: three copy steps,
            // then three compare steps, and OnProgress fires once for each.
            Assert.Equal(6, cp.GetTotalTaskSize());
            cp.Run();

            Assert.Equal("done", finished);
            Assert.Equal(6, steps);
            // Number is the index given by Dests, so this says both destinations succeeded.
            Assert.Equal(new[] { 0, 1 }, cp.GetSucceedDestinations().Select(dest => dest.Number));
            AssertSameTree(card, Path.Combine(dir, "a", "20240102_001"));
            AssertSameTree(card, Path.Combine(dir, "b", "20240102_001"));
        }

        /// <summary>
        /// Runs the checks as the backup screen does, through its catcher: each stop has its own
        /// code, and its message names the destination or drive that the exception carries.
        /// </summary>
        static string check(string source, params string[] paths)
        {
            // CatchKnownExceptions turns the exception thrown while preparing into a code and a
            // message; Run is never reached, so nothing is copied.
            var spec = BackUpHelper.CatchKnownExceptions(() => prepare(source, Dests(paths)));
            return spec.Code + " " + spec.Message;
        }

        [Fact]
        public void ChecksStopTheBackupBeforeItStarts()
        {
            // The message formats are set to short strings, so each assertion shows the code and
            // the {0} argument the message was filled with.
            MessageTable.NoDestinationError = "none";
            MessageTable.BadPathError = "bad {0}";
            MessageTable.SamePathError = "same";
            MessageTable.PathDependencyError = "inside";
            MessageTable.TooLongPathError = "long {0}";
            MessageTable.NotEnoughDiskError = "full {0}";
            string card = Card();
            string a = folder("a");
            // With no paths Dests is empty, which gives code 1004.
            Assert.Equal("1004 none", check(card));
            // The second path does not exist; the message names it by its message name, dest2.
            Assert.Equal("1007 bad dest2", check(card, a, Path.Combine(dir, "none")));
            // A trailing separator still counts as the same folder as a.
            Assert.Equal("1005 same", check(card, a, a + Path.DirectorySeparatorChar));
            // A destination inside the source tree is refused.
            Assert.Equal("1006 inside", check(card, a, Path.Combine(card, "Clip")));

            // The backup folder plus the longest file name passes 259 characters.
            string longName = folder("long-" + new string('l', 150));
            File.WriteAllText(Path.Combine(card, new string('f', 120) + ".XML"), "");
            Assert.Equal("1001 long dest2", check(card, a, longName));

            // A sparse 4 TiB clip: more than the drive holds free, and nothing is read.
            using (var clip = new FileStream(Path.Combine(folder("big"), "C0002.MXF"), FileMode.Create))
            {
                clip.SetLength(1L << 42);
            }
            // For free space the message names the drive root of the destination, not the
            // destination itself.
            Assert.Equal("1002 full " + Path.GetPathRoot(a), check(Path.Combine(dir, "big"), a));
            // The refused backup leaves nothing in a, not even a numbered folder.
            Assert.Empty(Directory.GetFileSystemEntries(a));
        }

        [Fact]
        public void VerifyFindsAChangedCopyAndFailsOnlyThatDestination()
        {
            string card = Card();
            var cp = prepare(card, Dests(folder("a"), folder("b")), verify: true);
            // No numbered folder exists yet, so the copy lands under number 000.
            string broken = Path.Combine(dir, "b", "20240102_000", "MEDIAPRO.XML");
            int steps = 0;
            // After the last copy step, before the compare: one copy changes.
            cp.OnProgress += message => { if (++steps == 3) File.WriteAllText(broken, "<media!>"); };
            string error = null, code = null;
            cp.OnFinish += message => Assert.Fail(message);
            cp.OnError += (message, c) => { error = message; code = c; };

            cp.Run();

            // The message is FailedMessage with {0} filled by the failed destination's message
            // name, and the code is FailedCode.
            Assert.Equal("failed:\ndest2", error);
            Assert.Equal("1004", code);
            // OnFinish must not fire once a destination fails; the unchanged destination still
            // counts as succeeded.
            Assert.Equal(new[] { "dest1" }, cp.GetSucceedDestinations().Select(dest => dest.MessagePath));
        }
    }
}
