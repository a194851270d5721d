/*
 * Turns COM object values arriving on a named pipe into value updates on the matching elements. At
 * construction it builds a table from COM object number to that object and its data type. Each
 * received ComObjectData is looked up in that table, converted from KNX bytes by a converter
 * chosen for the data type, and passed to the COM object. Elements added to the repository after
 * construction are not in the table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.ValueConverter;

namespace Dravevio.LogicController.Pipes
{
    public class ComObjectValueChangedDispatcher : IDisposable
    {
        private readonly IKnxValueConverterFactory _converterFactory;
        private readonly ILogger _logger;
        private readonly Dictionary<ushort, Info> _comObjects;
        private readonly PipeReader<ComObjectData> _reader;

        public ComObjectValueChangedDispatcher(string pipename, IObjectRepository repository, IKnxValueConverterFactory converterFactory, ILogger logger)
        {
            _converterFactory = converterFactory;
            _logger = logger;
            // The table is a snapshot of the external elements that have a COM object. Two
            // elements with the same COM object number make ToDictionary throw, and numbers are
            // cast to ushort to match ComObjectData.ComObjectNumber.
            _comObjects = repository.GetAll<IExternalElement>(element => element.ComObject != null).ToDictionary(element => (ushort)element.ComObject.Number, element => new Info(element.ComObject, element.DataType));
            // The reader is created after the table is built, so DataReceived always finds the
            // table filled.
            _reader = new PipeReader<ComObjectData>(pipename, bytes => PipeDataFactory.Create<ComObjectData>(bytes, logger), DataReceived, logger);
        }

        /// <summary>
        /// Numbers missing from the table are ignored. Any exception from conversion or from
        /// PopulateNewValue is logged and not passed back to the pipe reader.
        /// </summary>
        private void DataReceived(ComObjectData data)
        {
            try
            {
                _logger.Info("CO-Data received for {0}", data);
                Info info;
                if (_comObjects.TryGetValue(data.ComObjectNumber, out info))
                {
                    var value = _converterFactory.GetFor(info.Datatype).FromKnx(data.Data);
                    info.ComObject.PopulateNewValue(value);
                }
            }
            catch (Exception e)
            {
                _logger.Error(e);
            }
        }

        /// <summary>
        /// Disposing stops pipe reception by disposing the reader.
        /// </summary>
        public void Dispose()
        {
            if (_reader != null)
            {
                _reader.Dispose();
            }
        }

        /// <summary>
        /// Pairs a COM object with the data type that selects its value converter.
        /// </summary>
        private class Info
        {
            private readonly IComObject _comObject;
            private readonly Datatype _datatype;

            public Info(IComObject comObject, Datatype datatype)
            {
                _comObject = comObject;
                _datatype = datatype;
            }

            public IComObject ComObject
            {
                get { return _comObject; }
            }

            public Datatype Datatype
            {
                get { return _datatype; }
            }
        }
    }
}
