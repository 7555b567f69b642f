/*
 * Turns the exceptions that a backup or verify run can throw into ErrorSpec values for display.
 * CatchKnownExceptions runs the given delegate and maps each recognised exception type to a
 * message from MessageTable and a code from ErrorCode. A run that completes yields null. Failures
 * that concern a whole set of destinations go through completelyFailedErrorSpec, which lists every
 * destination path in one message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Sony.MemoryCardManagementUtility.Lib.Backup;

using Sony.MemoryCardManagementUtility.Lib;

namespace Sony.MemoryCardManagementUtility.SxS.BackUp
{
    class BackUpHelper
    {
        /// <summary>
        /// Builds the generic failure error, always with code Failed. Each destination's
        /// MessagePath is joined with newlines and placed into BackUpFailedMessage, so two
        /// destinations put both paths into the placeholder on separate lines.
        /// </summary>
        private static ErrorSpec completelyFailedErrorSpec(IEnumerable<BackupDestination> dests)
        {
            return new ErrorSpec(string.Format(MessageTable.BackUpFailedMessage, string.Join("\n", dests.Select(dest => dest.MessagePath))), ErrorCode.Failed);
        }

        /// <summary>
        /// バックアップまたはベリファイに起因する例外を受け取り、表示すべきエラーを返す。
        /// ただし、ExceptionCancel は何もしない。
        /// </summary>
        /// <param name="runDelegate">実行時に例外を送出する可能性のある処理</param>
        /// <returns>エラーを含む情報</returns>
        public static ErrorSpec CatchKnownExceptions(Action runDelegate)
        {
            // Stays null when the delegate finishes, so a null return means there is nothing to
            // report. Exception types not caught below pass to the caller unchanged.
            ErrorSpec e = null;
            try {
                runDelegate();
            }
            catch (ExceptionNoBackUpNumberFound noBackUpNumberFoundException) {
                e = completelyFailedErrorSpec(noBackUpNumberFoundException.Destinations);
            }
            catch (ExceptionBadSource badSourceException) {
                e = completelyFailedErrorSpec(badSourceException.Cp.Destinations);
            }
            catch (ExceptionSamePath) {
                e = new ErrorSpec(MessageTable.SamePathError, ErrorCode.SamePath);
            }
            catch (ExceptionPathDependency) {
                e = new ErrorSpec(MessageTable.PathDependencyError, ErrorCode.PathDependency);
            }
            catch (ExceptionNotEnoughDisk notEnoughDiskException) {
                e = new ErrorSpec(string.Format(MessageTable.NotEnoughDiskError, notEnoughDiskException.Drive), ErrorCode.NotEnoughDiskError);
            }
            catch (ExceptionTooLongPath tooLongPathException) {
                e = new ErrorSpec(string.Format(MessageTable.TooLongPathError, tooLongPathException.Destination.MessagePath), ErrorCode.TooLongPathError);
            }
            catch (ExceptionUsedPath usedPath) {
                e = completelyFailedErrorSpec(usedPath.Cp.Destinations); 
            }
            catch (ExceptionBadPath bp) {
                e = new ErrorSpec(string.Format(MessageTable.BadPathError, bp.Destination.MessagePath), ErrorCode.BadPath); 
            }
            catch (ExceptionNoDestination  ) {
                // Uses a fixed message with code Failed, unlike the other Failed cases, which list
                // destination paths.
                e = new ErrorSpec(MessageTable.NoDestinationError, ErrorCode.Failed);
            }
            return e;
        }
    }
}
