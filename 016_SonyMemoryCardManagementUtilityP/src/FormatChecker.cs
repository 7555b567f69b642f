/*
 * Watches, on a one-second timer, for any process named in MmcChecker.ProcessNames while a
 * TBox-series drive is in the drive list, and while one runs it keeps a modal warning on screen
 * with the super lock held. MmcCheckCrl stores the DriveList in the static MmcChecker.driveList
 * and drives a CheckTimer. That timer's one-shot System.Timers.Timer calls MmcChecker.Check1 on a
 * pool thread and re-arms itself after each run unless Stop was requested. Check1 hands off to
 * MmcStopRequestCore, which takes the lock through MainWindow.DriveCheckState, shows the message
 * box through the WPF Dispatcher until the processes exit, releases the lock and re-checks all
 * drives. Most failures are logged with a MmcLogMessageTable text and end in
 * MessageBoxUtiliry.DoShutdown, which shows an error box and shuts the application down.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Threading;
using System.Management;

namespace Sony.MemoryCardManagementUtility.PSZ.Main
{
    /// <summary>
    /// 監視、チェッカ総括
    /// </summary>
    internal class MmcCheckCrl : IDisposable
    {
        /// <summary>
        /// 検査対象のプロセス名
        /// 末尾に.exeを含まないファイル名です。
        /// </summary>
        private const string ProcessName = "mmc";

        /// <summary>
        /// Built in the constructor from MmcChecker.Check1, before driveList is assigned. No tick
        /// can happen until Start is called, so Check1 always sees the list. Start and Stop only
        /// forward to this object.
        /// </summary>
        CheckTimer CheckTimer;

        /// <summary>
        /// コンストラクタです
        /// </summary>
        /// <param name="driveList">監視対象のドライブのリスト</param>
        public MmcCheckCrl(DriveList driveList)
        {
            // タイマーの設定
            this.CheckTimer = new CheckTimer(MmcChecker.Check1);
            // チェッカの設定
            MmcChecker.driveList = driveList;
        }

        /// <summary>
        /// IDisposableインターフェースの実装です。
        /// </summary>
        public void Dispose()
        {
            // Stop handles its own errors. This catch only sees what escapes it, such as a rethrow
            // from MessageBoxUtiliry.DoShutdown. It logs that and does not rethrow, so Dispose
            // itself does not throw.
            try
            {
                this.Stop();
            }
            catch (Exception e)
            {
                SxSDebugLog.WriteLine(MmcLogMessageTable.Message_0001_0001 + e, MmcLogMessageTable.Message_0001_0001);
            }
        }

        /// <summary>
        /// タイマースタートです。
        /// </summary>
        public void Start()
        {
            try
            {
                // The first Check1 runs one interval (1 s) after this call, not at once. A failure
                // to start means no watching at all, so it is treated as fatal.
                this.CheckTimer.Start();
            }
            catch (Exception e)
            {
                SxSDebugLog.WriteLine(MmcLogMessageTable.Message_0001_0002 + e, MmcLogMessageTable.Message_0001_0002);
                MessageBoxUtiliry.DoShutdown(
                    MmcUiMessageTable.Msg_AppName, string.Empty, 
                    MmcUiMessageTable.Msg_FaitalErrorNo);
            }
        }

        /// <summary>
        /// タイマーを終了しチェッカを無効化します。
        /// </summary>
        private void Stop()
        {
            try
            {
                // This guard makes Stop do nothing when there is no timer to stop.
                if (this.CheckTimer != null)
                {
                    // CheckTimer.Stop sets RequestStop before stopping the timer. A check already
                    // running therefore does not re-arm the timer when it returns.
                    this.CheckTimer.Stop();
                }
            }
            catch (Exception e)
            {
                SxSDebugLog.WriteLine(MmcLogMessageTable.Message_0001_0003 + e, MmcLogMessageTable.Message_0001_0003);
                MessageBoxUtiliry.DoShutdown(
                    MmcUiMessageTable.Msg_AppName, string.Empty, 
                    MmcUiMessageTable.Msg_FaitalErrorNo);
            }
        }
    }

    /// <summary>
    /// チェッカ用のタイマー
    /// </summary>
    internal class CheckTimer
    {
        /// <summary>
        /// インターバルの定義です。
        /// </summary>
        private System.Timers.Timer MyTimer = new System.Timers.Timer();

        /// <summary>
        /// チェック処理
        /// </summary>
        private System.Action Checker;

        /// <summary>
        /// 停止要求フラグです。
        /// </summary>
        public bool RequestStop { get; private set; }

        /// <summary>
        /// CheckTimerクラスのコンストラクタです。
        /// </summary>
        /// <param name="checker">チェック処理</param>
        public CheckTimer(System.Action checker)
        {
            // A null checker is rejected here because TimeEventHndl calls Checker without testing
            // it.
            if (checker == null)
            {
                SxSDebugLog.WriteLine(MmcLogMessageTable.Message_0002_0001, MmcLogMessageTable.Message_0002_0001);
                throw new ArgumentNullException();
            }
            this.Checker = checker;
            // AutoReset false makes the timer fire once per Start. TimeEventHndl re-arms it in its
            // finally block after the checker returns. Checks therefore never overlap, and each
            // one starts about 1 s after the previous one ended, however long that one blocked.
            // MmcStopRequestCore can block for as long as a watched process runs.
            this.MyTimer.Elapsed += this.TimeEventHndl;
            this.MyTimer.Interval = 1000f; // 1000msec = 1sec
            this.MyTimer.AutoReset = false;
        }

        /// <summary>
        /// タイマのスタートです。
        /// </summary>
        public void Start()
        {
            // The flag is cleared before starting, so a CheckTimer that was stopped earlier can
            // run its cycle again.
            this.RequestStop = false;
            this.MyTimer.Start();
        }

        /// <summary>
        /// タイマストップです。
        /// </summary>
        public void Stop()
        {
            this.RequestStop = true;
            this.MyTimer.Stop();
        }

        /// <summary>
        /// タイマのイベントハンドラです。
        /// </summary>
        /// <param name="source">イベント識別子</param>
        /// <param name="ev">イベント引数</param>
        private void TimeEventHndl(object source, System.Timers.ElapsedEventArgs ev)
        {
            try
            {
                // This runs on a thread-pool thread, not the UI thread. Anything the checker
                // throws is logged and treated as fatal.
                this.Checker();
            }
            catch (Exception e)
            {
                SxSDebugLog.WriteLine(MmcLogMessageTable.Message_0002_0002 + e, MmcLogMessageTable.Message_0002_0002);
                MessageBoxUtiliry.DoShutdown(
                    MmcUiMessageTable.Msg_AppName, string.Empty, 
                    MmcUiMessageTable.Msg_FaitalErrorNo);
            }
            finally
            {
                try
                {
                    // The timer is re-armed only if Stop has not run in the meantime. The flag is
                    // read after the check finishes, so a Stop issued during a long check still
                    // ends the cycle.
                    if (!this.RequestStop)
                    {
                        this.MyTimer.Start();
                    }
                }
                catch (Exception e)
                {
                    // A failure to re-arm would silently end all watching, so it is also fatal.
                    SxSDebugLog.WriteLine(MmcLogMessageTable.Message_0002_0003 + e, MmcLogMessageTable.Message_0002_0003);
                    MessageBoxUtiliry.DoShutdown(
                        MmcUiMessageTable.Msg_AppName, string.Empty, 
                        MmcUiMessageTable.Msg_FaitalErrorNo);
                }
            }
        }
    }

    /// プロセスのファイル名（拡張子を含まないもの）
    /// AccessAdministratorTools-->mmc
    /// 
    /// チェック関数
    /// 引数なし
    /// 戻り 無し
    /// Check1
    /// 引数なし
    /// 戻り値 無し
    /// メソッドの動作：
    /// プロセスの有無を確認し、
    /// プロセスがあればTBoxの存在を確認する。
    /// プロセスとTBoxが有ればMmcStopRequestを呼び出す
    /// プロセスが終了したら、ドライブの再確認を行う。
    /// Check2
    /// 引数なし
    /// 戻り値
    /// 状態番号によりEnumで返す。
    /// 状態番号
    /// 0  Found 1 NotFound 2 Failed
    /// メソッドの動作：
    /// プロセスの有無を確認し
    /// プロセスの有無を返す。
    /// Check3
    /// 引数なし
    /// 戻り値
    /// ロック状態により、boolで返す。
    /// trueがSuperWriteLock、Falseがドライブなし
    /// メソッドの動作：
    /// ドライブのロック状態を返す。
    /// MmcStopRequest
    /// 引数なし
    /// 戻り値 無し
    /// メソッドの動作：
    /// 管理ツールまたは、Diskpartで使っているTBoxをロックし
    /// プロセスが動き続けている間、モーダルメッセージを表示し続ける
    /// プロセスが終了したら、TBoxのロックを解除する。
    /// DoShutdown
    /// 引数なし
    /// 戻り値 無し
    /// メソッドの動作：
    /// 管理ツールまたは、Diskpartでエラーが発生したら、メッセージを出し操作者の確認後にシャットダウンする。
    /// ProcessExist
    /// 引数はファイル名のstring
    /// 戻り値 有ればtrue 無ければfalse
    /// メソッドの動作：
    /// 指定したプロセスが有る場合はtrue、無い場合はfalseを返す。
    /// TBoxIsExist
    /// 引数なし
    /// 戻り値 有ればtrue 無ければfalse
    /// メソッドの動作：
    /// TBoxにSxSがあるか、ドライブリストを確認する。

    /// <summary>
    /// マウント状態チェッククラス
    /// </summary>
    internal static class MmcChecker
    {
        /// <summary>
        /// CheckResultのEnum値
        /// </summary>
        public enum CheckResult
        {
            /// <summary>
            /// プロセスあり
            /// </summary>
            Found = 0,
            /// <summary>
            /// プロセスなし
            /// </summary>
            NotFound = 1,
            /// <summary>
            /// プロセス検出に失敗
            /// </summary>
            Failed = 2,
        }
        /// <summary>
        /// 管理ツールのプロセス名
        /// 末尾に.exeを含まないファイル名です。
        /// </summary>
        private static string AdministrativeTools = "mmc";

        /// <summary>
        /// DiskPartのプロセス名
        /// 末尾に.exeを含まないファイル名です。
        /// </summary>
        private static string DiskPart = "DiskPart";

        /// <summary>
        /// 検査対象のプロセス一覧
        /// </summary>
        private static List<string> ProcessNames = new List<string> { AdministrativeTools, DiskPart };

        /// <summary>
        /// Check1で使用するプロパティです。
        /// </summary>
        public static DriveList driveList
        {
            // Must be set before Check1 runs. MmcCheckCrl's constructor assigns it, and only
            // TBoxIsExist reads it.
            get;
            set;
        }

        /// <summary>
        /// チェック関数1
        /// プロセスをチェックする
        /// コンソール通知を行う
        /// </summary>
        public static void Check1()
        {
            try
            {
                // Both conditions are required. && skips the drive scan entirely when none of the
                // listed processes is running.
                if (ProcessCheckTool.IsProcessExist(ProcessNames)
                        && TBoxIsExist())
                {
                    SxSDebugLog.WriteLine(MmcLogMessageTable.Message_0003_0001, MmcLogMessageTable.Message_0003_0001);
                    // This blocks the timer thread until the processes exit, which postpones the
                    // next tick by the same time.
                    MmcStopRequestCore();
                }
            }
            catch (Exception e)
            {
                // Also reached when driveList is null, because TBoxIsExist dereferences it.
                SxSDebugLog.WriteLine(MmcLogMessageTable.Message_0003_0002 + e, MmcLogMessageTable.Message_0003_0002);
                MessageBoxUtiliry.DoShutdown(
                    MmcUiMessageTable.Msg_AppName, string.Empty, 
                    MmcUiMessageTable.Msg_FaitalErrorNo);
            }
        }

        /// <summary>
        /// チェック関数2
        /// プロセスをチェックする
        /// </summary>
        /// <returns>チェック結果を返す</returns>
        public static CheckResult Check2()
        {
            try
            {
                // This is the same process test as Check1 but without the drive check or the
                // warning loop. An exception while listing processes yields Failed here rather
                // than a shutdown.
                if (ProcessCheckTool.IsProcessExist(ProcessNames))
                {
                    SxSDebugLog.WriteLine(MmcLogMessageTable.Message_0003_0003, MmcLogMessageTable.Message_0003_0003);
                    return CheckResult.Found;
                }
            }
            catch (Exception e)
            {
                SxSDebugLog.WriteLine(MmcLogMessageTable.Message_0003_0004 + e, MmcLogMessageTable.Message_0003_0004);
                return CheckResult.Failed;
            }
            // Reached when no listed process was found and nothing threw.
            return CheckResult.NotFound;
        }

        /// <summary>
        /// チェック関数3
        /// ドライブの状態チェック
        /// </summary>
        /// <returns>ロック状態をチェックしてbool値を返す</returns>
        public static bool Check3()
        {
            // Reads the flag that MmcStopRequestCore sets through TrySuperLockedOn and clears with
            // SetSuperLocked(false).
            return MainWindow.DriveCheckState.IsSuperLocked;
        }

        /// <summary>
        /// 管理ツール、DiskPartでフォーマットを停止させた時に
        /// 警告メッセージのポップアップを表示し続け
        /// 設定ソフト以外からのフォーマットを防止する
        /// </summary>
        public static void MmcStopRequest()
        {
            try
            {
                // Runs the same blocking warning loop as Check1 but skips the process and TBox
                // tests. Any failure is fatal.
                MmcStopRequestCore();
            }
            catch (Exception e)
            {
                SxSDebugLog.WriteLine(MmcLogMessageTable.Message_0003_0005 + e, MmcLogMessageTable.Message_0003_0005);
                MessageBoxUtiliry.DoShutdown(
                    MmcUiMessageTable.Msg_AppName, string.Empty, 
                    MmcUiMessageTable.Msg_FaitalErrorNo);
            }
        }

        /// <summary>
        /// シャットダウン
        /// エラーを表示した後シャットダウンする
        /// 表示位置が重なっても良いので
        /// 他のエラー表示よりは後にしたほうが良いが、必須では無い。
        /// FormatCheckerの状態に保持するべきデータは無い。
        /// </summary>
        public static void DoShutdown()
        {
            SxSDebugLog.WriteLine(MmcLogMessageTable.Message_0003_0006, MmcLogMessageTable.Message_0003_0006);
            // MessageBoxUtiliry.DoShutdown marshals to the UI thread itself, so this method can be
            // called from any thread. The log line is written before the box appears.
            MessageBoxUtiliry.DoShutdown(
                MmcUiMessageTable.Msg_AppName, string.Empty, 
                MmcUiMessageTable.Msg_FaitalErrorNo);
        }

        /// <summary>
        /// プロセスが無くなるまでモーダルウインドウで
        /// コンソルールだけ使われた等の警告を表示し続ける
        /// </summary>
        public static void MmcStopRequestCore()
        {
            // The whole block runs only when TrySuperLockedOn returns true. When it returns false
            // the method returns without showing anything.
            if (MainWindow.DriveCheckState.TrySuperLockedOn())
            {
                // The do-while shows the box at least once, even if the process exited between the
                // check and here. Each box blocks until the user closes it, and then the processes
                // are listed again. A box left open therefore holds the lock for that whole time.
                do
                {
                    MessageBoxUtiliry.ShowNormalMessageBox(
                        MmcUiMessageTable.Msg_AppName, MmcUiMessageTable.Msg_MmcStopRequest);
                }
                while (ProcessCheckTool.IsProcessExist(ProcessNames));

                // The lock is released only after a process scan finds none of the listed names.
                MainWindow.DriveCheckState.SetSuperLocked(false);

                // The drive list is re-scanned only when DriveChecker.Locked is false.
                if (!DriveChecker.Locked)
                {
                    Dispatcher dispatcher = System.Windows.Application.Current.Dispatcher;
                    // ReCheckAllDriveList always runs on the UI thread. If the caller is already
                    // there it runs directly. Otherwise it goes through the synchronous
                    // Dispatcher.Invoke, whose lambda swallows any exception so the timer thread
                    // carries on.
                    if (dispatcher.CheckAccess())
                    {
                        Main.ReCheckAllDriveList(Main.ReCheckDriveListEventID.NotUsed, null);
                    }
                    else
                    {
                        dispatcher.Invoke((System.Action)(() => { try { Main.ReCheckAllDriveList(Main.ReCheckDriveListEventID.NotUsed, null); } catch { } }));
                    }
                }
            }
        }

        /// <summary>
        /// TBoxにSxSが入ってるかを確認する
        /// </summary>
        /// <returns>入ってれば、true</returns>
        private static bool TBoxIsExist()
        {
            bool isexist = false;
            // Stops at the first drive letter whose entry is present and of TBox series. An empty
            // list gives false.
            foreach (string driveletter in driveList.GetList())
            {
                DeviceInfoSerial? drive = driveList.GetDriveList(driveletter);
                // GetDriveList returns a nullable struct. A letter with no entry is skipped rather
                // than dereferenced.
                if (drive != null &&
                    drive.Value.Series == StorageIdentify.StorageSeries.TBox)
                {
                    isexist = true;
                    break;
                }
            }
            return isexist;
        }
    }

    /// <summary>
    /// プロセスの有無を検査するクラス
    /// Processクラスを使っているので
    /// ライフタイムマネージャではないものの処理中に
    /// Disposeしています。
    /// </summary>
    internal static class ProcessCheckTool
    {
        /// <summary>
        /// 引数のnameで指定したプロセスの有無を確認
        /// </summary>
        /// <param name="names">プロセスのファイル名
        /// (拡張子が.exeのファイルの場合は
        /// 拡張子部分を除く)
        /// 複数有る時は最初に見つかったもの</param>
        /// <returns>もしあればtrue 無ければfalse</returns>
        public static bool IsProcessExist(List<string> names)
        {
            // Names are process file names without ".exe". The method returns true as soon as one
            // name has at least one running process, and an empty list gives false.
            bool isExist = false;
            foreach (string name in names)
            {
                // GetProcessesByName looks at the local machine and gives an empty array when
                // nothing matches. That is why the Length test is the one that decides.
                Process[] prclist = Process.GetProcessesByName(name);
                if (prclist != null && prclist.Length != 0)
                {
                    isExist = true;
                    break;
                }
            }
            return isExist;
        }
    }

    /// <summary>
    /// メッセージボックスを使ったメッセージ操作を共通化した関数クラス
    /// </summary>
    internal static class MessageBoxUtiliry
    {
        /// <summary>
        /// Plainタイプのモーダルメッセージボックスを表示します
        /// OKボタンが操作されると閉じます。
        /// </summary>
        /// <param name="title">タイトル</param>
        /// <param name="message">メッセージ</param>
        public static void ShowNormalMessageBox(string title, string message)
        {
            Dispatcher dispatcher = System.Windows.Application.Current.Dispatcher;
            // Callers such as MmcStopRequestCore run on the timer thread, so the box is shown on
            // the UI thread. Dispatcher.Invoke is synchronous, keeping the caller blocked until
            // the box is closed. The warning loop relies on that to re-check the processes only
            // after each box is dismissed.
            if (dispatcher.CheckAccess())
            {
                ((MainWindow)System.Windows.Application.Current.MainWindow).Activate();
                // Activating the main window first brings it to the foreground, so the modal box
                // opens over it.
                SxSMessageBox.Show(title, message, SxSMessageBox.SxSMessageBoxButton.PlainOkCancel, SxSMessageBox.SxSMessageIcon.Information);
            }
            else
            {
                dispatcher.Invoke((Action)(() =>
                {
                    ((MainWindow)System.Windows.Application.Current.MainWindow).Activate();
                    SxSMessageBox.Show(title, message, SxSMessageBox.SxSMessageBoxButton.PlainOkCancel, SxSMessageBox.SxSMessageIcon.Information);
                }));
            }
        }

        /// <summary>
        /// Warning(イエロー)タイプのモーダルメッセージボックスを表示します
        /// OKボタンが操作されると閉じます。
        /// </summary>
        /// <param name="title">タイトル</param>
        /// <param name="message">メッセージ</param>
        public static void ShowWarningMessageBox(string title, string message)
        {
            Dispatcher dispatcher = System.Windows.Application.Current.Dispatcher;
            // Uses the same thread marshaling as ShowNormalMessageBox; only the icon differs.
            if (dispatcher.CheckAccess())
            {
                ((MainWindow)System.Windows.Application.Current.MainWindow).Activate();
                SxSMessageBox.Show(title, message, SxSMessageBox.SxSMessageBoxButton.PlainOkCancel, SxSMessageBox.SxSMessageIcon.Warning);
            }
            else
            {
                dispatcher.Invoke((Action)(() =>
                {
                    ((MainWindow)System.Windows.Application.Current.MainWindow).Activate();
                    SxSMessageBox.Show(title, message, SxSMessageBox.SxSMessageBoxButton.PlainOkCancel, SxSMessageBox.SxSMessageIcon.Warning);
                }));
            }
        }

        /// <summary>
        /// Errorタイプのモーダルメッセージボックスを表示
        /// OKボタンが操作されると閉じ、スレッドを停止し
        /// アプリケーションがシャットダウンします。
        /// </summary>
        /// <param name="title">タイトル</param>
        /// <param name="message">メッセージ</param>
        /// <param name="errno">エラーコード文字列</param>
        public static void DoShutdown(string title, string message, string errno)
        {
            Dispatcher dispatcher = System.Windows.Application.Current.Dispatcher;
            // Whichever thread calls, the error box and the Shutdown call run on the UI thread.
            // Shutdown is reached only after the box has been closed.
            if (dispatcher.CheckAccess())
            {
                try
                {
                    ((MainWindow)System.Windows.Application.Current.MainWindow).Activate();
                    SxSErrorMessageBox.Show(title, message, errno);
                    ((App)System.Windows.Application.Current).Shutdown();
                }
                catch (Exception e)
                {
                    SxSDebugLog.WriteLine(MmcLogMessageTable.Message_0004_0001 + e, MmcLogMessageTable.Message_0004_0001);
                    // Failures are logged with a message that tells the direct path from the
                    // invoked one, then rethrown to the caller.
                    throw;
                }
            }
            else
            {
                dispatcher.Invoke((Action)(() =>
                {
                    try
                    {
                        ((MainWindow)System.Windows.Application.Current.MainWindow).Activate();
                        SxSErrorMessageBox.Show(title, message, errno);
                        ((App)System.Windows.Application.Current).Shutdown();
                    }
                    catch (Exception e)
                    {
                        SxSDebugLog.WriteLine(MmcLogMessageTable.Message_0004_0002 + e, MmcLogMessageTable.Message_0004_0002);
                        throw;
                    }
                }));
            }
        }
    }

    /// <summary>
    /// UMテーブルの定義のみ
    /// </summary>
    internal static class MmcUiMessageTable
    {
        /// <summary>
        /// アプリケーション名です
        /// </summary>
        public static string Msg_AppName;

        /// <summary>
        /// ダイアログのメッセージです
        /// </summary>
        public static string Msg_MmcStopRequest;

        /// <summary>
        /// 管理ツールでエラーがあった時のエラーメッセージです。
        /// もとのNOを使っています。
        /// </summary>
        public static string Msg_FaitalErrorNo;

        /// <summary>
        /// スタティックイニシャライザです。
        /// </summary>
        static MmcUiMessageTable()
        {
            // This static constructor runs on first use of any field, so Main.SatelliteMessage
            // must be able to supply these keys by then.
            Msg_AppName = Main.SatelliteMessage.GetMessage("NormalMsg_00_0000_0000");
            // Four resource lines are joined with Environment.NewLine into one dialog body.
            Msg_MmcStopRequest = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_004F") + Environment.NewLine
                            + Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0050") + Environment.NewLine
                            + Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0051") + Environment.NewLine
                            + Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0052");
            // The error number comes from the shared CommonWord code, not from a satellite
            // message. Every shutdown box in this file shows it.
            Msg_FaitalErrorNo = CommonWord.ID_ERR_MSG_FAITAL_ERROR;// 管理ツールでエラー
        }
    }

    /// <summary>
    /// 回収できるログ専用のメッセージテーブル
    /// </summary>
    internal static class MmcLogMessageTable
    {
        /// <summary>
        /// Each text serves as both the log line and the second argument to SxSDebugLog.WriteLine,
        /// and catch blocks append the exception. The numbering groups them by class: 0001
        /// MmcCheckCrl, 0002 CheckTimer, 0003 MmcChecker, 0004 MessageBoxUtiliry.
        /// </summary>
        public static string Message_0001_0001 = "Process check dispose error.";
        public static string Message_0001_0002 = "Process check start error.";
        public static string Message_0001_0003 = "Process check stop error.";
        public static string Message_0002_0001 = "CheckTimer parametor error.";
        public static string Message_0002_0002 = "Check process error.(Unexpected)";
        public static string Message_0002_0003 = "Timer reset error.";
        public static string Message_0003_0001 = "Administrative tool process was found(1).";
        public static string Message_0003_0002 = "Administrative tool process check error(1).";
        public static string Message_0003_0003 = "Administrative tool process was found(2).";
        public static string Message_0003_0004 = "Administrative tool process check error(2).";
        public static string Message_0003_0005 = "Administrative tool stop request eeor.";
        public static string Message_0003_0006 = "Shutdown request.";
        public static string Message_0004_0001 = "Normal Shutdown error.";
        public static string Message_0004_0002 = "Invoke Shutdown error.";
    }
}
