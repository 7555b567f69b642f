using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Threading;
using Sony.MemoryCardManagementUtility.Lib;

namespace Sony.MemoryCardManagementUtility.MSZ.Main
{
    /// <summary>
    /// The MSZ cards present, bound to the media list box. Changes made off the list box's
    /// thread are passed to that thread.
    /// </summary>
    public class DriveList : ObservableCollection<DriveListItem>
    {
        private Dispatcher dispatcher;

        /// <summary>The list box that shows this list; its thread makes the changes.</summary>
        public void SetParentControl(MediaChangeListBox parent)
        {
            dispatcher = parent.Dispatcher;
        }

        /// <summary>The card in the drive (\\.\X:), or null.</summary>
        public DriveListItem GetDriveListItem(string drive)
        {
            return this.ToList().FirstOrDefault(item => string.Equals(item.Drive, drive, StringComparison.OrdinalIgnoreCase));
        }

        public bool Contains(string drive)
        {
            return GetDriveListItem(drive) != null;
        }

        public void Remove(string drive)
        {
            DriveListItem item = GetDriveListItem(drive);
            if (item != null)
                Remove(item);
        }

        public List<string> GetDriveNameList()
        {
            return this.Select(item => item.Drive).ToList();
        }

        public void ChangeVolumeLabel(string drive, string label)
        {
            DriveListItem item = GetDriveListItem(drive);
            if (item != null)
                onOwnerThread(() => item.VolumeLabel = label);
        }

        protected override void InsertItem(int index, DriveListItem item)
        {
            onOwnerThread(() => base.InsertItem(index, item));
        }

        protected override void RemoveItem(int index)
        {
            onOwnerThread(() => base.RemoveItem(index));
        }

        protected override void ClearItems()
        {
            onOwnerThread(() => base.ClearItems());
        }

        private void onOwnerThread(Action action)
        {
            if (dispatcher == null)
                action();
            else
                Invoker.Invoke(dispatcher, action);
        }
    }
}
