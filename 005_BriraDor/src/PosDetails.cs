/*
 * Terminal row holding a number, keyed by a PosId that inserts supply rather than the database.
 */
namespace BriraDor
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    public partial class PosDetails
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int PosId { get; set; }
        public string PosNumber { get; set; }
    }
}
