/*
 * Lets the user pick the caution percentage from 0 to 100, using a slider and a text box that stay
 * in sync, and saves it when OK is pressed. The constructor loads the label texts and the stored
 * value, and blocks pasting. Typed input is limited to digits and clamped into the slider. Slider
 * changes are written back into the text box only while the box is not focused, or when it loses
 * focus. OK stores the truncated slider value, raises the registry-changed event and closes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Sony.MemoryCardManagementUtility.SxS.Main
{
    /// <summary>
    /// RewritingLifeCautionConfigWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class RewritingLifeCautionConfigWindow : Window
    {

        #region set satellite message

        /// <summary>
        /// Static, so all windows share one table; each new window overwrites it before reading it
        /// back.
        /// </summary>
        private static class MessageTable
        {
            public static string WindowTitle;
            public static string LabelTitle;
            public static string Usage;
            public static string OK;
            public static string Cancel;
        }
        #endregion

        #region constructor

        public RewritingLifeCautionConfigWindow()
        {
            // 初期化
            this.InitializeComponent();

            // Must run before setTextFromMessageTable, which only copies these stored strings into
            // the controls.
            this.setMessageTable();
            this.setTextFromMessageTable();

            // Setting the slider fires slider_ValueChanged, which fills the text box with the
            // loaded value.
            this.slider.Value = this.loadOldValue();
            DataObject.AddPastingHandler(this.textBoxPercent, this.TextPercent_OnPaste);
        }

        /// <summary>
        /// Cancels every paste into the percent box, so text can arrive only through typed input,
        /// which the preview filter reduces to digits.
        /// </summary>
        private void TextPercent_OnPaste(object sender, DataObjectPastingEventArgs e)
        {
            e.CancelCommand();
            e.Handled = true;
        }

        /// <summary>
        /// 文言を管理するテーブルに文言をセットする
        /// </summary>
        private void setMessageTable()
        {
            RewritingLifeCautionConfigWindow.MessageTable.WindowTitle = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0016");
            RewritingLifeCautionConfigWindow.MessageTable.LabelTitle = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0017");
            RewritingLifeCautionConfigWindow.MessageTable.Usage = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0018");
            RewritingLifeCautionConfigWindow.MessageTable.OK = Main.SatelliteMessage.GetMessage("NormalMsg_00_0000_0009");
            RewritingLifeCautionConfigWindow.MessageTable.Cancel = Main.SatelliteMessage.GetMessage("NormalMsg_00_0000_000A");
        }

        /// <summary>
        /// ラベル等に、文言テーブルの値をセットする
        /// </summary>
        private void setTextFromMessageTable()
        {
            this.Title = RewritingLifeCautionConfigWindow.MessageTable.WindowTitle;
            this.labelNormalTitle.Content = RewritingLifeCautionConfigWindow.MessageTable.LabelTitle;
            this.labelNoteUsage.Content = RewritingLifeCautionConfigWindow.MessageTable.Usage;
            this.buttonOK.Content = RewritingLifeCautionConfigWindow.MessageTable.OK;
            this.buttonCancel.Content = RewritingLifeCautionConfigWindow.MessageTable.Cancel;
        }
        #endregion

        #region get/save setting
        private int loadOldValue()
        {
            int result = SxSSettingManager.GetRewritingLifeCaution();

            return result;
        }

        private void saveNewValue(int value)
        {
            SxSSettingManager.SetRewritingLifeCaution(value);
        }
        #endregion

        #region click event

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            // The cast drops any fraction, so a slider at 42.7 saves 42.
            this.saveNewValue((int)this.slider.Value);
            // Raised after saving, so listeners see the new value when they handle it.
            Main.RaiseChangedRegistryValueEvent();
            this.Close();
        }
        #endregion

        #region for sync text and slider

        /// <summary>
        /// Parses the text and clamps it into 0..100 before moving the slider. For example, "150"
        /// moves the slider to 100, while the text still reads "150" until focus leaves the box.
        /// Empty or unparsable text makes int.Parse throw, and the catch leaves the slider
        /// unchanged.
        /// </summary>
        private void textBoxPercent_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            try
            {
                int value = int.Parse(this.textBoxPercent.Text);

                if (value < 0) value = 0;
                if (value > 100) value = 100;

                // Comparing as integers avoids writing back a value the slider already shows.
                if ((int)this.slider.Value != value)
                {
                    this.slider.Value = value;
                }

            }
            catch (Exception)
            {
            }
        }

        private void slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Skipping the update while the box has focus keeps the slider from rewriting text the
            // user is still typing.
            if (!this.textBoxPercent.IsFocused)
            {
                this.textBoxPercent.Text = ((int)this.slider.Value).ToString();
            }
        }
        #endregion

        #region for preview text input (IME)

        private void textBoxPercent_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            try
            {
                // Every character of the composition must be an ASCII digit. Anything rejected here
                // never reaches the text box.
                if (e.Text.Any(c => c < '0' || c > '9'))
                {
                    // Marking the event handled keeps the rejected characters out of the text box.
                    e.Handled = true;
                }
                base.OnPreviewTextInput(e);
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region for PopStretch
        private void textBoxPercent_LostFocus(object sender, RoutedEventArgs e)
        {
            // The handler ignores its arguments, so passing nulls is enough to copy the slider
            // value into the now unfocused box, for example turning "150" into "100".
            this.slider_ValueChanged(null, null);
        }
        #endregion
    }
}
