using System;

namespace Sony.PSFUtilWrapper
{
    /// <summary>
    /// Log hook of the wrapper: the host sets the two actions (warning and debug lines), and the
    /// wrapper writes through them. Nothing is written while an action is unset.
    /// </summary>
    public static class DebugLib
    {
        public static Action<string> WriteLogActionW;
        public static Action<string> WriteLogActionD;

        public static void WriteLogW(string msg)
        {
            WriteLogActionW?.Invoke(msg);
        }

        public static void WriteLogD(string msg)
        {
            WriteLogActionD?.Invoke(msg);
        }
    }
}
