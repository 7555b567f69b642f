/*
 * Header text box for a free column, which switches a set of related controls on or off depending
 * on whether the user has typed a name. The box starts with IsInput false, and its first focus
 * clears the shown text and sets IsInput. After that, TextChanged and LostFocus call
 * ChanegRelevantControlEnable, which enables every control in VisibleControlList for non-empty
 * text and disables them for empty text. IsValid reads the same state and blanks the text as a
 * side effect when nothing was entered.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Sony.MemoryCardManagementUtility.ProUI;

namespace Sony.MemoryCardManagementUtility.PSZ.Library
{
    /// <summary>
    /// フリーカラムのヘッダに入力欄設置用テキストボックスクラス
    /// </summary>
    public class FreeColumnHeaderTextBox: NormalTextBox
    {
        /// <summary>HIA0910020:新規追加 フリーカラムの入力が正常であるか</summary>
        public bool IsValid
        {
            // Null text only occurs while the control is initializing, so it counts as invalid.
            // When IsInput is false the getter clears Text, so a box that was never focused
            // reports valid with an empty name.
            get
            {
                //NULLはコントロールの初期化時のみ発生
                if (this.Text == null)
                {
                    return false;
                }

                //テキストボックスがアクティブになっていない場合は、ブランクとする
                if (IsInput == false)
                {
                    Text = string.Empty;
                }

                // MaxLength caps typing at 16 characters, so this check only catches longer text
                // assigned from code. For example, 17 characters gives false.
                if (Text.Length > 16)
                {
                    return false;
                }

                return true;
            }

            // The setter is private and ignores the value, so validity is always recomputed in the
            // getter.
            private set
            {
                ;//何もしない
            }
        }

        /// <summary>
        /// 値が入力されたかを示す
        /// true:値が入力された場合
        /// false:値が入力されていない場合
        /// </summary>
        public bool IsInput { get; set; }

        /// <summary>
        /// このコントロールと関連するコントロールリスト
        /// 
        /// データ内に入力された場合（IsInput=true）は、Control.IsEnabledをEnabledに設定
        /// データ内に入力されていない場合（IsInput=false）は、Control.IsEnabledをDisabledに設定
        /// </summary>
        public List<Control> VisibleControlList = new List<Control>();

        /// <summary>コンストラクタ</summary>
        public FreeColumnHeaderTextBox()
        {
            IsInput = false;
            // This matches the 16-character limit that IsValid checks.
            MaxLength = 16;

            this.GotFocus += new RoutedEventHandler(_GotFocus);
            this.LostFocus += new RoutedEventHandler(_LostFocus);
            this.TextChanged += new System.Windows.Controls.TextChangedEventHandler(_TextChanged);
        }

        /// <summary>
        /// フリーカラムに入力された値の有無に応じて関連するコントロールを使用可能状態にする
        /// </summary>
        /// <param name="enabled">true：入力、fallse：未入力</param>
        public void ChanegRelevantControlEnable(bool enabled)
        {
            foreach(Control ctrl in VisibleControlList)
            {
                // Controls already in the wanted state are skipped. A control owned by another
                // thread is updated through its own Dispatcher with a synchronous Invoke.
                if (ctrl.IsEnabled != enabled)
                {
                    if (ctrl.CheckAccess())
                    {
                        ctrl.IsEnabled = enabled;
                    }
                    else
                    {
                        //ユーザーから見えるコントロールのみここへ来るので考慮しない
                        ctrl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() => { ctrl.IsEnabled = enabled; }));
                    }
                }
            }
        }

        /// <summary>
        /// テキストボックスが選択された時に、テキストボックス内に表示されているテキストを消し、入力状態にする
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _GotFocus(System.Object sender, RoutedEventArgs e)
        {
            // Only the first focus clears the text. Text is cleared before IsInput becomes true,
            // so the TextChanged this raises still sees IsInput false with empty text and disables
            // the related controls.
            if (!IsInput == true)
            {
                Text = string.Empty;
                IsInput = true;
            }
        }

        /// <summary>
        /// テキストボックスからフォーカスが失われた時の処理
        /// 
        /// 値が入力された時：
        ///   ヘッダ行に表示されているアイコンを通常状態にする
        /// 値が入力されていない時：
        ///   ヘッダ行に表示されているアイコンを淡色表示にする
        ///   テキストボックス内に与えられたテキストを表示する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _LostFocus(System.Object sender, RoutedEventArgs e)
        {
            //未入力、もしくは入力文字数がゼロの場合は、EnableをFalseにして淡色表示にする
            if (IsInput == false || Text == string.Empty)
            {
                // _TextChanged detaches itself after its first non-empty text, so attaching it
                // here lets the next typed character enable the controls again.
                ChanegRelevantControlEnable(false);

                //文字が入力された時の処理
                this.TextChanged += new System.Windows.Controls.TextChangedEventHandler(_TextChanged);
            }
            else
            {
                ChanegRelevantControlEnable(true);
            }
        }

        /// <summary>
        /// 入力文字が変更された時に呼ばれる。入力文字数がゼロ文字以外の場合にコントロールを可視状態にする
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _TextChanged(System.Object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            //入力済み、かつ入力文字数がゼロ以外の場合、EnableをTrueにする。
            if (IsInput == true && Text != string.Empty)
            {
                // After this the handler is detached until LostFocus attaches it again. Clearing
                // the text while the box keeps focus therefore leaves the controls enabled until
                // focus is lost.
                ChanegRelevantControlEnable(true);

                //一回処理されたら、文字入力時のイベントは消す。
                this.TextChanged -= new System.Windows.Controls.TextChangedEventHandler(_TextChanged);
            }
            //入力文字数がゼロの場合、EnableをFalseにする。。
            else if (Text == string.Empty)
            {
                // Empty text disables the controls even when IsInput is false, which is the case
                // when _GotFocus clears the text.
                ChanegRelevantControlEnable(false);
            }
        }
    }
}
