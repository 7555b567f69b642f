/*
 * Formats an SxS card through SxSAccessLib. It opens the drive with a physical lock at
 * construction, locks the volume in MakeReady, erases it in Blank, writes raw sectors in Write,
 * and finally dismounts, sets the partition type and reopens the drive in Remount.
 * GetFormatParameter reads the format parameters from the card once and caches them, and Blank and
 * Write size their buffers from them, so GetFormatParameter must run before either. Every step
 * shares the sxs handle and the isLocked flag, and every failure surfaces as an
 * ExceptionDriveError carrying the drive letter and an error type.
 */
using System;
using Sony.MemoryCardManagementUtility.SxS.SxSAccess;
using System.Threading;

namespace Sony.MemoryCardManagementUtility.SxS.Format
{
    public class SxSFormatWriter : SxSWriter, IDisposable
    {
        /// <summary>
        /// Device handle. It stays null until SxSOpenWithPhysicalLock succeeds, and Remount
        /// replaces it with a handle reopened without the physical lock.
        /// </summary>
        private SxSAccessLib sxs;
        /// <summary>
        /// Set by MakeReady once the volume lock succeeds; it tells Close and Remount that an
        /// unlock is still owed.
        /// </summary>
        private bool isLocked;
        private char driveLetter;
        private SxSParameter parameter;
        /// <summary>
        /// Fixed cluster size, reported in the format parameters and also passed to every
        /// SCSICmdWrite10 call.
        /// </summary>
        private const int SectorPerCluster = 16;
        /// <summary>
        /// Delay in milliseconds between progress polls in Blank.
        /// </summary>
        private const int PeekProgressWait = 200;
        private const int NoProgressTimeOut = 10000; // 10秒以上変化がなかったらタイムアウト

