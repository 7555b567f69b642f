/*
 * Wraps a ResourceManager with one stored culture that is used for message lookups and date
 * formatting. The culture is fixed at construction: the one given, else Japanese when the current
 * UI culture is exactly "ja-JP", else US English. SetCulture can replace it later.
 */
using System;
using System.Text;
using System.Globalization;
using System.Resources;

namespace Sony.MemoryCardManagementUtility.Common
{
    public class SatelliteLibrary
    {
        private CultureInfo CultureSetting;
        private System.Resources.ResourceManager ResourceObject;

        public SatelliteLibrary(System.Resources.ResourceManager resource, CultureInfo Culture = null)
        {
            // Culture設定
            if (Culture != null)
            {
                CultureSetting = Culture;
            }
            else if (CultureInfo.CurrentUICulture.ToString() == "ja-JP")
            {
                // 日本語設定
                CultureSetting = new CultureInfo("ja-JP");
            }
            // 日本語以外に設定
            else
            {
                // 英語設定
                CultureSetting = new CultureInfo("en-US");
            }

            // The resource manager is kept as given; every GetMessage overload reads from it.
            ResourceObject = resource;
        }

        public void SetCulture(CultureInfo Culture)
        {
            // Null is ignored, so the stored culture can never be cleared.
            if (Culture != null)
            {
                CultureSetting = Culture;
            }
        }

        public CultureInfo GetCulture()
        {
            return this.CultureSetting;
        }

        public string GetMessage(string MsgId, CultureInfo Culture)
        {
            // This overload bypasses the stored culture; the resource manager's usual fallback
            // applies when a string is missing for the given culture.
            return ResourceObject.GetString(MsgId, Culture);
        }

        public string GetMessage(string MsgId)
        {
            return ResourceObject.GetString(MsgId, CultureSetting);
        }

        public string GetDateString(DateTime date)
        {
            DateTimeFormatInfo dtfi = CultureSetting.DateTimeFormat;

            // "G" means short date plus long time in the stored culture, so the same instant
            // prints differently for ja-JP and en-US.
            return date.ToString("G", dtfi);
        }

        public string GetDateString(string dateString)
        {
            // Parses under the current thread culture, not the stored one; text that does not
            // parse throws FormatException.
            DateTime date = DateTime.Parse(dateString);
            DateTimeFormatInfo dtfi = CultureSetting.DateTimeFormat;

            return date.ToString("G", dtfi);
        }

        public string GetDateString(long DateBinary)
        {
            // Expects a value produced by DateTime.ToBinary, which keeps the Kind.
            DateTime date = DateTime.FromBinary(DateBinary);
            DateTimeFormatInfo dtfi = CultureSetting.DateTimeFormat;

            return date.ToString("G", dtfi);
        }

    }
}
