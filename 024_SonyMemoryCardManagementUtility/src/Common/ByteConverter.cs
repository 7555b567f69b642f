/*
 * Formats byte counts for display. The string methods turn the incoming value into a decimal
 * through its ToString, divide it by a power-of-1024 Unit, and cut it to one decimal place using a
 * DecimalPoint pair whose format and multiplier belong together ("n1" with 10). Every failure,
 * including input that cannot be parsed, ends as the "-" placeholder rather than an exception.
 * ScaledSize, built through ToXB, instead returns the number and the unit name as separate
 * properties, picking the unit by repeated division by 1024.
 */
using System;


namespace Sony.MemoryCardManagementUtility.Common
{
    /// <summary>
    /// バイト単位を変換するクラス(値は切り捨て)
    /// TB/GB/MB/KB
    /// </summary>
    public class ByteConverter
    {
        /// <summary>
        /// 指定できない時に返される文字
        /// </summary>
        private const string STR_NO_SUPPORT = "-";

        /// <summary>
        /// The (long) cast on the last factor makes the product 64-bit; 1024 to the fourth power,
        /// 1,099,511,627,776, does not fit in an int.
        /// </summary>
        private static Unit TB = new Unit("TB", (1024 * 1024 * 1024 * (long)1024));
        /// <summary>
        /// 1,073,741,824 still fits in an int, so this product needs no cast.
        /// </summary>
        private static Unit GB = new Unit("GB", (1024 * 1024 * 1024));
        private static Unit MB = new Unit("MB", (1024 * 1024));
        private static Unit KB = new Unit("KB", (1024));

        /// <summary>
        /// Each Format is paired with ten raised to its number of decimals; convert relies on this
        /// pairing to cut to exactly the digits that are shown.
        /// </summary>
        private static DecimalPoint One = new DecimalPoint("n1", 10);
        private static DecimalPoint Two = new DecimalPoint("n2", 100);
        private static DecimalPoint Tree = new DecimalPoint("n3", 1000);


        /// <summary>
        /// GBになおす
        /// 小数第1位まで
        /// </summary>
        /// <typeparam name="Type">値の型指定int/float/double/decimalに対応</typeparam>
        /// <param name="OriginValue">バイト数(現状の型のままで)</param>
        /// <returns>%.1f GBの形で返す</returns>
        public static string ToGB<Type>(Type OriginValue) where Type : struct
        {
            try
            {
                // Any input type goes through ToString and decimal.Parse under the current
                // culture. A value whose text uses exponent notation, such as a large double,
                // fails to parse and returns "-".
                return convert( decimal.Parse(OriginValue.ToString()), One, GB);
            }
            catch (Exception )
            {
                return STR_NO_SUPPORT;
            }
        }

        
        /// <summary>
        /// バイト単位を変換する
        /// 小数第1位まで
        /// </summary>
        /// <typeparam name="Type">表示したいバイト数の型</typeparam>
        /// <param name="OriginValue">表示したいバイト数</param>
        /// <returns>GB以下の単位を見やすくして返す</returns>
        public static string ToUnitString<Type>(Type OriginValue) where Type : struct
        {
            try
            {
                // Thresholds are checked from the smallest unit upward. The first unit larger than
                // the value decides the result, and the unit one step below it is used. For
                // example, 1,572,864 bytes is not below MB (1,048,576) but is below GB, giving
                // "1.5MB".
                var originByte = decimal.Parse(OriginValue.ToString());
                
                if( originByte < KB.DivisionUnit )
                {
                    // Below 1024 no division takes place; 500 becomes "500.0B" through the same
                    // "n1" format.
                    return string.Format("{0}B", originByte.ToString(One.Format));
                }
                if( originByte < MB.DivisionUnit )
                {
                    return convert( originByte,    One, KB );
                }
                if( originByte < GB.DivisionUnit )
                {
                    return convert( originByte,    One, MB );
                }
                else if( originByte < TB.DivisionUnit )
                {
                    return convert( originByte,    One, GB );
                }
                else
                {
                    // Anything from 1 TB upward stays in TB, since no larger unit exists here.
                    return convert( originByte,   One, TB  );
                }

            }catch( Exception  )
            {
                return STR_NO_SUPPORT;
            }
        }

