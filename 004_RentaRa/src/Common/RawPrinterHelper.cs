using System;
using System.Runtime.InteropServices;

namespace RentaRa.Common
{
    /// <summary>
    /// Sends raw data (ESC/POS) to a Windows printer by its name, through the spooler (winspool.drv).
    /// </summary>
    public static class RawPrinterHelper
    {
        #region winspool

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class DOCINFOA
        {
            [MarshalAs(UnmanagedType.LPStr)] public string pDocName;
            [MarshalAs(UnmanagedType.LPStr)] public string pOutputFile;
            [MarshalAs(UnmanagedType.LPStr)] public string pDataType;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct PRINTER_DEFAULTS
        {
            public IntPtr pDatatype;
            public IntPtr pDevMode;
            public int DesiredAccess;
        }

        private const int PRINTER_CONTROL_PURGE = 3;
        private const int PRINTER_ALL_ACCESS = 0x000F000C;

        [DllImport("winspool.Drv", EntryPoint = "OpenPrinterA", SetLastError = true, CharSet = CharSet.Ansi)]
        private static extern bool OpenPrinter(string szPrinter, out IntPtr hPrinter, IntPtr pd);

        [DllImport("winspool.Drv", EntryPoint = "OpenPrinterA", SetLastError = true, CharSet = CharSet.Ansi)]
        private static extern bool OpenPrinter(string szPrinter, out IntPtr hPrinter, ref PRINTER_DEFAULTS pd);

        [DllImport("winspool.Drv", EntryPoint = "ClosePrinter", SetLastError = true)]
        private static extern bool ClosePrinter(IntPtr hPrinter);

        [DllImport("winspool.Drv", EntryPoint = "StartDocPrinterA", SetLastError = true, CharSet = CharSet.Ansi)]
        private static extern bool StartDocPrinter(IntPtr hPrinter, int level, [In, MarshalAs(UnmanagedType.LPStruct)] DOCINFOA di);

        [DllImport("winspool.Drv", EntryPoint = "EndDocPrinter", SetLastError = true)]
        private static extern bool EndDocPrinter(IntPtr hPrinter);

        [DllImport("winspool.Drv", EntryPoint = "StartPagePrinter", SetLastError = true)]
        private static extern bool StartPagePrinter(IntPtr hPrinter);

        [DllImport("winspool.Drv", EntryPoint = "EndPagePrinter", SetLastError = true)]
        private static extern bool EndPagePrinter(IntPtr hPrinter);

        [DllImport("winspool.Drv", EntryPoint = "WritePrinter", SetLastError = true)]
        private static extern bool WritePrinter(IntPtr hPrinter, IntPtr pBytes, int dwCount, out int dwWritten);

        [DllImport("winspool.Drv", EntryPoint = "SetPrinterA", SetLastError = true, CharSet = CharSet.Ansi)]
        private static extern bool SetPrinter(IntPtr hPrinter, int level, IntPtr pPrinter, int command);

        #endregion winspool

        #region Public Methods

        /// <summary>
        /// Sends the bytes to the printer as one raw document.
        /// </summary>
        private static bool SendBytesToPrinter(string printerName, IntPtr pBytes, int count)
        {
            bool success = false;
            IntPtr hPrinter;
            var di = new DOCINFOA { pDocName = "SelviNix receipt", pDataType = "RAW" };
            if (OpenPrinter(printerName.Normalize(), out hPrinter, IntPtr.Zero))
            {
                if (StartDocPrinter(hPrinter, 1, di))
                {
                    if (StartPagePrinter(hPrinter))
                    {
                        int written;
                        success = WritePrinter(hPrinter, pBytes, count, out written);
                        EndPagePrinter(hPrinter);
                    }
                    EndDocPrinter(hPrinter);
                }
                ClosePrinter(hPrinter);
            }
            if (!success)
            {
                AppLog.Error("RawPrinterHelper", "SendBytesToPrinter", "Printer " + printerName + ": error " + Marshal.GetLastWin32Error(), "");
            }
            return success;
        }

        /// <summary>
        /// Sends the text, in the system's ANSI code page, to the printer.
        /// </summary>
        public static bool SendStringToPrinter(string printerName, string text)
        {
            int count = text.Length;
            IntPtr pBytes = Marshal.StringToCoTaskMemAnsi(text);
            try
            {
                return SendBytesToPrinter(printerName, pBytes, count);
            }
            finally
            {
                Marshal.FreeCoTaskMem(pBytes);
            }
        }

        /// <summary>
        /// Deletes the jobs waiting in the printer's queue.
        /// </summary>
        public static bool ClearPrinter(string printerName)
        {
            IntPtr hPrinter;
            var defaults = new PRINTER_DEFAULTS { DesiredAccess = PRINTER_ALL_ACCESS };
            if (!OpenPrinter(printerName.Normalize(), out hPrinter, ref defaults))
            {
                return false;
            }
            bool success = SetPrinter(hPrinter, 0, IntPtr.Zero, PRINTER_CONTROL_PURGE);
            ClosePrinter(hPrinter);
            return success;
        }

        #endregion Public Methods
    }
}
