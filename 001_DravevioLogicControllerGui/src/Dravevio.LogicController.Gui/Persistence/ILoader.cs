/*
 * Reads a layout from a stream, either as a new layout or into a given one.
 */
using System.IO;

namespace Dravevio.LogicController.Gui.Persistence
{
    public interface ILoader
    {
        Layout Load(Stream source);

        Layout LoadInto(Stream source, Layout targetLayout);
    }
}
