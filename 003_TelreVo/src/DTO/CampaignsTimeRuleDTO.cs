/*
 * Holds a campaign time rule as a byte Day plus FromTime and ToTime spans.
 */
using TelreVo.Common;
using System;

namespace TelreVo.DTO
{
    public class CampaignsTimeRuleDTO
    {
        public byte Day { get; set; }

        public TimeSpan FromTime { get; set; }
        public TimeSpan ToTime { get; set; }
    }
}
