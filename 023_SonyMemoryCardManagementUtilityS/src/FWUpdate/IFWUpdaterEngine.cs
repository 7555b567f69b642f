using System;
using System.Collections.Generic;

namespace Sony.MemoryCardManagementUtility.SxS.Main.FWUpdate
{
    /// <summary>
    /// Updates the firmware of one drive: Setup opens and checks it, Execute writes the image,
    /// End closes it. Grouping tells which drives are updated together.
    /// </summary>
    internal interface IFWUpdaterEngine
    {
        FWUpdaterDriveStatus Setup(string Drive, bool isJustCheck = true, bool VersionCheck = true);

        bool Execute();

        bool End();

        List<List<KeyValuePair<char, bool>>> Grouping(List<KeyValuePair<char, bool>> drives);
    }

    /// <summary>
    /// A step of the update failed; the message names the step.
    /// </summary>
    public class FWUpdaterEngineException : Exception
    {
        public FWUpdaterEngineException(string message)
            : base(message)
        {
        }
    }
}
