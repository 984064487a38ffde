using System;
using System.Net.Sockets;
using RentaRa.Common;

namespace RentaRa.Model
{
    /// <summary>
    /// Checks of the sale's security: the cash drawer.
    /// </summary>
    public class SaleSecurity
    {
        /// <summary>
        /// Asks the receipt printer on the LAN, which drives the cash drawer, for its status (ESC/POS DLE EOT 1):
        /// the drawer is open while its kick-out connector reads low (bit 2 off).
        /// </summary>
        public bool isDrawerOpen()
        {
            try
            {
                using (var client = new TcpClient())
                {
                    client.ReceiveTimeout = 2000;
                    client.SendTimeout = 2000;
                    client.Connect(PosHandler.ReceiptPrinterIp, int.Parse(PosHandler.ReceiptPrinterPort));
                    var stream = client.GetStream();
                    byte[] statusRequest = { 0x10, 0x04, 0x01 };
                    stream.Write(statusRequest, 0, statusRequest.Length);
                    int status = stream.ReadByte();
                    return status >= 0 && (status & 0x04) == 0;
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("SaleSecurity", "isDrawerOpen", ex.ToString(), "");
                return false;
            }
        }
    }
}
