using System;
using System.Windows.Media;

namespace RentaRa.BoardManagement.Models.VisualElements
{
    /// <summary>
    /// Represents board item in default and custom designed rooms <see cref="TableButton"/>
    /// </summary>
    public class BoardVisualElement : BaseVisualElement
    {
        public BoardVisualElement()
        {
            ZIndex = 3;
        }

        /// <summary>
        /// TableId of a board
        /// </summary>
        public int TableId { get; set; }

        /// <summary>
        /// Customer/s name on a board
        /// </summary>
        public string CustomerName { get; set; }

        /// <summary>
        /// Board name/number
        /// </summary>
        public int TableNumber { get; set; }

        /// <summary>
        /// Last modiefied 
        /// </summary>
        public DateTime? LastModified { get; set; }

        /// <summary>
        /// Number of guests on board
        /// </summary>
        public int? NumberOfGuests { get; set; }

        /// <summary>
        /// Is board circular
        /// </summary>
        public bool IsCircle { get; set; }

        /// <summary>
        /// Image name for Vipps QR code
        /// </summary>
        public string TableQrCodeImageNameForVipps { get; set; }

        /// <summary>
        /// Image link (path) for Vipps QR code
        /// </summary>
        public string TableQrCodeImageLinkForVipps { get; set; }

        /// <summary>
        /// Is board has any items
        /// </summary>
        public bool IsAnyProducts { get; set; }

        /// <summary>
        /// How much all the items on a board are worth
        /// </summary>
        public decimal BoardTotalPrice { get; set; }

        /// <summary>
        /// Rectangle item background color
        /// </summary>
        public SolidColorBrush Color
        {
            get
            {
                if(!IsAnyProducts)
                {
                    return new SolidColorBrush(Colors.White);
                }
                else
                {
                    return new SolidColorBrush((Color)ColorConverter.ConvertFromString("#66A1FC"));
                }
            }
        }

        /// <summary>
        /// Table name font size depending on the size of the board
        /// </summary>
        public int TableNumberFontSize => FontSizeCalculator(20, 4);

        /// <summary>
        /// Customer name font size depending on the size of the board
        /// </summary>
        public int CustomerNameFontSize => FontSizeCalculator(8, 2);

        /// <summary>
        /// Number of guests font size depending on the size of the board
        /// </summary>
        public int NumberOfGuestsFontSize => FontSizeCalculator(12, 3);

        /// <summary>
        /// Board total price font size depending on the size of the board
        /// </summary>
        public int BoardTotalPriceFontSize => FontSizeCalculator(10, 3);

        /// <summary>
        /// Last modiefied font size depending on the size of the board
        /// </summary>
        public int LastModifiedFontSize => FontSizeCalculator(15, 3);

        /// <summary>
        /// Font size calculator
        /// </summary>
        /// <param name="baseValue">Starting font size value</param>
        /// <param name="raiseStep">Font size raising times value</param>
        /// <returns></returns>
        public int FontSizeCalculator(int baseValue, int raiseStep)
        {
            var fontSize = baseValue;

            var minWidthOrHeight = Height <= Width ? Height : Width;

            for (var i = 64; i < minWidthOrHeight; i += 32)
            {
                fontSize += raiseStep;
            }

            return fontSize;
        }
    }
}
