namespace Dravevio.LogicController.Gui.ViewModel
{
    /// <summary>
    /// The toolbox categories in the order they are shown
    /// </summary>
    public enum Order
    {
        /// <summary>
        /// The numbers set display order, not declaration order. ToolboxCategoryCollection casts
        /// plain integers to these members, and ToolboxCategory.Name shows the member name.
        /// </summary>
        InOutput = 0,
        BooleanOperator = 1,
        RelationalOperator = 2,
        Function = 3,
        Arithmetic = 4,
        Control = 5,
        Timer = 6,
        Memory = 7,
        Constant = 8,
        Converter = 9,
        Controller = 10,
        Gui = 11,
        Graphic = 12,
        OwnFunctionBlocks = 13,
        ImportedFunctionBlocks = 14,
        Marker = 15,
        Web = 16
    }
}
