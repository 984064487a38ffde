// Stand-in for PDFsharp's XPS-to-PDF converter (PdfSharp.Xps.XpsConverter and PdfSharp.Xps.XpsModel.XpsDocument).
// It keeps the text of the XPS pages: each Glyphs run is written at its place on a PDF page of the same size,
// in the PDF standard font Helvetica; lines, shapes and pictures are left out.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using PdfSharp.Xps.XpsModel;

namespace PdfSharp.Xps.XpsModel
{
    public class XpsDocument
    {
        private XpsDocument(List<List<XDocument>> documents)
        {
            Documents = documents;
        }

        // The fixed documents of the package, each a list of its fixed pages.
        internal List<List<XDocument>> Documents { get; private set; }

        public static XpsDocument Open(Stream stream)
        {
            stream.Position = 0;
            using (var package = new ZipArchive(stream, ZipArchiveMode.Read, true))
            {
                // Fixed documents and their page order come from entry names: pages group by the
                // path before /Pages/ and sort by trailing digits, so 2.fpage comes before
                // 10.fpage. XPS itself orders them through the FixedDocumentSequence and
                // FixedDocument parts, which this stub does not read.
                var documents = package.Entries
                    .Where(e => e.FullName.EndsWith(".fpage", StringComparison.OrdinalIgnoreCase))
                    .GroupBy(e => e.FullName.Substring(0, Math.Max(0, e.FullName.IndexOf("/Pages/", StringComparison.OrdinalIgnoreCase))))
                    .OrderBy(g => Number(g.Key))
                    .Select(g => g.OrderBy(e => Number(Path.GetFileNameWithoutExtension(e.Name))).Select(Load).ToList())
                    .ToList();
                return new XpsDocument(documents);
            }
        }

        private static XDocument Load(ZipArchiveEntry entry)
        {
            using (Stream page = entry.Open())
            {
                return XDocument.Load(page);
            }
        }

        private static int Number(string name)
        {
            string digits = new string(name.Reverse().TakeWhile(char.IsDigit).Reverse().ToArray());
            return digits.Length == 0 ? 0 : int.Parse(digits, CultureInfo.InvariantCulture);
        }
    }
}

namespace PdfSharp.Xps
{
    public static class XpsConverter
    {
        // XPS measures in 1/96 inch, PDF in points (1/72 inch).
        private const double PointsPerUnit = 0.75;

        public static void Convert(XpsDocument xpsDocument, string pdfFilename, int docIndex)
        {
            List<XDocument> pages = xpsDocument.Documents[docIndex];
            // Text is limited to code page 1252, because GetBytes writes '?' for any other
            // character.
            Encoding winAnsi = Encoding.GetEncoding(1252);
            var pdf = new MemoryStream();
            var offsets = new List<long>();
            Action<string> write = text =>
            {
                byte[] bytes = winAnsi.GetBytes(text);
                pdf.Write(bytes, 0, bytes.Length);
            };
            Action<string> writeObject = body =>
            {
                offsets.Add(pdf.Position);
                write(offsets.Count + " 0 obj\n" + body + "\nendobj\n");
            };

            write("%PDF-1.4\n");
            string kids = string.Join(" ", pages.Select((p, i) => (4 + 2 * i) + " 0 R"));
            writeObject("<< /Type /Catalog /Pages 2 0 R >>");
            writeObject("<< /Type /Pages /Kids [" + kids + "] /Count " + pages.Count + " >>");
            writeObject("<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>");
            foreach (XDocument page in pages)
            {
                XElement root = page.Root;
                double height = Attribute(root, "Height");
                string content = PageText(root, height);
                writeObject("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 " + Number(Attribute(root, "Width") * PointsPerUnit) + " " + Number(height * PointsPerUnit)
                    + "] /Resources << /Font << /F1 3 0 R >> >> /Contents " + (offsets.Count + 2) + " 0 R >>");
                writeObject("<< /Length " + winAnsi.GetByteCount(content) + " >>\nstream\n" + content + "\nendstream");
            }
            long xref = pdf.Position;
            write("xref\n0 " + (offsets.Count + 1) + "\n0000000000 65535 f \n");
            foreach (long offset in offsets)
            {
                write(offset.ToString("D10", CultureInfo.InvariantCulture) + " 00000 n \n");
            }
            write("trailer\n<< /Size " + (offsets.Count + 1) + " /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
            File.WriteAllBytes(pdfFilename, pdf.ToArray());
        }

        // The text runs of a page as PDF text operators, each placed through the transforms of the canvases around it.
        private static string PageText(XElement root, double height)
        {
            var content = new StringBuilder();
            foreach (XElement glyphs in root.Descendants().Where(e => e.Name.LocalName == "Glyphs"))
            {
                // A run is taken from its UnicodeString alone. Indices and their advance widths
                // are not read, so spacing follows Helvetica. A run with no UnicodeString is
                // skipped, although XPS can draw it from its glyph indices.
                string text = (string)glyphs.Attribute("UnicodeString");
                if (string.IsNullOrEmpty(text))
                {
                    continue;
                }
                double[] matrix = { 1, 0, 0, 1, 0, 0 };
                foreach (XElement element in glyphs.AncestorsAndSelf())
                {
                    matrix = Multiply(matrix, Matrix((string)element.Attribute("RenderTransform")));
                }
                double x = Attribute(glyphs, "OriginX");
                double y = Attribute(glyphs, "OriginY");
                double pageX = matrix[0] * x + matrix[2] * y + matrix[4];
                double pageY = matrix[1] * x + matrix[3] * y + matrix[5];
                double size = Attribute(glyphs, "FontRenderingEmSize") * Math.Sqrt(Math.Abs(matrix[0] * matrix[3] - matrix[1] * matrix[2]));
                content.Append("BT /F1 ").Append(Number(size * PointsPerUnit)).Append(" Tf ")
                    .Append(Number(pageX * PointsPerUnit)).Append(' ').Append(Number((height - pageY) * PointsPerUnit)).Append(" Td (")
                    .Append(text.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")).Append(") Tj ET\n");
            }
            return content.ToString();
        }

        private static double[] Matrix(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return new double[] { 1, 0, 0, 1, 0, 0 };
            }
            return value.Split(',', ' ').Where(v => v.Length > 0).Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
        }

        // The transform of an element followed by the transform of its parent.
        private static double[] Multiply(double[] inner, double[] outer)
        {
            return new[]
            {
                inner[0] * outer[0] + inner[1] * outer[2],
                inner[0] * outer[1] + inner[1] * outer[3],
                inner[2] * outer[0] + inner[3] * outer[2],
                inner[2] * outer[1] + inner[3] * outer[3],
                inner[4] * outer[0] + inner[5] * outer[2] + outer[4],
                inner[4] * outer[1] + inner[5] * outer[3] + outer[5]
            };
        }

        private static double Attribute(XElement element, string name)
        {
            return double.Parse((string)element.Attribute(name), CultureInfo.InvariantCulture);
        }

        private static string Number(double value)
        {
            return value.ToString("0.##", CultureInfo.InvariantCulture);
        }
    }
}
