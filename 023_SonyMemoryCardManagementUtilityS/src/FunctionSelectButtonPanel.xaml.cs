/*
 * Shows one toggle button per function. Clicking a button swaps that function's control into a
 * grid the caller supplies. AddButton numbers the buttons from 0 in the order they are added. A
 * click stores that number through SxSSettingManager, unchecks the other buttons and replaces the
 * grid content. ShowFunctionView selects a function from code by replaying the button's click.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Sony.MemoryCardManagementUtility.ProUI;

namespace Sony.MemoryCardManagementUtility.SxS.Main
{
    public partial class FunctionSelectButtonPanel : UserControl
    {
        /// <summary>
        /// The next index to give out, so it also equals the number of buttons added.
        /// </summary>
        private int lastestIndex = 0;
        private int currentSelectedIndex = -1;



        #region プロパティ

        /// <summary>
        /// ボタンの数取得
        /// </summary>
        public int ButtonCount
        {
            get { return lastestIndex; }
            // The setter does nothing; ButtonCount changes only through AddButton.
            private set { }
        }
        #endregion


        #region メソッド
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FunctionSelectButtonPanel()
        {
            InitializeComponent();
        }


        /// <summary>
        /// ボタンを追加する
        /// </summary>
        /// <param name="container">MainPanelのレイアウト情報を持つGridのReferrence</param>
        /// <param name="func">機能選択エリアの表示する内容</param>
        public void AddButton(Grid container,  IFunctions func)
        {
            FunctionButton newButton = new FunctionButton();
            newButton.Index = lastestIndex;
            newButton.Content = func.functionData.title;
            // The handler captures newButton and func, so each button always shows the function it
            // was created with.
            newButton.Click += (c, e) =>
            {
                // currentSelectedIndex is set only by the first click. Later clicks of that same
                // button force it checked.
                if (currentSelectedIndex == -1)
                {
                    currentSelectedIndex = newButton.Index;
                }
                else if (currentSelectedIndex == newButton.Index)
                {
                    newButton.IsChecked = true;
                }
                // ラジオボタンが選択されたら設定保持
                SxSSettingManager.SetLastSelectedFunctionIndex(newButton.Index);
                
                this.ChangeButtonChecked(newButton.Index);

                // The container's rows and children are cleared first, so the grid holds only the
                // chosen function, at row 0 and column 0. func must be a UserControl, or the cast
                // throws InvalidCastException.
                container.RowDefinitions.Clear();
                container.Children.Clear();
                Grid.SetRow((UserControl)(object)func, 0);
                Grid.SetColumn((UserControl)(object)func, 0);
                container.Children.Add((UserControl)(object)func);
            };
            lastestIndex++;
            this.LayoutRoot.Children.Add(newButton);
        }

        /// <summary>
        /// レシーバーから受信したイベントに対し、内部処理としてラジオフォームを動作させる
        /// </summary>
        /// <param name="selectedButtonIndex"></param>
        private void ChangeButtonChecked(int selectedButtonIndex)
        {
            // This also returns when the panel has no buttons.
            if (this.LayoutRoot.Children.Count <= 1)
            {
                // ファンクション1つの場合、外部判断にて状態を変更する為、内部処理では行わない
                return;
            }
            foreach (var child in this.LayoutRoot.Children)
            {
                var funcBtn = child as FunctionButton;
                if (funcBtn != null)
                {
                    if (funcBtn.Index != selectedButtonIndex)
                    {
                        // Off the UI thread, the uncheck is sent through the Dispatcher, and the
                        // call waits until it has run.
                        if (this.CheckAccess())
                        {
                            funcBtn.IsChecked = false;
                        }
                        else
                        {
                            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                new Action(() =>
                                {
                                    funcBtn.IsChecked = false;
                                }));
                        }
                        
                    }
                }
            }
        }

        /// <summary>
        /// 指定されたファンクションの表示をさせる
        /// </summary>
        /// <param name="index">表示するファンクションのインデックス</param>
        public void ShowFunctionView(int index)
        {
            foreach (var child in this.LayoutRoot.Children)
            {
                var funcBtn = child as FunctionButton;
                if (funcBtn != null)
                {
                    if (funcBtn.Index == index)
                    {
                        // Nothing happens when no button has this index, or when that button is
                        // already checked.
                        funcBtn.DoClickEvent();

                    }
                }
            }
        }

        #endregion






        #region クラス

        /// <summary>
        /// ラジオボタンメンバ
        /// </summary>
        private class FunctionButton : ButtonToggleOriginalH26W128
        {
            public int Index { get; set; }

            public FunctionButton()
            {
            }

            public void DoClickEvent()
            {
                this.OnClick();
            }

            protected override void OnClick()
            {
                // A checked button skips base.OnClick, so clicking the function already shown goes
                // no further and does not toggle it off.
                if (this.IsChecked == true)
                {
                    return;
                }
                base.OnClick();
            }
        }
        #endregion

    }
}
