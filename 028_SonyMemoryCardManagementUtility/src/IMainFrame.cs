using System.Collections.Generic;
using System.Windows.Controls;
using Sony.MemoryCardManagementUtility.ProUI;

namespace Sony.MemoryCardManagementUtility
{
    /// <summary>
    /// A media main (one per card kind) as MediaMainManager loads it from the installer's
    /// settings and MediaMainWrapper uses it.
    /// </summary>
    public interface IMainFrame
    {
        string Name { get; }
        string FunctionTitle { get; }
        bool IsVisible { get; set; }
        AppFunctionEquipmentState EquipmentState { get; }
        List<KeyValuePair<int, MenuItem>> mediaMainMenuList { get; }
        LoadEventFunction loadEvent { get; }

        List<TabItemHeight30NoBackgroundVariableWith> GetTabItemList();
        void Clear();
        void Initialize(string mediaName);
    }

    /// <summary>
    /// What a function module shows of itself: its title and description, and the menu item it
    /// adds (key = main menu index, see MenuItemController.MenuIndex).
    /// </summary>
    public class FunctionData
    {
        public string title { get; set; }
        public string description { get; set; }
        public KeyValuePair<int, MenuItem> menu { get; set; }
    }

    /// <summary>
    /// Run once after the main window has loaded; false stops the start-up.
    /// </summary>
    public delegate bool LoadEventFunction();

    /// <summary>
    /// Re-checks a queued card event just before its dialog shows; false drops it.
    /// </summary>
    public delegate bool EventCheckDelegate(string drive);

    /// <summary>
    /// Handles the next queued card event (EventMessgaQueue.HandleMediaEventMessage).
    /// </summary>
    public delegate BaseMediaEventArgs AddMessageQueueEventHandler();

    public delegate void ChangeRegistryValueEventHandler();

    public delegate void EditMediaInformationEventHandler(string currentMediaName, string updateMediaName);

    public delegate void UpdateDataSourceEventHandler();
}
