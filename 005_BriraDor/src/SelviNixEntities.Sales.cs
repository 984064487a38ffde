/*
 * Widens the SelviNix context with sixteen more sets and declares their entity classes, while
 * partial classes add columns to Products, Users, Orders, Categories and Payments. A key named Id
 * or <ClassName>Id, such as OrderMiscId, is found by convention; a key that drops the plural, such
 * as Groups.GroupId, needs [Key]. No class declares a navigation property, so every link between
 * rows, such as a tile to its group or a gift card to its order, is a bare id that queries must
 * join themselves.
 */
namespace BriraDor
{
    using System;
    using System.Data.Entity;

    /// <summary>
    /// The tables of the sales screen that RentaRa's models read and write: the tile layout, the products' combos and
    /// campaigns, customer group discounts, hold orders, the saved orders with their lines, payments, gift cards,
    /// credit notes and other amounts, waste and the users' logins.
    /// </summary>
    public partial class SelviNixEntities : DbContext
    {
        /// <summary>
        /// Groups, Folders and Tiles form a tree by id: folders and tiles name a group, a folder
        /// may name a parent folder, a tile may name a folder, and each keeps its own X and Y.
        /// </summary>
        public virtual DbSet<Groups> Groups { get; set; }
        public virtual DbSet<Folders> Folders { get; set; }
        public virtual DbSet<Tiles> Tiles { get; set; }
        public virtual DbSet<TileProducts> TileProducts { get; set; }
        public virtual DbSet<ComboProducts> ComboProducts { get; set; }
        public virtual DbSet<CampaignDiscount> CampaignDiscount { get; set; }
        public virtual DbSet<CampaignDiscountTimeTableDetails> CampaignDiscountTimeTableDetails { get; set; }
        public virtual DbSet<CustomerGroupDiscounts> CustomerGroupDiscounts { get; set; }
        public virtual DbSet<HoldOrders> HoldOrders { get; set; }
        public virtual DbSet<GiftCards> GiftCards { get; set; }
        public virtual DbSet<CreditNotes> CreditNotes { get; set; }
        public virtual DbSet<OrderMisc> OrderMisc { get; set; }
        public virtual DbSet<Waste> Waste { get; set; }
        public virtual DbSet<LoginHistory> LoginHistory { get; set; }
        public virtual DbSet<Journal> Journal { get; set; }
        public virtual DbSet<CashRegisterCounters> CashRegisterCounters { get; set; }
    }

    public partial class Products
    {
        public string ProductNumber { get; set; }
        public string Barcode { get; set; }
        public string Description { get; set; }
        public int CategoryId { get; set; }
        public int VatRateId { get; set; }
        /// <summary>
        /// Nullable like the PurchasePrice of OrderDetails and HoldOrders, so a missing cost can be
        /// carried to a line without inventing a number.
        /// </summary>
        public decimal? PurchasePrice { get; set; }
        public bool IsOpenPrice { get; set; }
        public bool IsPrintOnBong { get; set; }
        public bool IsCombo { get; set; }
        public bool ChildProductsOnReceipt { get; set; }
        public bool IsFee { get; set; }
        public bool RequireWeight { get; set; }
        public string WeightUnit { get; set; }
        /// <summary>
        /// Tara is a double while Stock and the prices are decimals, so arithmetic mixing them
        /// needs an explicit cast.
        /// </summary>
        public double Tara { get; set; }
        public decimal Stock { get; set; }
        public string Image { get; set; }
        public bool IsActive { get; set; }
        public bool IsDeleted { get; set; }
    }

    public partial class Users
    {
        public string CardNumber { get; set; }
    }

    public partial class Orders
    {
        public int? TableId { get; set; }
        public bool IsOfflineTransaction { get; set; }
        /// <summary>
        /// Separate from OrderDateTime in the main part; the two timestamps are independent columns
        /// and nothing here keeps them equal.
        /// </summary>
        public DateTime CreatedDateTime { get; set; }
    }

