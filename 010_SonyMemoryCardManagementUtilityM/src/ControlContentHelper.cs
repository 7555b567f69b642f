using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Sony.MemoryCardManagementUtility.Common;
using Sony.MemoryCardManagementUtility.MSZ.MSZAccess;

namespace Sony.MemoryCardManagementUtility.MSZ.Main
{
    /// <summary>
    /// Fills the texts of the dialogs' named controls: captions from the satellite messages,
    /// values from the card (the DriveListItem the control's DataContext holds).
    /// </summary>
    public static class ControlContentHelper
    {
        /// <summary>
        /// Keys are control names. A name listed here always shows its message and never a card
        /// value, even if getValueText also knows that name.
        /// </summary>
        private static readonly Dictionary<string, string> MessageKeys = new Dictionary<string, string>()
        {
            { "buttonOK", "NormalMsg_00_0000_0009" },
            { "buttonCancel", "NormalMsg_00_0000_000A" },
            { "textBlockPasswordInput", "NormalMsg_02_0000_0012" },
            { "textBlockRePasswordInput", "NormalMsg_02_0000_0014" },
            { "labelPassword", "NormalMsg_02_FFFF_000C" },
            { "labelCasePasswordLost", "NormalMsg_02_0000_0018" },
            { "buttonPasswordReset", "NormalMsg_02_0000_0015" },
            { "textBlockConfirmExecute", "NormalMsg_02_0000_0019" },
            { "textBlockFormatCaution", "NormalMsg_02_0000_001A" },
            { "labelModelName", "NormalMsg_02_0000_0001" },
            { "labelFileSystem", "NormalMsg_02_0000_0004" },
            { "labelReliabilityMode", "NormalMsg_02_0000_0002" },
            { "labelUsedSpace", "NormalMsg_02_0000_0008" },
            { "labelFreeSpace", "NormalMsg_02_0000_000C" },
            { "labelTotalSpace", "NormalMsg_02_FFFF_000A" },
            { "labelByte", "NormalMsg_02_FFFF_0005" },
            { "labelFileSystemOnSystemSpace", "NormalMsg_02_0000_0005" },
            { "labelDrive", "NormalMsg_02_0000_0003" },
        };

        /// <summary>
        /// Only the direct children are visited. Controls inside a nested panel are not filled by
        /// this call.
        /// </summary>
        public static void Set(UIElementCollection elements)
        {
            foreach (UIElement element in elements)
            {
                FrameworkElement frameworkElement = element as FrameworkElement;
                if (frameworkElement != null)
                    Set(frameworkElement);
            }
        }

        public static void Set(FrameworkElement element)
        {
            string key;
            string text = MessageKeys.TryGetValue(element.Name, out key)
                ? Main.SatelliteMessage.GetMessage(key)
                : getValueText(element.Name, element.DataContext as DriveListItem);
            // Null leaves the control's current text as it is. That happens for a name with no
            // message and no card value, or when the DataContext is not a DriveListItem.
            if (text == null)
                return;

            // An element that is neither a ContentControl nor a TextBlock keeps its content even
            // when a text was found.
            if (element is ContentControl)
                ((ContentControl)element).Content = text;
            else if (element is TextBlock)
                ((TextBlock)element).Text = text;
        }

        /// <summary>Null for a control that shows no card value.</summary>
        private static string getValueText(string name, DriveListItem item)
        {
            if (item == null)
                return null;
            // Any throw while reading the card shows STR_NO_SUPPORT instead of a value. One case
            // is a null DriveInfoInstance, which DriveChecker stores when it cannot build a
            // DriveInfo.
            try
            {
                switch (name)
                {
                    case "labelValueModelName": return item.MediaInformationInstance.ModelName;
                    case "labelValueFileSystem": return item.DriveInfoInstance.DriveFormat;
                    case "labelValueReliabilityMode": return reliabilityModeText(item.ReliabilityMode);
                    case "labelValueDrive": return DriveName.Normalize(item.Drive);
                    // "N0" gives whole bytes with digit grouping in the current culture, e.g.
                    // 1234567 as "1,234,567" in English.
                    case "labelValueUsedSpace": return usedSpace(item).ToString("N0");
                    case "labelValueUsedSpaceWithUnit": return ByteConverter.ToUnitString(usedSpace(item));
                    case "labelValueFreeSpace": return item.DriveInfoInstance.TotalFreeSpace.ToString("N0");
                    case "labelValueFreeSpaceWithUnit": return ByteConverter.ToUnitString(item.DriveInfoInstance.TotalFreeSpace);
                    case "labelValueTotalSpace": return item.DriveInfoInstance.TotalSize.ToString("N0");
                    case "labelValueTotalSpaceWithUnit": return ByteConverter.ToUnitString(item.DriveInfoInstance.TotalSize);
                }
            }
            catch (Exception)
            {
                return Main.STR_NO_SUPPORT;
            }
            return null;
        }

        private static long usedSpace(DriveListItem item)
        {
            // Example: a total of 64,000,000,000 with 40,000,000,000 free gives 24,000,000,000
            // used.
            return item.DriveInfoInstance.TotalSize - item.DriveInfoInstance.TotalFreeSpace;
        }

        private static string reliabilityModeText(ReliabilityMode mode)
        {
            switch (mode)
            {
                case ReliabilityMode.STANDARD: return Main.SatelliteMessage.GetMessage("NormalMsg_02_FFFF_0007");
                case ReliabilityMode.MIRROR: return Main.SatelliteMessage.GetMessage("NormalMsg_02_FFFF_0008");
                case ReliabilityMode.HIGHSPEED: return Main.SatelliteMessage.GetMessage("NormalMsg_02_FFFF_0009");
                // Any other mode shows STR_NO_SUPPORT rather than an empty label.
                default: return Main.STR_NO_SUPPORT;
            }
        }
    }
}
