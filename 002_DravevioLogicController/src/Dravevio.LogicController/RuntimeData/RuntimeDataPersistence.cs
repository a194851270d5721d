/*
 * Saves and reloads the runtime state of the IRuntimeDataProvider objects in the current layout as
 * one stream. UseLayout picks the providers from a repository; Persist asks each for its bytes and
 * writes them, and Restore reads the stream back and hands each provider the fragment stored under
 * its Id. All three methods take the same lock, so a layout change cannot interleave with a save
 * or load.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Download;
using Dravevio.LogicController.Extensions;

namespace Dravevio.LogicController.RuntimeData
{
    public class RuntimeDataPersistence
    {
        private readonly object _lockObject = new object();
        private readonly Func<Stream> _createWriteStream;
        private readonly Func<Stream> _createReadStream;
        private readonly Action<Exception> _errorHandler;
        private readonly TypeInfoLogger _logger;

        private List<IRuntimeDataProvider> _persistable = new List<IRuntimeDataProvider>(0);

        public RuntimeDataPersistence(
           Func<Stream> createWriteStream,
           Func<Stream> createReadStream,
           Action<Exception> errorHandler,
           ILogger logger)
        {
            _createWriteStream = createWriteStream;
            _createReadStream = createReadStream;
            // A missing handler becomes a no-op and a missing logger becomes a NoLogger, so later
            // calls need no null checks.
            _errorHandler = errorHandler ?? (_ => {});
            _logger = new TypeInfoLogger(GetType(), logger ?? new NoLogger());
        }

        public void UseLayout(IObjectRepository repository)
        {
            lock (_lockObject)
            {
                // Replaces the whole provider list; before the first call the list is empty, so
                // Persist writes nothing and Restore hands fragments to no one.
                _persistable = repository.GetAll<IRuntimeDataProvider>().ToList();
            }
        }

        public void Restore()
        {
            lock (_lockObject)
            {
                try
                {
                    _logger.Info("Restoring persisted runtime data");
                    var dataFragments = new Dictionary<Id, byte[]>();
                    var stream = _createReadStream();
                    // A null stream means nothing was saved yet; it is logged, not treated as an
                    // error.
                    if (stream != null)
                    {
                        using (var reader = new LittleEndianBinaryReader(stream, true))
                        {
                            while (stream.Position < stream.Length)
                            {
                                // Each record is the provider Id, an int byte count, then that
                                // many bytes, repeated to the end of the stream; a repeated Id
                                // makes Add throw, which lands in the catch.
                                dataFragments.Add(reader.Read<Id>(), reader.ReadBytes(reader.Read<int>()));
                            }
                        }
                        _logger.Info("...{0} persisted elements found", dataFragments.Count);
                        // Providers with no stored fragment keep their current state; fragments
                        // whose Id matches no provider are ignored.
                        _persistable
                           .Where(persist => dataFragments.ContainsKey(persist.Id))
                           .Foreach(persist => persist.Restore(dataFragments[persist.Id]));
                    }
                    else
                    {
                        _logger.Info("...no data available");
                    }
                    _logger.Info("...done");
                }
                catch (Exception ex)
                {
                    _logger.Error(ex);
                    _errorHandler(ex);
                }
            }
        }

        public void Persist()
        {
            lock (_lockObject)
            {
                // Nothing is written unless at least one provider reports a change, but once
                // writing starts every provider is saved, so the file holds the full set.
                if (_persistable.Any(persist => persist.HasChanged))
                {
                    _logger.Info("Persisting runtime data");
                    try
                    {
                        var dataFragments = _persistable
                           .ToDictionary(persist => persist.Id, persist => persist.Persist());
                        _logger.Info("...{0} elements to persist", dataFragments.Count);
                        using (var writer = new LittleEndianBinaryWriter(_createWriteStream(), true))
                        {
                            dataFragments.Foreach(pair =>
                            {
                                writer.Write(pair.Key);
                                // Example: a 12-byte fragment is written as its Id, the int 12,
                                // then the 12 bytes, matching the read loop in Restore.
                                writer.Write(pair.Value.Length);
                                writer.Write(pair.Value);
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(ex);
                        _errorHandler(ex);
                    }
                    _logger.Info("...done");
                }
            }
        }
    }
}
