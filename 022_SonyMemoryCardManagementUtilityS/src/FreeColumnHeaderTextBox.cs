/*
 * A WPF text box for a free column header that throws away the text it held before its first focus
 * and then treats its content as user input. It enables or disables the controls in
 * VisibleControlList according to whether text has been entered. The focus and text-change
 * handlers share the IsInput flag. GotFocus clears the box once and sets the flag, and LostFocus
 * and TextChanged switch the related controls on or off. TextChanged unsubscribes itself after the
 * first non-empty input, and LostFocus subscribes it again whenever the box is left empty.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Threading;
using Sony.MemoryCardManagementUtility.ProUI;

namespace Sony.MemoryCardManagementUtility.SxS.Library
{
    public class FreeColumnHeaderTextBox : NormalTextBox
    {
        /// <summary>
        /// ユーザーが16文字以下の値を入力済みがあるかを取得します。
        /// </summary>
        public Boolean IsValid
        {
            get
            {
                if( this.Text == null )  
                    return false;
                
                // Reading IsValid has a side effect: if the user never typed in the box, Text is
                // cleared, so the text shown before first focus counts as an empty header and
                // passes the length check below.
                if( this.IsInput == false )
                    this.Text = string.Empty;

                // The limit is the same as the MaxLength set in the constructor, but MaxLength
                // only limits typing, so a 17-character value set from code returns false here.
                if( this.Text.Length > 16 )
                    return false;

                return true;
            }
            private set { }
        }

        /// <summary>
        /// ユーザーが値を入力したかどうかを取得もしくは設定します。
        /// </summary>
        public Boolean IsInput { get; set; }

        /// <summary>
        /// この項目に関係する UI コンポーネントを保存します。
        /// </summary>
        public List<Control> VisibleControlList = new List<Control>();

        public FreeColumnHeaderTextBox()
        {
            this.IsInput = false;
            this.MaxLength = 16;

            this.GotFocus += new RoutedEventHandler( _GotFocus );
            this.LostFocus += new RoutedEventHandler( _LostFocus );
            // This is the first subscription; _TextChanged removes itself after the first
            // non-empty input, and _LostFocus adds it back when the box is left empty.
            this.TextChanged += new TextChangedEventHandler( _TextChanged );
        }

        /// <summary>
        /// この項目に関係しているコントロールの状態を変更します。
        /// </summary>
        /// <param name="enabled"></param>
        public void ChanegRelevantControlEnable( Boolean enabled )
        {
            // Only controls whose state differs are touched, and a control owned by another thread
            // is set synchronously through its dispatcher, so every control has been updated when
            // the loop ends.
            foreach( Control ctrl in this.VisibleControlList )
            {
                if( ctrl.IsEnabled != enabled )
                {
                    if( ctrl.CheckAccess() )
                    {
                        ctrl.IsEnabled = enabled;
                    }
                    else
                    {
                        ctrl.Dispatcher.Invoke( DispatcherPriority.Normal,
                                               new Action( delegate()
                                               {
                                                   ctrl.IsEnabled = enabled;
                                               } ) );
                    }
                }
            }
        }

        private void _GotFocus( object sender, RoutedEventArgs e )
        {
            // Only the first focus discards the existing text; after IsInput is set, later focus
            // changes keep what the user typed.
            if( this.IsInput == false )
            {
                this.Text = string.Empty;
                this.IsInput = true;
            }
        }

        private void _LostFocus( object sender, RoutedEventArgs e )
        {
            if( ( this.IsInput == false ) ||
                ( this.Text == string.Empty ) )
            {
                // テキストが未入力の場合、関連しているコントロールを無効にします。
                this.ChanegRelevantControlEnable( false );

                // ユーザーを変更を監視するイベントハンドラを追加します。
                this.TextChanged += new TextChangedEventHandler( _TextChanged );
            }
            else
            {
                // テキストが入力済みの場合、関連しているコントロールを有効にします。
                this.ChanegRelevantControlEnable( true );
            }
        }

        private void _TextChanged( object sender, TextChangedEventArgs e )
        {
            if( this.IsInput && 
                ( this.Text != string.Empty ) )
            {
                // テキストが入力済みの場合、関連しているコントロールを有効にします。
                this.ChanegRelevantControlEnable( true );

                // ユーザーの変更監視を終了します。
                this.TextChanged -= new TextChangedEventHandler( _TextChanged );
            }
            else if( this.Text == string.Empty )
            {
                // If the text is deleted back to empty while the handler is still subscribed, the
                // related controls are disabled again.
                this.ChanegRelevantControlEnable( false );
            }
        }
    }
}
