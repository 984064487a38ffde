/*
 * Picks the WPF data template for a room element from its runtime type and looks up a keyed
 * resource starting at the container. A container that is not a FrameworkElement, or an item of
 * any other type, gives null.
 */
using RentaRa.BoardManagement.Models.VisualElements;
using System.Windows;
using System.Windows.Controls;

namespace RentaRa.BoardManagement.Resources.TemplateSelectors
{
    public class VisualDataTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (!(container is FrameworkElement element))
            {
                return null;
            }

            switch (item)
            {
                case BoardVisualElement _:
                    // FindResource throws when the key cannot be found from the container upward,
                    // so each of these keys must be defined as a resource.
                    return (DataTemplate)element.FindResource("CustomBoardItemTemplate");
                case InteriorItemVisualElement _:
                    return (DataTemplate)element.FindResource("InteriorItemTemplate");
                case BackgroundVisualElement _:
                    return (DataTemplate)element.FindResource("BackgroundItemTemplate");
                default:
                    return null;
            }
        }
    }
}
