namespace BriraDor
{
    using System.Data.Entity;

    /// <summary>
    /// The settings tables of the SelviNix database that RentaRa reads at its start.
    /// </summary>
    public partial class SelviNixEntities : DbContext
    {
        public virtual DbSet<PosSettings> PosSettings { get; set; }
        public virtual DbSet<PosDetails> PosDetails { get; set; }
        public virtual DbSet<DepartmentDetails> DepartmentDetails { get; set; }
        public virtual DbSet<ClientDetails> ClientDetails { get; set; }
        public virtual DbSet<Modules> Modules { get; set; }
        public virtual DbSet<PaymentMethods> PaymentMethods { get; set; }
    }
}
