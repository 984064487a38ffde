/*
 * Carries order tiles split into two lists: ordinary tiles and combo tiles.
 */
using RentaRa.Model.VM;
using System.Collections.Generic;

namespace RentaRa.Common.Helpers
{
    public class SeparatedOrderTiles
    {
        public List<TilesVM> Tiles { get; set; }
        public List<TilesVM> ComboTiles { get; set; }
    }
}
