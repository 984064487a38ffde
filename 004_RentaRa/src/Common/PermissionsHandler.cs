namespace RentaRa.Common
{
    /// <summary>
    /// The permissions of the seller who is logged in.
    /// </summary>
    public static class PermissionsHandler
    {
        /// <summary>
        /// The id of the POS_SETTINGS permission of the seller; 0 when the seller does not have it.
        /// </summary>
        public static int SettingsPermissionId { get; set; }
    }
}
