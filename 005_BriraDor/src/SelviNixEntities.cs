/*
 * Base part of the SelviNix Entity Framework context: the static constructor turns off database
 * initialization, the constructor binds to a named connection string, and OnModelCreating sets
 * table names and keys for every set of this partial class, including those declared in the Sales
 * and Settings parts. Entity Framework builds that model once per context type and caches it, so
 * these rules hold for all instances.
 */
namespace BriraDor
{
    using System.Data.Entity;
    using System.Data.Entity.ModelConfiguration.Conventions;
    using System.ComponentModel.DataAnnotations.Schema;
    
    /// <summary>
    /// The SelviNix database (SQL Server), reached through the connection string named "SelviNixEntities".
    /// The database is made and upgraded by DBScript / DBUpdater, never by this context.
    /// </summary>
    public partial class SelviNixEntities : DbContext
    {
        /// <summary>
        /// Runs once, before the first instance is made; a null initializer means Entity Framework
        /// never creates, migrates or checks the schema, so a class that no longer matches its
        /// table shows up only when a query or save fails.
        /// </summary>
        static SelviNixEntities()
        {
            Database.SetInitializer<SelviNixEntities>(null);
        }

        /// <summary>
        /// The "name=" form makes Entity Framework require a connection string of that name in the
        /// configuration file and throw if it is missing, rather than making one up by convention.
        /// </summary>
        public SelviNixEntities()
            : base("name=SelviNixEntities")
        {
        }
    
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // tables are named as the entities
            modelBuilder.Conventions.Remove<PluralizingTableNameConvention>();

            // keys whose name is not <Entity>Id
            modelBuilder.Entity<CardProviders>().HasKey(m => m.CardProviderId);
            // The convention looks for Id or <ClassName>Id, e.g. CustomersId for Customers, so
            // without these HasKey calls building the model fails with a missing-key error on
            // first use.
            modelBuilder.Entity<CashTransactions>().HasKey(m => m.CashTransactionId);
            modelBuilder.Entity<Categories>().HasKey(m => m.CategoryId);
            modelBuilder.Entity<Customers>().HasKey(m => m.CustomerId);
            modelBuilder.Entity<CustomerVoucherCodes>().HasKey(m => m.CustomerVoucherCodeId);
            modelBuilder.Entity<Orders>().HasKey(m => m.OrderId);
            modelBuilder.Entity<Payments>().HasKey(m => m.PaymentId);
            modelBuilder.Entity<PriceRules>().HasKey(m => m.PriceRuleId);
            modelBuilder.Entity<Products>().HasKey(m => m.ProductId);
            modelBuilder.Entity<Users>().HasKey(m => m.UserId);
            modelBuilder.Entity<ZReportCounters>().HasKey(m => m.ZReportCounterId);

            // keys that are not identity columns: the ids come from the back office
            modelBuilder.Entity<Condiment>().Property(m => m.CondimentId).HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
            // CustomObjectShapeId matches neither CustomObjectShapesId nor
            // TempCustomObjectShapesId, so both classes need HasKey before the option can be set;
            // None makes inserts send the given id.
            modelBuilder.Entity<CustomObjectShapes>().HasKey(m => m.CustomObjectShapeId).Property(m => m.CustomObjectShapeId).HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
            modelBuilder.Entity<TempCustomObjectShapes>().HasKey(m => m.CustomObjectShapeId).Property(m => m.CustomObjectShapeId).HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
            // These keys fit the convention, so only the generation option changes; an insert that
            // leaves the id at 0 stores 0, and a second such row clashes.
            modelBuilder.Entity<DualScreen>().Property(m => m.DualScreenId).HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
            modelBuilder.Entity<SupportContactDetails>().Property(m => m.SupportContactDetailsId).HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
        }
    
        /// <summary>
        /// With pluralizing off each set maps to a table named as its class, e.g. Journal to
        /// Journal instead of Journals, so renaming a class changes the table Entity Framework
        /// expects.
        /// </summary>
        public virtual DbSet<AppVersionInfo> AppVersionInfo { get; set; }
        public virtual DbSet<CardProviders> CardProviders { get; set; }
        public virtual DbSet<CashSettlement> CashSettlement { get; set; }
        public virtual DbSet<CashTransactions> CashTransactions { get; set; }
        public virtual DbSet<Categories> Categories { get; set; }
        public virtual DbSet<CategoryTurnover> CategoryTurnover { get; set; }
        public virtual DbSet<CategoryWiseProductSales> CategoryWiseProductSales { get; set; }
        public virtual DbSet<Condiment> Condiment { get; set; }
        public virtual DbSet<ConnectedProductsDetails> ConnectedProductsDetails { get; set; }
        public virtual DbSet<Customers> Customers { get; set; }
        public virtual DbSet<CustomerVoucherCodes> CustomerVoucherCodes { get; set; }
        public virtual DbSet<CustomObjectShapes> CustomObjectShapes { get; set; }
        public virtual DbSet<DualScreen> DualScreen { get; set; }
        public virtual DbSet<DualScreenDetails> DualScreenDetails { get; set; }
        public virtual DbSet<NetTurnover> NetTurnover { get; set; }
        public virtual DbSet<OrderDetails> OrderDetails { get; set; }
        public virtual DbSet<Orders> Orders { get; set; }
        public virtual DbSet<Payments> Payments { get; set; }
        public virtual DbSet<PaymentMethodTurnover> PaymentMethodTurnover { get; set; }
        public virtual DbSet<PriceRules> PriceRules { get; set; }
        public virtual DbSet<PriceRuleDetails> PriceRuleDetails { get; set; }
        public virtual DbSet<PriceRuleTimeTableDetails> PriceRuleTimeTableDetails { get; set; }
        public virtual DbSet<Products> Products { get; set; }
        public virtual DbSet<ProductsCondiment> ProductsCondiment { get; set; }
        public virtual DbSet<ReturnVatTurnover> ReturnVatTurnover { get; set; }
        public virtual DbSet<SupportContactDetails> SupportContactDetails { get; set; }
        public virtual DbSet<SyncDetails> SyncDetails { get; set; }
        public virtual DbSet<TableStatus> TableStatus { get; set; }
        public virtual DbSet<TempCustomObjectShapes> TempCustomObjectShapes { get; set; }
        public virtual DbSet<UserTurnover> UserTurnover { get; set; }
        public virtual DbSet<Users> Users { get; set; }
        public virtual DbSet<VatRate> VatRate { get; set; }
        public virtual DbSet<VatTurnover> VatTurnover { get; set; }
        public virtual DbSet<VoucherPrefill> VoucherPrefill { get; set; }
        public virtual DbSet<ZReportCounters> ZReportCounters { get; set; }
    }
}
