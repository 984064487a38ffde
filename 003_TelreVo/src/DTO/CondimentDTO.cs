/*
 * Defines a condiment record with active and deleted flags and creation and update times, and an
 * ApiResponse subtype that carries a list of these records.
 */
using System;
using System.Collections.Generic;

namespace TelreVo.DTO
{
    public class CondimentDTO
    {
        public int condimentId { get; set; }
        public string condimentName { get; set; }
        public bool isActive { get; set; }
        public bool isDeleted { get; set; }
        public DateTime createdAt { get; set; }
        public DateTime updatedAt { get; set; }

    }

    public class CondimentDTOClass:ApiResponse
    {
        public IList<CondimentDTO> condiment { get; set; }
    }
}
