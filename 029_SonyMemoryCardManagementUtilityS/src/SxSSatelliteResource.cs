/*
 * Publicly exposes Resource1.ResourceManager by forwarding each read of this property to it.
 */
using System.Resources;

namespace Sony.MemoryCardManagementUtility.SxS.SatelliteResource
{
	public static class SxSSatelliteResource
	{
		public static ResourceManager ResourceManager
		{
			get
			{
				return Resource1.ResourceManager;
			}
		}
	}
}
