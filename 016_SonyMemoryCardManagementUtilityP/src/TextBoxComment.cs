/*
 * Multi-line comment box, 392 by 75, that holds up to 256 characters. It starts with IsInput
 * false, clears its text on first focus, and IsValid checks the length of what the user typed.
 */
using Sony.MemoryCardManagementUtility.ProUI;
using Sony.MemoryCardManagementUtility.PSZ.Main;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Threading;

namespace Sony.MemoryCardManagementUtility.PSZ.Main
{
  public class TextBoxComment : NormalTextBox
  {
    #region property

    const int MAX_LENGTH = 256;

    /// <summary>
    /// Reading this clears the text while IsInput is still false, so a check before the first focus
    /// empties the box and returns true. The length is checked again because MaxLength limits
    /// typing, not text set from code.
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

    public TextBoxComment()
      : base()
    {
      this.IsInput = false;

      this.Height = 75;
      this.Width = 392;
      this.MaxLength = MAX_LENGTH;
      this.TextWrapping = TextWrapping.Wrap;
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
