/*
 * Writes diagnostic lines through System.Diagnostics tracing to a file under the application data
 * folder. SetListener attaches that file. Each WriteLine then records the caller's assembly, type
 * and method, read from the call stack, together with one of two messages. With DebugSwitch off,
 * type and method names become short hashes, the file and line are dropped, and only the release
 * message is written. Before each write the file is renamed to a single .bak copy once it passes 1
 * MB. WriteLog appends to a separate file of its own.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.IO;
namespace Sony.MemoryCardManagementUtility
{
    /// <summary>
    /// SxS専用デバッグログクラス
    /// </summary>
    public static class SxSDebugLog
    {
        /// <summary>
        /// ログが記録されないトレーススイッチ
        /// </summary>
        private static bool TraceSwich = true;

        /// <summary>
        /// デバッグスイッチ
        /// </summary>
        /// <remarks>falseのときリリースメッセージが表示される</remarks>
        private static bool DebugSwitch = false;

        /// <summary>
        /// ログレベルデフォルト設定
        /// </summary>
        private static uint TraceLevel = (uint)OutputLevel.OutputLevel0;
        /// <summary>
        /// ログ記録ファイル名
        /// </summary>
        private static string ListenerName = null;
        /// <summary>
        /// ログ記録ファイルの最大サイズ
        /// </summary>
        private static int MaxSize = 1*1024*1024; // 最大1Mバイトまで

        /// <summary>
        /// バックアップファイル拡張子
        /// </summary>
        private static string BackupExt = ".bak";
        /// <summary>
        /// バックアップファイル名を取得
        /// </summary>
        private static string BackupListenerName
        {
            get
            {
                // A listener file "...\debug.log" backs up to "...\debug.log.bak".
                return ListenerName + BackupExt;
            }
        }

        /// <summary>
        /// 出力レベルの列挙体
        /// </summary>
        public enum OutputLevel : uint
        {
            /// <summary>
            /// 必ず出力される
            /// </summary>
            OutputLevel0,
            /// <summary>
            /// レベル1
            /// </summary>
            OutputLevel1,
            /// <summary>
            /// レベル2
            /// </summary>
            OutputLevel2,
            /// <summary>
            /// レベル3
            /// </summary>
            OutputLevel3,
        }


        /// <summary>
        /// ログファイル記録を行う
        /// </summary>
        public static void SetListener(string Listener)
        {
            try
            {
                // GetPath also creates the data folder and, outside debug mode, changes its ACL.
                // Any failure in these steps is swallowed and ListenerName stays null, which turns
                // rotation off.
                string filePath = Path.Combine(Common.ApplicationDataPath.GetPath(), Listener);

                // Default quota is 1Mbyte
                TextWriterTraceListener mytextListener = new TextWriterTraceListener(filePath);
                // Under .NET Framework, Debug and Trace share one listener collection, so the
                // Trace.WriteLine calls below reach this file.
                Debug.Listeners.Add(mytextListener);
                // Flushes after each write, so the size check in WriteLinePrimitive sees the
                // written length.
                Debug.AutoFlush = true;

                // Set only after the listener is attached, so rotation is never tried for a file
                // that failed to open.
                ListenerName = filePath;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Traceログのスイッチを設定する
        /// </summary>
        /// <param name="Swich"></param>
        public static void SetTraceSwich(bool Swich)
        {
            SxSDebugLog.TraceSwich = Swich;
        }

        /// <summary>
        /// Debugログに切り替える
        /// </summary>
        public static void SetDebugSwitch(bool Switch)
        {
            DebugSwitch = Switch;
        }

        /// <summary>
        /// ログレベルを設定する
        /// </summary>
        /// <param name="Level">出力レベル</param>
        private static void SetTraceLevel(OutputLevel Level)
        {
            TraceLevel = (uint)Level;
        }

        /// <summary>
        /// 呼び出す関数名から暗号化された16進数を返すメソッド
        /// </summary>
        /// <param name="s">呼び出す関数名</param>
        /// <returns>暗号化された関数名(16進数)</returns>
        public static int GetSmallHash(string s)
        {
            // ハッシュアルゴリズムのオブジェクトを作成
            System.Security.Cryptography.MD5CryptoServiceProvider cr = new System.Security.Cryptography.MD5CryptoServiceProvider();

            // 引数で受け取った文字列からハッシュ値を求める
            byte[] b = System.Text.Encoding.UTF8.GetBytes(s);
            // The digest is kept in cr.Hash and read from there below.
            cr.ComputeHash(b);

            // ハッシュ値の上位2byteを取得、上位1byteずつ左シフトで値を増加させ、結果を返す
            int hashValue = 0;
            for (int i = 0; i < 2; i++)
            {
                // Takes the first two digest bytes as a big-endian value from 0 to 65535: bytes
                // 0x12 and 0x34 give 0x1234, printed "1234". With only 16 bits, different names
                // can share a value.
                hashValue = (int)((hashValue << 8) + cr.Hash[i]);
            }
            return hashValue;
        }

        /// <summary>
        /// デバックメッセージのログファイルへ記録する
        /// </summary>
        /// <param name="debugMessage">表示させたいメッセージ</param>
        public static void WriteLine(string debugMessage)
        {
            try
            {
                // With no release message, this overload writes only when debug output is
                // selected.
                SxSDebugLog.WriteLineInner(debugMessage, null);
            }
            catch (Exception )
            {
            }
        }
        /// <summary>
        /// ログファイルへ記録する
        /// </summary>
        /// <param name="debugMessage">デバックメッセージ</param>
        /// <param name="releaseMessage">リリースメッセージ</param>
        public static void WriteLine(string debugMessage, string releaseMessage)
        {
            try
            {
                SxSDebugLog.WriteLineInner(debugMessage, releaseMessage);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// ログファイルへ記録する内部メソッド
        /// </summary>
        /// <param name="debugMessage"></param>
        /// <param name="releaseMessage"></param>
        private static void WriteLineInner(string debugMessage, string releaseMessage)
        {
            System.Reflection.Assembly assembly = null;
            string assemblyName = "";
            string typeName = "";
            string methodName = "";
            string fileName = "";
            int fileLine = 0;
            //基本情報の取得
            int stack = 2;
            try
            {
                // Frame 0 is WriteLineInner and frame 1 is the public WriteLine, so frame 2 is the
                // code that called WriteLine. Another wrapper level would shift this.
                StackFrame sf = new StackFrame(stack, true);
                // 呼び出し元のクラスのアセンブリ名、クラス名、メソッド名、
                // 関数が存在するファイル名、呼び出し元行番号を取得
                assembly = sf.GetMethod().DeclaringType.Assembly;
                assemblyName = assembly.GetName().Name;
                typeName = sf.GetMethod().DeclaringType.Name;
                methodName = sf.GetMethod().Name;
                fileName = Path.GetFileName(sf.GetFileName());
                fileLine = sf.GetFileLineNumber();
            }
            catch (Exception)
            {
            }

            string printType;
            string printName;

            // リリース用メッセージ
            if (SxSDebugLog.DebugSwitch)
            {
                // 暗号化しない
                printType = typeName;
                printName = methodName;
            }
            else
            {
                // 暗号化する
                printType = Sony.MemoryCardManagementUtility.SxSDebugLog.GetSmallHash(typeName).ToString("x");
                // Type and method names appear only as up to four hex digits.
                printName = Sony.MemoryCardManagementUtility.SxSDebugLog.GetSmallHash(methodName).ToString("x");
                // ファイル情報をマスキング
                fileName = "";
                // Blanking the file name also drops the " @ file(line)" part built below.
                fileLine = 0;
            }

            // 表示するメッセージをデバッグかどうかで切り替える
            string str = null;
            // The debug message needs DebugSwitch on and a calling assembly with JIT tracking;
            // otherwise the release message is used even when DebugSwitch is on.
            if (DebugSwitch && isDebugAssembly(assembly))
            {
                str = debugMessage;
            }
            else
            {
                str = releaseMessage;
            }
            // A null choice writes nothing, so a message meant only for one mode can be passed as
            // null for the other.
            if (str == null) return;

            // The finished line reads "time : assembly/type/method @ file(line) : message".
            string strLine = (fileName == "") ? "" : string.Format(" @ {0}({1})", fileName, fileLine);

            // ログ出力
            WriteLinePrimitive(string.Format(
                "{0} : {1}/{2}/{3}{4} : {5}",
                    DateTime.Now.ToString(), assemblyName, printType, printName, strLine, str));
        }

        /// <summary>
        /// ログ記録ファイルへ出力
        /// </summary>
        /// <param name="message"></param>
        private static void WriteLinePrimitive(string message)
        {
            // Rotation is checked before each write, and only when a listener file is known. A
            // missing file or a failed move is swallowed, and the line is still written below.
            try
            {
                // ログファイルが最大を超えていればカットする
                if (ListenerName != null && new FileInfo(ListenerName).Length > MaxSize)
                {
                    // Closes every listener in the shared collection, deletes any earlier .bak and
                    // renames the current file to it, so at most one backup survives.
                    if (TraceSwich)
                    {
                        // 出力を閉じる
                        Trace.Close();
                    }
                    // 既存のバックアップファイルを削除
                    System.IO.File.Delete(BackupListenerName);
                    // 現在のログファイルをバックアップファイルにリネーム
                    System.IO.File.Move(ListenerName, BackupListenerName);
                }
            }
            catch (Exception)
            {
                // 落ちないように例外処理を入れる
            }

            // TraceSwich off suppresses output but not the rotation check above.
            if (TraceSwich)
            {
                // ログ出力
                Trace.WriteLine(message);
            }
        }

        /// <summary>
        /// ファイル出力用
        /// </summary>
        /// <param name="Level">出力レベル</param>
        /// <param name="message">出力文字列</param>
        private static void WriteLine(OutputLevel Level, string message)
        {
            // Writes a timestamped line without caller details, hashing or rotation.
            if (TraceSwich)
            {
                Trace.WriteLine(DateTime.Now.ToString() + " : " + message);
            }
        }

        /// <summary>
        /// このアセンブリデバッグビルドされているか
        /// </summary>
        /// <param name="assembly">アセンブリ</param>
        /// <returns>デバッグビルドのとき真</returns>
        private static bool isDebugAssembly(System.Reflection.Assembly assembly)
        {
            bool isDebug = false;

            try
            {
                if (assembly != null)
                {
                    // DebuggableAttribute has JIT tracking on in typical debug builds and off in
                    // optimized ones; a null assembly or a missing attribute returns false.
                    var attrs = assembly.GetCustomAttributes(
                        typeof(System.Diagnostics.DebuggableAttribute), true);
                    if (attrs.Length > 0)
                    {
                        isDebug = ((DebuggableAttribute)attrs[0]).IsJITTrackingEnabled;
                    }
                }
            }
            catch (Exception)
            {
            }

            return isDebug;
        }

        /// <summary>
        /// ログを出力する
        /// </summary>
        /// <param name="text">ログ内容を指定したいstring型</param>
        public static void WriteLog(string text)
        {
            if (TraceSwich)
            {
                // mmuLog.txt in the application base directory is written whatever SetListener and
                // DebugSwitch are set to. FileShare.None makes a second concurrent open of the
                // file fail.
                StreamWriter str = new StreamWriter(
                    new FileStream(
                        new StringBuilder(AppDomain.CurrentDomain.BaseDirectory.ToString()).Append("mmuLog.txt").ToString(),
                        FileMode.Append, FileAccess.Write, FileShare.None));
                // データをログファイル名に追加する
                string sWriteData = DateTime.Now.Minute.ToString() + ":";
                // The timestamp holds only minute, second and millisecond, unpadded, as in "5:7:42
                // => [MMU]", with the text following directly.
                sWriteData += DateTime.Now.Second.ToString() + ":";
                sWriteData += DateTime.Now.Millisecond.ToString() + " => [MMU]";
                sWriteData += text;
                str.Write(sWriteData);

                // 改行文字を付け足す
                str.Write("\r\n");
                // ログファイルに書く
                str.Flush();
                // ログファイルを閉じる
                str.Close();
            }
        }

    }
}