    public partial class Categories
    {
        public string CategoryName { get; set; }
        public bool IsActive { get; set; }
        public bool IsDeleted { get; set; }
    }

    /// <summary>
    /// [Key] is needed here and on Folders, Tiles, ComboProducts, CustomerGroupDiscounts,
    /// HoldOrders, GiftCards and CreditNotes, since each key drops the class's plural, e.g. GroupId
    /// instead of GroupsId.
    /// </summary>
    public class Groups
    {
        [System.ComponentModel.DataAnnotations.Key]
        public int GroupId { get; set; }
        public string GroupName { get; set; }
        public string Image { get; set; }
        public string Color { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
        public bool IsDefault { get; set; }
        public bool IsActive { get; set; }
        public bool IsDeleted { get; set; }
    }

    public class Folders
    {
        [System.ComponentModel.DataAnnotations.Key]
        public int FolderId { get; set; }
        public string FolderName { get; set; }
        public int GroupId { get; set; }
        /// <summary>
        /// A nullable id of another folder, so folders can nest to any depth; with no navigation
        /// property, walking up the chain takes one lookup per level.
        /// </summary>
        public int? ParentFolderId { get; set; }
        public string Image { get; set; }
        public string Color { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
        public bool IsActive { get; set; }
        public bool IsDeleted { get; set; }
    }

    public class Tiles
    {
        [System.ComponentModel.DataAnnotations.Key]
        public int TileId { get; set; }
        public string TileName { get; set; }
        public int GroupId { get; set; }
        public int? FolderId { get; set; }
        public string Image { get; set; }
        public string Color { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
        public bool IsActive { get; set; }
        public bool IsDeleted { get; set; }
    }

    /// <summary>
    /// Join rows between tiles and products: one tile can list several products and a product can
    /// sit on several tiles, with IsDeleted flagging a link instead of removing the row.
    /// </summary>
    public class TileProducts
    {
        [System.ComponentModel.DataAnnotations.Key]
        public int TileProductsId { get; set; }
        public int TileId { get; set; }
        public int ProductId { get; set; }
        public bool IsDeleted { get; set; }
    }

    /// <summary>
    /// Each row puts one child under a parent product with a decimal Quantity, so a combo of three
    /// parts is three rows sharing ParentProductId.
    /// </summary>
    public class ComboProducts
    {
        [System.ComponentModel.DataAnnotations.Key]
        public int ComboProductId { get; set; }
        public int ParentProductId { get; set; }
        public int ChildProductId { get; set; }
        public decimal Quantity { get; set; }
        public bool IsDeleted { get; set; }
    }

    /// <summary>
    /// CampaignDiscountId fits the convention, so no [Key] is needed; the nullable take-away
    /// special prices mirror the take-away prices of Products.
    /// </summary>
    public class CampaignDiscount
    {
        public int CampaignDiscountId { get; set; }
        public int ProductId { get; set; }
        public decimal SpecialPriceInclVat { get; set; }
        public decimal SpecialPriceExclVat { get; set; }
        public decimal? SpecialTakeAwayPriceInclVat { get; set; }
        public decimal? SpecialTakeAwayPriceExclVat { get; set; }
        public DateTime StartAt { get; set; }
        public DateTime EndAt { get; set; }
        public bool IsTimeTable { get; set; }
        public int Priority { get; set; }
        public bool IsActive { get; set; }
        public bool IsDeleted { get; set; }
    }

    /// <summary>
    /// Rows point to a campaign by CampaignDiscountId, so one campaign can have many day windows.
    /// Day is a byte and the times are TimeSpans, with no check here that FromTime comes before
    /// ToTime.
    /// </summary>
    public class CampaignDiscountTimeTableDetails
    {
        public int Id { get; set; }
        public int CampaignDiscountId { get; set; }
        public byte Day { get; set; }
        public TimeSpan FromTime { get; set; }
        public TimeSpan ToTime { get; set; }
    }

