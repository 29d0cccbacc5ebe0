/*
 * Extends StreamWriter so that each print, Write, println and WriteLine call flushes immediately.
 * The writer is built either on a named file or on the base stream of a BufferedWriter, so both
 * writers then share one stream. Close closes the writer and then disposes it.
 */
namespace Progress.Java.IO
{
    using System;
    using StreamWriter = System.IO.StreamWriter;

    public class PrintWriter : StreamWriter
    {
        public PrintWriter(string fname) : base(fname) { }

        public PrintWriter(BufferedWriter stream) : base(stream.BaseStream) { }

        public void print(string str)
        {
            base.Write(str);
            base.Flush();
        }

        public override void Write(string str)
        {
            base.Write(str);
            base.Flush();
        }

        public override void WriteLine(string str)
        {
            base.WriteLine(str);
            base.Flush();
        }

        public void println(string str)
        {
            base.WriteLine(str);
            base.Flush();
        }

        public override void Close()
        {
            base.Close();
            this.Dispose(true);
        }
    }
}
