/*
 * Listens on a named pipe and turns each incoming frame into an engine command for a handler
 * supplied by the caller. The PipeReader built in the constructor parses raw bytes through
 * PipeDataFactory into EngineCommandData and hands each result to DataReceived, which logs it and
 * forwards only the command.
 */
using System;

namespace Dravevio.LogicController.Pipes
{
    public class CommandReceiver : IDisposable
    {
        private readonly Action<EngineCommand> _onCommand;
        private readonly TypeInfoLogger _logger;
        private PipeReader<EngineCommandData> _commandReader;

        public CommandReceiver(string pipe, Action<EngineCommand> onCommand, ILogger logger)
        {
            _onCommand = onCommand;
            _logger = new TypeInfoLogger(GetType(), logger);

            _commandReader = new PipeReader<EngineCommandData>(
                pipe,
                bytes => PipeDataFactory.Create<EngineCommandData>(bytes, logger),
                DataReceived,
                logger);
        }

        private void DataReceived(EngineCommandData data)
        {
            _logger.Info("Received {0}", data);
            _onCommand(data.Command);
        }

        public void Dispose()
        {
            // Setting the reader to null after disposing it makes repeated Dispose calls harmless.
            if( _commandReader != null )
            {
                _commandReader.Dispose();
                _commandReader = null;
            }
        }
    }
}