    /// <summary>
    /// CategoryId and ProductId are both nullable, so a row can name a category, a product, both or
    /// neither; the model doesn't decide which applies.
    /// </summary>
    public class CustomerGroupDiscounts
    {
        [System.ComponentModel.DataAnnotations.Key]
        public int CustomerGroupDiscountId { get; set; }
        public int CustomerGroupId { get; set; }
        public int? CategoryId { get; set; }
        public int? ProductId { get; set; }
        public decimal DiscountPercent { get; set; }
        public bool IsDeleted { get; set; }
    }

    /// <summary>
    /// Holds one order line per row, with values such as OrderReference, CustomerId and PosId
    /// repeated on each line rather than kept in a header table.
    /// </summary>
    public class HoldOrders
    {
        [System.ComponentModel.DataAnnotations.Key]
        public int HoldOrderId { get; set; }
        public string OrderReference { get; set; }
        /// <summary>
        /// A byte, so line numbers span 0 to 255 and an unchecked increment past 255 wraps to 0;
        /// OrderDetails uses an int for the same field.
        /// </summary>
        public byte LineNumber { get; set; }
        public int ProductId { get; set; }
        public string ProductName { get; set; }
        public decimal Quantity { get; set; }
        public decimal ProductPriceInclVat { get; set; }
        public decimal ProductPriceExclVat { get; set; }
        public decimal TotalProductPriceInclVat { get; set; }
        public decimal TotalProductPriceExclVat { get; set; }
        public double VatRateMultiplier { get; set; }
        public decimal? VatRatePercent { get; set; }
        public decimal TotalVatAmount { get; set; }
        /// <summary>
        /// A float here but a decimal in OrderDetails, so copying a held line to an order line
        /// needs a conversion, and a float can't hold 0.1 exactly.
        /// </summary>
        public float? DiscountPercentage { get; set; }
        public decimal? ProductDiscount { get; set; }
        public decimal? TotalProductDiscount { get; set; }
        public decimal? PurchasePrice { get; set; }
        public decimal SubTotal { get; set; }
        public Guid HoldOrderUuid { get; set; }
        public int? CustomerId { get; set; }
        public int PosId { get; set; }
        public DateTime CreatedDateTime { get; set; }
        public int CreatedBy { get; set; }
        public bool IsActive { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsTakeAway { get; set; }
        public bool IsPriceChanged { get; set; }
        public bool IsSyncSuccess { get; set; }
        public bool IsLocked { get; set; }
        public bool IsBonged { get; set; }
        public bool IsPaymentDone { get; set; }
        public decimal? NormalPriceInclVat { get; set; }
        public decimal? NormalPriceExclVat { get; set; }
        public decimal? TakeAwayPriceInclVat { get; set; }
        public decimal? TakeAwayPriceExclVat { get; set; }
        public Guid RowNumberUuid { get; set; }
        public string Comment { get; set; }
        public bool IsCombo { get; set; }
        public int? ComboParentProductId { get; set; }
        /// <summary>
        /// Non-nullable here but nullable in OrderDetails, so moving a line there always fills it,
        /// while the reverse needs a value for null.
        /// </summary>
        public Guid CartIndexUuid { get; set; }
        public decimal? OldProductPriceInclVat { get; set; }
        public decimal? OldProductPriceExclVat { get; set; }
        public decimal? SpecialProductPriceInclVat { get; set; }
        public decimal? SpecialProductPriceExclVat { get; set; }
        public bool? IsCampaign { get; set; }
        public bool IsConnectedProduct { get; set; }
        public bool HasConnectedProduct { get; set; }
        public bool? IsPerUnit { get; set; }
        public bool? IsForce { get; set; }
        public bool? IsEditable { get; set; }
        public string WeightUnit { get; set; }
        public bool IsProductCondiment { get; set; }
        /// <summary>
        /// Non-nullable, unlike ComboParentProductId, so a line with no condiment parent still
        /// stores a number, 0 unless set.
        /// </summary>
        public int ProductCondimentParentProduct { get; set; }
        public Guid? ConnectedProductParentCartIndexGuid { get; set; }
    }