        /// <summary>
        /// シリアライズされるメソッド群の初期化
        /// </summary>
        /// <exception cref="ExceptionDriveError">ただしい初期化ができなかった場合に投げられる</exception>
        private void initialize()
        {
            // The handle is assigned to the field only after the open succeeds, so a failed open
            // leaves sxs null and the Close called by the constructor has nothing to release.
            var impl = new SxSAccessLib();
            if (impl.SxSOpenWithPhysicalLock(@"\\.\" + driveLetter + ":") == false)
                throw new ExceptionDriveError(driveLetter, ExceptionDriveError.ErrorType.Open);
            this.sxs = impl;
        }

        public SxSFormatWriter(char driveLetter)
        {
            this.driveLetter = driveLetter;
            // On any failure the half-built object is closed before the exception is rethrown,
            // because the caller never receives a reference it could dispose.
            try
            {
                this.initialize();
            }
            catch (Exception)
            {
                // 補足しているが、処理はしない。
                this.Close();
                throw;
            }
        }

        /// <summary>
        /// フォーマットの為の事前処理を行う
        /// </summary>
        /// <exception cref="ExceptionDriveError">ただしい初期化ができなかった場合に投げられる</exception>
        public override void MakeReady()
        {
            try
            {
                if (sxs.FSCTLCmdLock() == false)
                    throw new ExceptionDriveError(driveLetter, ExceptionDriveError.ErrorType.Lock);
                // Recorded so that Close unlocks before closing and so that Remount is allowed to
                // proceed.
                isLocked = true;
            }
            catch (Exception)
            {
                this.Close();
                throw;
            }
        }

        public void Dispose()
        {
            Close();
        }

        public override void Close()
        {
            if (sxs != null)
            {
                // The unlock runs before SxSClose so the volume lock is released while the handle
                // is still open.
                if (isLocked)
                    sxs.FSCTLCmdUnLock();
                sxs.SxSClose();
            }
        }

        private void cacheFormatParameter()
        {
            SxSSystemInformaion systeminfo = new SxSSystemInformaion(); // [out]
            SxSVenderSpecInformation venderinfo = new SxSVenderSpecInformation(); // [out]
            SxSRegisterInformation regInformation = new SxSRegisterInformation(); // [out]

            // IsSxS fills the three out objects, but only the system information feeds the
            // parameters. If the call fails, parameter stays null and the next GetFormatParameter
            // call queries the card again.
            if (sxs.IsSxS(systeminfo, venderinfo, regInformation) == false)
                throw new ExceptionDriveError(driveLetter, ExceptionDriveError.ErrorType.IsSxS);
            var param = buildParameter(systeminfo);
            this.parameter = param;
        }

        public override SxSParameter GetFormatParameter()
        {
            if (parameter == null)
                this.cacheFormatParameter();
            return parameter;
        }

        private static SxSParameter buildParameter(SxSSystemInformaion info)
        {
            // Copies the page size, erase block size, total capacity and page group size from the
            // card as they are, and adds the fixed cluster size.
            return new SxSParameter()
            {
                bytePerSector = info.PageSize,
                sectorPerCluster = SectorPerCluster,
                sectorPerEraseBlock = info.EraseBlockSize,
                totalEraseBlockCount = info.TotalCapacity,
                pageGroupSize = info.PageGroupSize
            };
        }

        private BlankStatus getBlankStatus()
        {
            // The response buffer is one sector long, so parameter must already be cached. Now is
            // read little-endian from bytes 4 and 5 and Max from bytes 6 and 7; for example, byte
            // 4 = 0x10 and byte 5 = 0x02 give Now = 0x0210 = 528.
            var response = new byte[parameter.bytePerSector];
            if (!sxs.SCSICmdExGetProgress())
            {
                throw new ExceptionDriveError(driveLetter, ExceptionDriveError.ErrorType.GetProgress);
            }
            if (!sxs.SCSICmdExReadResponseRegister(ref response, (uint)response.Length))
            {
                throw new ExceptionDriveError(driveLetter, ExceptionDriveError.ErrorType.ReadResponseRegister);
            }
            return new BlankStatus()
            {
                Now = (ushort)((response[4] & 0xFF) + ((response[5] & 0xFF) << 8)),
                Max = (ushort)((response[6] & 0xFF) + ((response[7] & 0xFF) << 8))
            };
        }

        private struct BlankStatus
        {
            public uint Max;
            public uint Now;
        }

        public override void Blank()
        {
            // Starts the erase, then polls progress every PeekProgressWait milliseconds until Now
            // equals Max, and finally confirms completion with IsBlankEnd.
            if (!sxs.SCSICmdExBlank())
            {
                throw new ExceptionDriveError(driveLetter, ExceptionDriveError.ErrorType.Blank);
            }

            uint now = 0;
            var t = DateTime.Now;
            BlankStatus status;
            do
            {
                Thread.Sleep(PeekProgressWait);
                // エラーが起きたら投げる
                try
                {
                    status = getBlankStatus();
                }
                catch (ExceptionDriveError ex)
                {
                    // Rethrown with this writer's drive letter while keeping the original error
                    // type; any other exception becomes BlankEtc.
                    throw new ExceptionDriveError(driveLetter, ex.Reason);
                }
                catch (Exception)
                {
                    // 握りつぶす汎用的なエラー
                    throw new ExceptionDriveError(driveLetter, ExceptionDriveError.ErrorType.BlankEtc);
                }
                // The timer restarts whenever Now moves, so the timeout measures stall time rather
                // than total erase time. A slow erase that advances every few seconds never times
                // out.
                if (status.Now != now)
                {
                    now = status.Now;
                    t = DateTime.Now;
                }
                else
                {
                    // もしも、値が10秒以上変化しない場合はタイムアウトとみなす
                    if ((DateTime.Now - t).TotalMilliseconds > NoProgressTimeOut)
                        throw new ExceptionDriveError(driveLetter, ExceptionDriveError.ErrorType.BlankTimeout);
                }
            }
            while (status.Max != status.Now);

            if (!sxs.IsBlankEnd())
            {
                throw new ExceptionDriveError(driveLetter, ExceptionDriveError.ErrorType.IsBlankEnd);
            }
        }

        public override void Write(uint sectorPos, uint sectorCount, byte[] data)
        {
            WriteEx(sectorPos, sectorCount, data);
        }

        private void WriteEx(uint sectorPos, uint sectorCount, byte[] data)
        {
            // Splits data into chunks of at most USBMaxWriteSize bytes, issues one SCSICmdWrite10
            // per chunk, and advances the LBA by the sectors just written. With 2048-byte sectors
            // and 98304 bytes of data, the first call writes 65536 bytes (32 sectors) at sectorPos
            // and the second writes 32768 bytes (16 sectors) at sectorPos + 32.
            int length = data.Length;
            int currentPos = 0;
            ushort currentSectorCount = (ushort)sectorCount;
            uint lba = sectorPos;

            //65536バイトが限界
            byte[] buf = new byte[USBMaxWriteSize];
            do
            {
                if (length > USBMaxWriteSize)
                {
                    length = USBMaxWriteSize;
                    currentSectorCount = (ushort)(USBMaxWriteSize / parameter.bytePerSector);
                }
                else
                {
                    currentSectorCount = (ushort)(length / parameter.bytePerSector);
                }
                // Only the first length bytes of buf are filled and passed to the write, so a
                // shorter final chunk sends only its own data.
                Array.Copy(data, currentPos, buf, 0, length);
                if (sxs.SCSICmdWrite10(lba, currentSectorCount, buf, (uint)length, SectorPerCluster) == false)
                {
                    throw new ExceptionDriveError(driveLetter, ExceptionDriveError.ErrorType.Write);
                }
                currentPos += length;
                length = data.Length - currentPos;
                lba += currentSectorCount;
            } while (currentPos < data.Length);
        }

        public override void Remount(FormatType type)
        {
            // The steps run as a fixed chain: dismount, set the partition type, unlock, close,
            // then reopen without the physical lock. Each step runs only if the previous one
            // returned true, and any false result or exception ends in a Remount error. If the
            // writer has no handle or is not locked, nothing is done and no error is raised.
            var result = true;

            if (sxs != null && isLocked)
            {
                try
                {
                    if (result)
                        result = sxs.FSCTLCmdDismount();
                    if (result)
                        result = sxs.IOCTLCmdSetPartitionInfo(type == FormatType.FAT32
                                                          ? SxSAccessLib.PartitionType.FAT32 //FAT32
                                                          : SxSAccessLib.PartitionType.exFAT //exFAT
                                                          );
                    if (result)
                    {
                        result = sxs.FSCTLCmdUnLock();
                        // Cleared right after the unlock attempt so that a later Close does not
                        // unlock again.
                        isLocked = false;
                    }
                    if (result)
                    {
                        result = sxs.SxSClose();
                        sxs = null;
                    }
                    if (result)
                    {
                        // The fresh handle is opened with SxSOpen rather than
                        // SxSOpenWithPhysicalLock, so the drive is no longer physically locked
                        // after a successful remount.
                        sxs = new SxSAccessLib();
                        result = sxs.SxSOpen(@"\\.\" + driveLetter + ":");
                    }
                }
                catch (Exception ex)
                {
                    // The exception is logged and then reported only as a Remount error below.
                    SxSDebugLog.WriteLine(ex.ToString(), ex.GetType().ToString());
                    result = false;
                }
            }

            if (!result)
            {
                throw new ExceptionDriveError(driveLetter, ExceptionDriveError.ErrorType.Remount);
            }
        }
    }
}
