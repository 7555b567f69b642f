namespace Sony.MemoryCardManagementUtility.Lib.Backup
{
    /// <summary>
    /// One backup destination: where the copy goes, its name in messages, its slot and the path
    /// the user entered.
    /// </summary>
    public class BackupDestination
    {
        /// <summary>
        /// The folder the tree is copied into. Before Utility.SetDestinations it is the entered
        /// folder, afterwards the numbered backup folder inside it.
        /// </summary>
        public string Path { get; private set; }
        public string MessagePath { get; private set; }
        /// <summary>
        /// Zero-based slot of the destination on the screen.
        /// </summary>
        public int Number { get; private set; }
        public string InputPath { get; private set; }

        public BackupDestination(string path, string messagePath, int number, string rawPath)
        {
            Path = path;
            MessagePath = messagePath;
            Number = number;
            InputPath = rawPath;
        }
    }
}
