// Stand-in for the kernel32 CopyFileEx wrapper (with its cancel flag) that 025's
// ParallelFileCopyEx uses; Mono has no CopyFileEx, so this copies with managed streams.
using System;
using System.IO;

namespace Sony.MemoryCardManagementUtility.Lib.Backup
{
    /// <summary>
    /// Copies one file, block by block, until done or cancelled. As with CopyFileEx, a cancelled
    /// or failed copy returns false and leaves no partial destination.
    /// </summary>
    public class Win32CopyFileEx
    {
        private const int BlockSize = 1024 * 1024;
        private volatile bool isCanceled;

        public void Cancel()
        {
            isCanceled = true;
        }

        public bool Copy(string src, string dest)
        {
            bool writing = false;
            try
            {
                using (FileStream input = new FileStream(src, FileMode.Open, FileAccess.Read))
                using (FileStream output = new FileStream(dest, FileMode.Create, FileAccess.Write))
                {
                    writing = true;
                    byte[] buffer = new byte[BlockSize];
                    int read;
                    while (!isCanceled && (read = input.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        output.Write(buffer, 0, read);
                    }
                }
                if (!isCanceled)
                {
                    File.SetLastWriteTimeUtc(dest, File.GetLastWriteTimeUtc(src));
                    return true;
                }
            }
            catch (Exception)
            {
            }
            try
            {
                // Only a destination this copy began writing is removed.
                if (writing)
                {
                    File.Delete(dest);
                }
            }
            catch (Exception)
            {
            }
            return false;
        }
    }
}
