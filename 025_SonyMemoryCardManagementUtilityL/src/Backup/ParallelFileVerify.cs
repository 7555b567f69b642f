/*
 * Checks that each destination file matches the source by reading all files one block at a time in
 * parallel and comparing every destination block with the source block. Each BlockReader holds one
 * file's current block and an error flag. Files whose size differs from the source are flagged
 * first. Later blocks flag destinations whose length or bytes differ. Reading stops when the
 * source ends or fails, when Cancel is seen, or when no destination still matches. The paths
 * flagged as errors are returned, or every destination if the source itself failed.
 */
using Sony.MemoryCardManagementUtility.Lib.Progress;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Sony.MemoryCardManagementUtility.Lib.Backup
{
    internal class ParallelFileVerify : ICancelable
    {
        internal class BlockReader
        {
            public byte[] Buffer { get; private set; }	// 基本はBlockSizeだが最終ブロックはそれより小さいサイズ
            /// <summary>
            /// Set by each ReadNext to the bytes actually read: the full capacity except on the
            /// last block, and 0 at end of file.
            /// </summary>
            public int ValidLength { get; private set; } // バッファの有効長。ブロック数まで無効なデータを入れているので
            public string Path { get; private set; }    // エラーファイルの記録用
            public bool IsError { get; set; }      // ファイル読み込みエラーになったらtrue

            private FileStream fs;

            /// <summary>
            /// Gives -1 for a file that failed, so it can never equal a readable file's length.
            /// </summary>
            public long FileSize { get { return IsError ? -1 : fs.Length; } }

            public BlockReader(string path, int capacity)
            {
                Path = path;

                Buffer = new byte[capacity];
                ValidLength = 0;
                IsError = false;
                try
                {
                    // On failure fs stays null and IsError is set, so ReadNext skips the file and
                    // Close checks for null.
                    fs = new FileStream(path, FileMode.Open, FileAccess.Read);
                }
                catch (Exception e)
                {
                    SxSDebugLog.WriteLine(e.ToString(), e.GetType().ToString());
                    IsError = true;
                }
            }

            public void ReadNext()
            {
                if (!IsError)
                {
                    try
                    {
                        // With 1 MB blocks, a 2.5 MB file gives 1048576, 1048576, 524288 and then
                        // 0.
                        ValidLength = readFixedSize(fs, Buffer, 0, Buffer.Length);
                    }
                    catch (Exception e)
                    {
                        SxSDebugLog.WriteLine(e.ToString(), e.GetType().ToString());
                        IsError = true;
                    }
                }
            }

            public void Close()
            {
                if (fs != null)
                {
                    fs.Close();
                }
            }
        }
        /// <summary>
        /// Block size in bytes: the capacity of every reader's buffer.
        /// </summary>
        int BLOCKSIZE;

        string src;
        List<string> dest;
        /// <summary>
        /// Read and written only under a lock on this object, by Cancel and by the Verify loop.
        /// </summary>
        Wrapper<bool> cancelFlag;

        public ParallelFileVerify(string src, List<string> dest, int BLOCKSIZE = 1 * 1024 * 1024/*1MB*/)
        {
            this.src = src;
            this.dest = dest;
            this.cancelFlag = new Wrapper<bool>(false);
            this.BLOCKSIZE = BLOCKSIZE;
        }

        public void Cancel()
        {
            lock (cancelFlag)
            {
                cancelFlag.data = true;
            }
        }

        /// <summary>
        /// The caller passes the source's valid length, after checking that the other buffer holds
        /// the same number of bytes.
        /// </summary>
        static bool memcmp(byte[] a, byte[] b, int size)
        {
            for (int i = 0; i < size; i++)
            {
                if (a[i] != b[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Read may return fewer bytes than requested, so it loops. Only end of file, where Read
        /// returns 0, leaves total below size.
        /// </summary>
        static int readFixedSize(FileStream fs, byte[] buffer, int offset, int size)
        {
            int total = 0;
            while (total < size)
            {
                int ret = fs.Read(buffer, offset + total, size - total);
                total += ret;
                if (ret == 0) break;
            }
            return total;
        }

        // ファイルの内容が正しければ true を返す
        static bool checkFileBlocks(List<BlockReader> files)
        {
            // Stays false unless at least one destination matched this block. With no destinations
            // it returns false, which ends the loop.
            bool result = false;
            for (int i = 1; i < files.Count; i++)
            {
                if (!files[i].IsError)
                {
                    // A flagged file is skipped here from then on, and its ReadNext stops reading.
                    if (files[i].ValidLength != files[0].ValidLength)
                    {
                        SxSDebugLog.WriteLine("wrong filesize");
                        files[i].IsError = true;
                    }
                    else if (!memcmp(files[i].Buffer, files[0].Buffer, files[0].ValidLength))
                    {
                        SxSDebugLog.WriteLine("broken file " + files[i].Path);
                        files[i].IsError = true;
                    }
                    else
                    {
                        result = true;
                    }
                }
            }
            return result;
        }

		/// <summary>
		/// 例外が発生した時は「ファイル検証失敗」と見做してリターンする
		/// </summary>
		public List<string> Verify()
        {
            List<BlockReader> files = new List<BlockReader>();

            // The source is always index 0 and is the reference for every comparison.
            files.Add(new BlockReader(src, BLOCKSIZE));
            foreach (var item in dest)
            {
                // 検証しようとしているファイルパス
                files.Add(new BlockReader(item, BLOCKSIZE));
            }

            // Index 0 compares the source with itself, so only destinations can be flagged here.
            for (int i = 0; i < files.Count; i++)
            {
                if (files[i].FileSize != files[0].FileSize)
                {
                    files[i].IsError = true;
                }
            }

            // Loops while the source is readable, its last block had data, and some destination
            // still matches. An empty source reads 0 bytes and stops after one pass. A cancel
            // breaks out, leaving only the errors found so far.
            do
            {
                lock (cancelFlag)
                {
                    if (cancelFlag.data)
                    {
                        break;
                    }
                }

                // Every file reads its next block before checkFileBlocks compares them.
                Parallel.For(0, files.Count, x =>
                    {
                        files[x].ReadNext();
                    }
                );
            } while (!files[0].IsError && (0 != files[0].ValidLength && checkFileBlocks(files)));

            // Closes every file, whether reading stopped by completion, error or cancel.
            foreach (var item in files)
            {
                item.Close();
            }

            // Returns the caller's own dest list, not a copy.
            if (files[0].IsError)// モデルファイルが途中で読めなくり、ファイル検証失敗という事
            {
                return dest;
            }
            else
            {
                // The source is not flagged in this branch, so only destination paths can be
                // collected.
                List<string> badpaths = new List<string>();
                foreach (var item in files)
                {
                    if (item.IsError)
                    {
                        badpaths.Add(item.Path);
                    }
                }
                return badpaths;
            }
        }
    }
}
