/*
 * Describes one second-screen layout and, through its list of details, the images shown in it,
 * with a display interval in seconds for the full screen and for each of the two split sections.
 */
using System.Collections.Generic;

namespace RentaRa.Model.VM
{
    /// <summary>
    /// A layout of the customer's second screen and the images it shows.
    /// </summary>
    public class DualScreenVM
    {
        public int DualScreenId { get; set; }
        public string ScreenName { get; set; }
        public string ScreenType { get; set; }
        public bool IsActive { get; set; }
        public bool IsDeleted { get; set; }
        public int FullScreenIntervalInSeconds { get; set; }
        public int SplitScreen1IntervalInSeconds { get; set; }
        public int SplitScreen2IntervalInSeconds { get; set; }
        /// <summary>
        /// Not created here, so it stays null until something fills it.
        /// </summary>
        public List<DualScreenDetailsVM> ListDualScreenDetails { get; set; }
    }

    /// <summary>
    /// Ties one image to its layout through DualScreenId. InSection and SortOrder are plain ints
    /// with no range checks here.
    /// </summary>
    public class DualScreenDetailsVM
    {
        public int Id { get; set; }
        public int DualScreenId { get; set; }
        public string ScreenImage { get; set; }
        public int InSection { get; set; }
        public int SortOrder { get; set; }
    }
}
