namespace RalraLio.SharedClasses
{
    /// <summary>
    /// The forms of the payment terminal's Print'n Go (setAdminData); 49 is the one the receipts are printed on.
    /// </summary>
    public enum Forms
    {
        RECEIPTS = 49
    }
}
