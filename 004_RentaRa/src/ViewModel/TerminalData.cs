namespace RentaRa.ViewModel
{
    /// <summary>
    /// The data of the integrated terminal a payment screen keeps (the sales and the prefill voucher screens hold one each; nothing is read from it).
    /// </summary>
    public class TerminalData
    {
    }
}
