/*
 * Container panel that places each added control into MainGrid.
 */
using System.Windows.Controls;

namespace Sony.MemoryCardManagementUtility.PSZ.Main
{
    public partial class MultiPainBasePanel : UserControl
    {
        #region Public Method
        public MultiPainBasePanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 子コントロールを追加する
        /// </summary>
        /// <param name="newControl">追加UserControl</param>
        public void Add(UserControl newControl)
        {
            // Controls are added without a row or column, so the grid's defaults decide where they
            // sit.
            this.MainGrid.Children.Add(newControl);
        }
        #endregion Public Method
    }
}
