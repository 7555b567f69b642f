/*
 * Holds shared format types: card geometry with its derived sector count and a round-up helper,
 * the drive error exception the tasks catch and log, setting keys for the chosen format, and a hex
 * dump for inspecting sector images.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;


using Sony.MemoryCardManagementUtility.Lib.Progress;
using Sony.MemoryCardManagementUtility.Common;


namespace Sony.MemoryCardManagementUtility.SxS.Format
{
    internal class Registry
    {
        private static SettingPath root = SettingManager.XMLFileLocalMachineRootPath
            .SubPath("SxS");
        //Sxs->Format->Format
        public static SettingKey<int> FormatType = root
            .SubKey<int>("FormatFormatType");
        //Sxs->Format->FileSystem
        public static SettingKey<int> FileSystem = root
            .SubKey<int>("FormatFileSystem");
    }

    /// <summary>
    /// Catch sites log Reason both by name and as its integer value.
    /// </summary>
    class ExceptionDriveError : ApplicationException
    {
        public enum ErrorType
        {
            Open,
            Lock,
            IsSxS,
            GetProgress,
            ReadResponseRegister,
            Blank,
            BlankEtc,
            BlankTimeout,
            IsBlankEnd,
            Write,
            Remount
        }

        public char DriveLetter { get; set; }
        public ErrorType Reason { get; set; }

        public ExceptionDriveError(char driveLetter, ErrorType reason)
        {
            DriveLetter = driveLetter;
            Reason = reason;
        }
    }

    internal class ExceptionMediaError : ApplicationException
    {
    }

    /// <summary>
    /// 内部的に用いられるSxSのパラメータを格納
    /// </summary>
    public class SxSParameter
    {
        public uint bytePerSector = 0;
        public uint sectorPerCluster = 0;
        public uint sectorPerEraseBlock = 0;
        public ulong totalEraseBlockCount = 0;
        public ushort pageGroupSize = 0;

        public ulong TotalSectorCount
        {
            get
            {
                // 64-bit product: 8192 erase blocks × 32768 sectors = 268435456 sectors, 128 GiB
                // at 512 bytes.
                return totalEraseBlockCount * sectorPerEraseBlock;
            }
        }

        /// <summary>
        /// 指定したパラメータのおける切り上げの結果を取得する
        /// </summary>
        /// <param name="data">切り上げる対象</param>
        /// <param name="mod">切り上げの基準</param>
        /// <returns>切り上げの結果</returns>
        public static uint Ceil(uint data, uint mod)
        {
            // Rounds up to a multiple of mod: Ceil(40960, 32768) = 65536, Ceil(65536, 32768) =
            // 65536. A zero mod throws DivideByZeroException, and data + mod - 1 wraps past the
            // uint range.
            return ((data + mod - 1) / mod) * mod;
        }
    }

    /// <summary>
    /// バッファの内容を16バイト単位でコンソールに出力する（直前の行と同じ行は省略）
    /// </summary>
    public class Dumper
    {
        public static void dump(byte[] buf)
        {
            List<byte> previousLine = new List<byte>();
            List<byte> currentLine = new List<byte>();

            for (int i = 0; i < buf.Length; i++)
            {
                currentLine.Add(buf[i]);
                // A row prints only once 16 bytes are collected, so bytes after the last full row
                // are not shown.
                if (i % 16 != 15)
                {
                    continue;
                }

                // A skipped row still becomes the comparison row, so a run of identical rows
                // prints once.
                if (!previousLine.SequenceEqual(currentLine))
                {
                    Console.Write("{0:X4} - {1:X4} (0:D) : ", i - (currentLine.Count - 1), i);
                    foreach (byte value in currentLine)
                    {
                        Console.Write(" {0:X2}", value);
                    }
                    Console.WriteLine("");
                }

                // Swapping and clearing reuses the two lists instead of allocating one per row.
                List<byte> swap = previousLine;
                previousLine = currentLine;
                currentLine = swap;
                currentLine.Clear();
            }
            Console.WriteLine("");
        }
    }
}
