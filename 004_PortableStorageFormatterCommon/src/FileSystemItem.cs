/*
 * Pairs a display string with a FileSystemTypes value, so a list of file-system choices can show
 * text while code reads the chosen type; both are fixed at construction.
 */
using System.Management;

namespace PortableStorageFormatter.Common
{
    public class FileSystemItem
    {

        public FileSystemItem(string show, FileSystemTypes type)
        {
            ShowString = show;
            FSType = type;
        }

        /// <summary>
        /// クラスの文字列表示用プロパティです。
        /// </summary>
        public string ShowString{get; private set;}

        /// <summary>
        /// ファイルシステム種別を設定／取得プロパティです。
        /// </summary>
        public FileSystemTypes FSType{get; private set;}

        /// <summary>
        /// 文字列表現を返却する。
        /// </summary>
        /// <returns>文字列表現</returns>
        public override string ToString()
        {
            // Any control or string formatting that calls ToString shows the display text.
            return ShowString;
        }
    }
}
