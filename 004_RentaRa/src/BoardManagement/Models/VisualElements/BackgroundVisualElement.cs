using System.Windows.Media;

namespace RentaRa.BoardManagement.Models.VisualElements
{
    /// <summary>
    /// Represents background items in custom designed room <see cref="BaseVisualElement"/>
    /// </summary>
    public class BackgroundVisualElement : BaseVisualElement
    {
        public BackgroundVisualElement()
        {
            ZIndex = 1;
        }

        /// <summary>
        /// Color of the background item
        /// </summary>
        public SolidColorBrush Color { get; set; }
    }
}
