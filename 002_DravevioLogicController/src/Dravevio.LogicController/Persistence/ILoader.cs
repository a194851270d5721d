/*
 * Reads a Layout from a stream. ISaver is the reverse operation.
 */
using System.IO;
using Dravevio.LogicController.Circuitry;

namespace Dravevio.LogicController.Persistence
{
    public interface ILoader
    { 
        Layout Load(Stream source);
    }
}
