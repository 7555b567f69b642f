/*
 * Holds pending media events in one locked queue and shows them one at a time, smallest message
 * key first. StoreMessage adds an event unless that same instance is already queued. GetMessage
 * sorts the queue by key and dequeues the head. HandleMediaEventMessage, under
 * DialogController.DialogShowLock, takes the next event, runs its optional re-check and shows its
 * dialog. It returns the event only when DialogController.Result is true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Sony.MemoryCardManagementUtility
{
    public static class EventMessgaQueue
    {
        /// <summary>
        /// メモリーカードイベントキュー
        /// </summary>
        private static Queue<BaseMediaEventArgs> messageQueue = new Queue<BaseMediaEventArgs>();

        /// <summary>
        /// イベントメッセージキー
        /// </summary>
        public enum EVENT_MSG
        {
            /// <summary>
            /// Smaller values leave the queue first, and aliases share a value; for example,
            /// LIFETIME_LIMIT and START_CHECK_REGIST_MEDIA_LIFE_0 both sort as 2, ahead of
            /// registration at 50.
            /// </summary>
            WARN_FIRST = 0,
            WARN_SECOND = 1,
            WARN_THIRD = 2,
            WARN_FORTH = 3,
            WARN_FIFTH = 4,
            NEW_REGIST = 50,
            INFORMATION = 60,
            /// <summary>
            /// Names the media mains queue: updates first, then lifetime warnings, then
            /// registration.
            /// </summary>
            BIOS_UPDATE_CONFIRM = WARN_FIRST,
            HANUMANN_UPDATE_CONFIRM = WARN_SECOND,
            LIFETIME_LIMIT = WARN_THIRD,
            START_CHECK_REGIST_MEDIA_LIFE_0 = WARN_THIRD,
            LIFETIME_WARNING = WARN_FORTH,
            START_CHECK_REGIST_MEDIA_LIFE_LOW = WARN_FORTH,
            REGISTNEW_MEDIA = NEW_REGIST,
            START_CHECK_REGIST_MEDIA = NEW_REGIST,

        }

        /// <summary>
        /// キューにメッセージを保管する
        /// </summary>
        /// <param name="e"></param>
        public static void StoreMessage(BaseMediaEventArgs e)
        {
            lock (messageQueue)
            {
                // BaseMediaEventArgs as shown does not override Equals, so only the same instance
                // counts as a duplicate; two events with equal contents are both queued.
                if (messageQueue.Contains(e) == false)
                {
                    messageQueue.Enqueue(e);
                }
            }
        }

        /// <summary>
        /// リストをソートする。
        /// </summary>
        private static void SortQueue()
        {
            // Callers must already hold the messageQueue lock, as GetMessage does, because this
            // method takes no lock itself.
            List<BaseMediaEventArgs> l = new List<BaseMediaEventArgs>(messageQueue);
            try
            {
                //キーワードが小さい順に並び替え
                l.Sort(delegate (BaseMediaEventArgs val1, BaseMediaEventArgs val2)
                {
                    // Keys lie between 0 and 60, so the difference cannot overflow; for example, 2
                    // minus 50 gives -48, putting the lifetime limit first. List.Sort is not
                    // stable, so equal keys may lose their arrival order.
                    return (int)val1.message.Key - (int)val2.message.Key;
                });
            }
            catch (Exception e)
            {
                // If sorting throws, the queue is still refilled below from the list in whatever
                // order it has.
                SxSDebugLog.WriteLine("[EventMessgaQueue:SortQueue] Fail to sort message.");
                SxSDebugLog.WriteLine(e.ToString());
            }

            // This refills the same object that callers lock on, so every caller keeps locking
            // one shared queue.
            messageQueue.Clear();
            foreach (BaseMediaEventArgs item in l)
            {
                messageQueue.Enqueue(item);
            }
        }

        /// <summary>
        /// メッセージ取得
        /// </summary>
        /// <returns></returns>
        public static BaseMediaEventArgs GetMessage()
        {
            lock (messageQueue)
            {
                //取得する前にソート
                SortQueue();

                //Dequeueでメッセージを取得
                if (messageQueue.Count != 0)
                {
                    // Returns null instead of throwing when the queue is empty.
                    return messageQueue.Dequeue();
                }
                else
                {
                    return null;
                }
            }
        }
        /// <summary>
        /// Gives only a snapshot, since another thread may change the count right after the lock is
        /// released.
        /// </summary>
        public static bool IsNotEmpty
        {
            get
            {
                lock (messageQueue)
                {
                    return (messageQueue.Count != 0);
                }
            }
            private set { } 
        }

        /// <summary>
        /// メディアイベントメッセージを処理する
        /// </summary> 
        public static BaseMediaEventArgs HandleMediaEventMessage()
        {
            // Only one thread at a time runs from dequeue to dialog close, because
            // DialogController.ShowDialog waits for the modal dialog.
            lock (DialogController.DialogShowLock)
            {
                //キューからメッセージを取得
                BaseMediaEventArgs be = GetMessage();


                if (be != null)
                {
                    //事前判定チェック
                    if (be.ReCheckEventHandler != null && be.ReCheckEventHandler(be.message.Value) == false)
                    {
                        //今後の判定に影響を与える場合こちらに飛ばす
                        return null;
                    }


                    // The event is already dequeued, so a false re-check above discards it for
                    // good. A dialog result other than true, including null, makes this return
                    // null.
                    DialogController.ShowDialog(be);
                    if(DialogController.Result != true)
                    {
                        be = null;
                    }
                    return be;
                }
                else
                {
                    return null;
                }
            }

        }
    }
}
