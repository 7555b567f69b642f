using Sony.MemoryCardManagementUtility.ProUI;

namespace Sony.MemoryCardManagementUtility.MSZ.Main
{
    /// <summary>Volume label field: at most 11 characters, none of those a FAT label refuses.</summary>
    public class VolumeLabelTextBox : NormalTextBox
    {
        private const int MAX_LENGTH = 11;
        private static readonly char[] InvalidChars = "*?.,;:/\\|+=<>[]\"".ToCharArray();

        public VolumeLabelTextBox()
        {
            this.MaxLength = MAX_LENGTH;
        }

        /// <summary>False, after a message box titled title, when the label is refused.</summary>
        public bool CheckText(string title)
        {
            string key = null;
            if (this.Text.Length > MAX_LENGTH)
                key = "ErrorMsg_02_0000_0008";
            else if (this.Text.IndexOfAny(InvalidChars) >= 0)
                key = "ErrorMsg_02_0000_0005";

            if (key == null)
                return true;
            SxSMessageBox.Show(title, Main.SatelliteMessage.GetMessage(key), SxSMessageBox.SxSMessageBoxButton.OK, SxSMessageBox.SxSMessageIcon.WARNING);
            return false;
        }
    }
}
