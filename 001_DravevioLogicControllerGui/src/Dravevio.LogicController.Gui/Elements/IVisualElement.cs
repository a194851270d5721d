/*
 * Declares what a worksheet element exposes: position, size with lower bounds, stacking order,
 * remark, meta information, and cloning with a name source.
 */
using System;
using System.Windows;

namespace Dravevio.LogicController.Gui.Elements
{
    /// <summary>
    /// An element drawn on a worksheet.
    /// </summary>
    public interface IVisualElement : IObject
    {
        Point Position { get; set; }
        double Width { get; set; }
        double Height { get; set; }
        double MinWidth { get; }
        double MinHeight { get; }
        int ZIndex { get; }
        string Remark { get; set; }
        MetaInformation MetaInfo { get; }
        IVisualElement Clone(Func<string> nameProvider);
    }
}
