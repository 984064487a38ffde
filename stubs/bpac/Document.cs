// Stand-in for Brother's b-PAC COM object (bpac.Document of bPAC.dll): a label template opened, its named objects
// filled in and printed. The enum bpac.PrintOptionConstants is RentaRa's own embedded interop copy
// (004_RentaRa/src/bpac/PrintOptionConstants.cs), so the print options are taken here as any enum.
// No label printer is reached: a printed label is written to the trace output. The class carries b-PAC's CLSID,
// the one GTIN13Label creates the document by, so that on Windows without b-PAC `regasm /codebase bpac.dll` lets it be reached.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace bpac
{
    public interface IObject
    {
        string Text { get; set; }
    }

    [ComVisible(true)]
    [Guid("B940C105-7F01-46FE-BF41-E040B9BDA83D")]
    public class Document
    {
        private readonly Dictionary<string, LabelObject> objects = new Dictionary<string, LabelObject>();
        private string templatePath;
        private string jobName;

        private class LabelObject : IObject
        {
            public string Text { get; set; }
        }

        public bool Open(string filePath)
        {
            if (!File.Exists(filePath))
            {
                return false;
            }
            templatePath = filePath;
            objects.Clear();
            return true;
        }

        // The named object of the open template.
        public IObject GetObject(string name)
        {
            if (templatePath == null)
            {
                return null;
            }
            LabelObject labelObject;
            // A name the template does not hold still gives an object in this stub, unlike b-PAC,
            // which gives null for it.
            if (!objects.TryGetValue(name, out labelObject))
            {
                labelObject = new LabelObject();
                objects.Add(name, labelObject);
            }
            return labelObject;
        }

        public bool StartPrint(string docName, Enum printOption)
        {
            if (templatePath == null || jobName != null)
            {
                return false;
            }
            jobName = docName;
            return true;
        }

        public bool PrintOut(int copyCount, Enum printOption)
        {
            if (jobName == null || copyCount < 1)
            {
                return false;
            }
            string label = string.Join(" | ", objects.Select(o => o.Key + ": " + o.Value.Text));
            for (int copy = 1; copy <= copyCount; copy++)
            {
                Trace.WriteLine("Label " + Path.GetFileName(templatePath) + " [" + copy + "/" + copyCount + "] " + label);
            }
            return true;
        }

        public bool EndPrint()
        {
            bool printing = jobName != null;
            jobName = null;
            return printing;
        }

        public bool Close()
        {
            bool opened = templatePath != null;
            templatePath = null;
            jobName = null;
            objects.Clear();
            return opened;
        }
    }
}
