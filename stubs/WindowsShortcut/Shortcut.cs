// Stand-in for WindowsShortcut.Shortcut, the outside library the installer makes its Windows shortcuts
// with, which no registry serves. It writes a real .lnk file in the Shell Link binary format: the
// header (with the target's attributes, times and size when the target exists), a LinkInfo that
// holds the target as its local base path, then the description, the path relative to the
// shortcut, the working folder, the arguments and the icon as Unicode StringData.
using System;
using System.IO;
using System.Text;

namespace WindowsShortcut
{
    public class Shortcut
    {
        public string Path { get; set; }
        public string Arguments { get; set; }
        public string WorkingDirectory { get; set; }
        public string IconLocation { get; set; }
        public string Description { get; set; }

        public void Save(string lnkPath)
        {
            string relative = RelativePath(lnkPath, Path);
            // HasLinkInfo | IsUnicode, then one flag for each string that is written.
            uint flags = 0x02 | 0x80;
            if (!string.IsNullOrEmpty(Description)) flags |= 0x04;
            if (relative != null) flags |= 0x08;
            if (!string.IsNullOrEmpty(WorkingDirectory)) flags |= 0x10;
            if (!string.IsNullOrEmpty(Arguments)) flags |= 0x20;
            if (!string.IsNullOrEmpty(IconLocation)) flags |= 0x40;

            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            bool exists = File.Exists(Path);
            FileInfo target = exists ? new FileInfo(Path) : null;
            w.Write(0x4C);
            w.Write(new Guid("00021401-0000-0000-C000-000000000046").ToByteArray());
            w.Write(flags);
            w.Write(exists ? (uint)target.Attributes : 0u);
            w.Write(exists ? target.CreationTimeUtc.ToFileTimeUtc() : 0L);
            w.Write(exists ? target.LastAccessTimeUtc.ToFileTimeUtc() : 0L);
            w.Write(exists ? target.LastWriteTimeUtc.ToFileTimeUtc() : 0L);
            w.Write(exists ? (uint)target.Length : 0u);
            w.Write(0);              // icon index
            w.Write(1);              // SW_SHOWNORMAL
            w.Write((ushort)0);      // hot key
            w.Write((ushort)0);
            w.Write(0L);

            // LinkInfo with the Unicode offsets (header size 0x24), a fixed-drive VolumeID with an
            // empty label, and the target as LocalBasePath with an empty CommonPathSuffix.
            byte[] ansi = Encoding.Default.GetBytes(Path + "\0");
            byte[] unicode = Encoding.Unicode.GetBytes(Path + "\0");
            int volumeId = 0x24, basePath = volumeId + 17, suffix = basePath + ansi.Length;
            int basePathUnicode = suffix + 1, suffixUnicode = basePathUnicode + unicode.Length;
            w.Write(suffixUnicode + 2);
            w.Write(0x24);
            w.Write(1);              // VolumeIDAndLocalBasePath
            w.Write(volumeId);
            w.Write(basePath);
            w.Write(0);              // no CommonNetworkRelativeLink
            w.Write(suffix);
            w.Write(basePathUnicode);
            w.Write(suffixUnicode);
            w.Write(17);             // VolumeID: size, DRIVE_FIXED, serial, label offset, empty label
            w.Write(3);
            w.Write(0);
            w.Write(0x10);
            w.Write((byte)0);
            w.Write(ansi);
            w.Write((byte)0);
            w.Write(unicode);
            w.Write((ushort)0);

            foreach (string s in new string[] { Description, relative, WorkingDirectory, Arguments, IconLocation })
            {
                if (string.IsNullOrEmpty(s)) continue;
                w.Write((ushort)s.Length);
                w.Write(Encoding.Unicode.GetBytes(s));
            }
            w.Write(0);              // terminal block of the extra data
            w.Flush();
            File.WriteAllBytes(lnkPath, ms.ToArray());
        }

        /// <summary>
        /// The target as the shell keeps it relative to the shortcut's folder (".\x.exe", "..\a\x.exe"),
        /// or null when the two share no root (another drive, or a web address).
        /// </summary>
        private static string RelativePath(string lnkPath, string target)
        {
            string[] from = lnkPath.Split('\\', '/');
            string[] to = target.Split('\\', '/');
            int n = 0;
            while (n < from.Length - 1 && n < to.Length - 1 && string.Equals(from[n], to[n], StringComparison.OrdinalIgnoreCase))
                n++;
            if (n == 0) return null;
            StringBuilder sb = new StringBuilder(n == from.Length - 1 ? ".\\" : "");
            for (int i = n; i < from.Length - 1; i++) sb.Append("..\\");
            return sb.Append(string.Join("\\", to, n, to.Length - n)).ToString();
        }
    }
}
