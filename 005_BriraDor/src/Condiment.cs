/*
 * Plain record of a named condiment with active and deleted flags.
 */
namespace BriraDor
{
    public class Condiment
    {
        public int CondimentId { get; set; }
        public string CondimentName { get; set; }
        public bool IsActive { get; set; }
        public bool IsDeleted { get; set; }
    }
}
