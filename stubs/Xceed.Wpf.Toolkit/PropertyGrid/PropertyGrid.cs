// Stands in for the Extended WPF Toolkit's property grid: lists the browsable properties of the selected object by
// category and property order, each with its editor.
namespace Xceed.Wpf.Toolkit.PropertyGrid
{
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    public class PropertyGrid : ContentControl
    {
        /// <summary>
        /// Only SelectedObject is offered here, and a change to it rebuilds every row. The
        /// toolkit's grid also has properties such as IsCategorized and ShowSearchBox, while this
        /// stub always groups by category and has no search box.
        /// </summary>
        public static readonly DependencyProperty SelectedObjectProperty = DependencyProperty.Register("SelectedObject", typeof(object), typeof(PropertyGrid), new PropertyMetadata(null, (d, e) => ((PropertyGrid)d).ShowProperties()));

        public object SelectedObject
        {
            get { return GetValue(SelectedObjectProperty); }
            set { SetValue(SelectedObjectProperty, value); }
        }

        private void ShowProperties()
        {
            var rows = new Grid();
            rows.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            rows.ColumnDefinitions.Add(new ColumnDefinition());
            if (SelectedObject != null)
            {
                string category = null;
                var items = TypeDescriptor.GetProperties(SelectedObject).Cast<PropertyDescriptor>()
                    .Where(descriptor => descriptor.IsBrowsable)
                    .Select(descriptor => new PropertyItem(SelectedObject, descriptor))
                    .OrderBy(item => item.Category).ThenBy(item => item.PropertyOrder).ThenBy(item => item.DisplayName);
                foreach (var item in items)
                {
                    if (item.Category != category)
                    {
                        category = item.Category;
                        AddRow(rows, new TextBlock { Text = category, FontWeight = FontWeights.Bold }, null);
                    }

                    AddRow(rows, new TextBlock { Text = item.DisplayName, Margin = new Thickness(0, 0, 4, 0) }, item);
                }
            }

            Content = new ScrollViewer { Content = rows };
        }

        private static void AddRow(Grid rows, UIElement label, UIElement editor)
        {
            rows.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            Grid.SetRow(label, rows.RowDefinitions.Count - 1);
            rows.Children.Add(label);
            if (editor != null)
            {
                Grid.SetRow(editor, rows.RowDefinitions.Count - 1);
                Grid.SetColumn(editor, 1);
                rows.Children.Add(editor);
            }
        }
    }
}
