/*
 * Downloads a QR code image from a link into an Images\QrCodes folder under the application path
 * and reports whether a local path was obtained. The public method wraps the private download,
 * turning a WebException into an empty path and a false result, while a blank link or name also
 * yields an empty path.
 */
using System.IO;
using System.Net;
using System.Windows;

namespace RentaRa.Common
{
    public class QrCodeModel
    {
        /// <summary>
        /// Download qr code and return its local path.
        /// </summary>
        public bool TryGetTableQrCodePath(string vippsLinkQr, string vippsQrName, out string qrCodePath)
        {
            try
            {
                qrCodePath = DownloadVippsQrCodePicture(vippsLinkQr, vippsQrName);
            }
            catch (WebException)
            {
                qrCodePath = string.Empty;
            }
            // Success is judged only by the path being non-blank, so both the caught WebException
            // and blank inputs return false.
            return !string.IsNullOrWhiteSpace(qrCodePath);
        }

        #region Private Methods

        /// <summary>
        /// Download Vipps Qr Code picture
        /// </summary>
        private string DownloadVippsQrCodePicture(string link, string name)
        {
            if (!string.IsNullOrWhiteSpace(link) && !string.IsNullOrWhiteSpace(name))
            {
                // DownloadFile needs the target folder to exist, so it is created on first use.
                if (!Directory.Exists(Path.Combine(ApplicationVariables.ApplicationPath, @"Images\QrCodes")))
                {
                    Directory.CreateDirectory(Path.Combine(ApplicationVariables.ApplicationPath, @"Images\QrCodes"));
                }

                using (WebClient Client = new WebClient())
                {
                    // The name is appended to the folder path, so a file of the same name is
                    // overwritten.
                    Client.DownloadFile(link, Path.Combine(ApplicationVariables.ApplicationPath, @"Images\QrCodes\" + name));
                }
            
                if (!string.IsNullOrWhiteSpace(name))
                {
                    return Path.Combine(ApplicationVariables.ApplicationPath, @"Images\QrCodes\" + name);
                }
            }

            // Reached when the link or name is blank.
            return string.Empty;
        }

        #endregion
    }
}
