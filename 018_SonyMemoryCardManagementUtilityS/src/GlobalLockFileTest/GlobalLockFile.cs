using System;

namespace GlobalLockFileTest {
    /// <summary>
    ///    System wide lock file
    /// </summary>
    class GlobalLockFile : IDisposable {
        System.String path;
        System.IO.FileStream fs;
        const int CheckInterval = 200;

        /// <summary>
        ///    Constructor
        /// </summary>
        /// <param name="dir"> Full path to the directory in which to create a lock file.
        ///                    Please specify the directory which exists in an application start.
        ///    </param>
        /// <param name="name"> Name of the lock file.
        ///                     only designate the file name and does not pass through the directory.
        /// </param>
        /// <param name="timeout">
        ///    Maximum standby time. If you can not  create a lock file by this time, the TimeoutException exception will be thrown.
        ///
        ///    Furthermore, the file not unlocked because an application is terminated abnormally etc. is regarded as free.
        /// </param>
        public GlobalLockFile(System.String dir, System.String name, System.Double timeout = 5.0) {
            path = System.IO.Path.Combine(dir, name);
            System.Double t = 0.0;
            // Time is counted only for sleeps, so the real wait can exceed the timeout. A timeout
            // of zero or less makes no attempt and throws. With the default 5.0, the loop waits up
            // to 25 intervals of 200 ms.
            while (t < timeout) {
                // Securing a lock file name
                try {
                    // CreateNew fails if the file already exists. FileShare.None stops others from
                    // opening it while this instance holds it.
                    fs = new System.IO.FileStream(
                            path, System.IO.FileMode.CreateNew,
                            System.IO.FileAccess.Write, System.IO.FileShare.None);
                    // The lock success since the file was occupied in above try.
                    break;
                } catch (System.Exception) {
                    // If there is already a file (When another application is running,
                    // or the last time is not cleaned normally), terminate  locked file securement.
                }
                // Check whether it is a file left locked by a previous run,
                // and remove it if so.
                try {
                    // An exclusive open succeeds only when no process holds the file, which marks
                    // it as a leftover. It is deleted and creation is retried at once, without
                    // counting time.
                    var tmp = new System.IO.FileStream(
                                 path, System.IO.FileMode.Open,
                                 System.IO.FileAccess.Write, System.IO.FileShare.None);
                    tmp.Close();
                    System.IO.File.Delete(path);
                    continue;
                } catch (System.Exception) {
                }
                // Another process still holds the lock; wait a while before retrying.
                System.Threading.Thread.Sleep(CheckInterval);
                t += CheckInterval * 0.001;// msec to sec
            }
            // If the time limit has passed, it is a timeout error.
            if (fs == null) {
                // The loop ran out of time without holding the file.
                throw new System.TimeoutException();
            }
        }

        /// <summary>
        ///    Erase a lock file.
        /// </summary>
        public void Dispose() {
            // An instance that never got the lock deletes nothing, so it cannot remove another
            // process's lock file. The stream is closed before the delete because this process
            // opened it with no sharing. Errors are ignored so disposal never throws.
            if (fs != null) {
                try {
                    fs.Close();
                    System.IO.File.Delete(path);
                } catch (System.Exception) {
                }
            }
        }
    }
}