        /// <summary>
        /// ByteConverterにより.
        /// </summary>
        /// <param name="originValue"></param>
        /// <param name="minNumber"></param>
        /// <returns></returns>
        public static ScaledSize ToXB(long originValue, double minNumber = 1.0)
        {
            // Unlike the string methods, this catches nothing, so an ArgumentException from
            // ScaledSize reaches the caller.
            return new ScaledSize(originValue, minNumber);
        }

        /// <summary>
        /// TBになおす
        /// 小数第1位まで返す
        /// </summary>
        /// <typeparam name="Type">値の型指定int/float/double/decimalに対応</typeparam>
        /// <param name="OriginValue">バイト数(現状の型のままで)</param>
        /// <returns>%.1f TBの形で返す</returns>
        public static string ToTB<Type>(Type OriginValue) where Type : struct
        {
            try
            {
                return convert(decimal.Parse(OriginValue.ToString()), One, TB);
            }
            catch(Exception )
            {
                return STR_NO_SUPPORT;
            }
        }

        /// <summary>
        /// MBになおす
        /// 小数第1位まで返す
        /// </summary>
        /// <typeparam name="Type">値の型指定int/float/double/decimalに対応</typeparam>
        /// <param name="OriginValue">バイト数(現状の型のままで)</param>
        /// <returns>%.1f MBの形で返す</returns>
        private static string ToMB<Type>(Type OriginValue) where Type : struct
        {
            try
            {
                return convert(decimal.Parse(OriginValue.ToString()), One, MB);
            }
            catch (Exception )
            {
                return STR_NO_SUPPORT;
            }
        }


        /// <summary>
        /// KBになおす
        /// 小数第1位まで返す
        /// </summary>
        /// <typeparam name="Type">値の型指定int/float/double/decimalに対応</typeparam>
        /// <param name="OriginValue">バイト数(現状の型のままで)</param>
        /// <returns>%.1f KBの形で返す</returns>
        private static string ToKB<Type>(Type OriginValue) where Type : struct
        {
            try
            {
                return convert(decimal.Parse(OriginValue.ToString()), One, KB);
            }
            catch (Exception )
            {
                return STR_NO_SUPPORT;
            }
        }

        /// <summary>
        /// 出力方法
        /// 
        /// </summary>
        /// <param name="originByte"> 変換するもと </param>
        /// <param name="point">表記したいポイント</param>
        /// <param name="unit">表記したい単位</param>
        /// <returns></returns>
        private static string convert(decimal originByte, DecimalPoint point, Unit unit)
        {
            var newByteString = string.Empty;

            try
            {
                // Example: 1,100,000,000 bytes in GB is 1.0244..., times 10 is 10.244..., floored
                // to 10 and divided back to 1.0, printed "1.0GB". Likewise 1.99 GB shows as
                // "1.9GB", not "2.0GB".
                originByte = originByte / unit.DivisionUnit; // べき乗除算で表示単位を揃える
                originByte = originByte * point.BeamOperant; // はべき乗算

                // Math.Floor goes toward negative infinity, so a negative input moves away from
                // zero: -1.05 becomes -1.1.
                originByte = Math.Floor(originByte);
                originByte = originByte / point.BeamOperant;
                // The "n" formats use the current culture's group and decimal separators, so
                // 1234.5 KB prints as "1,234.5KB" under en-US.
                newByteString = string.Format("{0}{1}", originByte.ToString(point.Format), unit.UnitString); // 指定されたものに変更
            }
            catch (Exception)
            {
                // Any exception from the arithmetic or formatting is hidden behind the
                // placeholder.
                newByteString = STR_NO_SUPPORT; // "-" 
            }

            
            return newByteString;
        }

