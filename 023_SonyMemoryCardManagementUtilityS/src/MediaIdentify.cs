using System.Text;
using Sony.MemoryCardManagementUtility.SxS.SxSAccess;

namespace Sony.MemoryCardManagementUtility.SxS.Main
{
    /// <summary>
    /// Series, model and capacity of an SxS card, from the names and geometry in its system
    /// information. Each value is empty when the card does not give it.
    /// </summary>
    public class MediaIdentify
    {
        private readonly SxSSystemInformaion info;

        /// <summary>
        /// The vendor specification carries nothing these names are made of.
        /// </summary>
        public MediaIdentify(SxSSystemInformaion info, SxSVenderSpecInformation vender)
        {
            this.info = info;
        }

        /// <summary>
        /// Device name, then the sub device name if any: "SxS A".
        /// </summary>
        public string GetMediaType()
        {
            string device = Text(info.DeviceName);
            string sub = Text(info.SubDeviceName);
            return (device == string.Empty || sub == string.Empty) ? device : device + " " + sub;
        }

        /// <summary>
        /// The model name field if the card fills it, else series and capacity: "SxS A 32GB".
        /// </summary>
        public string GetMediaModel()
        {
            string model = Text(info.ModelNameReserved);
            if (model != string.Empty) return model;
            string series = GetMediaType();
            string capacity = GetMediaCapacity();
            return (series == string.Empty || capacity == string.Empty) ? string.Empty : series + " " + capacity;
        }

        /// <summary>
        /// Erase blocks x pages per block x bytes per page, given as the smallest power of two in
        /// GB (10^9 bytes) that holds them: 31.9e9 bytes give "32GB".
        /// </summary>
        public string GetMediaCapacity()
        {
            ulong bytes = info.TotalCapacity * info.EraseBlockSize * info.PageSize;
            if (bytes == 0) return string.Empty;
            ulong gb = 1;
            while (gb * 1000000000UL < bytes) gb *= 2;
            return gb.ToString() + "GB";
        }

        private static string Text(byte[] field)
        {
            return field == null ? string.Empty : Encoding.ASCII.GetString(field).Trim('\0', ' ');
        }
    }
}
