/*
 * Hands commands a function yielding the current layout, plus the datatype query provider.
 */
using System;
using Dravevio.LogicController.Gui.Elements;

namespace Dravevio.LogicController.Gui.Commands
{
    public interface ICommandContext
    {
        Func<Layout> GetLayout();

        IDatatypeQueryProvider DatatypeQueryProvider { get; }
    }
}
