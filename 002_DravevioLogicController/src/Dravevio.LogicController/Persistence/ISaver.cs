/*
 * Writes a Layout and returns the stream that holds it.
 */
using System.IO;
using Dravevio.LogicController.Circuitry;

namespace Dravevio.LogicController.Persistence
{
    public interface ISaver
    {
        Stream Save(Layout layout);
    }
}
