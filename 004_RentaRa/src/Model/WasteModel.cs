using System;
using BriraDor;
using RentaRa.Common;
using RentaRa.Model.VM;

namespace RentaRa.Model
{
    /// <summary>
    /// Products registered as waste (Waste): thrown away or defective.
    /// </summary>
    public class WasteModel
    {
        /// <summary>
        /// Registers the basket line as waste, of the kind and quantity the waste dialog recorded, for the order (0: none).
        /// </summary>
        public void InsertWaste(TilesVM tile, int orderId)
        {
            try
            {
                decimal quantity = CoreHelper.ConvertToDecimal(tile.WasteData?.WasteTempQuantity);
                using (var baseDA = new BaseDA())
                {
                    baseDA.PTDB.Waste.Add(new Waste
                    {
                        ProductId = tile.ProductId,
                        ProductName = tile.ProductName,
                        Quantity = quantity != 0 ? quantity : tile.Quantity,
                        PriceInclVat = tile.BillUnitProductPriceInclVat,
                        WasteType = tile.WasteData?.WasteTypeDBValue,
                        Comment = tile.WasteData?.Comment ?? tile.ProductComment,
                        OrderId = orderId > 0 ? orderId : (int?)null,
                        PosId = PosHandler.PosId,
                        CreatedBy = UserInfoDTO.SellerId,
                        CreatedDateTime = ApplicationVariables.ServerDateTime
                    });
                    baseDA.PTDB.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("WasteModel", "InsertWaste", ex.ToString(), "");
            }
        }
    }
}
