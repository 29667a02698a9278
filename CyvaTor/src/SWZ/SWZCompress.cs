using System.IO;
using System.IO.Compression;

namespace SWZ
{
    /// <summary>
    /// .swz 更新包：zip 压缩包，内含相对于程序目录的文件。
    /// </summary>
    public class SWZCompress
    {
        /// <summary>
        /// 把压缩包里的文件解压到 ToPath，已有的文件被覆盖。
        /// </summary>
        public static void DeCompress(string SwzPath, string ToPath)
        {
            using (ZipArchive zip = ZipFile.OpenRead(SwzPath))
            {
                foreach (ZipArchiveEntry entry in zip.Entries)
                {
                    // ExtractToFile does not create folders, so each entry's parent folder is
                    // created first.
                    string file = Path.Combine(ToPath, entry.FullName.Replace('\\', '/'));
                    // Directory entries have an empty Name; they are created and skipped.
                    if (entry.Name == "")
                    {
                        Directory.CreateDirectory(file);
                        continue;
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(file));
                    entry.ExtractToFile(file, true);
                }
            }
        }
    }
}
