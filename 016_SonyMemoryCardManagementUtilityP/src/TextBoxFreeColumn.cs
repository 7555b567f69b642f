/*
 * Single-line free-column box limited to 32 characters; the first focus clears any preset text and
 * sets IsInput to show that the user has started typing.
 */
using Sony.MemoryCardManagementUtility.ProUI;
using Sony.MemoryCardManagementUtility.PSZ.Main;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Threading;

namespace Sony.MemoryCardManagementUtility.PSZ.Main
{
  public class TextBoxFreeColumn : NormalTextBox
  {
    #region property

    const int MAX_LENGTH = 32;

    /// <summary>
    /// Reading this clears the text while IsInput is false, so an untouched box counts as valid and
    /// empty. Text set from code can still exceed MaxLength, hence the length check.
    /// </summary>
    public bool IsValid
    {
      get
      {
        if (this.Text == null)
        {
          return false;
        }
        // 入力無し状態で文字列長を検査する場合、入力プロンプト文字列が対象になるため
        if (IsInput == false)
        {
          this.Text = string.Empty;
        }
        if (this.Text.Length > MAX_LENGTH)
        {
          return false;
        }
        return true;
      }
      private set { ;}
    }

    public bool IsInput { get; set; }

    #endregion

    #region constructor

    public TextBoxFreeColumn()
      : base()
    {
      this.IsInput = false;
      this.MaxLength = MAX_LENGTH;

      this.GotFocus += _GotFocus;
    }

    #endregion

    #region event

    void _GotFocus(object sender, RoutedEventArgs e)
    {
      if (IsInput == false)
      {
        this.Text = string.Empty;
        this.IsInput = true;
      }
    }
    #endregion
  }


}
