namespace Dravevio.LogicController.Gui.PropertyEditor.Editors
{
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Input;

    using Dravevio.LogicController.Gui.Elements;

    using Xceed.Wpf.Toolkit;

    /// <summary>
    /// Check combo box of the in markers an out marker is linked to: closing the drop down commits the checked ones
    /// through <see cref="OnCommit"/> if they differ from the linked ones.
    /// </summary>
    public class CheckComboBoxSelectable : CheckComboBox
    {
        private readonly ObservableCollection<InMarkerElement> _linkedTo;

        public CheckComboBoxSelectable(ObservableCollection<InMarkerElement> linkedTo)
        {
            _linkedTo = linkedTo;
            DropDownClosed += (sender, args) =>
                {
                    if (OnCommit != null && !(SelectedItems.Count == _linkedTo.Count && _linkedTo.All(SelectedItems.Contains)))
                    {
                        OnCommit.Execute(SelectedItems);
                    }
                };
        }

        public ICommand OnCommit { get; set; }
    }
}
