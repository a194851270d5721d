/*
 * Splits a byte buffer into records of type T, lazily, so nothing is read until the sequence is
 * enumerated. Each new T deserializes itself from one shared MemoryStream, so it starts where the
 * previous record stopped. Decoding ends at the end of the buffer or at the first failure, which
 * is logged.
 */
namespace Dravevio.LogicController.Pipes
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    public static class PipeDataFactory
    {
        public static IEnumerable<T> Create<T>(byte[] dataBytes, ILogger logger)
            where T : PipeData, new()
        {
            using (var stream = new MemoryStream(dataBytes))
            {
                while (stream.Position < stream.Length)
                {
                    T data;
                    // After a failure, the bytes left in the buffer are dropped; records already
                    // yielded stay delivered.
                    if (!CreateNext(stream, logger, out data))
                    {
                        break;
                    }

                    yield return data;
                }
            }
        }

        private static bool CreateNext<T>(MemoryStream stream, ILogger logger, out T data)
            where T : PipeData, new()
        {
            data = new T();
            try
            {
                // Deserialize must consume at least one byte for each record, or the loop would
                // never reach the end of the stream.
                data.Deserialize(stream); // invoke deserialize since we don't know the type here....
                return true;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return false;
            }
        }
    }
}
