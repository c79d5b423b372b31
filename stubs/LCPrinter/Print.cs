// Stand-in for the LCPrinter print plug-in: each copy goes to a spool folder (env LCPRINTER_SPOOL, default <temp>/lcprinter).
using System;
using System.IO;

namespace LCPrinter
{
    public static class Print
    {
        public static void PrintTexture(byte[] png, int copies, string printer)
        {
            for (int i = 0; i < copies; i++)
            {
                string path = Spool(".png");
                File.WriteAllBytes(path, png);
                Console.WriteLine("print: " + png.Length + " bytes of PNG to " + (string.IsNullOrEmpty(printer) ? "the default printer" : printer) + ", spooled as " + path);
            }
        }

        public static void PrintTextureByPath(string path, int copies, string printer)
        {
            for (int i = 0; i < copies; i++)
            {
                string copy = Spool(Path.GetExtension(path));
                File.Copy(path, copy);
                Console.WriteLine("print: " + path + " to " + (string.IsNullOrEmpty(printer) ? "the default printer" : printer) + ", spooled as " + copy);
            }
        }

        static string Spool(string extension)
        {
            string folder = Environment.GetEnvironmentVariable("LCPRINTER_SPOOL") ?? Path.Combine(Path.GetTempPath(), "lcprinter");
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, DateTime.Now.ToString("yyyyMMddHHmmssfff") + "-" + Guid.NewGuid().ToString("N").Substring(0, 6) + extension);
        }
    }
}
