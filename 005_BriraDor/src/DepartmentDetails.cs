/*
 * Department row whose DepartmentId key is named by [Key], as the convention would want
 * DepartmentDetailsId, and is inserted with the given value since DatabaseGenerated is None.
 */
namespace BriraDor
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    public partial class DepartmentDetails
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int DepartmentId { get; set; }
        public string DepartmentNumber { get; set; }
        public int ActiveDepartmentCount { get; set; }
        public string SmartWavesKey { get; set; }
        public string SmartWavesSecret { get; set; }
        public bool SmartWavesStatus { get; set; }
    }
}
