// Stands in for the Extended WPF Toolkit's check combo box: a combo box whose items are checked into SelectedItems,
// showing the selection joined by Delimiter.
namespace Xceed.Wpf.Toolkit
{
    using System.Collections;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    public class CheckComboBox : ComboBox
    {
        public static readonly DependencyProperty DelimiterProperty = DependencyProperty.Register("Delimiter", typeof(string), typeof(CheckComboBox), new PropertyMetadata(",", (d, e) => ((CheckComboBox)d).ShowSelection()));

        public CheckComboBox()
        {
            var selectedItems = new ObservableCollection<object>();
            selectedItems.CollectionChanged += (sender, args) => ShowSelection();
            SelectedItems = selectedItems;
            IsEditable = true;
            IsReadOnly = true;
        }

        public string Delimiter
        {
            get { return (string)GetValue(DelimiterProperty); }
            set { SetValue(DelimiterProperty, value); }
        }

        public IList SelectedItems { get; private set; }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            var checkBox = new CheckBox { Content = item, IsChecked = SelectedItems.Contains(item) };
            checkBox.Checked += (sender, args) =>
                {
                    if (!SelectedItems.Contains(item))
                    {
                        SelectedItems.Add(item);
                    }
                };
            checkBox.Unchecked += (sender, args) => SelectedItems.Remove(item);
            ((ComboBoxItem)element).Content = checkBox;
        }

        private void ShowSelection()
        {
            // Only Text receives the joined selection here. The toolkit's CheckComboBox also keeps
            // its SelectedValue string in step with SelectedItems, and this stub has no
            // SelectedValue.
            Text = string.Join(Delimiter, SelectedItems.Cast<object>());
        }
    }
}
