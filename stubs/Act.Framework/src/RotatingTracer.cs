/*
 * Stand-in for the host's rotating trace file: lines go to a file in the temporary folder, which is
 * moved aside once it passes a megabyte.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Act.Framework.BusinessLink.Synchronization.Logging
{
    public class RotatingTracer
    {
        private const long MaxLength = 1024 * 1024;
        private static readonly RotatingTracer instance = new RotatingTracer(Path.Combine(Path.GetTempPath(), "ActBusinessLink.log"));
        private readonly string path;

        private RotatingTracer(string path)
        {
            this.path = path;
        }

        public static RotatingTracer Instance
        {
            get { return instance; }
        }

        public void WriteLine(string message)
        {
            Append("INFO", message);
        }

        public void Write(string message, TraceLevel level)
        {
            Append(level.ToString().ToUpperInvariant(), message);
        }

        public void WriteException(string message)
        {
            Append("ERROR", message);
        }

        public void WriteException(Exception ex)
        {
            Append("ERROR", ex.ToString());
        }

        private void Append(string level, string message)
        {
            lock (this)
            {
                FileInfo file = new FileInfo(path);
                if (file.Exists && file.Length > MaxLength)
                {
                    File.Copy(path, path + ".1", true);
                    File.Delete(path);
                }
                File.AppendAllText(path, string.Format("{0:u} {1} {2}{3}", DateTime.Now, level, message, Environment.NewLine));
            }
        }
    }
}
