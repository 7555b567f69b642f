/*
 * A panel that lists functions: each control passed to Add that implements IFunctions contributes
 * a bold title and a grey description to one shared FlowDocument shown in
 * FunctionDescriptionRTextBox, plus a button in SelectButtonPanel laid out in functionLayoutGrid.
 * The check box label is filled in only when the Loaded handler runs, by looking up message text
 * and then assigning it. ShowFunctionView passes the index straight to SelectButtonPanel and uses
 * 0 when no index is given.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Sony.MemoryCardManagementUtility;

namespace Sony.MemoryCardManagementUtility.SxS.Main
{
    public partial class WithStartPagePanel : UserControl
    {
        #region Variable
        /// <summary>
        /// Filled by GetSatteliteMessage and read by SetControlText, so the lookup must run first
        /// or the check box gets null content.
        /// </summary>
        private String CHKBOX_TITLE_START_PAGE;     // 起動画面としてチェックボタン制御
        /// <summary>
        /// Created before InitializeComponent and never replaced, so every Add appends to the same
        /// document instead of starting a new one.
        /// </summary>
        private FlowDocument document;
        #endregion Variable


        /// <summary>
        /// 画面ラベルを取得する。
        /// </summary>
        private void GetSatteliteMessage()
        {
            CHKBOX_TITLE_START_PAGE = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0005");
        }

        /// <summary>
        /// 画面ラベルの文言を設定する。
        /// </summary>
        private void SetControlText()
        {
            this.ShowStartPageCheckBox.Content = this.CHKBOX_TITLE_START_PAGE;
        }

        public WithStartPagePanel()
        {
            this.document= new FlowDocument();
            InitializeComponent();
            try
            {
                // 起動画面として表示するのチェックボックス。
                // デフォルトにチェックを入れさせてはいけない。
                this.ShowStartPageCheckBox.IsChecked = false;
            }
            catch (Exception)
            {
                this.ShowStartPageCheckBox.IsChecked = false;
                SxSDebugLog.WriteLine(this.ToString() + "WithStartPagePanel ] Fail to get [ShowStartPageCheckBox.IsChecked] from registry.");
            }         
        }

        /// <summary>
        /// ボタンの数取得
        /// </summary>
        public Int32 ButtonCount
        {
            get { return this.SelectButtonPanel.ButtonCount; }
            private set { }
        }


        #region Public Method

        /// <summary>
        /// 子コントロールを追加する
        /// </summary>
        /// <param name="newControl">追加UserControl</param>
        public void Add(UserControl newControl)
        {
            // Controls that do not implement IFunctions are skipped without notice: they get no
            // description and no button.
            IFunctions func = newControl as IFunctions;
            if (func != null)
            {
                this.AddFunctionInfo(func.functionData);
                this.SelectButtonPanel.AddButton(this.functionLayoutGrid,
                                                 func);
            }
        }
        #endregion Public Method

        #region Private Method
        /// <summary>
        /// ファンクションの説明を追加する
        /// </summary>
        /// <param name="data">ファンクションの情報【FunctionData】</param>
        private void AddFunctionInfo(FunctionData data)
        {
            // The title is light grey (220,220,220) and the description darker grey (129,129,129);
            // the two line breaks after the description leave a blank gap before the next title.
            Bold textBold = new Bold(
                new Run()
                {
                    Text = data.title,
                    Foreground = new SolidColorBrush(Color.FromRgb(
                    (byte)220, (byte)220, (byte)220))
                }
            );

            Run textRun = new Run()
            {
                Text = data.description + Environment.NewLine + Environment.NewLine,
                Foreground = new SolidColorBrush(Color.FromRgb(
                (byte)129, (byte)129, (byte)129))
            };

            // Two paragraphs per function, in the order Add was called.
            this.document.Blocks.Add(new Paragraph(textBold));
            this.document.Blocks.Add(new Paragraph(textRun));

            // The same accumulated document is assigned each time, so the box always shows every
            // function added so far.
            this.FunctionDescriptionRTextBox.Document = document;            
        }


        /// <summary>
        /// 別のページからページを描画する
        /// </summary>
        /// <param name="index">描画したいファンクションのインデックス</param>
        public void ShowFunctionView(Int32 index)
        {
            this.SelectButtonPanel.ShowFunctionView(index);
        }

        /// <summary>
        /// 別のページからページを描画する
        /// </summary>
        public void ShowFunctionView()
        {
            // With no index, the first function (index 0) is shown.
            this.SelectButtonPanel.ShowFunctionView(0);
        }
        #endregion Private Method

        #region Event Method
        public void ShowStartPageCheckBox_Checked(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Labels are set here rather than in the constructor, so until the panel loads the check
        /// box keeps its XAML content.
        /// </summary>
        private void StartPageWithLayoutPnl_Loaded(object sender, RoutedEventArgs e)
        {
            GetSatteliteMessage();
            SetControlText();
        }
        #endregion

    }
}
