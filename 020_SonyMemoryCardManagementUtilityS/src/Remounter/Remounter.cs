/*
 * Wraps a Windows volume handle to lock, dismount and unlock a drive and to set its partition type
 * through DeviceIoControl. Remount runs the whole sequence on one drive letter: open, lock, set
 * partition type, dismount, unlock, close, then open and close once more so the volume data is
 * reread. Each step throws with the Win32 error code on failure, and Remount logs such an
 * exception instead of passing it on. ChangeNotify separately tells the shell that media was
 * inserted or removed.
 */
using System;
using System.Runtime.InteropServices;
using Sony.MemoryCardManagementUtility.SxS.Main;


namespace Sony.MemoryCardManagementUtility.SxS.Format.Remounter
{
	public class Remounter
	{
		/// <summary>
		/// INVALID_HANDLE_VALUE marks the closed state; Close checks it and resets to it, so Close
		/// may be called repeatedly.
		/// </summary>
		public IntPtr Handle = WinAPIWrapper.INVALID_HANDLE_VALUE;

		public void Open(char driveletter)
		{
			// AccessMode: GENERIC_READ | GENERIC_WRITE
			// ShareMode:  FILE_SHARE_READ | FILE_SHARE_WRITE | FILE_SHARE_DELETE
			var handle = WinAPIWrapper.CreateFile(@"\\.\" + driveletter + ":",
			0xC0000000,
			0x00000007,
			IntPtr.Zero,
			0x00000003,
			0x00000000,
			IntPtr.Zero);
			if (handle == WinAPIWrapper.INVALID_HANDLE_VALUE)
			{
				// The error code is read right after the failed call, before other API calls can
				// replace it.
				var err = Marshal.GetLastWin32Error();
				throw new Exception(
					string.Format(@"CreateFileW error: {0} GetLastError={1}",
					driveletter, err));
			}
			this.Handle = handle;
		}

		public void Close()
		{
			if (this.Handle != WinAPIWrapper.INVALID_HANDLE_VALUE)
			{
				WinAPIWrapper.CloseHandle(this.Handle);
				this.Handle = WinAPIWrapper.INVALID_HANDLE_VALUE;
			}
		}

		/// <summary>
		/// Needs a handle from Open; the lock lasts until Unlock or until the handle is closed.
		/// </summary>
		public void Lock()
		{
			uint length = 0;
			var res = WinAPIWrapper.DeviceIoControl(this.Handle, 0x00090018,
				IntPtr.Zero, 0, IntPtr.Zero, 0, ref length, IntPtr.Zero);
			if (!res)
			{
				var err = Marshal.GetLastWin32Error();
				throw new Exception(
					string.Format(@"DeviceIoControl(FSCTL_LOCK_VOLUME) error: GetLastError={0}",
					err));
			}
		}

		public void Unlock()
		{
			uint length = 0;
			var res = WinAPIWrapper.DeviceIoControl(this.Handle, 0x0009001C,
				IntPtr.Zero, 0, IntPtr.Zero, 0, ref length, IntPtr.Zero);
			if (!res)
			{
				var err = Marshal.GetLastWin32Error();
				throw new Exception(
					string.Format(@"DeviceIoControl(FSCTL_UNLOCK_VOLUME) error: GetLastError={0}",
					err));
			}
		}

		public void Dismount()
		{
			uint length = 0;
			var res = WinAPIWrapper.DeviceIoControl(this.Handle, 0x00090020,
				IntPtr.Zero, 0, IntPtr.Zero, 0, ref length, IntPtr.Zero);
			if (!res)
			{
				var err = Marshal.GetLastWin32Error();
				throw new Exception(
					string.Format(@"DeviceIoControl(FSCTL_DISMOUNT_VOLUME) error: GetLastError={0}",
					err));
			}
		}

		public static void ChangeNotify(bool insertOrNot, char driveletter)
		{
			var path = driveletter.ToString() + ":\\";
			uint eventid = insertOrNot == true ? 0x0020u : 0x0040u; // SHCNE_MEDIAINSERTED or SHCNE_MEDIAREMOVED
			// The path is copied into unmanaged memory for the call and freed right after it.
			var lpszPath = Marshal.StringToHGlobalAuto(path);
			WinAPIWrapper.SHChangeNotify(eventid, 0x0005, lpszPath, IntPtr.Zero);
			Marshal.FreeHGlobal(lpszPath);
		}


		public void SetPartitionInfo(byte partitionType)
		{
			var _struct = new WinAPIWrapper.SET_PARTITION_INFORMATION();
			_struct.PartitionType = partitionType;

			uint length = 0;
			var size = Marshal.SizeOf(_struct);
			var ptr = Marshal.AllocHGlobal(size);
			Marshal.StructureToPtr(_struct, ptr, false);

			var res = WinAPIWrapper.DeviceIoControl(this.Handle, 0x0007c008,
				ptr, (uint)size, IntPtr.Zero, 0, ref length, IntPtr.Zero);

			Marshal.FreeHGlobal(ptr);

			if (!res)
			{
				var err = Marshal.GetLastWin32Error();
				throw new Exception(
					string.Format(@"DeviceIoControl(IOCTL_SET_PARTITION_INFO) error: GetLastError={0}",
					err));
			}
		}



		public static void Remount(char driveletter, byte drivetype)
		{
			var remounter = new Remounter();
			try
			{
				remounter.Open(driveletter);
				remounter.Lock();
				remounter.SetPartitionInfo(drivetype);
				remounter.Dismount();
				remounter.Unlock();
				remounter.Close();
				// to refresh internal volume/partition data
				remounter.Open(driveletter);
				remounter.Close();
				
			}
			catch (Exception e)
			{
                SxSDebugLog.WriteLine("Remounter catch exception" + e.ToString(), e.GetType().ToString());
			}
			finally
			{
				// When the sequence finished this Close does nothing; after a failure it releases
				// the handle, which also ends any volume lock still held.
				remounter.Close();
			}
		}
	}
}
