/*
 * Carries one queued media event: a message key with its dialog text, the dialog window to show
 * for it, and an optional check run just before showing.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Sony.MemoryCardManagementUtility
{
    /// <summary>
    /// メディアイベントのキュー登録用のデータ
    /// </summary>
    public class BaseMediaEventArgs : EventArgs
    {

        #region プロパティ

        /// <summary>
        /// ダイアログ用メッセージ
        /// </summary>
        public KeyValuePair<EventMessgaQueue.EVENT_MSG, string> message { get; set; }

        public Window ShowDialog { get; set; }

        public EventCheckDelegate ReCheckEventHandler { get; set; }
        #endregion プロパティ

    }
}
