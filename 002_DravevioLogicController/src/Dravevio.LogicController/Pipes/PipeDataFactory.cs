namespace Dravevio.LogicController.Pipes
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    public static class PipeDataFactory
    {
        public static IEnumerable<T> Create<T>(MemoryStream stream, ILogger logger)
            where T : PipeData, new()
        {
            while (stream.Position < stream.Length)
            {
                T data;
                if (!CreateNext(stream, logger, out data))
                {
                    break;
                }

                yield return data;
            }
        }

        private static bool CreateNext<T>(MemoryStream stream, ILogger logger, out T data)
            where T : PipeData, new()
        {
            data = new T();
            var start = stream.Position;
            try
            {
                data.Deserialize(stream); // invoke deserialize since we don't know the type here....
                return true;
            }
            catch (EndOfStreamException)
            {
                // the message goes on in the next read: it stays in the stream from its start
                stream.Position = start;
                return false;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                stream.Position = stream.Length;
                return false;
            }
        }
    }
}