        /// <summary>
        /// 小数点コンテナ
        /// </summary>
        class DecimalPoint
        {
            /// <summary>
            /// 文字列フォーマット
            /// </summary>
            public string Format { get { return _Format; } private set { _Format = value; } }
            private string _Format;

            /// <summary>
            /// 変換する際の計算式の「べき乗」の部分
            /// </summary>
            public decimal BeamOperant { get { return _BeamOperant; } private set { _BeamOperant = value; } }
            private decimal _BeamOperant;

            /// <summary>
            /// 初期化
            /// </summary>
            /// <param name="format">表示時の文字列フォーマット</param>
            /// <param name="divisionUnit">単位から「次の小数点」までの表示</param>
            public DecimalPoint(string format, decimal divisionUnit)
            {
                Format = format;
                // Must equal ten raised to the number of decimals in Format, or the cut and the
                // printed digits disagree.
                BeamOperant = divisionUnit;
            }

        }

        /// <summary>
        /// 単位コンテナ
        /// </summary>
        class Unit
        {
            /// <summary>
            /// 単位表示をする文字列
            /// </summary>
            public string UnitString { get { return _UnitString; } private set { _UnitString = value; } }
            private string _UnitString;

            /// <summary>
            /// 単位変換をする際の割る値
            /// </summary>
            public decimal DivisionUnit { get { return _DivisionUnit; } private set { _DivisionUnit = value; } }
            private decimal _DivisionUnit;

            /// <summary>
            /// 初期化
            /// </summary>
            /// <param name="_unitString">単位として表記する文字列</param>
            /// <param name="_divisionUnit">単位変換をする際の割る値</param>
            public Unit(string _unitString, decimal _divisionUnit)
            {
                UnitString = _unitString;
                // Serves both as the divisor in convert and as the upper threshold for the next
                // smaller unit in ToUnitString.
                DivisionUnit = _divisionUnit;
            }

        }

        /// <summary>
        /// Splits a byte count into Number and Unit; SizeInByte keeps the original count.
        /// </summary>
        public class ScaledSize
        {
            private static string[] units = {"B", "KB", "MB", "GB", "TB", "PB"};
            private const int UnitPerUnit = 1024;

            public long SizeInByte { get; private set; }
            public double Number { get; private set; }
            public string Unit { get; private set; }


            /// <summary>
            /// 初期化
            /// </summary>
            /// <param name="size">サイズの値</param>
            /// <param name="minNumber">
            /// 単位をスケーリングする下限値。
            /// 1.0の場合は、1.0B, 100.0B, 1.0KB, 100.0KB, 100.0MB, 100.0GBとなる。
            /// 10.0の場合は、10.0B, 1.0KB, 100.0KB, 100.0MB, 100.0GBとなる。
            /// </param>
            internal ScaledSize(long size, double minNumber = 1.0)
            {
                SizeInByte = size;
                Number = size;

                Boolean found = false;
                for (Int32 i = 0; i < units.Length; i++)
                {
                    // Stops at the first unit where one more division would fall below minNumber.
                    // With 1536 and minNumber 1.0: 1536/1024 = 1.5 is not below 1, so Number
                    // becomes 1.5; then 1.5/1024 is below 1, giving 1.5 KB. With minNumber 10.0,
                    // 1.5 is already below 10, so the result stays 1536 B. Zero and negative sizes
                    // stop at B.
                    if (Number == 0 || Number/UnitPerUnit < minNumber)
                    {
                        this.Number = Number;
                        Unit = units[i];
                        found = true;
                        break;
                    }
                    Number /= UnitPerUnit;
                }

                if (found == false)
                {
                    // Thrown when even PB is too small. For example, long.MaxValue reaches 8192 at
                    // PB, and 8192/1024 = 8 is not below 1.0. A minNumber of zero or less never
                    // stops for a positive size, so it always ends here.
                    throw new ArgumentException();
                }

            }
        }
    }
}
