/*
 * A dialog that edits a 0–100 value read and written through PSZSettingManager's
 * RewritingLifeCaution accessors, using a slider and a digits-only percent text box kept in step.
 * The constructor fills the captions from satellite messages and loads the saved value into the
 * slider. Typing moves the slider; the slider rewrites the text only while the box lacks focus, or
 * when the box loses focus. OK saves the truncated slider value and raises
 * Main.RaiseChangedRegistryValueEvent before closing, while Cancel just closes.
 */
using Sony.MemoryCardManagementUtility.ProUI;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Sony.MemoryCardManagementUtility.PSZ.Main
{
    /// <summary>
    /// RewritingLifeCautionConfigWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class RewritingLifeCautionConfigWindow
    {
        #region Struct

        /// <summary>
        /// These fields are static, so all window instances share them; each constructor refills
        /// them before the captions are set.
        /// </summary>
        private static class MessageTable
        {
            public static string WindowTitle;
            public static string LabelTitle;
            public static string Usage;
            public static string OK;
            public static string Cancel;
        }

        #endregion Struct

        #region Initialize

        public RewritingLifeCautionConfigWindow()
        {
            // Must run first, because the caption and value steps that follow use the named
            // controls it creates.
            InitializeComponent();
            setMessageTable();
            setTextFromMessageTable();

            //設定値の読み込み
            slider.Value = this.loadOldValue();

            // 【Ver.4.0 追加】テキストボックスへのペーストを禁止する
            DataObject.AddPastingHandler(textBoxPercent, TextPercent_OnPaste);
        }

        /// <summary>
        /// テキストボックスからの貼り付け処理を禁止する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextPercent_OnPaste(object sender, DataObjectPastingEventArgs e)
        {
            // Pasting is cancelled outright because pasted text does not pass through the
            // PreviewTextInput digit filter.
            e.CancelCommand();
            e.Handled = true;
        }

        /// <summary>
        /// MessageTableにメッセージを設定する
        /// </summary>
        private void setMessageTable()
        {
            MessageTable.WindowTitle = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0016");
            MessageTable.LabelTitle = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0017");
            MessageTable.Usage = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0018");
            MessageTable.OK = Main.SatelliteMessage.GetMessage("NormalMsg_00_0000_0009");
            MessageTable.Cancel = Main.SatelliteMessage.GetMessage("NormalMsg_00_0000_000A");
        }

        /// <summary>
        /// MessageTableのメッセージを使って各要素の表示文字列を設定する
        /// </summary>
        private void setTextFromMessageTable()
        {
            // Reads the strings setMessageTable just stored, so the two calls must stay in this
            // order.
            this.Title = MessageTable.WindowTitle;

            this.labelNormalTitle.Content = MessageTable.LabelTitle;
            this.labelNoteUsage.Content = MessageTable.Usage;

            this.buttonOK.Content = MessageTable.OK;
            this.buttonCancel.Content = MessageTable.Cancel;
        }

        #endregion Initialize

        #region Load Save

        /// <summary>
        /// 設定ファイルから旧設定値を読み込む
        /// </summary>
        /// <returns>旧設定値</returns>
        private int loadOldValue()
        {
            // The stored value is returned as is, with no range check in this window.
            return PSZSettingManager.GetRewritingLifeCaution();
        }

        /// <summary>
        /// 設定ファイルに新設定値を書き込む
        /// </summary>
        /// <param name="value">新設定値</param>
        private void saveNewValue(int value)
        {
            PSZSettingManager.SetRewritingLifeCaution(value);
        }

        #endregion Load Save

        #region Event functions

        /// <summary>
        /// キャンセルボタンをクリックしたとき
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes without saving, so any slider change made in this dialog is discarded.
            this.Close();
        }

        /// <summary>
        /// OKボタンをクリックしたとき
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            // 新設定値を保存してメッセージを通知
            this.saveNewValue((int)slider.Value);
            // Raised after the value is saved, so listeners that read the setting see the new
            // value.
            Main.RaiseChangedRegistryValueEvent();

            this.Close();
        }

        /// <summary>
        /// テキストボックスの値が変わったとき
        /// </summary>
        private void textBoxPercent_TextChanged(object sender, TextChangedEventArgs e)
        {
            // A parse failure, such as empty text or a number too large for int, is caught and
            // leaves the slider unchanged. Results are clamped to 0–100. Typing 150 sets the
            // slider to 100 while the box still shows 150; on LostFocus, slider_ValueChanged
            // rewrites the box to 100.
            try
            {
                //現在のテキストボックスの値を取得
                int currentvalue = int.Parse(this.textBoxPercent.Text);

                if (currentvalue < 0)
                {
                    currentvalue = 0;
                }

                if (currentvalue > 100)
                {
                    currentvalue = 100;
                }

                // スライダーと値が違ったら
                if ((int)this.slider.Value != currentvalue)
                {
                    // スライダーの値を変更する
                    this.slider.Value = currentvalue;
                }
            }
            catch (Exception)
            {
                //存在するはずのテキストボックスの値が取れない or フォーマットできないときは何もしない
            }
        }

        /// <summary>
        /// スライダーの値が変わったとき
        /// </summary>
        private void slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            //テキストボックスにフォーカスなければ
            if (this.textBoxPercent.IsFocused == false)
            {
                //テキストボックスのテキストを変更
                this.textBoxPercent.Text = ((int)this.slider.Value).ToString();
            }
        }

        /// <summary>
        /// テキストボックスがプレビューテキスト入力イベントを発生する
        /// </summary>
        private void textBoxPercent_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Any non-digit rejects the whole input chunk, including a minus sign or a full-width
            // digit. A negative value therefore cannot be typed.
            try
            {
                // 半角の数字のみ許可する
                if (e.Text.Any(c => c < '0' || c > '9'))
                {
                    // Every character is tested. Marking the event handled drops that input
                    // before the box sees it.
                    e.Handled = true;
                }

                base.OnPreviewTextInput(e);
            }
            catch (Exception)
            {
                //とくに何もしない
            }
        }

        /// <summary>
        /// テキストボックスがフォーカスを失った時
        /// </summary>
        private void textBoxPercent_LostFocus(object sender, RoutedEventArgs e)
        {
            //メソッドを引数省略で呼び出し
            this.slider_ValueChanged(null, null);
        }

        #endregion Event functions
    }
}
