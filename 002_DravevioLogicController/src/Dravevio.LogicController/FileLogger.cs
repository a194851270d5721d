/*
 * Logger that writes messages to a UTF-8 file by overriding DoWrite from SimpleLogger. It holds
 * the file handle until Dispose.
 */
using System;
using System.IO;
using System.Text;

namespace Dravevio.LogicController
{
  public class FileLogger : SimpleLogger, IDisposable
  {
    public FileLogger(FileInfo file, Boolean overwrite = true, Boolean autoflush = false, LogLevel level = LogLevel.Info)
      : base(level)
    {
      // A missing parent directory is created so that opening the file does not fail.
      if (!file.Directory.Exists)
        file.Directory.Create();
      // Create truncates an existing file and Append adds to it. ReadWrite sharing lets other
      // readers open the log while it is being written.
      _stream = new FileStream(file.FullName, overwrite ? FileMode.Create : FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
      _writer = new StreamWriter(_stream, Encoding.UTF8) { AutoFlush = autoflush };
    }

    public FileLogger(String file, Boolean overwrite = true, Boolean autoflush = false, LogLevel level = LogLevel.Info)
      : this(new FileInfo(file), overwrite, autoflush, level)
    { }

    public void Dispose()
    {
      // The null check makes a second Dispose do nothing. DoWrite must not run after Dispose,
      // because the writer is then null.
      if (_writer != null)
      {
        _writer.Flush();
        _writer.Dispose();
        _writer = null;
        _stream.Dispose();
        _stream = null;
      }
    }

    protected override void DoWrite(string message)
    {
      _writer.Write(message);
    }

    private StreamWriter _writer;
    private FileStream _stream;
  }
}
