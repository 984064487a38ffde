/*
 * Defines a parent-to-child product ID link with a deleted flag and timestamps, where only the
 * update time may be null, plus an ApiResponse subtype holding a list of links.
 */
using System;
using System.Collections.Generic;

namespace TelreVo.DTO
{
    public class ProductCondimentDTO
    {
        public int parentProduct { get; set; }
        public int childProduct { get; set; }
        public DateTime createdAt { get; set; }
        public DateTime? updatedAt { get; set; }
        public bool isDeleted { get; set; }
    }
    public class ProductCondimentDTOClass : ApiResponse
    {
        public IList<ProductCondimentDTO> condiment_products { get; set; }
    }
}
