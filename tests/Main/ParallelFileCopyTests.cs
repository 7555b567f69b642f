/*
 * Copies one file to several places at once with ParallelFileCopyEx, then checks the copies with
 * ParallelFileVerify. Both return the destinations that failed, in the order they were given.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Sony.MemoryCardManagementUtility.Lib.Backup;
using Xunit;

namespace Sony.MemoryCardManagementUtility.Tests.Main
{
    public class ParallelFileCopyTests
    {
        [Fact]
        public void CopyToSeveralPlacesThenVerifyReportsTheBadOnes()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            string src = Path.Combine(dir, "clip.mxf");
            // Three MiB plus 17 bytes, so with a 1 MiB block size the last block is only 17 bytes
            // long.
            byte[] data = new byte[3 * 1024 * 1024 + 17];
            new Random(1).NextBytes(data);
            File.WriteAllBytes(src, data);
            string good = Path.Combine(dir, "a.mxf");
            string broken = Path.Combine(dir, "b.mxf");
            string unreachable = Path.Combine(dir, "missing", "c.mxf");
            var dests = new List<string> { good, broken, unreachable };

            // The destination whose folder does not exist fails alone; the other two copies are
            // made.
            Assert.Equal(new[] { unreachable }, new ParallelFileCopyEx(src, dests).Copy());
            Assert.Equal(data, File.ReadAllBytes(good));

            // One byte changed in the last, short block.
            using (FileStream fs = new FileStream(broken, FileMode.Open))
            {
                fs.Position = data.Length - 1;
                fs.WriteByte((byte)~data[data.Length - 1]);
            }
            // Verify reads in 1 MiB blocks and still finds the changed byte in the 17-byte tail;
            // the copy that was never made fails too.
            Assert.Equal(new[] { broken, unreachable }, new ParallelFileVerify(src, dests, 1024 * 1024).Verify());

            // A source that cannot be read fails every destination.
            Assert.Equal(dests, new ParallelFileVerify(Path.Combine(dir, "none.mxf"), dests).Verify());
        }
    }
}
