using System;
using System.Windows;

namespace Dravevio.LogicController.Gui.Controls
{
    /// <summary>
    /// The brushes, images and styles the diagram draws with (Resources/Styles.xaml); a resource of the same key above
    /// the element takes precedence
    /// </summary>
    public static class StylesDictionary
    {
        private static ResourceDictionary _dictionary;

        public static ResourceDictionary Dictionary
        {
            get
            {
                return _dictionary ?? (_dictionary = new ResourceDictionary { Source = new Uri("/Dravevio.LogicController.Gui;component/Resources/Styles.xaml", UriKind.Relative) });
            }
        }

        public static T Get<T>(FrameworkElement element, string key)
        {
            var resource = element != null ? element.TryFindResource(key) : null;
            return (T)(resource ?? Dictionary[key]);
        }
    }
}
