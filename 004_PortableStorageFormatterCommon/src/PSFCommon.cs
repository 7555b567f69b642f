namespace PortableStorageFormatter.Common
{
    /// <summary>
    /// フォーマットの方式を定義した列挙型です。
    /// </summary>
    public enum FormatMode
    {
        /// <summary>
        /// フルフォーマットを行います。
        /// </summary>
        Full,

        /// <summary>
        /// クイックフォーマットを行います。
        /// </summary>
        Quick
    }
    /// <summary>
    /// フォーマットの種別を定義した列挙型です。
    /// </summary>
    public enum FormatTypes
    {
        /// <summary>
        /// システムワークスペースを残します。
        /// </summary>
        Type1,

        /// <summary>
        /// システムワークスペースを削除します。
        /// </summary>
        Type2
    }
    /// <summary>
    /// ファイルシステムの種別を定義した列挙型です。
    /// </summary>
    public enum FileSystemTypes
    {
        /// <summary>
        /// FAT32
        /// </summary>
        FAT32,
        /// <summary>
        /// NTFS
        /// </summary>
        NTFS,
        /// <summary>
        /// EXFAT
        /// </summary>
        exFAT


    }
}
