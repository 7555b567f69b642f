/*
 * Runs an action on a dispatcher's thread: it is queued asynchronously on request, called directly
 * when the caller is already on that thread, and otherwise run synchronously through
 * Dispatcher.Invoke, which waits for it to finish.
 */
using System;
using System.Windows.Threading;

namespace Sony.MemoryCardManagementUtility.Lib
{
    public class Invoker
    {
        public static void Invoke(Dispatcher dispatcher, Action inner)
        {
            Invoke(dispatcher, false, inner);
        }

        public static void Invoke(Dispatcher dispatcher, bool asyncFlag, Action inner)
        {
            if (asyncFlag)
                dispatcher.BeginInvoke(inner);
            else if (dispatcher.CheckAccess())
                inner();
            else
                dispatcher.Invoke(inner);
        }
    }
}
