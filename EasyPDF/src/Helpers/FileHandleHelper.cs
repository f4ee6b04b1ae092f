using System;
using System.IO;

namespace EasyPDF.Helpers
{
    /// <summary>
    /// Provides support to detect whether it is possible to access a certain file for exclusive write access.
    /// </summary>
    public static class FileHandleHelper
    {
        /// <summary>
        /// Checks whether a file is locked and gives back a boolean value indicating whether it was possible
        /// to setup an exclusive handle on the file.
        /// </summary>
        /// <param name="fileInfo">file info of the file to check</param>
        /// <returns><c>true</c> if it was possible to access the file exlusively, <c>false</c> otherwise</returns>
        public static bool CanGetExclusiveHandle(this FileInfo fileInfo)
        {
            // Any failure, such as a missing file, a file in use or no rights, is reported as "not
            // exclusive".
            try
            {
                // FileShare.None fails if any other handle is open, even one that only reads.
                using (var stream = fileInfo.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                    stream.Close();
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <inheritdoc cref="CanGetExclusiveHandle(FileInfo)"/>
        /// <param name="filePath">file path of the file to check (see <see cref="FileInfo.FullName"/>)</param>
        public static bool CanGetExclusiveHandle(string filePath)
        {
            try
            {
                // A malformed path makes the FileInfo constructor throw, and that is also reported
                // as false.
                return CanGetExclusiveHandle(new FileInfo(filePath));
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
