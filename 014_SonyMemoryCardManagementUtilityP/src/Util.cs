/*
 * Declares an empty class Util with only a parameterless constructor.
 */
namespace Sony.MemoryCardManagementUtility.PSZ.Information
{
    class Util
    {
        public Util()
        {
        }
    }
}
