/*
 * One image entry of a DualScreen, placed by a numeric section and a sort position.
 */
namespace BriraDor
{
    public class DualScreenDetails
    {
        public int Id { get; set; }
        public int DualScreenId { get; set; }
        public string ScreenImage { get; set; }
        public int InSection { get; set; }
        public int SortOrder { get; set; }
    
        public virtual DualScreen DualScreen { get; set; }
    }
}
