/*
 * Bundles a layout provider and a datatype query provider for commands to read.
 */
using System;
using Dravevio.LogicController.Gui.Elements;

namespace Dravevio.LogicController.Gui.Commands
{
    public class CommandContext : ICommandContext
    {
        /// <summary>
        /// Kept as a delegate so the layout is fetched when it is called rather than at
        /// construction; GetLayout hands out the delegate itself, not a Layout.
        /// </summary>
        private readonly Func<Layout> _layout;

        public CommandContext(Func<Layout> layout, IDatatypeQueryProvider datatypeQueryProvider)
        {
            _layout = layout;
            DatatypeQueryProvider = datatypeQueryProvider;
        }

        public Func<Layout> GetLayout()
        {
            return _layout;
        }

        public IDatatypeQueryProvider DatatypeQueryProvider { get; private set; }  
    }
}
