namespace RentaRa.Model
{
    /// <summary>
    /// The settings screen's model: the sales screen holds one; the settings are read through PosHandler.
    /// </summary>
    public class SettingsModel
    {
    }
}
