/*
 * Opens files with retries while the open fails with an error that IsFileLocked treats as a lock.
 * Any other IOException propagates at once.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace Peldevio.Infrastructure.IO
{
    public static class FileEx
    {
        public static FileStream AttemptOpen(string path, FileMode fileMode, FileAccess fileAccess, FileShare fileShare, int maxAttemptCount = 4)
        {
            return AttemptOpen(path, fileMode, fileAccess, fileShare, 1.Seconds(), maxAttemptCount);
        }

        public static FileStream AttemptOpen(string path, FileMode fileMode, FileAccess fileAccess, FileShare fileShare, TimeSpan waitInterval, int maxAttemptCount = 4)
        {
            int attemptCount = 0;

            while (true)
            {
                try
                {
                    return File.Open(path, fileMode, fileAccess, fileShare);
                }
                catch (IOException ex)
                {
                    if (!IsFileLocked(ex))
                    {
                        throw;
                    }

                    // Up to maxAttemptCount + 1 opens are tried. With the default of 4, the fifth
                    // failure raises attemptCount to 5, which exceeds 4 and throws after four
                    // waits.
                    if (++attemptCount > maxAttemptCount)
                    {
                        throw new IOException("The file is still locked after {0} attempts at opening.".F(attemptCount), ex);
                    }

                    Thread.Sleep(waitInterval);
                    // Lets queued finalizers run before the next try, since they may close
                    // abandoned streams that still hold the file.
                    GC.WaitForPendingFinalizers();
                }
            }
        }

        private static bool IsFileLocked(IOException exception)
        {
            // The mask (1 << 16) - 1 is 0xFFFF, so only the low 16 bits of the HRESULT, where the
            // error code sits, are compared.
            int code = Marshal.GetHRForException(exception) & ((1 << 16) - 1);

            return code == 32 || code == 33;
        }
    }
}
