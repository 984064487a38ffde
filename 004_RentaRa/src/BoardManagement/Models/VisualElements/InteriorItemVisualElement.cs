using System;
using System.Windows.Media.Imaging;

namespace RentaRa.BoardManagement.Models.VisualElements
{
    /// <summary>
    /// Represents interior items in custom designed room <see cref="Interior"/>
    /// </summary>
    public class InteriorItemVisualElement : BaseVisualElement
    {
        public InteriorItemVisualElement()
        {
            ZIndex = 2;
        }

        /// <summary>
        /// Path to image of the interior item
        /// </summary>
        public string ImagePath { get; set; }

        /// <summary>
        /// Width of interior item image in pixels
        /// </summary>
        public double ImageWidth => Image.PixelWidth;

        /// <summary>
        /// Height of interior item image in pixels
        /// </summary>
        public double ImageHeight => Image.PixelHeight;

        /// <summary>
        /// Interior item image
        /// </summary>
        public BitmapImage Image
        {
            get
            {
                var bmp = new BitmapImage();

                bmp.BeginInit();

                bmp.CacheOption = BitmapCacheOption.OnLoad;
                bmp.UriSource = new Uri(ImagePath, UriKind.Absolute);

                bmp.EndInit();

                return bmp;
            }
        }
    }
}
