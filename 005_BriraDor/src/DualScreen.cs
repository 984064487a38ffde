/*
 * Describes a named screen setup with whole-second intervals for a full view and two split views,
 * and owns a collection of image details.
 */
namespace BriraDor
{
    using System.Collections.Generic;
    
    public class DualScreen
    {
        /// <summary>
        /// Starts DualScreenDetails as an empty set so callers can add items without a null check.
        /// </summary>
        public DualScreen()
        {
            this.DualScreenDetails = new HashSet<DualScreenDetails>();
        }
    
        public int DualScreenId { get; set; }
        public string ScreenName { get; set; }
        public string ScreenType { get; set; }
        public bool IsActive { get; set; }
        public bool IsDeleted { get; set; }
        public int FullScreenIntervalInSeconds { get; set; }
        public int SplitScreen1IntervalInSeconds { get; set; }
        public int SplitScreen2IntervalInSeconds { get; set; }
    
        public virtual ICollection<DualScreenDetails> DualScreenDetails { get; set; }
    }
}