    public partial class Payments
    {
        /// <summary>
        /// PaidAmount here and Amount in the main part are separate decimal columns that nothing in
        /// the class keeps in step.
        /// </summary>
        public int LineNumber { get; set; }
        public string PaymentType { get; set; }
        public decimal PaidAmount { get; set; }
        public bool IsTerminalManual { get; set; }
        public string TerminalText { get; set; }
        public string VoucherCode { get; set; }
    }

    /// <summary>
    /// OriginalAmount and RestAmount are both stored, so the spent part is their difference: 500
    /// issued and 320 left means 180 used.
    /// </summary>
    public class GiftCards
    {
        [System.ComponentModel.DataAnnotations.Key]
        public int GiftCardId { get; set; }
        public int OrderId { get; set; }
        public int LineNumber { get; set; }
        public string GiftCardNumber { get; set; }
        public decimal OriginalAmount { get; set; }
        public decimal RestAmount { get; set; }
        public DateTime? ExpiryDate { get; set; }
        public bool IsGlobal { get; set; }
        public string Comment { get; set; }
        public DateTime CreatedDateTime { get; set; }
        public int CreatedBy { get; set; }
    }

    public class CreditNotes
    {
        [System.ComponentModel.DataAnnotations.Key]
        public int CreditNoteId { get; set; }
        public int OrderId { get; set; }
        public int LineNumber { get; set; }
        public string CreditNoteNumber { get; set; }
        public decimal OriginalAmount { get; set; }
        public decimal RestAmount { get; set; }
        public DateTime? ExpiryDate { get; set; }
        public int? CustomerId { get; set; }
        public DateTime CreatedDateTime { get; set; }
        public int CreatedBy { get; set; }
    }

    /// <summary>
    /// OrderId is not the key, so an order can have several rows, each tagged by a free-text Type.
    /// </summary>
    public class OrderMisc
    {
        public int OrderMiscId { get; set; }
        public int OrderId { get; set; }
        public string Type { get; set; }
        public decimal Amount { get; set; }
    }

    public class Waste
    {
        public int WasteId { get; set; }
        public int ProductId { get; set; }
        public string ProductName { get; set; }
        public decimal Quantity { get; set; }
        public decimal PriceInclVat { get; set; }
        public string WasteType { get; set; }
        public string Comment { get; set; }
        public int? OrderId { get; set; }
        public int PosId { get; set; }
        public int CreatedBy { get; set; }
        public DateTime CreatedDateTime { get; set; }
        public bool IsSyncSuccess { get; set; }
    }

    public class LoginHistory
    {
        public int LoginHistoryId { get; set; }
        public int UserId { get; set; }
        public int PosId { get; set; }
        public DateTime LoginDateTime { get; set; }
        public DateTime? LogoutDateTime { get; set; }
    }

    public class Journal
    {
        public int JournalId { get; set; }
        public string EventCode { get; set; }
        public string EventText { get; set; }
        public int UserId { get; set; }
        public int PosId { get; set; }
        public DateTime CreatedDateTime { get; set; }
    }

    /// <summary>
    /// No property is named Id or CashRegisterCountersId, hence [Key]; a string key isn't generated
    /// by the database, so each row needs its code before insert, and reusing a code fails as a
    /// duplicate key.
    /// </summary>
    public class CashRegisterCounters
    {
        [System.ComponentModel.DataAnnotations.Key]
        public string CounterCode { get; set; }
        /// <summary>
        /// An int, so it overflows past 2,147,483,647 and wraps negative in unchecked code.
        /// </summary>
        public int Counter { get; set; }
        public decimal? Value { get; set; }
        public int? UpdatedBy { get; set; }
        public DateTime? UpdatedDateTime { get; set; }
    }
}
