/*
 * Module row with a code and an active flag; [Key] names ModuleId and DatabaseGenerated None makes
 * inserts carry that id.
 */
namespace BriraDor
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    public partial class Modules
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int ModuleId { get; set; }
        public string ModuleCode { get; set; }
        public bool IsActive { get; set; }
    }
}
