/*
 * Gives the main window a null-guarded view of one loaded IMainFrame component: its added menu
 * items, tab items, drive-check object, equipment state, title, visibility flag and load event.
 * Every getter forwards to the wrapped instance when one is held. Otherwise it returns an empty
 * list, null, an empty string or false, and Clear and the IsVisible setter do nothing. Only the
 * constructor sets the instance.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using Sony.MemoryCardManagementUtility;
using Sony.MemoryCardManagementUtility.ProUI;

namespace Sony.MemoryCardManagementUtility
{
    /// <summary>
    /// 外部アセンブリComponentDual部品のラッパー
    /// </summary>
    public class MediaMainWrapper
    {
        /// <summary>
        /// ラップしているMediaMainの名前を取得・設定する
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// ラップしている部品原本IMainFrameインスタンスを取得・設定する
        /// </summary>
        private IMainFrame Instance { get; set; }

        /// <summary>
        /// ラップしている部品原本IComponentDualインスタンスから
        /// 追加メニューリストを取得する
        /// </summary>
        public List<KeyValuePair<int, MenuItem>> MenuItemList
        {
            get
            {
                if (this.Instance != null)
                    return this.Instance.mediaMainMenuList;

                return new List<KeyValuePair<int, MenuItem>>();
            }
            private set
            {
            }
        }

        /// <summary>
        /// ラップしている部品原本IComponentDualインスタンスからタブ情報リストを取得する
        /// </summary>
        public List<TabItemHeight30NoBackgroundVariableWith> TabItemList
        {
            get
            {
                // GetTabItemList is called again on every read of this property; this wrapper
                // keeps no result.
                if (this.Instance != null)
                    return this.Instance.GetTabItemList();

                return new List<TabItemHeight30NoBackgroundVariableWith>();
            }
            private set
            {
            }
        }

        /// <summary>
        /// ラップした部品の管理しているのドライブチェッククラスを初期化、アップデートする
        /// </summary>
        public AbstractDriveCheck DriveCheckInstance
        {
            get
            {
                // Reaches the drive check through EquipmentState, the same object the
                // EquipmentState property below returns.
                if (this.Instance != null)
                    return this.Instance.EquipmentState.DriveCheckInstance;

                return null;
            }
            private set
            {
            }
        }

        /// <summary>
        /// ラップしたメイン機能構成データコレクションクラスから、機能ごとの機能詳細・ドライブ・状態を保持しているクラスを取得する
        /// </summary>
        public AppFunctionEquipmentState EquipmentState
        {
            get
            {
                if (this.Instance != null)
                    return this.Instance.EquipmentState;

                return null;
            }
            private set
            {
            }
        }

        /// <summary>
        /// ラップしている部品原本IComponentDualインスタンスから
        /// MainFuctionファンクションのタイトルを取得する
        /// </summary>
        public string FuctionTitle
        {
            get
            {
                if (this.Instance != null)
                    return this.Instance.FunctionTitle;

                return string.Empty;
            }
            private set
            {
            }
        }

        /// <summary>
        /// 表示フラグ
        /// </summary>
        public bool IsVisible
        {
            get
            {
                bool isVisible = false;

                if (this.Instance != null)
                    isVisible = this.Instance.IsVisible;

                return isVisible;
            }
            set
            {
                // Without a wrapped component the assigned value is dropped, so a later read still
                // returns false.
                if (this.Instance != null)
                {
                    this.Instance.IsVisible = value;
                }
            }
        }

        /// <summary>
        ///  ロードイベントを取得する
        /// </summary>
        public LoadEventFunction LoadEvent
        {
            get
            {
                // The result is null when nothing is wrapped, so callers must check it before
                // invoking the event.
                if (this.Instance != null)
                    return this.Instance.loadEvent;

                return null;
            }
            private set
            {
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary> 
        /// <param name="MediaMain">部品原本</param>
        public MediaMainWrapper(IMainFrame MediaMain)
        {
            // Name is copied once. Later changes to the component's Name don't reach the wrapper,
            // and setting the wrapper's Name doesn't change the component. A null argument throws
            // here, before Instance is set.
            this.Name = MediaMain.Name;
            this.Instance = MediaMain;
        }

        /// <summary>
        /// MediaMain内の全項目をリセットする
        /// </summary>
        public void Clear()
        {
            if (this.Instance != null)
            {
                // The component does the reset itself; the wrapper's own Name stays as it was.
                this.Instance.Clear();
            }
        }
    }
}
