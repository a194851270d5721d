namespace Dravevio.LogicController.Gui.PropertyEditor
{
    using System.ComponentModel;

    /// <summary>
    /// What a field of the property grid edits: the value of a point, a parameter or a datapoint subtype.
    /// </summary>
    public interface IValueProxy : INotifyPropertyChanged
    {
        object Value { get; set; }

        bool CanEditValue { get; }

        bool CanEditVisibility { get; }

        /// <summary>
        /// InPointProxy uses this for the minimum and maximum it reports when a value overflows.
        /// </summary>
        Datatype CurrentDataType { get; }
    }
}
