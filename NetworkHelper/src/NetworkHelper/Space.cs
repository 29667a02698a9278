/*
 * Returns the total free bytes on drive C using DriveInfo.
 */
using System.IO;

namespace NetworkHelper
{
    internal class Space
    {
        public long GetCSpace()
        {
            DriveInfo drive = new DriveInfo("C");
            return drive.TotalFreeSpace;
        }
    }
}
