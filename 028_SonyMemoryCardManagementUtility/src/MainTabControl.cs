/*
 * Tab control that lets outside code veto a tab switch. It hooks the item collection's
 * CurrentChanging event and passes a fresh cancelable argument to every OnTabSelectingChange
 * subscriber. If Cancel is true after they have all run, it cancels the change and reselects the
 * current tab.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace Sony.MemoryCardManagementUtility
{
    /// <summary>
    /// マルチキャスト機能付きTabControl.
    /// TabControlの生成者にとってC++のトラハンドラ登録のような機能.
    /// </summary>
    public class MainTabControl : TabControl
    {
        #region コンストラクタ
        /// <summary>
        /// Makes WPF look up the default style keyed by MainTabControl instead of the one for
        /// TabControl.
        /// </summary>
        static MainTabControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(MainTabControl), new FrameworkPropertyMetadata(typeof(MainTabControl)));
        }
        #endregion

        #region on(WPF-onInitialized)
        /// <summary>
        /// クラスのインスタンスを作成時に最初に呼ばれます.
        /// イベントの登録を行います.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // CurrentChanging is raised before the current item moves, while the change can still
            // be cancelled.
            this.Items.CurrentChanging += ValidateTabSelect;
        }
        #endregion

        #region タブ切り替え時のイベントハンドラ
        /// <summary>
        /// タブ切り替え時に呼ばれるイベントハンドラです.
        /// </summary>
        /// <remarks>
        /// イベントは、TabItemがクリックされて切り替わる前に他者へTabItemの切り替わり確認を行います.
        /// 他者は一通り確認を行って、TabItemに切り替え可/不可を伝え、TabItemの切り替えを制御します.
        /// TabItem以外にはbindingされないように切り離した疎結合にするために、
        /// リフレクションを使わずイベントの通知から、切り替えの制御まで行います.
        /// </remarks>
        private event CurrentChangingEventHandler _OnTabSelectingChange;
        /// <summary>
        /// タブ切り替え時に呼ばれるイベントハンドラです.
        /// </summary>
        public event CurrentChangingEventHandler OnTabSelectingChange
        {
            // The public event only forwards to the private delegate, which ValidateTabSelect can
            // then invoke.
            add { _OnTabSelectingChange += value; }
            remove { _OnTabSelectingChange -= value; }
        }
        /// <summary>
        /// 切り替え前を通知して、イベントハンドラで制御するメソッドです.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ValidateTabSelect(Object sender, CurrentChangingEventArgs e)
        {
            if (_OnTabSelectingChange != null)
            {
                // Every subscriber shares this one object, so a later handler can overwrite the
                // Cancel value an earlier one set.
                CurrentChangingEventArgs args = new CurrentChangingEventArgs();
                using (new NotifyIconLockObject())
                {
                    _OnTabSelectingChange(this, args);
                }

                if (args.Cancel)
                {
                    // 現在選択されているタブを取得
                    Object selectedTab = ((ICollectionView)sender).CurrentItem;

                    // 現在選択されているタブを選択状態に戻す
                    e.Cancel = true;
                    // Besides cancelling e, SelectedItem is set back to the item that was current
                    // before the switch.
                    this.SelectedItem = selectedTab;
                }
            }
        }
        #endregion
    }
}
