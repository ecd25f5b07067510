// Stand-in for IWshRuntimeLibrary (Windows Script Host, not available here): Save() writes a Shell Link
// (.lnk, MS-SHLLINK) file at the shortcut's path. The target goes in an environment-variable data block;
// description, working folder, arguments and icon go in the link's string data.
using System;
using System.IO;
using System.Text;

namespace IWshRuntimeLibrary
{
    public class WshShell
    {
        public IWshShortcut_Class CreateShortcut(string pathLink) => new IWshShortcut_Class(pathLink);
    }

    public class IWshShortcut_Class
    {
        readonly string path;
        internal IWshShortcut_Class(string pathLink) { path = pathLink; }

        public string TargetPath { get; set; }
        public string Arguments { get; set; }
        public string WorkingDirectory { get; set; }
        public string Description { get; set; }
        public string IconLocation { get; set; }
        public int WindowStyle { get; set; } = 1;

        public void Save()
        {
            string[] strings = { Description, WorkingDirectory, Arguments, IconLocation };
            uint[] bits = { 0x4, 0x10, 0x20, 0x40 };   // HasName, HasWorkingDir, HasArguments, HasIconLocation
            uint flags = 0x80 | 0x200;                 // IsUnicode, HasExpString
            for (int i = 0; i < 4; i++) if (!string.IsNullOrEmpty(strings[i])) flags |= bits[i];
            using (var w = new BinaryWriter(File.Create(path)))
            {
                w.Write(0x4C);
                w.Write(new Guid("00021401-0000-0000-C000-000000000046").ToByteArray());
                w.Write(flags);
                w.Write(new byte[36]);   // attributes, three file times, size, icon index
                w.Write(WindowStyle);
                w.Write(new byte[12]);   // hot key, reserved
                foreach (var s in strings)
                    if (!string.IsNullOrEmpty(s)) { w.Write((ushort)s.Length); w.Write(Encoding.Unicode.GetBytes(s)); }
                w.Write(0x314);
                w.Write(0xA0000001);
                w.Write(Fixed(Encoding.Default.GetBytes(TargetPath), 260));
                w.Write(Fixed(Encoding.Unicode.GetBytes(TargetPath), 520));
                w.Write(0);
            }
        }

        static byte[] Fixed(byte[] text, int size)
        {
            var b = new byte[size];
            Array.Copy(text, b, Math.Min(text.Length, size - 2));
            return b;
        }
    }
}
