/*
 * Holds fixed image folder paths under the application path, plus a default cash drawer name.
 */
using System.IO;

namespace RentaRa.Common
{
    public static class ApplicationConstants
    {
        #region Path

        /// <summary>
        /// Computed once when the class is first used, so later changes to ApplicationPath are not
        /// picked up; the trailing backslash lets a file name be appended directly.
        /// </summary>
        public static readonly string AppPathImagesIcons = Path.Combine(ApplicationVariables.ApplicationPath, "Images\\Icons\\");
        public static readonly string AppPathImagesProducts = Path.Combine(ApplicationVariables.ApplicationPath, "Images\\Products\\");
        public static readonly string AppPathImagesTiles = Path.Combine(ApplicationVariables.ApplicationPath, "Images\\Tiles\\");

        #endregion

        #region Default Values

        public static readonly string DefaultCashDrawerName = "CD01";
        #endregion
    }
}
