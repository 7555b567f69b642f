using System;
using System.Collections.Generic;

namespace Sony.MemoryCardManagementUtility.Lib.Backup
{
    /// <summary>
    /// Thrown to stop a search or a copy that was cancelled.
    /// </summary>
    public class CancelException : Exception
    {
    }

    /// <summary>
    /// No backup number is free in every destination.
    /// </summary>
    public class ExceptionNoBackUpNumberFound : Exception
    {
        public IEnumerable<BackupDestination> Destinations { get; private set; }

        public ExceptionNoBackUpNumberFound(IEnumerable<BackupDestination> destinations)
        {
            Destinations = destinations;
        }
    }

    /// <summary>
    /// The source folder cannot be read.
    /// </summary>
    public class ExceptionBadSource : Exception
    {
        public ParallelTreeCopy Cp { get; private set; }

        public ExceptionBadSource(ParallelTreeCopy cp)
        {
            Cp = cp;
        }
    }

    /// <summary>
    /// A backup folder to be created already exists.
    /// </summary>
    public class ExceptionUsedPath : Exception
    {
        public ParallelTreeCopy Cp { get; private set; }

        public ExceptionUsedPath(ParallelTreeCopy cp)
        {
            Cp = cp;
        }
    }

    /// <summary>
    /// The same folder is given as more than one destination.
    /// </summary>
    public class ExceptionSamePath : Exception
    {
    }

    /// <summary>
    /// A destination lies inside the source.
    /// </summary>
    public class ExceptionPathDependency : Exception
    {
    }

    /// <summary>
    /// The destinations on Drive need more space than it has free.
    /// </summary>
    public class ExceptionNotEnoughDisk : Exception
    {
        public string Drive { get; private set; }

        public ExceptionNotEnoughDisk(string drive)
        {
            Drive = drive;
        }
    }

    /// <summary>
    /// A copied file or folder would have a path longer than Windows allows.
    /// </summary>
    public class ExceptionTooLongPath : Exception
    {
        public BackupDestination Destination { get; private set; }

        public ExceptionTooLongPath(BackupDestination destination)
        {
            Destination = destination;
        }
    }

    /// <summary>
    /// The entered destination is not an existing folder.
    /// </summary>
    public class ExceptionBadPath : Exception
    {
        public BackupDestination Destination { get; private set; }

        public ExceptionBadPath(BackupDestination destination)
        {
            Destination = destination;
        }
    }

    /// <summary>
    /// No destination is set.
    /// </summary>
    public class ExceptionNoDestination : Exception
    {
    }
}
