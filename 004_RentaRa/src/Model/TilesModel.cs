/*
 * Loads sales-screen layout rows, products, combo children, customers and stored basket lines from
 * the database, and turns them into TilesVM or CustomersVM objects. Each method that queries opens
 * its own BaseDA in a using block, so no context or other state is shared between calls and they
 * can run in any order. Product rows go through MapProduct, which fixes the bill price and VAT for
 * the sale mode; tile products and single products then pass through CampaignsModel. Query
 * failures are logged through AppLog and returned as an empty list or null instead of being
 * thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BriraDor;
using RentaRa.Common;
using RentaRa.Model.VM;
using TelreVo.DTO;

namespace RentaRa.Model
{
    /// <summary>
    /// Reads the tiles of the sales screen (groups, folders, tiles and their products), single products, combos,
    /// hold orders and customers from the SelviNix database.
    /// </summary>
    public class TilesModel
    {
        #region Tiles

        public List<TilesVM> GetGroups()
        {
            try
            {
                using (var baseDA = new BaseDA())
                {
                    // The database sorts groups by X then Y before ToList, and the Select then
                    // maps them in memory. TileName repeats the group name, and IsDefault is
                    // carried only on groups.
                    return baseDA.PTDB.Groups.Where(g => g.IsActive && !g.IsDeleted).OrderBy(g => g.X).ThenBy(g => g.Y).ToList()
                        .Select(g => new TilesVM
                        {
                            GroupId = g.GroupId,
                            GroupName = g.GroupName,
                            TileName = g.GroupName,
                            Image = g.Image,
                            Color = g.Color,
                            X = g.X,
                            Y = g.Y,
                            IsDefault = g.IsDefault,
                            IsActive = g.IsActive
                        }).ToList();
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged and an empty list is returned, so a caller sees the same
                // result for an error as for a layout with no groups.
                AppLog.Error("TilesModel", "GetGroups", ex.ToString(), "");
                return new List<TilesVM>();
            }
        }

        public List<TilesVM> GetFolders()
        {
            try
            {
                using (var baseDA = new BaseDA())
                {
                    // No ordering is applied here, so the list comes in database order, and X and
                    // Y are copied for placement.
                    return baseDA.PTDB.Folders.Where(f => f.IsActive && !f.IsDeleted).ToList()
                        .Select(f => new TilesVM
                        {
                            FolderId = f.FolderId,
                            FolderName = f.FolderName,
                            TileName = f.FolderName,
                            GroupId = f.GroupId,
                            ParentFolderId = f.ParentFolderId,
                            Image = f.Image,
                            Color = f.Color,
                            X = f.X,
                            Y = f.Y,
                            IsActive = f.IsActive
                        }).ToList();
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("TilesModel", "GetFolders", ex.ToString(), "");
                return new List<TilesVM>();
            }
        }

        /// <summary>
        /// The product tiles of the layout (a tile holds one or more products, see GetTileProducts).
        /// </summary>
        public List<TilesVM> GetTiles()
        {
            try
            {
                using (var baseDA = new BaseDA())
                {
                    // Only active, undeleted tiles are read. Their products are not loaded here;
                    // they come from GetTileProducts, which sets the same TileId.
                    return baseDA.PTDB.Tiles.Where(t => t.IsActive && !t.IsDeleted).ToList()
                        .Select(t => new TilesVM
                        {
                            TileId = t.TileId,
                            TileName = t.TileName,
                            GroupId = t.GroupId,
                            FolderId = t.FolderId,
                            Image = t.Image,
                            Color = t.Color,
                            X = t.X,
                            Y = t.Y,
                            IsActive = t.IsActive
                        }).ToList();
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("TilesModel", "GetTiles", ex.ToString(), "");
                return new List<TilesVM>();
            }
        }

        /// <summary>
        /// The products of the tiles, each with its tile, prices and VAT, and its campaign when one runs now.
        /// </summary>
        public List<TilesVM> GetTileProducts(bool isTakeAway)
        {
            try
            {
                using (var baseDA = new BaseDA())
                {
                    // The join drops deleted links and links whose product is inactive or deleted,
                    // so a tile can end up with no product rows. A product placed on two tiles
                    // yields two rows, one per TileProductsId.
                    var rows = (from tp in baseDA.PTDB.TileProducts
                                join p in baseDA.PTDB.Products on tp.ProductId equals p.ProductId
                                where !tp.IsDeleted && p.IsActive && !p.IsDeleted
                                select new { tp.TileProductsId, tp.TileId, Product = p }).ToList();
                    // VAT rates are read once into memory, so MapProduct can resolve each
                    // product's rate without another query per row.
                    var vatRates = baseDA.PTDB.VatRate.ToList();
                    var tiles = new List<TilesVM>();
                    foreach (var row in rows)
                    {
                        // MapProduct leaves TileId unset, so the tile and link ids are copied in
                        // after it to tie each product to its tile.
                        var tile = MapProduct(row.Product, vatRates, isTakeAway);
                        tile.TileId = row.TileId;
                        tile.TileProductsId = row.TileProductsId;
                        tiles.Add(tile);
                    }

                    // The caller receives the campaign check's result. An exception thrown there
                    // is also caught below and yields an empty list.
                    return new CampaignsModel().CheckForCampaignsProducts(tiles, isTakeAway);
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("TilesModel", "GetTileProducts", ex.ToString(), "");
                return new List<TilesVM>();
            }
        }

        #endregion

        #region Products

        public TilesVM GetProductById(int productId, bool isTakeAway)
        {
            // Both the active filter in GetProduct and this id test apply, so an inactive product
            // gives null, just like an unknown id.
            return GetProduct(p => p.ProductId == productId, isTakeAway, "GetProductById");
        }

        public TilesVM GetProductFromBarcode(string barcode, bool isTakeAway)
        {
            // A null, empty or blank barcode returns null at once, without opening the database.
            if (string.IsNullOrWhiteSpace(barcode))
            {
                return null;
            }

            return GetProduct(p => p.Barcode == barcode, isTakeAway, "GetProductFromBarcode");
        }

        /// <summary>
        /// The fee product (a product marked as fee), added to a basket as a charge.
        /// </summary>
        public TilesVM GetFeeProduct(bool isTakeAway)
        {
            // No ordering is applied, so when several active products are marked as fee, this code
            // does not fix which one is returned.
            return GetProduct(p => p.IsFee, isTakeAway, "GetFeeProduct");
        }

        public List<TilesVM> GetProductsByNumberOrName(string text, bool isTakeAway)
        {
            try
            {
                using (var baseDA = new BaseDA())
                {
                    // Rates are loaded before the product query so MapProduct can resolve VAT in
                    // memory.
                    var vatRates = baseDA.PTDB.VatRate.ToList();
                    // The text is matched as a substring of either the product number or the name,
                    // and the results are sorted by name. No campaign check runs on these results,
                    // unlike the single-product lookups.
                    return baseDA.PTDB.Products
                        .Where(p => p.IsActive && !p.IsDeleted && (p.ProductNumber.Contains(text) || p.ProductName.Contains(text)))
                        .OrderBy(p => p.ProductName).ToList()
                        .Select(p => MapProduct(p, vatRates, isTakeAway)).ToList();
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("TilesModel", "GetProductsByNumberOrName", ex.ToString(), "");
                return new List<TilesVM>();
            }
        }

        /// <summary>
        /// The child products of a combo, one for each unit of the combo, at their own prices.
        /// </summary>
        public List<TilesVM> GetComboProducts(int productId, bool isTakeAway)
        {
            try
            {
                using (var baseDA = new BaseDA())
                {
                    var vatRates = baseDA.PTDB.VatRate.ToList();
                    // Only deleted combo links are filtered out. Each remaining link gives one
                    // child with its own unit prices from MapProduct, and no campaign check is
                    // applied.
                    var rows = (from c in baseDA.PTDB.ComboProducts
                                join p in baseDA.PTDB.Products on c.ChildProductId equals p.ProductId
                                where c.ParentProductId == productId && !c.IsDeleted
                                select new { c.Quantity, Product = p }).ToList();
                    return rows.Select(row =>
                    {
                        var tile = MapProduct(row.Product, vatRates, isTakeAway);
                        // Quantity and ComboChildQuantity both start as the child's units in one
                        // combo. The other overload later scales ComboChildQuantity by the number
                        // of combos sold, while Quantity stays per combo.
                        tile.ComboParentProductId = productId;
                        tile.Quantity = row.Quantity;
                        tile.ComboChildQuantity = row.Quantity;
                        return tile;
                    }).ToList();
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("TilesModel", "GetComboProducts", ex.ToString(), "");
                return new List<TilesVM>();
            }
        }

        /// <summary>
        /// The child products of a sold combo: the combo's quantity times theirs, and the combo's discount
        /// shared among them by their part of the price.
        /// </summary>
        public List<TilesVM> GetComboProducts(int productId, bool isComboTakeAway, decimal quantity, decimal discountPercentage, decimal totalProductDiscount)
        {
            // If the lookup fails it yields an empty list, so the sum below is zero and an empty
            // list is returned.
            var childTiles = GetComboProducts(productId, isComboTakeAway);
            // Each child is weighted by its bill unit price times its units in one combo, so
            // totalChildPrice is the value of one whole combo.
            decimal totalChildPrice = childTiles.Sum(t => t.BillUnitProductPriceInclVat * t.ComboChildQuantity);
            foreach (var tile in childTiles)
            {
                // The child's units are scaled to the number of combos sold before its share is
                // computed.
                tile.ComboChildQuantity = tile.ComboChildQuantity * quantity;
                // The share is the child's part of the combo value. It comes out the same before
                // and after scaling, because both sides are multiplied by quantity. Example:
                // children at 6 and 4, one unit each, two combos sold. totalChildPrice is 10, each
                // ComboChildQuantity becomes 2, and the shares are 6*2/(10*2) = 0.6 and 4*2/20 =
                // 0.4. A zero total gives every child a share of 0.
                decimal share = totalChildPrice != 0 ? tile.BillUnitProductPriceInclVat * tile.ComboChildQuantity / (totalChildPrice * quantity) : 0;
                // A combo discount of 5 gives 3.00 and 2.00 in the example. Each share is rounded
                // to cents, with halves going away from zero.
                tile.TotalDiscount = Math.Round(totalProductDiscount * share, 2, MidpointRounding.AwayFromZero);
                tile.ProductDiscountPercentage = discountPercentage;
                // Both totals start from the normal and take-away unit prices, not from the bill
                // price used for the shares, and each subtracts the same child discount.
                tile.TotalProductPriceInclVat = tile.ProductPriceInclVat * tile.ComboChildQuantity - tile.TotalDiscount;
                tile.TotalTakeAwayPriceInclVat = tile.ProductTakeAwayPriceInclVat * tile.ComboChildQuantity - tile.TotalDiscount;
            }

            return childTiles;
        }

        #endregion

        #region Hold and parked orders

        public List<TilesVM> GetHoldOrderProducts(string holdOrderUuid)
        {
            try
            {
                // A uuid that does not parse gives null without touching the database, while a
                // valid uuid with no rows gives an empty list.
                if (!Guid.TryParse(holdOrderUuid, out Guid uuid))
                {
                    return null;
                }

                using (var baseDA = new BaseDA())
                {
                    // Lines are ordered by LineNumber, and the condiment pass further down relies
                    // on that order to find each condiment's parent.
                    var holdOrders = baseDA.PTDB.HoldOrders.Where(h => h.HoldOrderUuid == uuid && !h.IsDeleted).OrderBy(h => h.LineNumber).ToList();
                    // Customers for all lines are read in one query by their distinct ids and
                    // matched in memory. A line without a customer, or whose customer row is
                    // missing, gets Guid.Empty.
                    var customerIds = holdOrders.Where(h => h.CustomerId.HasValue).Select(h => h.CustomerId.Value).Distinct().ToList();
                    var customers = baseDA.PTDB.Customers.Where(c => customerIds.Contains(c.CustomerId)).ToList();
                    var tiles = holdOrders.Select(h =>
                    {
                        // Stored prices fill both the bill fields and the normal fields. A null
                        // normal or take-away price falls back to the line's own price, the one
                        // stored VAT multiplier is copied to the bill, normal and take-away
                        // multipliers, and ComboChildQuantity copies Quantity.
                        var tile = new TilesVM
                        {
                            LineNumber = h.LineNumber,
                            ProductId = h.ProductId,
                            ProductName = h.ProductName,
                            Quantity = h.Quantity,
                            BillUnitProductPriceInclVat = h.ProductPriceInclVat,
                            BillUnitProductPriceExclVat = h.ProductPriceExclVat,
                            CartTotalProductPriceInclVat = h.TotalProductPriceInclVat,
                            CartTotalProductPriceExclVat = h.TotalProductPriceExclVat,
                            BillProductVatRateMultiplier = h.VatRateMultiplier,
                            ProductVatRateMultiplier = h.VatRateMultiplier,
                            ProductTakeAwayVatRateMultiplier = h.VatRateMultiplier,
                            ProductVat = h.TotalVatAmount,
                            ProductDiscountPercentage = Convert.ToDecimal(h.DiscountPercentage ?? 0),
                            UnitProductDiscount = h.ProductDiscount ?? 0,
                            ProductPurchasePrice = h.PurchasePrice,
                            ProductPriceInclVat = h.NormalPriceInclVat ?? h.ProductPriceInclVat,
                            ProductPriceExclVat = h.NormalPriceExclVat ?? h.ProductPriceExclVat,
                            NormalPriceInclVat = h.NormalPriceInclVat ?? h.ProductPriceInclVat,
                            ProductTakeAwayPriceInclVat = h.TakeAwayPriceInclVat ?? h.ProductPriceInclVat,
                            ProductTakeAwayPriceExclVat = h.TakeAwayPriceExclVat ?? h.ProductPriceExclVat,
                            IsTakeAway = h.IsTakeAway,
                            IsOrderTakeAway = h.IsTakeAway,
                            IsPriceChanged = h.IsPriceChanged,
                            IsLocked = h.IsLocked,
                            IsBonged = h.IsBonged,
                            RowNumberUuid = h.RowNumberUuid,
                            CartIndexGuid = h.CartIndexUuid,
                            ProductComment = h.Comment,
                            IsCombo = h.IsCombo,
                            ComboParentProductId = h.ComboParentProductId,
                            ComboChildQuantity = h.Quantity,
                            IsCampaignActive = h.IsCampaign == true,
                            IsConnectedProducts = h.IsConnectedProduct,
                            HasConnectedProducts = h.HasConnectedProduct,
                            WeightUnit = h.WeightUnit,
                            IsCondiment = h.IsProductCondiment,
                            ProductCondimentParentProduct = h.ProductCondimentParentProduct,
                            CustomerUuid = customers.FirstOrDefault(c => c.CustomerId == h.CustomerId)?.CustomerUuid ?? Guid.Empty
                        };
                        // IsCampaign is nullable, so only an explicit true rebuilds the campaign
                        // prices, and null old or special prices become 0.
                        if (h.IsCampaign == true)
                        {
                            tile.Campaign = new CampaignProductVM
                            {
                                OldProductPriceInclVat = h.OldProductPriceInclVat ?? 0,
                                OldProductPriceExclVat = h.OldProductPriceExclVat ?? 0,
                                SpecialProductPriceInclVat = h.SpecialProductPriceInclVat ?? 0,
                                SpecialProductPriceExclVat = h.SpecialProductPriceExclVat ?? 0
                            };
                        }

                        // The connected-product flags are nullable too and count only when true. A
                        // missing parent cart index becomes Guid.Empty.
                        if (h.IsConnectedProduct)
                        {
                            tile.ConnectedProducts = new ConnectedProductVM
                            {
                                ProductId = h.ProductId,
                                IsPerUnit = h.IsPerUnit == true,
                                IsForce = h.IsForce == true,
                                IsEditable = h.IsEditable == true,
                                ParentCartIndexGuid = h.ConnectedProductParentCartIndexGuid ?? Guid.Empty
                            };
                        }

                        return tile;
                    }).ToList();
                    // Each condiment links to the nearest earlier non-condiment line with its
                    // parent product id. Example: lines Burger 5, Ketchup with parent 5, Burger 5,
                    // Mayo with parent 5 link Ketchup to the first burger's CartIndexGuid and Mayo
                    // to the second's. With no such earlier line, the link is null.
                    foreach (var condiment in tiles.Where(t => t.IsCondiment))
                    {
                        condiment.CondimentParentCartIndexGuid = tiles.Take(tiles.IndexOf(condiment))
                            .LastOrDefault(t => !t.IsCondiment && t.ProductId == condiment.ProductCondimentParentProduct)?.CartIndexGuid;
                    }

                    return tiles;
                }
            }
            catch (Exception ex)
            {
                // Errors return null, the same result as a uuid that does not parse.
                AppLog.Error("TilesModel", "GetHoldOrderProducts", ex.ToString(), "");
                return null;
            }
        }

        /// <summary>
        /// The products parked on a board in the back office, as basket lines.
        /// </summary>
        public List<TilesVM> GetTilesFromParkedOrders(IList<ParkedOrderDTO> parkedOrders)
        {
            var tiles = new List<TilesVM>();
            // A null input gives an empty list, not null.
            if (parkedOrders == null)
            {
                return tiles;
            }

            // Lines are taken in lineNumber order. Unlike hold orders, a condiment's parent
            // arrives as parentRowNumberUuid instead of being rebuilt from position.
            foreach (var parked in parkedOrders.OrderBy(p => p.lineNumber))
            {
                // IsTakeAway is inferred from a take-away price being present, while
                // IsOrderTakeAway comes from the order's own flag. A productId of zero or below
                // marks the line as a gift card, and a null price rule becomes 0.
                var tile = new TilesVM
                {
                    LineNumber = parked.lineNumber,
                    ProductId = parked.productId,
                    ProductName = parked.productName,
                    Quantity = parked.quantity,
                    ComboChildQuantity = parked.comboChildQuantity,
                    BillUnitProductPriceInclVat = parked.productPriceIncludingVat,
                    BillUnitProductPriceExclVat = parked.productPriceExcludingVat,
                    CartTotalProductPriceInclVat = parked.totalProductPriceIncludingVat,
                    CartTotalProductPriceExclVat = parked.totalProductPriceExcludingVat,
                    ProductPriceInclVat = parked.normalPriceIncludingVat ?? parked.productPriceIncludingVat,
                    ProductPriceExclVat = parked.normalPriceExcludingVat ?? parked.productPriceExcludingVat,
                    NormalPriceInclVat = parked.normalPriceIncludingVat ?? parked.productPriceIncludingVat,
                    ProductTakeAwayPriceInclVat = parked.takeawayPriceIncludingVat ?? parked.productPriceIncludingVat,
                    ProductTakeAwayPriceExclVat = parked.takeawayPriceExcludingVat ?? parked.productPriceExcludingVat,
                    ProductPurchasePrice = parked.purchasePrice,
                    BillProductVatRateMultiplier = parked.vatrateMultiplier,
                    ProductVatRateMultiplier = parked.vatrateMultiplier,
                    ProductTakeAwayVatRateMultiplier = parked.vatrateMultiplier,
                    ProductVat = parked.totalVatAmount,
                    ProductDiscountPercentage = Convert.ToDecimal(parked.discountPercentage),
                    UnitProductDiscount = parked.productDiscount,
                    ProductComment = parked.comment,
                    WeightUnit = parked.weightUnit,
                    IsCombo = parked.isCombo,
                    ComboParentProductId = parked.comboParentProductId,
                    PriceRuleId = parked.priceRuleId ?? 0,
                    PriceRuleName = parked.priceRuleName,
                    CustomerGroupId = parked.customerGroupId,
                    IsTakeAway = parked.takeawayPriceIncludingVat.HasValue,
                    IsOrderTakeAway = parked.isTakeaway,
                    IsPriceChanged = parked.isPriceChanged,
                    IsBonged = parked.isBonged,
                    IsLocked = parked.isLocked,
                    IsCondiment = parked.isProductCondiment,
                    ProductCondimentParentRowNumberUuid = parked.parentRowNumberUuid,
                    RowNumberUuid = parked.rowNumberUuid,
                    CartIndexGuid = parked.cartIndexUuid,
                    ParkedOrderUuid = parked.parkedOrderUuid,
                    CustomerUuid = parked.customer_info?.customerUuid ?? Guid.Empty,
                    IsGiftCard = parked.productId <= 0,
                    IsCampaignActive = parked.isCampaign,
                    IsConnectedProducts = parked.isConnectedProduct,
                    HasConnectedProducts = parked.hasConnectedProduct
                };
                // Campaign prices are rebuilt only when the flag is set, and missing values become
                // 0.
                if (parked.isCampaign)
                {
                    tile.Campaign = new CampaignProductVM
                    {
                        OldProductPriceInclVat = parked.oldProductPriceInclVat ?? 0,
                        OldProductPriceExclVat = parked.oldProductPriceExclVat ?? 0,
                        SpecialProductPriceInclVat = parked.specialProductPriceInclVat ?? 0,
                        SpecialProductPriceExclVat = parked.specialProductPriceExclVat ?? 0
                    };
                }

                if (parked.isConnectedProduct)
                {
                    // Connected-product settings are copied as given, and a missing parent cart
                    // index becomes Guid.Empty.
                    tile.ConnectedProducts = new ConnectedProductVM
                    {
                        ProductId = parked.productId,
                        IsEditable = parked.isEditable,
                        IsForce = parked.isForce,
                        IsPerUnit = parked.isPerUnit,
                        ParentCartIndexGuid = parked.connectedProductParentCartIndexGuid ?? Guid.Empty
                    };
                }

                tiles.Add(tile);
            }

            return tiles;
        }

        #endregion

        #region Customers

        public CustomersVM GetCustomerDetails(Guid customerUuid)
        {
            try
            {
                using (var baseDA = new BaseDA())
                {
                    // No active or deleted filter applies here, so any row with this uuid is
                    // returned, and none gives null.
                    var customer = baseDA.PTDB.Customers.FirstOrDefault(c => c.CustomerUuid == customerUuid);
                    return customer == null ? null : MapCustomer(customer);
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("TilesModel", "GetCustomerDetails", ex.ToString(), "");
                return null;
            }
        }

        /// <summary>
        /// The name of the customer, who is handed back in customer too (left as it was when none is found).
        /// </summary>
        public string GetCustomerName(Guid customerUuid, ref CustomersVM customer)
        {
            // A missing customer, Guid.Empty and a failed lookup all come back as null from
            // GetCustomerDetails. The caller then gets an empty name and its customer variable is
            // left untouched.
            var found = GetCustomerDetails(customerUuid);
            if (found == null)
            {
                return string.Empty;
            }

            customer = found;
            return found.CustomerName;
        }

        /// <summary>
        /// The customer whose voucher card (customer voucher code) this is.
        /// </summary>
        public CustomersVM SearchCustomerByVoucherCard(string voucherCardNumber)
        {
            try
            {
                using (var baseDA = new BaseDA())
                {
                    // Only active, undeleted voucher codes match. Without ordering, if the code
                    // sits on several rows, this code does not fix which customer is returned.
                    var customer = (from v in baseDA.PTDB.CustomerVoucherCodes
                                    join c in baseDA.PTDB.Customers on v.CustomerId equals c.CustomerId
                                    where v.VoucherCode == voucherCardNumber && v.IsActive && !v.IsDeleted
                                    select c).FirstOrDefault();
                    return customer == null ? null : MapCustomer(customer);
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("TilesModel", "SearchCustomerByVoucherCard", ex.ToString(), "");
                return null;
            }
        }

        /// <summary>
        /// Both customer lookups share this mapping. The entity's Comment goes into Comments, and
        /// the other fields are copied one to one.
        /// </summary>
        internal static CustomersVM MapCustomer(Customers customer)
        {
            return new CustomersVM
            {
                CustomerId = customer.CustomerId,
                CustomerUuid = customer.CustomerUuid,
                CustomerName = customer.CustomerName,
                Address = customer.Address,
                ZipCode = customer.ZipCode,
                Location = customer.Location,
                PhoneNumber = customer.PhoneNumber,
                Email = customer.Email,
                Comments = customer.Comment,
                CustomerGroupId = customer.CustomerGroupId,
                IsSmartWaves = customer.IsSmartWaves
            };
        }

        #endregion

        #region Mapping

        private TilesVM GetProduct(System.Linq.Expressions.Expression<Func<Products, bool>> predicate, bool isTakeAway, string method)
        {
            try
            {
                using (var baseDA = new BaseDA())
                {
                    // The active and undeleted filter is applied before the caller's predicate, so
                    // every lookup built on this helper skips inactive products. Taking the
                    // predicate as an expression lets it join the same query.
                    var product = baseDA.PTDB.Products.Where(p => p.IsActive && !p.IsDeleted).FirstOrDefault(predicate);
                    if (product == null)
                    {
                        return null;
                    }

                    // VAT rates are read only after a product is found, so a miss costs a single
                    // query.
                    var tile = MapProduct(product, baseDA.PTDB.VatRate.ToList(), isTakeAway);
                    // The campaign check's return value is discarded, so only the changes it makes
                    // to this tile object reach the caller.
                    new CampaignsModel().CheckForCampaignsProducts(tile, isTakeAway);
                    return tile;
                }
            }
            catch (Exception ex)
            {
                // The caller's method name is logged, so errors are reported under the public
                // method that was called.
                AppLog.Error("TilesModel", method, ex.ToString(), "");
                return null;
            }
        }

        /// <summary>
        /// A product as a tile, one of it, with the prices and VAT rate of the sale (take-away or not).
        /// </summary>
        internal static TilesVM MapProduct(Products product, List<VatRate> vatRates, bool isTakeAway)
        {
            // A VAT rate id with no matching row gives multiplier 1, so VatRatePercent comes out
            // as 0.
            double vatMultiplier = vatRates.FirstOrDefault(v => v.VatRateId == product.VatRateId)?.VatRateMultiplier ?? 1;
            // A take-away rate id of 0 means the normal rate id is used for take-away as well.
            int takeAwayVatRateId = product.TakeAwayVatRateId != 0 ? product.TakeAwayVatRateId : product.VatRateId;
            // If the take-away rate row is missing, the normal multiplier is used.
            double takeAwayVatMultiplier = vatRates.FirstOrDefault(v => v.VatRateId == takeAwayVatRateId)?.VatRateMultiplier ?? vatMultiplier;
            // The bill uses take-away values only when the sale is take-away and the product's
            // IsTakeAway flag is set. Otherwise it uses the normal values, even on a take-away
            // sale.
            bool isTakeAwaySale = isTakeAway && product.IsTakeAway;

            // A multiplier of 1.25 gives VatRatePercent 1.25*100-100 = 25, stored as 25.00. Null
            // take-away prices fall back to the normal prices, and every mapped tile starts at
            // quantity 1.
            var tile = new TilesVM
            {
                ProductId = product.ProductId,
                ProductName = product.ProductName,
                TileName = product.ProductName,
                ProductNumber = product.ProductNumber,
                CategoryId = product.CategoryId,
                ProductPriceInclVat = product.PriceInclVat,
                ProductPriceExclVat = product.PriceExclVat,
                NormalPriceInclVat = product.PriceInclVat,
                ProductTakeAwayPriceInclVat = product.TakeAwayPriceInclVat ?? product.PriceInclVat,
                ProductTakeAwayPriceExclVat = product.TakeAwayPriceExclVat ?? product.PriceExclVat,
                ProductPurchasePrice = product.PurchasePrice,
                ProductVatRateId = product.VatRateId,
                ProductVatRateMultiplier = vatMultiplier,
                ProductTakeAwayVatRateId = takeAwayVatRateId,
                ProductTakeAwayVatRateMultiplier = takeAwayVatMultiplier,
                VatRatePercent = Convert.ToDecimal(Math.Round(vatMultiplier * 100 - 100, 2)),
                IsTakeAway = product.IsTakeAway,
                IsOpenPrice = product.IsOpenPrice,
                IsPrintOnBong = product.IsPrintOnBong,
                IsCombo = product.IsCombo,
                ChildProductsOnReceipt = product.ChildProductsOnReceipt,
                RequireWeight = product.RequireWeight,
                WeightUnit = product.WeightUnit,
                Tara = (float)product.Tara,
                Stock = product.Stock,
                Image = product.Image,
                IsActive = product.IsActive,
                IsDeleted = product.IsDeleted,
                IsGiftCard = product.ProductId <= 0,
                Quantity = 1
            };
            // The bill fields take one set of values: the take-away rate and prices for a
            // take-away sale of a take-away product, otherwise the normal ones.
            tile.BillProductVatRateId = isTakeAwaySale ? tile.ProductTakeAwayVatRateId : tile.ProductVatRateId;
            tile.BillProductVatRateMultiplier = isTakeAwaySale ? tile.ProductTakeAwayVatRateMultiplier : tile.ProductVatRateMultiplier;
            tile.BillUnitProductPriceInclVat = isTakeAwaySale ? tile.ProductTakeAwayPriceInclVat : tile.ProductPriceInclVat;
            tile.BillUnitProductPriceExclVat = isTakeAwaySale ? tile.ProductTakeAwayPriceExclVat : tile.ProductPriceExclVat;
            // A new line holds one unit, so its cart totals equal the bill unit prices.
            tile.CartTotalProductPriceInclVat = tile.BillUnitProductPriceInclVat;
            tile.CartTotalProductPriceExclVat = tile.BillUnitProductPriceExclVat;
            return tile;
        }

        #endregion
    }
}
