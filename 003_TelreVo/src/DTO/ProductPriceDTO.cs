/*
 * Defines a product price record with its own status and message, a list wrapper built on
 * ApiResponse, and an ApiResponse subtype carrying a stock quantity. Each decimal is stored as
 * given and rounded to two places, midpoints away from zero, only when read, so the stored
 * precision is kept. The prices are not nullable and default to 0.
 */
using System;
using System.Collections.Generic;

namespace TelreVo.DTO
{
    public class ProductPriceDTO
    {
        public bool status { get; set; }
        public string message { get; set; }
        public int productId { get; set; }
        public string productNumber { get; set; }


        private decimal _productPriceExclVat;
        public decimal productPriceExclVat
        {
            get
            {
                // For example, 4.005 set here reads as 4.01 and 4.004 reads as 4.00.
                return decimal.Round(_productPriceExclVat, 2, MidpointRounding.AwayFromZero);
            }
            set
            {
                _productPriceExclVat = value;
            }
        }

        /// <summary>
        /// The incl and excl VAT prices are separate fields; nothing derives one from the other, so
        /// they agree only if the caller sets them to agree.
        /// </summary>
        private decimal _productPriceInclVat;
        public decimal productPriceInclVat
        {
            get
            {
                return decimal.Round(_productPriceInclVat, 2, MidpointRounding.AwayFromZero);
            }
            set
            {
                _productPriceInclVat = value;
            }
        }

        private decimal _takeawayPriceExclVat;
        public decimal takeawayPriceExclVat
        {
            get
            {
                return decimal.Round(_takeawayPriceExclVat, 2, MidpointRounding.AwayFromZero);
            }
            set
            {
                _takeawayPriceExclVat = value;
            }
        }

        private decimal _takeawayPriceInclVat;
        public decimal takeawayPriceInclVat
        {
            get
            {
                return decimal.Round(_takeawayPriceInclVat, 2, MidpointRounding.AwayFromZero);
            }
            set
            {
                _takeawayPriceInclVat = value;
            }
        }
    }
    public class AllProductPriceClass : ApiResponse
    {
        public IList<ProductPriceDTO> product_price_info { get; set; }
    }

    public class ProductPriceClass: ApiResponse
    {
        private decimal _stockQuantity;
        public decimal stockQuantity
        {
            get
            {
                // A fractional stock of 2.555 reads as 2.56; the stored value is not changed.
                return decimal.Round(_stockQuantity, 2, MidpointRounding.AwayFromZero);
            }
            set
            {
                _stockQuantity = value;
            }
        }
    }
}
