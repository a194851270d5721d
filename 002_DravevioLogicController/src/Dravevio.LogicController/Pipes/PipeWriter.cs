/*
 * Writes serialized T records to a pipe path through a FileStream opened on first use, with a
 * one-byte buffer and write-through, and flushes after each record. A failed write closes the
 * stream and retries once on a freshly opened one; a second failure is only logged. Dispose only
 * closes the current stream, so the next Write opens it again.
 */
namespace Dravevio.LogicController.Pipes
{
    using System;
    using System.IO;

    public class PipeWriter<T> : IDisposable
        where T : PipeData
    {
        public PipeWriter(string pipe, ILogger logger)
        {
            _pipe = pipe;
            _logger = new TypeInfoLogger(GetType(), logger);
        }

        public void Write(T data)
        {
            Write(data, true);
        }

        private void Write(T data, bool retry)
        {
            // The lock keeps concurrent writes apart; OnDemandCreateWriter and Dispose take it
            // again, which Monitor allows on the same thread.
            lock (_lockObject)
            {
                // If opening fails, _writer stays null and the Write below throws, which takes the
                // same close-and-retry path.
                this.OnDemandCreateWriter();

                this._logger.Info("Writing {0}", data);
                // Serialize runs outside the try, so its exceptions reach the caller without being
                // logged.
                var dataBytes = data.Serialize();
                try
                {
                    this._writer.Write(dataBytes, 0, dataBytes.Length);
                    this._writer.Flush(true);
                    this._logger.Info("... Done Writing {0}", data);
                }
                catch (Exception e)
                {
                    this._logger.Error(e);
                    this.Dispose();
                    if (retry)
                    {
                        Write(data, false);
                    }
                }
            }
        }

        private void OnDemandCreateWriter()
        {
            lock (_lockObject)
            {
                if (this._writer == null)
                {
                    try
                    {
                        _logger.Info("Creating writer pipe...");
                        this._writer = new FileStream(_pipe, FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1, FileOptions.WriteThrough);
                        _logger.Info("Done.");
                    }
                    catch (Exception e)
                    {
                        this._logger.Error(e);
                    }
                }
            }
        }

        public void Dispose()
        {
            lock (_lockObject)
            {
                if (this._writer != null)
                {
                    try
                    {
                        this._writer.Dispose();
                    }
                    catch (Exception e)
                    {
                        this._logger.Error(e);
                    }

                    this._writer = null;
                }
            }
        }

        private readonly string _pipe;
        private readonly TypeInfoLogger _logger;
        private FileStream _writer;

        private readonly object _lockObject = new object();
    }
}
