namespace RentaRa.BoardManagement.Models.VisualElements
{
    /// <summary>
    /// Base abstract class of visual elements
    /// </summary>
    public abstract class BaseVisualElement
    {
        /// <summary>
        /// X position of visual element
        /// </summary>
        public int PositionX { get; set; }

        /// <summary>
        /// Y position of visual element
        /// </summary>
        public int PositionY { get; set; }

        /// <summary>
        /// Width of visual element
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// Height of visual element
        /// </summary>
        public int Height { get; set; }

        /// <summary>
        /// Visual element z-index
        /// </summary>
        public int ZIndex { get; protected set; }
    }
}
