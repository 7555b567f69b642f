/*
 * Hosts the format control and keeps it pointed at the right drives as media and drive lists
 * change. Both editMediaInformationEvent and UpdateControl queue a request in a list, then start
 * one background task if none is running. Each task loops, taking only the newest queued request
 * and discarding older ones, until nothing is left; it then nulls its Task property so a later
 * call can start a new task. Applying a request reads the disk record through DataManagementLib,
 * strips drive paths to bare names, and sets up PSZFormatCtl as Type1 with one drive list for PSZ
 * media or Type2 with all lists for T-Box media.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Xml.Serialization;

using System.Security.Permissions;
using Sony.MemoryCardManagementUtility.PSZ.Main;
using Sony.MemoryCardManagementUtility.PSZ.DataManagement;

using PortableStorageFormatter;

using RegPath = System.String;

namespace Sony.MemoryCardManagementUtility.PSZ.Format
{
    /// <summary>
    /// Format.xaml の相互作用ロジック
    /// </summary>
    public partial class Format : UserControl, Sony.MemoryCardManagementUtility.PSZ.Main.IFunctions
    {

        //編集Taskの直列化用セマフォ 複数Taskの排他制御用
        Semaphore EditSemaphore = new Semaphore(1, 1);

        //編集更新Taskの受け渡し用List
        List<UpdateParametors> UpdateTaskListEdit = new List<UpdateParametors>();

        //編集更新Taskに送るデータの直列化用セマフォ。ほぼLockなし
        Semaphore EditCntSemaphore = new Semaphore(1, 1);

        //メインTask更新Taskに送るデータの直列化用セマフォ。ほぼLockなし
        Semaphore MainCntSemaphore = new Semaphore(1, 1);

        //メイン更新Taskの受け渡し用List
        List<List<List<string>>> UpdateTaskListMain = new List<List<List<string>>>();

        // メインTaskの直列化用セマフォ 複数Taskの排他制御用
        Semaphore MainSemaphore = new Semaphore(1, 1);


        public Format()
        {
            InitializeComponent();
            // Stays disabled until UpdateControl receives a non-empty drive.
            PSZFormatCtl.IsEnabled = false;

            // A null UpdateTaskMain means no main background task is running; UpdateControl checks
            // this before starting one.
            UpdateTaskMain = null;
            // Must run before setFunctionData, which copies Messages.FormatTitle and
            // Messages.FormatDescription into functionData.
            setMessages();			// Load Messages;
            setFunctionData();		// Setup Function Data

            // Each edit event raised by Main from here on queues a request through
            // editMediaInformationEvent.
            Main.Main.EditMediaInformationEvent += editMediaInformationEvent;
        }

        //============================================================================================
        //外部から渡せるように。ここから
        /// <summary>
        /// 編集更新Task本体
        /// </summary>
        Task UpdateTaskEdit
        {
            // Non-null only while the edit background loop is running; the task sets it back to
            // null itself when its loop ends.
            get;
            set;
        }

        /// <summary>
        /// 編集更新Task更新用
        /// </summary>
        /// <param name="name1">更新前MediaId</param>
        /// <param name="name2">更新後MediaId</param>
        void AddUpdateTaskEdit(string name1, string name2)
        {
            // A timeout of -1 waits indefinitely, so this branch is always taken; the semaphore
            // guards UpdateTaskListEdit against the background task's ResetUpdateTaskEdit.
            if (EditCntSemaphore.WaitOne(-1))
            {
                try
                {
                    // A request with an empty new id is not queued; editMediaInformationEventCore
                    // would ignore it anyway.
                    if (name2 == string.Empty)
                    {
                        return;
                    }

                    UpdateTaskListEdit.Add(new UpdateParametors(name1, name2));
                    return;
                }
                catch
                {
                    throw;
                }
                finally
                {
                    EditCntSemaphore.Release();
                }
            }
            return;
        }

        /// <summary>
        /// 編集更新Task更新値取得
        /// </summary>
        UpdateParametors? ResetUpdateTaskEdit()
        {
            UpdateParametors? result = null;
            if (EditCntSemaphore.WaitOne(-1))
            {
                try
                {
                    // Only the newest request survives. For example, if (A, B), (B, C) and (C, D)
                    // are queued before the task reads, it gets (C, D), and the other two are
                    // discarded by the Clear below.
                    result = UpdateTaskListEdit.Count == 0 ? null : (UpdateParametors?)UpdateTaskListEdit[UpdateTaskListEdit.Count - 1];
                    UpdateTaskListEdit.Clear();
                    return result;
                }
                catch
                {
                    throw;
                }
                finally
                {
                    EditCntSemaphore.Release();
                }
            }
            return result;
        }

        /// <summary>
        /// Queues the request first, then starts the edit background task only if EditSemaphore is
        /// free within 1 ms and no task is running. If a task is already running, the queued
        /// request is picked up on that task's next ResetUpdateTaskEdit call.
        /// </summary>
        void editMediaInformationEvent(string unknown1, string unknown2)
        {
            //編集Taskに更新情報を追加
            AddUpdateTaskEdit(unknown1, unknown2);

            //Task間排他制御
            if (EditSemaphore.WaitOne(1))
            {
                try
                {
                    //Task稼動中でない場合
                    if (UpdateTaskEdit == null)
                    {
                        //Task起動
                        UpdateTaskEdit = Task.Factory.StartNew(() =>
                                                      {
                                                          SxSDebugLog.WriteLine("Format background task(edit) start.");
                                                          //リストがある限り無限ループ
                                                          UpdateParametors? parametors = null;
                                                          // Any exception from the core method ends the loop
                                                          // silently; requests still queued wait until a later
                                                          // event starts a new task.
                                                          try
                                                          {
                                                              do
                                                              {
                                                                  SxSDebugLog.WriteLine("Update task(edit) start.");
                                                                  // An empty list returns null here, which is the only
                                                                  // normal way out of the loop.
                                                                  parametors = ResetUpdateTaskEdit();
                                                                  if (!parametors.HasValue)
                                                                  {
                                                                      break;
                                                                  }

                                                                  SxSDebugLog.WriteLine(parametors.Value.Before + " / " + parametors.Value.After);
                                                                  //編集更新処理
                                                                  editMediaInformationEventCore(parametors.Value.Before, parametors.Value.After);

                                                                  SxSDebugLog.WriteLine("Update task(edit) end.");
                                                              } while (parametors.HasValue);
                                                          }
                                                          catch
                                                          {

                                                          }

                                                          // Clearing the property is what lets the next event
                                                          // start a new task.
                                                          UpdateTaskEdit = null;
                                                          SxSDebugLog.WriteLine("Format background task(edit) end.");
                                                      });
                    }
                    else
                    {
                        // A task is already looping; the request just queued will be read by it.
                        SxSDebugLog.WriteLine("Skip editMediaInformationEvent(null).");
                    }
                }
                catch
                {
                    throw;
                }
                finally
                {
                    EditSemaphore.Release();
                }
            }
            else
            {
                // EditSemaphore was not obtained within 1 ms. The request is already queued above,
                // so only the task-start check is skipped.
                SxSDebugLog.WriteLine("Skip editMediaInformationEvent(wait).");
            }
        }

        /// <summary>
        /// Acts only when the new id is non-empty and differs from the control's current TopName.
        /// It looks the id up with Search to get a key, reads the DiskInformation for that key, and
        /// builds up to two drive lists from the two serial numbers. The drive type of vid_1 and
        /// pid_1 then decides how the control is set up.
        /// </summary>
        void editMediaInformationEventCore(string unknown1, string unknown2)
        {
            ushort Key = 0;

            if ((PSZFormatCtl.TopName != unknown2)
            && (unknown2 != string.Empty))
            {
                // TopName is updated before the lookups, so a failed Search or Read is not retried
                // for the same id.
                PSZFormatCtl.TopName = unknown2;

                //unknown2がDB未登録かチェック
                if (DataManagementLib.Search(unknown2, ref Key) == true)
                {
                    DiskInformation IDiskInformation = null;
                    if (DataManagementLib.Read(Key, ref IDiskInformation) == true)
                    {
                        //リスト作成
                        List<List<string>> drives = new List<List<string>>();
                        // The first list keeps only drives that GetLRstatus reports as Left.
                        List<string> drive_1 = driveList.GetList(IDiskInformation.Info.SerialNumberEx_1);
                        if (drive_1 != null)
                        {
                            List<string> drive_l = new List<string>();
                            for (int i = 0; i < drive_1.Count; ++i)
                            {
                                if (driveList.GetLRstatus(drive_1[i]) == DeviceInfoSerial.T_BOX_LEFT_RIGHT.Left)
                                {
                                    if (drive_1[i].StartsWith(@"\\.\PHYSICALDRIVE") != true)
                                    {
                                        // Strips backslashes, colons and dots, so @"\\.\E:"
                                        // becomes "E"; physical-drive paths are kept whole.
                                        drive_l.Add(drive_1[i].Replace("\\", "").Replace(":", "").Replace(".", ""));
                                    }
                                    else
                                    {
										drive_l.Add(drive_1[i]);
                                    }
                                }
                            }

                            drives.Add(drive_l);
                        }

                        // The second list keeps only drives reported as Right.
                        List<string> drive_2 = driveList.GetList(IDiskInformation.Info.SerialNumberEx_2);
                        if (drive_2 != null)
                        {
                            List<string> drive_r = new List<string>();
                            for (int i = 0; i < drive_2.Count; ++i)
                            {
                                if (driveList.GetLRstatus(drive_2[i]) == DeviceInfoSerial.T_BOX_LEFT_RIGHT.Right)
                                {
                                    if (drive_2[i].StartsWith(@"\\.\PHYSICALDRIVE") != true)
                                    {
                                        drive_r.Add(drive_2[i].Replace("\\", "").Replace(":", "").Replace(".", ""));
                                    }
                                    else
                                    {
										drive_r.Add(drive_2[i]);
                                    }
                                }
                            }

                            drives.Add(drive_r);
                        }

                        //リストの反映
                        //PSZ → T-Box
                        if (MediaIdentify.IsPSZ(IDiskInformation.Info.vid_1, IDiskInformation.Info.pid_1))
                        {
                            PSZFormatCtl.FormatType = PortableStorageFormatter.Common.FormatTypes.Type1;

                            // drives[0] is the left list when SerialNumberEx_1 gave one, otherwise
                            // the right list. With neither list, the indexer throws and the
                            // background loop's catch ends the loop.
                            PSZFormatCtl.SetDeviceListDataSrc(drives[0], this);
                        }
                        //T-Box → PSZ
                        else if (MediaIdentify.IsTBox(IDiskInformation.Info.vid_1, IDiskInformation.Info.pid_1))
                        {
                            // T-Box media gets every built list, not just the first.
                            PSZFormatCtl.FormatType = PortableStorageFormatter.Common.FormatTypes.Type2;

                            PSZFormatCtl.SetupTBox(drives, this);
                        }
                    }
                }
            }
        }
        //外部から渡せるように。ここまで
        //============================================================================================

        public DriveList driveList
        {
            // Nothing in this class assigns driveList; both core methods dereference it from the
            // background tasks.
            get;
            set;
        }

        /// <summary>
        /// Property for functionData
        /// </summary>
        public FunctionData functionData
        {
            // Created in setFunctionData from the Messages values.
            get;
            set;
        }

        //============================================================================================
        //外部から渡せるように。ここから
        /// <summary>
        /// メイン更新Task本体
        /// </summary>
        Task UpdateTaskMain
        {
            get;
            set;
        }

        /// <summary>
        /// メイン更新Task更新用
        /// </summary>
        /// <param name="drives">更新後ドライブリスト</param>
        void AddUpdateTaskMain(List<List<string>> drives)
        {

            // Takes EditCntSemaphore, the same semaphore the edit list uses, so main and edit
            // queue access serialize against each other.
            if (EditCntSemaphore.WaitOne(-1))
            {
                try
                {
                    UpdateTaskListMain.Add(drives);
                    return;
                }
                catch
                {
                    throw;
                }
                finally
                {
                    EditCntSemaphore.Release();
                }
            }
            return;
        }

        /// <summary>
        /// メイン更新Task更新値取得
        /// </summary>
        List<List<string>> ResetUpdateTaskMain()
        {
            List<List<string>> result = null;
            if (EditCntSemaphore.WaitOne(-1))
            {
                try
                {
                    // Same latest-only rule as ResetUpdateTaskEdit: older drive snapshots are
                    // dropped.
                    result = UpdateTaskListMain.Count == 0 ? null : UpdateTaskListMain[UpdateTaskListMain.Count - 1];
                    UpdateTaskListMain.Clear();
                    return result;
                }
                catch
                {
                    throw;
                }
                finally
                {
                    EditCntSemaphore.Release();
                }
            }
            return result;
        }


        /// <summary>
        /// Always returns true. A null or empty drive only disables the control and queues nothing.
        /// Otherwise it enables the control, queues drive_all and, like editMediaInformationEvent,
        /// starts the main background task if MainSemaphore is free within 1 ms and no task is
        /// running.
        /// </summary>
        public bool UpdateControl(string drive, List<List<string>> drive_all)
        {
            if (drive == null || drive == string.Empty)
            {
                PSZFormatCtl.IsEnabled = false;
            }
            else
            {
                PSZFormatCtl.IsEnabled = true;
                //メインTaskに更新情報を追加
                AddUpdateTaskMain(drive_all);

                //Task間排他制御
                if (MainSemaphore.WaitOne(1))
                {
                    try
                    {
                        //Task稼動中でない場合
                        if (UpdateTaskMain == null)
                        {
                            //Task起動
                            UpdateTaskMain = Task.Factory.StartNew(() =>
                                                          {
                                                              SxSDebugLog.WriteLine("Format background task(update) start.");
                                                              //リストがある限り無限ループ
                                                              List<List<string>> parametors = null;
                                                              try
                                                              {
                                                              do
                                                              {
                                                                  SxSDebugLog.WriteLine("Update task (update) start.");
                                                                  parametors = ResetUpdateTaskMain();
                                                                  // The loop stops on an empty queue, and also on a
                                                                  // snapshot with no lists or a null first list, so
                                                                  // UpdateControlCore can rely on next[0] being
                                                                  // non-null.
                                                                  if (parametors == null || parametors.Count < 1 || parametors[0] == null)
                                                                  {
                                                                      break;
                                                                  }

                                                                  //メイン更新処理
                                                                  UpdateControlCore(parametors);

                                                                  SxSDebugLog.WriteLine("Update task (update) end.");
                                                              } while (parametors != null);
                                                              }
                                                              catch
                                                              {

                                                              }

                                                              // Lets the next UpdateControl call start a new main
                                                              // task.
                                                              UpdateTaskMain = null;
                                                              SxSDebugLog.WriteLine("Format background task(update) end.");
                                                          });
                        }
                        else
                        {
                            // The running task will read the snapshot just queued.
                            SxSDebugLog.WriteLine("Skip UpdateControl(null).");
                        }
                    }
                    catch
                    {
                        throw;
                    }
                    finally
                    {
                        MainSemaphore.Release();
                    }
                }
                else
                {
                    // MainSemaphore was busy for 1 ms; the snapshot is still queued above.
                    SxSDebugLog.WriteLine("Skip UpdateControl(wait).");
                }
            }
            return true;
        }

        /// <summary>
        /// Finds the device from the first drive of the first list, falling back to the first drive
        /// of the second list. It then builds a serial pair from that device and looks up the disk
        /// record with SearchEx. After reading that record, it applies the normalized drive lists
        /// to the control in the same way as editMediaInformationEventCore.
        /// </summary>
        void UpdateControlCore(List<List<string>> next)
        {
            DataManagementLib.SerialNumberStructEx IDeviceInfoSerialLib = new DataManagementLib.SerialNumberStructEx();
            // An empty first list passes string.Empty to GetDriveList; the result is null when no
            // device matches.
            DeviceInfoSerial? IDevice = driveList.GetDriveList(next.Count > 0 ? next[0].Count > 0 ? next[0][0] : string.Empty : string.Empty);
            if ( IDevice.HasValue == false )
            {
                IDevice = driveList.GetDriveList(next.Count > 1 ? next[1].Count > 0 ? next[1][0] : string.Empty : string.Empty);
                if ( IDevice.HasValue == false )
                {
                    SxSDebugLog.WriteLine("Format drive list create error(Get drive list)", "Format drive list create error(Get drive list)");
                    return;
                }
            }
            // The device's two serials form the key for SearchEx below.
            IDeviceInfoSerialLib.Serial_1 = IDevice.Value.serial_1;
            IDeviceInfoSerialLib.Serial_2 = IDevice.Value.serial_2;

            //リスト作成
            int _count = 0;
            List<List<string>> drives = new List<List<string>>();
            ushort Key;
            DiskInformation IDiskInformation;
            for (int i = 0; i < next.Count; ++i)
            {
                // Null or empty inner lists are skipped and _count only advances for added lists,
                // so indices stay compact. For example, next = [[], [@"\\.\F:"]] gives drives =
                // [["F"]].
                if (next[i] != null && next[i].Count > 0)
                {
                    drives.Add(new List<string>());
                    for (int j = 0; j < next[i].Count; ++j)
                    {
                        if (next[i][j].StartsWith(@"\\.\PHYSICALDRIVE") != true)
                        {
                            drives[_count].Add(next[i][j].Replace("\\", "").Replace(":", "").Replace(".", ""));
                        }
                        else
                        {
                            drives[_count].Add(next[i][j]);
                        }
                    }
                    ++_count;
                }
            }

            Key = 0;
            // The lookup uses the device serials rather than a media id, unlike the edit path.
            if (DataManagementLib.SearchEx(IDeviceInfoSerialLib, ref Key, true) != true)
            {
                SxSDebugLog.WriteLine("Format drive list create error(Serial unknown)", "Format drive list create error(Serial unknown)");
                return;
            }
            IDiskInformation = null;
            if ( DataManagementLib.Read( Key , ref IDiskInformation ) != true )
            {
                SxSDebugLog.WriteLine("Format drive list create error(Read error)", "Format drive list create error(Read error)");
                return;
            }
            // Here TopName comes from the stored record's name, not from the caller.
            PSZFormatCtl.TopName = IDiskInformation.Data.Name;
            try
            {
                //リストの反映
                //PSZ → T-Box
                if (MediaIdentify.IsPSZ(IDiskInformation.Info.vid_1, IDiskInformation.Info.pid_1))
                {
                    PSZFormatCtl.FormatType = PortableStorageFormatter.Common.FormatTypes.Type1;

                    // Any exception while applying, for example from an empty drives list, is
                    // swallowed by the catch below.
                    PSZFormatCtl.SetDeviceListDataSrc(drives[0], this);
                }
                //T-Box → PSZ
                else if (MediaIdentify.IsTBox(IDiskInformation.Info.vid_1, IDiskInformation.Info.pid_1))
                {
                    PSZFormatCtl.FormatType = PortableStorageFormatter.Common.FormatTypes.Type2;

                    PSZFormatCtl.SetupTBox(drives, this);
                }
            }
            catch
            {
            }
            // Every failure above returns quietly after a log line, leaving the control's previous
            // setup in place.
            return;
        }

        /// <summary>
        /// Load messages from file;
        /// </summary>
        private void setMessages()
        {
            // The title is fetched from Main's satellite messages by message id; the description
            // is deliberately blank.
            Messages.FormatTitle = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0002_0000");
            Messages.FormatDescription = "";
        }

        /// <summary>
        /// Set Function Data;
        /// </summary>
        private void setFunctionData()
        {
            // Replaces any earlier instance, so functionData always reflects the Messages values
            // at the time of the call.
            functionData = new FunctionData();
            functionData.title = Messages.FormatTitle;
            functionData.description = Messages.FormatDescription;
        }

        /// <summary>
        /// One queued edit request: the media id before the edit and the id after it.
        /// </summary>
        struct UpdateParametors
        {
            public string Before;
            public string After;

            public UpdateParametors(string before, string after)
            {
                Before = before;
                After = after;
            }
        }
    }


    /// <summary>
    /// Messages
    /// </summary>
    public static class Messages
    {
        /// <summary>
        /// Both stay empty until a Format instance runs setMessages, and every instance overwrites
        /// them.
        /// </summary>
        public static string FormatTitle = string.Empty;
        public static string FormatDescription = string.Empty;
    }

}
