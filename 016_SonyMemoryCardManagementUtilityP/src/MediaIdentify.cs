/*
 * Classifies a storage unit from its system information and builds display strings for it. The
 * constructor runs SetData. SetData uses IsSupport to sort the vendor and product ID pair into the
 * PSZ, TBox or Unknown series and picks a localized series name. For a known series it matches the
 * drive size from GetBareDriveSize against that series' capacity table to form the model name. The
 * static checks come in two sets: one compares against the ID constants, and the "2" methods
 * compare against the "_Value" constants and literal strings. GetRAID turns a RAID setting into
 * display text.
 */
using static Sony.MemoryCardManagementUtility.PSZ.Main.Main;

namespace Sony.MemoryCardManagementUtility.PSZ.Main
{
    /// <summary>
    /// ハードウェア情報の格納クラス
    /// SystemHardwareInformationの持つハードウェア情報の取得と
    /// ライブラリ事項のハードウェア情報の定義を行う
    /// </summary>
    public class MediaIdentify : StorageIdentify
    {
        /// <summary>
        /// シリーズ名
        /// 　ハードウェア情報から算出する
        /// </summary>
        public string SeriesString { get; private set; }

        /// <summary>
        /// モデル名
        /// ハードウェア情報から算出するシリーズ＋容量モデル
        /// </summary>
        public string ModelNameString { get; private set; }

        public MediaIdentify(PSZSystemInformation info)
        {
            // All values are computed once here, and the private setters keep them fixed
            // afterwards.
            this.SetData(info);
        }

        /// <summary>
        /// シリーズ名と容量、モデル名を取得する
        /// </summary>
        /// <param name="info"></param>
        private void SetData(PSZSystemInformation info)
        {
            // Stays empty unless a capacity table entry fits, and an empty value makes
            // ModelNameString fall back to CapacityUnknwon.
            var capacityData = string.Empty;
            CapacityInfo[] capacityList = null;
            // The series decides both the localized series name and which capacity table is
            // searched below.
            switch (IsSupport(info.vid_1, info.pid_1))
            {
                case StorageSeries.PSZ:
                    capacityList = base.PSZCapacityList;
                    this.SeriesString = SatelliteMessage.GetMessage("NormalMsg_01_0000_0053");
                    break;
                case StorageSeries.TBox:
                    capacityList = base.TBoxCapacityList;
                    this.SeriesString = SatelliteMessage.GetMessage("NormalMsg_01_0000_004E");
                    break;
                default:
                    this.SeriesString = SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0000");//No Support
                    break;
            }
            // Only the PSZ and TBox branches set a table, so an unsupported unit skips the size
            // lookup and ends with CapacityUnknwon as its model name.
            if (capacityList != null)
            {
                var capacity = this.GetBareDriveSize(info);
                // Takes the first entry whose Capacity is at least the measured size, so table
                // order decides the match: with entries of 1000 and 2000 in that order, a size of
                // 1500 picks the 2000 entry. Reaching the CapacityUnknwon entry ends the search
                // with no model.
                foreach (var m in capacityList)
                {
                    if (m.Model == CapacityUnknwon)
                    {
                        break;
                    }
                    if (m.Capacity >= capacity)
                    {
                        capacityData = m.Model;
                        break;
                    }
                }
            }
            var productString = string.Empty;
            // A five-character product ID gets "A" appended and a six-character one is used as is.
            // Any other length leaves productString empty, so the model name becomes
            // CapacityUnknwon. A null pid_1 throws here.
            if (info.pid_1.Length == 5)
            {
                productString = info.pid_1 + "A";
            }
            else if (info.pid_1.Length == 6)
            {
                productString = info.pid_1;
            }
            // For example, product ID "ABCDE" and model "X" give "ABCDEAX". Both parts must be
            // non-empty or the fallback is used.
            this.ModelNameString = (productString != string.Empty && capacityData != string.Empty) ? productString + capacityData : CapacityUnknwon;
        }

        /// <summary>
        /// SSD判定
        /// </summary>
        /// <param name="productID">product id(固定長4)</param>
        /// <returns></returns>
        public static bool IsSSD(string productID)
        {
            // Checks only the product ID against three constants, and the vendor ID is not
            // consulted.
            if (productID == ProductID_1 ||
                productID == ProductID_3 ||
                productID == ProductID_7)
            {
                return true;
            }
            else return false;
        }

        /// <summary>
        /// 対応機種チェック
        /// </summary>
        /// <param name="vendorID">vendor id(固定長8)</param>
        /// <param name="productID">product id(固定長4)</param>
        /// <returns></returns>
        public static StorageSeries IsSupport(string vendorID, string productID)
        {
            // Both checks run, but PSZ is tested first, so a pair that matched both would be
            // reported as PSZ.
            var isPSZ = IsPSZ(vendorID, productID);
            var isTBox = IsTBox(vendorID, productID);
            if (isPSZ)
            {
                return StorageSeries.PSZ;
            }
            else if (isTBox)
            {
                return StorageSeries.TBox;
            }
            else
            {
                return StorageSeries.Unknown;
            }
        }

