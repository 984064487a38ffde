using RentaRa.Print.ESCPOSPrintingVariables;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace RentaRa.Common
{
    /// <summary>
    /// ESC/POS text for the receipt printer: the output is built in m_Output and sent raw to the printer.
    /// </summary>
    public class ThermalPrint
    {
        #region ESC/POS commands

        private static readonly string ESC = ((char)PrintCommands.ESC).ToString();
        private static readonly string GS = ((char)PrintCommands.GS).ToString();

        /// <summary>
        /// ESC t 16: code page WPC1252, the code page the text is encoded in (æ, ø, å).
        /// </summary>
        public static readonly string ChangeCodePage = ESC + (char)PrintCharacters.CodePage + (char)16;

        #endregion ESC/POS commands

        #region protected fields

        protected string m_Output = string.Empty;

        #endregion protected fields

        #region ESC/POS text helpers

        /// <summary>
        /// ESC @ and the code page: starts a new text.
        /// </summary>
        protected void InitPrint()
        {
            m_Output = ESC + (char)PrintOperations.Initialize + ChangeCodePage;
        }

        protected void AddText(string text)
        {
            m_Output += text;
        }

        /// <summary>
        /// ESC ! n: print mode (1 font B, 8 bold, 16 double height, 32 double width, 128 underline).
        /// </summary>
        protected void SetFont(int mode)
        {
            m_Output += ESC + (char)PrintCharacters.StyleMode + (char)(mode & 0xFF);
        }

        protected void Align(string alignment)
        {
            EnumPrintAlign align;
            if (!Enum.TryParse(alignment, true, out align))
            {
                align = EnumPrintAlign.Left;
            }
            m_Output += ESC + (char)PrintCharacters.Alignment + (char)(int)align;
        }

        /// <summary>
        /// Line end(s) to put after a line of text.
        /// </summary>
        protected string CR(int count)
        {
            return string.Concat(Enumerable.Repeat("\n", Math.Max(0, count)));
        }

        /// <summary>
        /// ESC d n: prints and feeds n lines.
        /// </summary>
        protected void LF(int count)
        {
            m_Output += ESC + "d" + (char)Math.Max(0, count);
        }

        /// <summary>
        /// GS V 66 n: feeds n dots and cuts the paper.
        /// </summary>
        protected void CutPrint()
        {
            m_Output += GS + (char)PrintOperations.PaperCut + (char)66 + (char)60;
        }

        /// <summary>
        /// The header of the receipts: the company name, as set in the current font and alignment.
        /// </summary>
        protected void Print_header()
        {
            AddText(DepartmentHandler.CompanyName + CR(1));
        }

        /// <summary>
        /// Puts text into a column of the given length: align 1 left, 2 right, 3 centre.
        /// On Print'n Go, a text longer than its column is cut to it; on the receipt printer it is kept whole.
        /// </summary>
        public string FillString(string text, int length, int align, bool isPrintNGo = false)
        {
            text = text ?? string.Empty;
            if (text.Length >= length)
            {
                return isPrintNGo ? text.Substring(0, Math.Max(0, length)) : text;
            }
            switch (align)
            {
                case 2:
                    return text.PadLeft(length);
                case 3:
                    return text.PadLeft(text.Length + (length - text.Length) / 2).PadRight(length);
                default:
                    return text.PadRight(length);
            }
        }

        /// <summary>
        /// A full separator line for the wide (HP H300) receipt printer.
        /// </summary>
        protected string AddSeparatorLine_NEW(char separator)
        {
            return new string(separator, 47);
        }

        /// <summary>
        /// Wraps text at the spaces to lines of at most width characters; the first and/or the following lines are indented by two spaces.
        /// A word longer than a line is split.
        /// </summary>
        public List<string> IndentWordWrap(string text, int width, bool indentFirstLine, bool indentNextLines)
        {
            var lines = new List<string>();
            var line = new StringBuilder(indentFirstLine ? "  " : string.Empty);
            int lineStart = line.Length;
            foreach (var word in (text ?? string.Empty).Split(new[] { ' ', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var rest = word;
                while (rest.Length > 0)
                {
                    int separator = line.Length > lineStart ? 1 : 0;
                    if (line.Length + separator + rest.Length <= width)
                    {
                        line.Append(separator == 1 ? " " : string.Empty).Append(rest);
                        rest = string.Empty;
                        continue;
                    }
                    if (separator == 0)
                    {
                        int take = Math.Max(1, width - line.Length);
                        line.Append(rest.Substring(0, take));
                        rest = rest.Substring(take);
                    }
                    lines.Add(line.ToString());
                    line = new StringBuilder(indentNextLines ? "  " : string.Empty);
                    lineStart = line.Length;
                }
            }
            if (line.Length > lineStart)
            {
                lines.Add(line.ToString());
            }
            return lines;
        }

        #endregion ESC/POS text helpers
    }
}
