using System;

namespace PortableStorageFormatter.Common
{
    /// <summary>
    /// PSFの共通定数クラスです。
    /// </summary>
    public static class PSFConst
    {

        /// <summary>
        /// メディア値：ハードディスクデバイス
        /// </summary>
        public const Int32 FMIFS_HARDDISK = 12;

        //メディア値：フロッピーデバイス
        public const Int32 MEDIA_FLOPPY = 8;

        /// <summary>
        /// パーティション管理マスタ：その他パーティション
        /// </summary>
        public const ushort PARTITION_OTHER = 0;

        /// <summary>
        /// パーティション管理マスタ：MBRパーティション
        /// </summary>
        public const ushort PARTITION_MBR = 1;

        /// <summary>
        /// パーティション管理マスタ：GPTパーティション
        /// </summary>
        public const ushort PARTITION_GPT = 2;

        /// <summary>
        /// マウントされていないパーティションの有無情報：マウントされていないパーティションなし
        /// </summary>
        public const ushort NOMOUNTPARTITION_NOT_EXIST = 0;

        /// <summary>
        /// マウントされていないパーティションの有無情報：マウントされていないパーティションあり
        /// </summary>
        public const ushort NOMOUNTPARTITION_EXIST = 1;

        /// <summary>
        /// 交換表示指示情報取得有無情報：取得不要
        /// </summary>
        public const ushort NEEDSHOWEXCHANGE_NOT_NEED = 0;

        /// <summary>
        /// 交換表示指示情報取得有無情報：取得要
        /// </summary>
        public const ushort NEEDSHOWEXCHANGE_NEED = 1;

        /// <summary>
        /// 交換表示指示情報：通常値（緑：非寿命警告）
        /// </summary>
        public const ushort EXCHANGEINDICATION_NORMAL = 0;

        /// <summary>
        /// 交換表示指示情報：黄値（黄：寿命警告）
        /// </summary>
        public const ushort EXCHANGEINDICATION_WARNNING = 1;

        /// <summary>
        /// 交換表示指示情報：赤値（赤：交換推奨）
        /// </summary>
        public const ushort EXCHANGEINDICATION_ABNORMAL = 2;

        /// <summary>
        /// 交換表示指示情報取得不要時のBuffer Long size値
        /// </summary>
        public const Int32 EXCHANGEINDICATION_HIDE_SIZE = 366;

        /// <summary>
        /// 交換表示指示情報取得要時のBuffer Long size値
        /// </summary>
        public const Int32 EXCHANGEINDICATION_SHOW_SIZE = 489;

    }
}
