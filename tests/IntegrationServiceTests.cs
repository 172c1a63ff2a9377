/*
 * Runs the service end to end against the seeded data file, so expectations rest on that seed and
 * on the file changes earlier tests leave. Inserts are checked by relative IDs, such as first plus
 * one, because other tests add rows to the same tables in no fixed order. Errors are expected as
 * FaultException carrying BVServiceFaultException, and printing is checked through files appearing
 * in per-printer folders.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Xml.Linq;
using BraveNor.LIMS.IntegrationServices.Host;
using Xunit;

namespace BraveNor.LIMS.IntegrationServices.Tests
{
    public class IntegrationServiceTests
    {
        private readonly IntegrationService service = new IntegrationService();

        private static int PageCount(byte[] pdf)
        {
            // Counts page objects: the marker /Type /Page / cannot match the page tree, whose
            // entry reads /Type /Pages.
            return Encoding.ASCII.GetString(pdf).Split(new[] { "/Type /Page /" }, StringSplitOptions.None).Length - 1;
        }

        private static string LabelXml(long jobID, string mode, string labelType)
        {
            // Builds the XML shape of a JobSampleLabel request, always aimed at printer Lab2.
            return "<JobSampleLabel><JOB_ID>" + jobID + "</JOB_ID><LabelSetting><PRINTING_MODE>" + mode + "</PRINTING_MODE><PRINTER_NAME>Lab2</PRINTER_NAME><LABEL_TYPE>" + labelType + "</LABEL_TYPE></LabelSetting></JobSampleLabel>";
        }

        [Fact]
        public void ReferenceDataIsFilteredAndReturnedAsJson()
        {
            // The service narrows the lists by the given division or location and returns JSON
            // text.
            Assert.Equal("[{\"ID\":3,\"DivisionID\":2,\"Name\":\"Oslo Lab\"}]", service.GetAllLocations(2).StringValue);
            Assert.Equal("[{\"ID\":1,\"LocationID\":1,\"Name\":\"Balance\"}]", service.GetAllInstruments(1).StringValue);
            Assert.Contains("\"Name\":\"Oslo\"", service.GetAllDivisions().StringValue);
        }

        [Fact]
        public void HandheldGetsTheStorageDataOfItsLocation()
        {
            int locationID = service.GetLocationIDByDeviceESN("ESN-2001");
            Assert.Equal(3, locationID);
            Assert.Equal(new[] { "SC-0002" }, service.GetSampleContainerByLocationData(locationID).Select(x => x.Barcode));
            Assert.Empty(service.GetStorageItemByLocationData(locationID));
            // SI-0003 is left out of the comparison, so only the two other barcodes and their
            // order are checked.
            Assert.Equal(new[] { "SI-0001", "SC-0001" }, service.DownloadStorageData(1).Select(x => x.Barcode).Where(x => x != "SI-0003"));
            // An unknown ESN reaches the caller as a fault, not as KeyNotFoundException.
            Assert.Throws<FaultException<BVServiceFaultException>>(() => service.GetLocationIDByDeviceESN("ESN-0000"));
        }

        [Fact]
        public void CutOffAndSorbyIntegrationRows()
        {
            Assert.Equal(2, service.GetMaxContainerCutOffID());
            long? first = service.InsertSorbyIntegration("Insert", "Sample", 1, null, "R1", true);
            // Two inserts in a row get consecutive IDs.
            Assert.Equal(first + 1, service.InsertSorbyIntegration("Update", "Sample", 1, "Job", "R1", false));
        }

        [Fact]
        public void TransactionsAreLoggedWithNewIDs()
        {
            long first = service.ProcessTransaction("{\"Result\":1}", "json");
            Assert.Equal(first + 1, service.OMSProcessTransaction("<Order/>", "XML", "Order", "lims", "lims123"));
            // All four calls write to one table, so their IDs follow on by one.
            Assert.Equal(first + 2, service.InsertTransactionLog("<Order/>", "xml", "Order", "ERP", 1, 0, "lims", "lims123"));
            Assert.Equal(first + 3, service.InstrumentDataProcess("{}", "JSON", "Result", "ICP", 7, 2, 3, 0, "Sample", "5", "lims", "lims123"));
        }

        [Fact]
        public void TransactionsWithWrongPasswordFormatOrStreamAreRefused()
        {
            Assert.Throws<FaultException<BVServiceFaultException>>(() => service.OMSProcessTransaction("<Order/>", "XML", "Order", "lims", "wrong"));
            // The data file must not hold the plain password, only its salt and hash.
            Assert.DoesNotContain("lims123", File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LimsData.xml")));
            // An unsupported format and an unclosed XML element are both refused.
            Assert.Throws<FaultException<BVServiceFaultException>>(() => service.ProcessTransaction("a;b", "CSV"));
            Assert.Throws<FaultException<BVServiceFaultException>>(() => service.ProcessTransaction("<Order>", "XML"));
        }

        [Fact]
        public void HandheldMovesStorageItemsInXmlOrJson()
        {
            service.ProcessOPStorageItem("<ArrayOfStorageItemMobile><StorageItemMobile><ID>3</ID><LocationID>2</LocationID></StorageItemMobile></ArrayOfStorageItemMobile>", "XML");
            Assert.Contains(3L, service.GetStorageItemByLocationData(2).Select(x => x.ID));
            service.ProcessOPStorageItem("[{\"ID\":3,\"LocationID\":1}]", "JSON");
            Assert.Contains(3L, service.GetStorageItemByLocationData(1).Select(x => x.ID));
            Assert.Throws<FaultException<BVServiceFaultException>>(() => service.ProcessOPStorageItem("[{\"ID\":999,\"LocationID\":1}]", "JSON"));
        }

        [Fact]
        public void LoadedJobsCarryTheirIDsAndCanBeLabelled()
        {
            XElement tocm = XElement.Parse(service.LoadTOCMJob("lims", "lims123", "<Job JobNo=\"TOCM-1\"><Sample Name=\"Water 1\" ContainerID=\"1\"/><Sample Name=\"Water 2\" ContainerID=\"2\"/></Job>"));
            XElement oms = XElement.Parse(service.LoadOMSJob("lims", "lims123", "<Job JobNo=\"OMS-1\"><Sample Name=\"Soil\" ContainerID=\"2\"/></Job>"));
            // Jobs from both sources share the Job table, so the second load gets the next ID.
            Assert.Equal((long)tocm.Attribute("ID") + 1, (long)oms.Attribute("ID"));
            Assert.Equal("OMS", (string)oms.Attribute("Source"));
            List<long> sampleIDs = tocm.Elements("Sample").Concat(oms.Elements("Sample")).Select(x => (long)x.Attribute("ID")).ToList();
            // Three samples printed singly, with the default label type, give three pages.
            Assert.Equal(3, PageCount(service.GetVariousPDFLabel(sampleIDs, (int?)null, false)));
            Assert.Throws<FaultException<BVServiceFaultException>>(() => service.LoadOMSJob("lims", "wrong", "<Job/>"));
        }

        [Fact]
        public void PdfLabelsArePerSampleOrPerContainer()
        {
            byte[] pdf = service.GetVariousPDFLabel(new List<long> { 1, 2 }, "SAMPLE LABEL", false);
            Assert.StartsWith("%PDF-1.4", Encoding.ASCII.GetString(pdf));
            Assert.Equal(2, PageCount(pdf));
            // By container, samples 1 and 2 make one page, so they share a container in the seed
            // data.
            Assert.Equal(1, PageCount(service.GetVariousPDFLabel(new List<long> { 1, 2 }, 4, true)));
            // When none of the IDs exists, a fault is raised instead of an empty PDF.
            Assert.Throws<FaultException<BVServiceFaultException>>(() => service.GetVariousPDFLabel(new List<long> { 999 }, 4, false));
        }

        [Fact]
        public void LabelsSentToAPrinterAppearInItsFolder()
        {
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Printers", "Lab1");
            // Counting files before and after keeps the check valid when the folder already holds
            // earlier output.
            int before = Directory.Exists(folder) ? Directory.GetFiles(folder).Length : 0;
            Assert.True(service.SendMultipleSampleLabelsToPrinter(new List<long> { 1 }, "Lab1", (int?)null, false));
            Assert.Equal(before + 1, Directory.GetFiles(folder).Length);
        }

        [Fact]
        public void SorbyPrintLabelReturnsOrPrintsTheJobsLabels()
        {
            // PDF mode returns the document without printing; job 1 has two samples in the seed,
            // hence two pages.
            PrintingResult pdf = service.SorbyPrintLabel(LabelXml(1, "PDF", "Sample Label"));
            Assert.Equal(2, PageCount(pdf.PDFData));
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Printers", "Lab2");
            int before = Directory.Exists(folder) ? Directory.GetFiles(folder).Length : 0;
            // Lower-case direct still prints to Lab2.
            Assert.True(service.SorbyPrintLabel(LabelXml(1, "direct", "Sample Label")).BoolValue);
            Assert.Equal(before + 1, Directory.GetFiles(folder).Length);
            // Malformed request XML and an unknown label type come back as false with a reason,
            // not as a fault.
            PrintingResult invalid = service.SorbyPrintLabel("<JobSampleLabel>");
            Assert.False(invalid.BoolValue);
            Assert.StartsWith("Invalid XML data", invalid.FaultReason);
            PrintingResult unknown = service.SorbyPrintLabel(LabelXml(1, "PDF", "Pallet"));
            Assert.False(unknown.BoolValue);
            Assert.Contains("Pallet", unknown.FaultReason);
        }

        [Fact]
        public void ServiceAnswersOverSoapAsProgramHostsIt()
        {
            using (ServiceHost host = new ServiceHost(typeof(IntegrationService)))
            {
                host.Open();
                // Calls the hosted service over SOAP with a BasicHttpBinding client at the host's
                // first base address.
                ChannelFactory<IIntegrationService> factory = new ChannelFactory<IIntegrationService>(new BasicHttpBinding(), host.BaseAddresses[0].ToString());
                IIntegrationService client = factory.CreateChannel();
                Assert.Contains("Sample Reception", client.GetAllLocations(1).StringValue);
                Assert.Equal(1, client.GetLocationIDByDeviceESN("ESN-1001"));
                factory.Close();
            }
        }
    }
}
