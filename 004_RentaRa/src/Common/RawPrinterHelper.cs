/*
 * Talks to the Windows print spooler through winspool.drv, to push bytes to a named printer
 * unchanged and to purge its queue. SendBytesToPrinter opens the printer, starts a RAW document
 * and one page, writes the bytes, ends the page and document, and closes the handle it opened in a
 * finally block. SendStringToPrinter only encodes text and passes it on. Every public method
 * reports failure as false rather than by throwing.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace RentaRa.Common
{
    /// <summary>
    /// Sends raw bytes (ESC/POS) to a Windows printer by name through the spooler (winspool.drv).
    /// </summary>
    public static class RawPrinterHelper
    {
        #region Native

        /// <summary>
        /// The sequential Unicode layout matches the DOC_INFO_1 structure that StartDocPrinterW
        /// reads at level 1, so the field order must stay as it is.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private class DOCINFO
        {
            [MarshalAs(UnmanagedType.LPWStr)] public string pDocName;
            [MarshalAs(UnmanagedType.LPWStr)] public string pOutputFile;
            [MarshalAs(UnmanagedType.LPWStr)] public string pDataType;
        }

        /// <summary>
        /// Matches the spooler's PRINTER_DEFAULTS. ClearPrinter sets only DesiredAccess, and the
        /// zero pointers leave the data type and device mode at the printer's defaults.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct PRINTER_DEFAULTS
        {
            public IntPtr pDatatype;
            public IntPtr pDevMode;
            public int DesiredAccess;
        }

        private const int PRINTER_CONTROL_PURGE = 3;
        /// <summary>
        /// Purging a queue needs administer rights on the printer, and this full-access mask
        /// includes them.
        /// </summary>
        private const int PRINTER_ALL_ACCESS = 0x000F000C;

        [DllImport("winspool.drv", EntryPoint = "OpenPrinterW", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool OpenPrinter(string printerName, out IntPtr hPrinter, IntPtr pDefault);

        /// <summary>
        /// A second overload of the same entry point. The first passes no defaults (IntPtr.Zero),
        /// while this one passes PRINTER_DEFAULTS by reference so ClearPrinter can request full
        /// access.
        /// </summary>
        [DllImport("winspool.drv", EntryPoint = "OpenPrinterW", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool OpenPrinter(string printerName, out IntPtr hPrinter, ref PRINTER_DEFAULTS pDefault);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool ClosePrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", EntryPoint = "StartDocPrinterW", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool StartDocPrinter(IntPtr hPrinter, int level, [In] DOCINFO docInfo);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool EndDocPrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool StartPagePrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool EndPagePrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool WritePrinter(IntPtr hPrinter, byte[] bytes, int count, out int written);

        [DllImport("winspool.drv", EntryPoint = "SetPrinterW", SetLastError = true)]
        private static extern bool SetPrinter(IntPtr hPrinter, int level, IntPtr pPrinter, int command);

        #endregion Native

        #region Public Methods

        public static bool SendBytesToPrinter(string printerName, byte[] bytes)
        {
            bool isSent = false;
            try
            {
                // A failed open returns before the inner try, so ClosePrinter only ever runs on a
                // handle that was opened; the Win32 error code is logged with the name.
                if (!OpenPrinter(printerName, out IntPtr hPrinter, IntPtr.Zero))
                {
                    AppLog.Error("RawPrinterHelper", "SendBytesToPrinter", "Cannot open printer '" + printerName + "', error " + Marshal.GetLastWin32Error(), "");
                    return false;
                }

                try
                {
                    // The "RAW" data type makes the spooler hand the bytes to the printer
                    // unchanged, so ESC/POS commands arrive as written.
                    var docInfo = new DOCINFO { pDocName = "RentaRa", pDataType = "RAW" };
                    if (StartDocPrinter(hPrinter, 1, docInfo))
                    {
                        if (StartPagePrinter(hPrinter))
                        {
                            // Success needs both the call and a complete write: 120 bytes with 80
                            // written gives false. Null bytes throw at Length, and the outer catch
                            // turns that into false.
                            isSent = WritePrinter(hPrinter, bytes, bytes.Length, out int written) && written == bytes.Length;
                            EndPagePrinter(hPrinter);
                        }

                        EndDocPrinter(hPrinter);
                    }
                }
                finally
                {
                    ClosePrinter(hPrinter);
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("RawPrinterHelper", "SendBytesToPrinter", ex.ToString(), "");
            }

            // False when the open, document, page or write step fails, or when an exception was
            // caught and logged.
            return isSent;
        }

        /// <summary>
        /// Sends text with its ESC/POS commands to the printer, in the system's ANSI code page.
        /// </summary>
        public static bool SendStringToPrinter(string printerName, string text)
        {
            // Null text is sent as an empty byte array rather than throwing.
            return SendBytesToPrinter(printerName, Encoding.Default.GetBytes(text ?? string.Empty));
        }

        /// <summary>
        /// Deletes the jobs waiting in the printer's queue.
        /// </summary>
        public static bool ClearPrinter(string printerName)
        {
            try
            {
                var defaults = new PRINTER_DEFAULTS { DesiredAccess = PRINTER_ALL_ACCESS };
                // Unlike SendBytesToPrinter, a failed open here returns false without logging
                // anything.
                if (!OpenPrinter(printerName, out IntPtr hPrinter, ref defaults))
                {
                    return false;
                }

                try
                {
                    // Level 0 with a null buffer applies only the command, so the purge removes
                    // all queued jobs without changing any printer setting.
                    return SetPrinter(hPrinter, 0, IntPtr.Zero, PRINTER_CONTROL_PURGE);
                }
                finally
                {
                    ClosePrinter(hPrinter);
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("RawPrinterHelper", "ClearPrinter", ex.ToString(), "");
                return false;
            }
        }

        #endregion Public Methods
    }
}
