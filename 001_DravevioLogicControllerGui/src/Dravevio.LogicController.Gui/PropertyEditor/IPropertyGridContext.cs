namespace Dravevio.LogicController.Gui.PropertyEditor
{
    using Dravevio.LogicController.Gui.Elements;

    /// <summary>
    /// What the descriptors and proxies of the property grid need to change the layout through commands.
    /// </summary>
    public interface IPropertyGridContext
    {
        ICommandCreator CommandCreator { get; }

        IDatatypeQueryProvider DatatypeQueryProvider { get; }

        IValueProxyCreator ValueProxyCreator { get; }

        /// <summary>
        /// Read each time a visibility command is built, so every command gets the layout current
        /// at that moment.
        /// </summary>
        Layout GetLayout();
    }
}
