/*
 * Extends a text column with a name, a second header text and a free-column flag, and hides the
 * column whenever its header is set to an empty string.
 */
using System.Windows;
using System.Windows.Controls;

namespace Sony.MemoryCardManagementUtility.SxS.Library
{
    public class CustomDataGridColumn : DataGridTextColumn
    {
        #region プロパティ

        public string Name
        {
            get;
            set;
        }

        public string HiddenHeaderText
        {
            get;
            set;
        }

        public bool IsFreeColumn
        {
            get;
            set;
        }

        public new object Header
        {
            get { return base.Header; }
            set
            {
                var headerText = value as string;

                // Only an empty string hides the column; null or non-string headers leave
                // Visibility as it is, and a later non-empty header does not show it again.
                if (headerText != null && headerText == string.Empty)
                {
                    Visibility = Visibility.Hidden;
                }
                base.Header = value;
            }
        }
        #endregion
    }
}
