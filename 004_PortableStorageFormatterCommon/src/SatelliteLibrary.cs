/*
 * Looks up localized message strings from a ResourceManager and formats dates for a single held
 * culture. The constructor picks that culture, SetCulture may replace it later, and the
 * one-argument GetMessage and all GetDateString overloads read whatever culture is held at call
 * time.
 */
using System;
using System.Text;
using System.Resources;
using System.Globalization;

namespace PortableStorageFormatter.Common
{
    /// <summary>
    /// メッセージリソースファイル内のメッセージを取得するクラスです。
    /// </summary>
    public class SatelliteLibrary
    {
        //メッセージリソースのカルチャ設定を保持するクラス
        private CultureInfo CultureSetting;    
        //リソースプロバイダインターフェースクラス
        private ResourceManager ResourceObject;

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        /// <param name="resource">メッセージリソースファイルのリソースマネージャクラス</param>
        /// <param name="Culture">言語カルチャ</param>
        public SatelliteLibrary(ResourceManager resource, CultureInfo Culture = null)
        {
            // An explicit culture wins; otherwise only a current UI culture named exactly "ja-JP"
            // selects Japanese, so "ja", "en-GB" or any other culture falls back to en-US.
            if(Culture != null)
            {
                //引数の言語カルチャが存在する場合は引数の言語カルチャを格納
                CultureSetting = Culture;
            }
            else if(CultureInfo.CurrentUICulture.ToString() == "ja-JP")
            {
                //引数の言語カルチャ無く、カレントカルチャが「ja-JP」であれば「ja-JP」を格納
                CultureSetting = new CultureInfo("ja-JP");
            }
            else
            {
                //それ以外の場合は「en-US」を格納
                CultureSetting = new CultureInfo("en-US");
            }            
            ResourceObject = resource;            
        }

        /// <summary>
        /// 準備した言語カルチャ設定クラスのインスタンスを言語カルチャに設定する。
        /// </summary>
        /// <param name="Culture">言語カルチャ</param>
        public void SetCulture(CultureInfo Culture)
        {
            // A null argument is ignored, leaving the previous culture in place.
            if (Culture != null)
            {
                //CultureInfo型の引数がnull以外であればCultureSettingに引数の値を格納
                CultureSetting = Culture;
            }          
        }

        /// <summary>
        /// 設定されている言語カルチャを取得する。
        /// </summary>
        /// <returns>値が設定されているCultureInfo型の言語カルチャ</returns>
        public CultureInfo GetCulture()
        {
            return this.CultureSetting;
        }

        /// <summary>
        /// 指定された言語カルチャのメッセージリソースからメッセージ文字列の取得を行う。
        /// </summary>
        /// <param name="MsgId">取得したいメッセージリソースのリソースID</param>
        /// <param name="Culture">言語カルチャ</param>
        /// <returns>指定された言語カルチャのメッセージリソースにある、リソースIDに対応したメッセージ文字列</returns>
        public string GetMessage(string MsgId, CultureInfo Culture)
        {
            // Uses the given culture rather than the held one; ResourceManager falls back to
            // neutral resources when no culture-specific entry exists and returns null when the ID
            // is found nowhere.
            return ResourceObject.GetString(MsgId, Culture);
        }

        /// <summary>
        /// 設定された言語カルチャのメッセージリソースからメッセージ文字列の取得を行う。
        /// </summary>
        /// <param name="MsgId">取得したいメッセージリソースのリソースID</param>
        /// <returns>設定された言語カルチャのメッセージリソースにある、リソースIDに対応したメッセージ文字列</returns>
        public string GetMessage(string MsgId)
        {
            // Same lookup, driven by the culture chosen at construction or by the last SetCulture.
            return ResourceObject.GetString(MsgId, this.CultureSetting);
        }
        /// <summary>
        /// 指定した日時のStringオブジェクトを生成する
        /// </summary>
        /// <param name="date">Stringオブジェクトを生成する日時</param>
        /// <returns>文字列に設定された日時</returns>
        public string GetDateString(DateTime date)
        {
            var format = this.CultureSetting.DateTimeFormat;
            // "G" is the held culture's short date pattern followed by its long time pattern, so
            // the same instant prints differently under ja-JP and en-US.
            return date.ToString("G", format);
        }

        /// <summary>
        /// 指定した日時文字列のStringオブジェクトを生成する
        /// </summary>
        /// <param name="dateString">Stringで記述された日時</param>
        /// <returns>文字列に設定された日時</returns>
        public string GetDateString(string dateString)
        {
            // DateTime.Parse reads the input with the current thread culture, not the held one,
            // and throws FormatException on text it cannot parse.
            DateTime date = DateTime.Parse(dateString);
            var format = this.CultureSetting.DateTimeFormat;
            return date.ToString("G", format);
        }

        /// <summary>
        /// 指定した日時(long)のStringオブジェクトを生成する
        /// </summary>
        /// <param name="DateBinary">Stringオブジェクトを生成する日時</param>
        /// <returns>文字列に設定された日時</returns>
        public string GetDateString(long DateBinary)
        {
            // The long must be a value produced by DateTime.ToBinary; FromBinary restores both the
            // ticks and the Kind.
            DateTime date = DateTime.FromBinary(DateBinary);
            var format = this.CultureSetting.DateTimeFormat;
            return date.ToString("G", format);
        }
    }
}
