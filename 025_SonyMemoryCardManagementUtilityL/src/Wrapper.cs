/*
 * Holds one value of the type argument in a public field that can be reassigned.
 */
namespace Sony.MemoryCardManagementUtility.Lib
{
    public class Wrapper<Type>
    {
        public Type data;

        public Wrapper(Type x)
        {
            this.data = x;
        }
    }
}
