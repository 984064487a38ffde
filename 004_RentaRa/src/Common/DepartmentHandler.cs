/*
 * Holds, in static properties shared by the whole program, the department and company values
 * copied from the two database rows passed to Load. Each row is handled on its own, and a null row
 * changes nothing. Its values stay as an earlier call left them, or at the defaults (null, 0,
 * false).
 */
using BriraDor;

namespace RentaRa.Common
{
    /// <summary>
    /// The department and company of this POS (the DepartmentDetails and ClientDetails rows of the SelviNix database).
    /// </summary>
    public static class DepartmentHandler
    {
        #region Public Properties

        public static string DepartmentNumber { get; set; }
        public static int ActiveDepartmentCount { get; set; }
        public static string CompanyName { get; set; }
        public static bool IsCustomLayoutForBoardConfig { get; set; }
        public static string SmartWavesKey { get; set; }
        public static string SmartWavesSecret { get; set; }
        public static bool SmartWavesStatus { get; set; }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// A null department leaves DepartmentNumber, ActiveDepartmentCount and the three
        /// SmartWaves values untouched while a non-null client still sets its two values, and the
        /// reverse.
        /// </summary>
        public static void Load(DepartmentDetails department, ClientDetails client)
        {
            if (department != null)
            {
                DepartmentNumber = department.DepartmentNumber;
                ActiveDepartmentCount = department.ActiveDepartmentCount;
                SmartWavesKey = department.SmartWavesKey;
                SmartWavesSecret = department.SmartWavesSecret;
                SmartWavesStatus = department.SmartWavesStatus;
            }

            if (client != null)
            {
                CompanyName = client.CompanyName;
                IsCustomLayoutForBoardConfig = client.IsCustomLayoutForBoardConfig;
            }
        }

        #endregion Public Methods
    }
}
