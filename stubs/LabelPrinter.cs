// Stand-in for the label printers, devices these machines lack: each printed document is written as a PDF file into Printers/<printerName>/ beside the program.
using System;
using System.IO;

namespace LabelPrinting
{
    public static class LabelPrinter
    {
        public static void Print(string printerName, byte[] document)
        {
            if (string.IsNullOrEmpty(printerName))
            {
                throw new ArgumentException("No printer name given");
            }
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Printers", printerName);
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + "-" + Guid.NewGuid().ToString("N") + ".pdf");
            File.WriteAllBytes(file, document);
        }
    }
}
