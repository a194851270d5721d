/*
 * Turns a layout into a stream holding its saved form.
 */
using System.IO;

namespace Dravevio.LogicController.Gui.Persistence
{
    public interface ISaver
    {
        Stream Save(Layout layout);
    }
}
