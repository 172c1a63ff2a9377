/*
 * Builds label PDFs from Sample rows and either returns the bytes or hands them to LabelPrinter.
 * Label types are looked up by name or ID in the LabelType table, and WritePdf writes a minimal
 * PDF by hand, one small page per label with a few text lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using LabelPrinting;

namespace BraveNor.LIMS.ServicesLibrary
{
    public class PrintingIntegrationService
    {
        public int GetLabelTypeForIntegrationPrinting(string labelTypeName)
        {
            // The name match ignores case, so SAMPLE LABEL and Sample Label find the same row.
            XElement labelType = LimsData.Rows("LabelType").FirstOrDefault(x => string.Equals((string)x.Attribute("Name"), labelTypeName, StringComparison.OrdinalIgnoreCase));
            if (labelType == null)
            {
                throw new KeyNotFoundException("Unknown label type " + labelTypeName);
            }
            return (int)labelType.Attribute("ID");
        }

        public byte[] GetVariousPDFLabelForIntegration(List<long> sampleIDs, int labelType, bool isPrintingByContainer)
        {
            string labelTypeName = (string)LimsData.Rows("LabelType").First(x => (int)x.Attribute("ID") == labelType).Attribute("Name");
            // Unknown IDs are skipped silently; labels follow file order, not the order of
            // sampleIDs.
            List<XElement> samples = LimsData.Rows("Sample").Where(x => sampleIDs.Contains((long)x.Attribute("ID"))).ToList();
            if (samples.Count == 0)
            {
                throw new KeyNotFoundException("No sample found with ID " + string.Join(", ", sampleIDs));
            }
            // By container, one label per ContainerID lists every sample in it; otherwise each
            // sample gets its own four-line label, so two samples in one container give one page
            // instead of two.
            List<string[]> labels = isPrintingByContainer
                ? samples.GroupBy(x => (string)x.Attribute("ContainerID"))
                    .Select(container => new[] { labelTypeName, "Container " + container.Key }.Concat(container.Select(x => "Sample " + (string)x.Attribute("ID") + ": " + (string)x.Attribute("Name"))).ToArray()).ToList()
                : samples.Select(x => new[] { labelTypeName, "Sample " + (string)x.Attribute("ID"), (string)x.Attribute("Name"), "Job " + (string)x.Attribute("JobID") }).ToList();
            return WritePdf(labels);
        }

        public bool SendMultipleSampleLabelsToPrinter(List<long> sampleIDs, string printerName, int? labelType, bool isPrintingByContainer)
        {
            // A null label type falls back to ID 4; the result is true whenever no exception
            // occurs.
            LabelPrinter.Print(printerName, GetVariousPDFLabelForIntegration(sampleIDs, labelType ?? 4, isPrintingByContainer));
            return true;
        }

        public bool SorbyPrintLabel(JobSampleLabel labelJobs, out byte[] result)
        {
            List<long> sampleIDs = LimsData.Rows("Sample").Where(x => (long)x.Attribute("JobID") == labelJobs.JOB_ID).Select(x => (long)x.Attribute("ID")).ToList();
            result = GetVariousPDFLabelForIntegration(sampleIDs, GetLabelTypeForIntegrationPrinting(labelJobs.LabelSetting.LABEL_TYPE), false);
            // The mode is upper-cased, so direct also prints; any other mode only returns the PDF
            // in result.
            if (labelJobs.LabelSetting.PRINTING_MODE.ToUpper() == "DIRECT")
            {
                LabelPrinter.Print(labelJobs.LabelSetting.PRINTER_NAME, result);
            }
            return true;
        }

        private static byte[] WritePdf(List<string[]> labels)
        {
            // The page tree, object 2, is filled in after the loop, once every page's object
            // number is known.
            List<string> objects = new List<string> { "<< /Type /Catalog /Pages 2 0 R >>", "", "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>" };
            StringBuilder kids = new StringBuilder();
            foreach (string[] label in labels)
            {
                // Backslashes are escaped before parentheses so the backslashes added for
                // parentheses are not doubled; T* steps down by the 16-point leading set below.
                string text = string.Join(" T* ", label.Select(line => "(" + line.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)") + ") Tj"));
                string content = "BT /F1 12 Tf 16 TL 20 150 Td " + text + " ET";
                kids.Append(objects.Count + 1).Append(" 0 R ");
                // With three fixed objects, the first label's page is object 4 and its content 5,
                // the second's 6 and 7.
                objects.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 288 180] /Resources << /Font << /F1 3 0 R >> >> /Contents " + (objects.Count + 2) + " 0 R >>");
                objects.Add("<< /Length " + content.Length + " >>\nstream\n" + content + "\nendstream");
            }
            objects[1] = "<< /Type /Pages /Kids [" + kids + "] /Count " + labels.Count + " >>";
            StringBuilder pdf = new StringBuilder("%PDF-1.4\n");
            // Entry 0 is the free-list head; each offset is the builder length before the object,
            // equal to its byte offset since ISO-8859-1 writes one byte per character.
            StringBuilder xref = new StringBuilder("xref\n0 " + (objects.Count + 1) + "\n0000000000 65535 f \n");
            for (int i = 0; i < objects.Count; i++)
            {
                xref.Append(pdf.Length.ToString("D10")).Append(" 00000 n \n");
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            int xrefOffset = pdf.Length;
            pdf.Append(xref).Append("trailer\n<< /Size " + (objects.Count + 1) + " /Root 1 0 R >>\nstartxref\n" + xrefOffset + "\n%%EOF\n");
            return Encoding.GetEncoding("ISO-8859-1").GetBytes(pdf.ToString());
        }
    }
}