        /// <summary>
        /// PSZUnit対応機種判定
        /// </summary>
        /// <param name="vendorID"></param>
        /// <param name="productID"></param>
        /// <returns></returns>
        public static bool IsPSZ(string vendorID, string productID)
        {
            var ret = false;
            if (VendorID == vendorID)
            {
                // Only reached when the vendor matches. Six product IDs count as PSZ, and the
                // trailing notes give their drive layouts.
                if (ProductID_1 == productID ||//JBOD
                    ProductID_2 == productID ||//JBOD
                    ProductID_3 == productID ||//JBOD RAID
                    ProductID_4 == productID ||//JBOD RAID
                    ProductID_6 == productID ||//RAID
                    ProductID_7 == productID)//RAID
                {
                    ret = true;
                }
            }
            return ret;
        }

        /// <summary>
        /// T-Box対応機種判定
        /// </summary>
        /// <param name="vendorID"></param>
        /// <param name="productID"></param>
        /// <returns></returns>
        public static bool IsTBox(string vendorID, string productID)
        {
            var ret = false;
            // Needs both the vendor match and exactly one product ID.
            if (VendorID == vendorID && ProductID_5 == productID)
            {
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// 対応機種チェック
        /// </summary>
        /// <param name="vendorIDValue"></param>
        /// <param name="productIDValue"></param>
        /// <returns></returns>
        public static StorageSeries IsSupport2(string vendorIDValue, string productIDValue)
        {
            // Makes the same decision as IsSupport, with PSZ taking precedence, but on the
            // "_Value" form of the IDs.
            var isPSZ = IsPSZ2(vendorIDValue, productIDValue);
            var isTBox = IsTBox2(vendorIDValue, productIDValue);
            if (isPSZ)
            {
                return StorageSeries.PSZ;
            }
            else if (isTBox)
            {
                return StorageSeries.TBox;
            }
            else
            {
                return StorageSeries.Unknown;
            }
        }

        public static bool IsPSZ2(string vendorIDValue, string productIDValue)
        {
            var ret = false;
            if (VendorID_Value == vendorIDValue)
            {
                // Plain string equality is ordinal and case-sensitive, so an ID string differing
                // only in letter case would not match.
                if ("087D" == productIDValue ||//JBOD
                    "087D" == productIDValue ||//JBOD
                    "087D" == productIDValue ||//JBOD RAID
                    ProductID_4_Value == productIDValue ||//JBOD RAID
                    "0C4F" == productIDValue ||//RAID
                    "0C4F" == productIDValue)//RAID
                {
                    ret = true;
                }
            }
            return ret;
        }

        public static bool IsTBox2(string vendorIDValue, string productIDValue)
        {
            var ret = false;
            if (VendorID_Value == vendorIDValue && ProductID_5_Value == productIDValue)
            {
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// 搭載されているドライブの容量を取得する
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        private ulong GetBareDriveSize(PSZSystemInformation info)
        {
            // RAID0 halves the total so the result is the size of one drive, while JBOD, RAID1,
            // NotSupported and any other value use the total as is. Every branch sets a non-zero
            // factor, so the division can never be by zero.
            ulong factor = 0u;
            switch (info.raid_1)
            {
                case RAIDSetting.JBOD:
                    factor = 1;
                    break;
                case RAIDSetting.RAID0:
                    factor = 2;
                    break;
                case RAIDSetting.RAID1:
                    factor = 1;
                    break;
                case RAIDSetting.NotSupported:
                    factor = 1;
                    break;
                default:
                    factor = 1;
                    break;
            }
            // Example: 2,000,000 sectors of 512 bytes give 1,024,000,000 bytes, or 512,000,000
            // under RAID0.
            return (ulong)(info.totalsector_1 * (ulong)info.sectorsize_1) / factor;
        }

        /// <summary>
        /// RAID設定値を文字列に変換する
        /// </summary>
        /// <param name="setting"></param>
        /// <returns></returns>
        public string GetRAID(RAIDSetting setting)
        {
            // NotSupported and any unlisted setting both show "-".
            var ret = string.Empty;
            switch (setting)
            {
                case RAIDSetting.JBOD:
                    ret = RAID_JBOD;
                    break;
                case RAIDSetting.RAID0:
                    ret = RAID_RAID_0;
                    break;
                case RAIDSetting.RAID1:
                    ret = RAID_RAID_1;
                    break;
                case RAIDSetting.NotSupported:
                    ret = "-";
                    break;
                default:
                    ret = "-";
                    break;
            }
            return ret;
        }
    }
}
