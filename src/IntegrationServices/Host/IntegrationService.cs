/*
 * Implements the WCF integration contract as a thin façade: each operation builds a fresh backend
 * service object from the services library, forwards its arguments and returns the result.
 * Instances are created per call, so no instance state is carried between requests. Most
 * operations turn any exception into a FaultException carrying a BVServiceFaultException with
 * BVInternalError, while the printing and reference-data operations report failure inside their
 * result object instead. CompositeType, PrintingResult, BVServiceFaultException and
 * ClientReturnErrorCode are the data contracts these operations send over the wire.
 */
using BraveNor.LIMS.ServicesLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using BraveNor.Utilities;
using Newtonsoft.Json;
using log4net;
namespace BraveNor.LIMS.IntegrationServices.Host
{
    /// <summary>
    /// PerCall creates a new IntegrationService for every request, so the only member shared
    /// between concurrent calls is the static Logger. The raised MaxItemsInObjectGraph lets large
    /// List&lt;StorageItemMobile&gt; replies serialize without hitting the default object count
    /// limit.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall, MaxItemsInObjectGraph = Int32.MaxValue, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class IntegrationService : IIntegrationService
    {
        private static readonly ILog Logger = LogManager.GetLogger(typeof(IntegrationService));

        public string GetData(int value)
        {
            return string.Format("You entered: {0}", value);
        }

        /// <summary>
        /// ArgumentNullException on null is not a declared fault. When BoolValue is true the text
        /// gains a suffix, e.g. {true, "A"} returns "ASuffix"; when false the object comes back
        /// unchanged.
        /// </summary>
        public CompositeType GetDataUsingDataContract(CompositeType composite)
        {
            if (composite == null)
            {
                throw new ArgumentNullException("composite");
            }
            if (composite.BoolValue)
            {
                composite.StringValue += "Suffix";
            }
            return composite;
        }

        public string LoadTOCMJob(string userName, string password, string tocmXML)
        {
            try
            {
                return new SorbyIntegrationServiceService().LoadTOCMJob(userName, password, tocmXML);
            }
            catch (Exception ex)
            {
                // Every catch in this class that throws follows this same pattern: the code is
                // always BVInternalError and the reason is ex.ToString(), so the client receives
                // the exception type, message and stack trace text.
                BVServiceFaultException fault = new BVServiceFaultException(ClientReturnErrorCode.BVInternalError);
                FaultReason faultReason = new FaultReason(ex.ToString());
                throw new FaultException<BVServiceFaultException>(fault, faultReason);
            }
        }

        public string LoadOMSJob(string userName, string password, string omsXML)
        {
            try
            {
                return new SorbyIntegrationServiceService().LoadOMSJob(userName, password, omsXML);
            }
            catch (Exception ex)
            {
                BVServiceFaultException fault = new BVServiceFaultException(ClientReturnErrorCode.BVInternalError);
                FaultReason faultReason = new FaultReason(ex.ToString());
                throw new FaultException<BVServiceFaultException>(fault, faultReason);
            }
        }

        /// <summary>
        /// Uses the two-argument TransactionLogService overload and returns its long result
        /// unchanged.
        /// </summary>
        public long ProcessTransaction(string inputStream, string streamFormat)
        {
            try
            {
                TransactionLogService service = new TransactionLogService();
                return service.ProcessTransaction(inputStream, streamFormat);
            }
            catch (Exception ex)
            {
                BVServiceFaultException fault = new BVServiceFaultException(ClientReturnErrorCode.BVInternalError);
                FaultReason faultReason = new FaultReason(ex.ToString());
                throw new FaultException<BVServiceFaultException>(fault, faultReason);
            }
        }

        public long OMSProcessTransaction(string inputStream, string streamFormat, string streamType, string userName, string password)
        {
            try
            {
                TransactionLogService service = new TransactionLogService();
                return service.OMSProcessTransaction(inputStream, streamFormat, streamType, userName, password);
            }
            catch (Exception ex)
            {
                BVServiceFaultException fault = new BVServiceFaultException(ClientReturnErrorCode.BVInternalError);
                FaultReason faultReason = new FaultReason(ex.ToString());
                throw new FaultException<BVServiceFaultException>(fault, faultReason);
            }
        }

        /// <summary>
        /// Maps to TransactionLogService.ProcessTransaction with all eight arguments, not to a
        /// method named InsertTransactionLog. The argument order is kept one-to-one.
        /// </summary>
        public long InsertTransactionLog(string inputStream, string streamFormat, string streamType, string sourceSystemName, short divisionID, int flags, string userName, string password)
        {
            try
            {
                TransactionLogService service = new TransactionLogService();
                return service.ProcessTransaction(inputStream, streamFormat, streamType, sourceSystemName, divisionID, flags, userName, password);
            }
            catch (Exception ex)
            {
                BVServiceFaultException fault = new BVServiceFaultException(ClientReturnErrorCode.BVInternalError);
                FaultReason faultReason = new FaultReason(ex.ToString());
                throw new FaultException<BVServiceFaultException>(fault, faultReason);
            }

        }

        public List<StorageItemMobile> DownloadStorageData(int locationID)
        {
            try
            {
                StorageItemService storageService = new StorageItemService();
                return storageService.DownloadStorageData(locationID);
            }
            catch (Exception ex)
            {
                BVServiceFaultException fault = new BVServiceFaultException(ClientReturnErrorCode.BVInternalError);
                FaultReason faultReason = new FaultReason(ex.ToString());
                throw new FaultException<BVServiceFaultException>(fault, faultReason);
            }
        }

        public List<StorageItemMobile> GetStorageItemByLocationData(int locationID)
        {
            try
            {
                StorageItemService storageService = new StorageItemService();
                return storageService.GetStorageItemByLocationData(locationID);
            }
            catch (Exception ex)
            {
                BVServiceFaultException fault = new BVServiceFaultException(ClientReturnErrorCode.BVInternalError);
                FaultReason faultReason = new FaultReason(ex.ToString());
                throw new FaultException<BVServiceFaultException>(fault, faultReason);
            }

        }

        /// <summary>
        /// Goes to TransactionLogService, not StorageItemService, even though the other storage
        /// operations use StorageItemService.
        /// </summary>
        public long ProcessOPStorageItem(string inputStream, string streamFormat)
        {
            try
            {
                TransactionLogService service = new TransactionLogService();
                return service.ProcessOPStorageItem(inputStream, streamFormat);
            }
            catch (Exception ex)
            {
                BVServiceFaultException fault = new BVServiceFaultException(ClientReturnErrorCode.BVInternalError);
                FaultReason faultReason = new FaultReason(ex.ToString());
                throw new FaultException<BVServiceFaultException>(fault, faultReason);
            }
        }

        /// <summary>
        /// Returns the same StorageItemMobile type as the storage lookups but is served by
        /// SampleContainerService.
        /// </summary>
        public List<StorageItemMobile> GetSampleContainerByLocationData(int locationID)
        {
            try
            {
                SampleContainerService service = new SampleContainerService();
                return service.GetSampleContainerByLocationData(locationID);
            }
            catch (Exception ex)
            {
                BVServiceFaultException fault = new BVServiceFaultException(ClientReturnErrorCode.BVInternalError);
                FaultReason faultReason = new FaultReason(ex.ToString());
                throw new FaultException<BVServiceFaultException>(fault, faultReason);
            }
        }

        public int GetLocationIDByDeviceESN(string esn)
        {
            try
            {
                LinkTableService service = new LinkTableService();
                return service.GetLocationIDByDeviceESN(esn);
            }
            catch (Exception ex)
            {
                BVServiceFaultException fault = new BVServiceFaultException(ClientReturnErrorCode.BVInternalError);
                FaultReason faultReason = new FaultReason(ex.ToString());
                throw new FaultException<BVServiceFaultException>(fault, faultReason);
            }
        }

        public int GetMaxContainerCutOffID()
        {
            try
            {
                CommonService service = new CommonService();
                return service.GetMaxContainerCutOffID();
            }
            catch (Exception ex)
            {
                BVServiceFaultException fault = new BVServiceFaultException(ClientReturnErrorCode.BVInternalError);
                FaultReason faultReason = new FaultReason(ex.ToString());
                throw new FaultException<BVServiceFaultException>(fault, faultReason);
            }
        }

        public long? InsertSorbyIntegration(string action, string type, int id, string belongsTo, string recordID, bool isIntegrated)
        {
            try
            {
                SorbyIntegrationTableService service = new SorbyIntegrationTableService();
                return service.InsertSorbyIntegration(action, type, id, belongsTo, recordID, isIntegrated);
            }
            catch (Exception ex)
            {
                BVServiceFaultException fault = new BVServiceFaultException(ClientReturnErrorCode.BVInternalError);
                FaultReason faultReason = new FaultReason(ex.ToString());
                throw new FaultException<BVServiceFaultException>(fault, faultReason);
            }
        }
        /// <summary>
        /// Passes labelType on as nullable, so any defaulting is left to
        /// PrintingIntegrationService. GetVariousPDFLabel, by contrast, sets its default here.
        /// </summary>
        public bool SendMultipleSampleLabelsToPrinter(List<long> sampleIDs, string printerName, int? labelType, bool isPrintingByContainer)
        {
            try
            {
                PrintingIntegrationService service = new PrintingIntegrationService();
                return service.SendMultipleSampleLabelsToPrinter(sampleIDs, printerName, labelType, isPrintingByContainer);
            }
            catch (Exception ex)
            {
                BVServiceFaultException fault = new BVServiceFaultException(ClientReturnErrorCode.BVInternalError);
                FaultReason faultReason = new FaultReason(ex.ToString());
                throw new FaultException<BVServiceFaultException>(fault, faultReason);
            }
        }

        /// <summary>
        /// This overload is not declared on IIntegrationService, so WCF does not expose it as an
        /// operation. It first resolves labelTypeName to an int through
        /// GetLabelTypeForIntegrationPrinting, then takes the same path as the nullable overload.
        /// </summary>
        public bool SendMultipleSampleLabelsToPrinter(List<long> sampleIDs, string printerName, string labelTypeName, bool isPrintingByContainer)
        {
            try
            {
                PrintingIntegrationService service = new PrintingIntegrationService();
                int labelType = service.GetLabelTypeForIntegrationPrinting(labelTypeName);
                return service.SendMultipleSampleLabelsToPrinter(sampleIDs, printerName, labelType, isPrintingByContainer);
            }
            catch (Exception ex)
            {
                BVServiceFaultException fault = new BVServiceFaultException(ClientReturnErrorCode.BVInternalError);
                FaultReason faultReason = new FaultReason(ex.ToString());
                throw new FaultException<BVServiceFaultException>(fault, faultReason);
            }
        }

        public byte[] GetVariousPDFLabel(List<long> sampleIDs, int? labelType, bool isPrintingByContainer)
        {
            try
            {
                // GetVariousPDFLabelForIntegration takes a non-nullable int, so a missing
                // labelType becomes 4 before .Value is read. Without this step, .Value on null
                // would throw and reach the client as a fault.
                if(labelType==null)
                {
                    labelType = 4;
                }
                PrintingIntegrationService service = new PrintingIntegrationService();
                return service.GetVariousPDFLabelForIntegration(sampleIDs, labelType.Value, isPrintingByContainer);
            }
            catch (Exception ex)
            {
                BVServiceFaultException fault = new BVServiceFaultException(ClientReturnErrorCode.BVInternalError);
                FaultReason faultReason = new FaultReason(ex.ToString());
                throw new FaultException<BVServiceFaultException>(fault, faultReason);
            }
        }

        /// <summary>
        /// Also outside the contract. The name is resolved to a label type id first, so no null
        /// default applies here.
        /// </summary>
        public byte[] GetVariousPDFLabel(List<long> sampleIDs, string labelTypeName, bool isPrintingByContainer)
        {
            try
            {
                PrintingIntegrationService service = new PrintingIntegrationService();
                int labelType = service.GetLabelTypeForIntegrationPrinting(labelTypeName);
                return service.GetVariousPDFLabelForIntegration(sampleIDs, labelType, isPrintingByContainer);
            }
            catch (Exception ex)
            {
                BVServiceFaultException fault = new BVServiceFaultException(ClientReturnErrorCode.BVInternalError);
                FaultReason faultReason = new FaultReason(ex.ToString());
                throw new FaultException<BVServiceFaultException>(fault, faultReason);
            }
        }

        /// <summary>
        /// This operation does not raise faults: invalid XML, printing errors and any other
        /// exception all come back as a PrintingResult with BoolValue false and FaultReason set.
        /// </summary>
        public PrintingResult SorbyPrintLabel(string data)
        {
            try
            {
                JobSampleLabel labelJobs = null;
                // The inner try separates parse failures so the reply can say the XML was invalid.
                // Only ex.Message is included.
                try
                {
                     labelJobs = XMLSerializer.Deserialize<JobSampleLabel>(data);

                }
                catch (Exception ex)
                {
                    return new PrintingResult() { BoolValue = false, FaultReason = "Invalid XML data: " + ex.Message };
                }
                          
                byte[] result = null;

                var service = new PrintingIntegrationService();

                // result is filled through the out parameter. returnResult goes to the client
                // as-is in both branches below.
                bool returnResult = service.SorbyPrintLabel(labelJobs, out result);

                // The comparison ignores case through ToUpper, so "direct" or "Direct" also match.
                // In that mode the PDF bytes are dropped and PDFData keeps its empty default. A
                // null PRINTING_MODE throws here and ends in the outer catch.
                if (labelJobs.LabelSetting.PRINTING_MODE.ToUpper() == "DIRECT")
                {
                    return new PrintingResult() { BoolValue = returnResult };
                }
                else
                {
                    return new PrintingResult() { BoolValue = returnResult, PDFData = result };
                }
            }
            catch (Exception ex)
            {
                // Only ex.Message is returned, not the full ToString text used by the operations
                // that raise faults.
                return new PrintingResult() { BoolValue = false, FaultReason = ex.Message };
            }
        }

        public CompositeType GetAllLocations(short divisionID)
        {
            try
            {
                // All locations are fetched and then filtered in memory by division. Where is
                // lazy, so the filter actually runs inside SerializeObject. That call is still
                // within the try, so its errors are still caught.
                var list = new SorbyDataReceiverService().GetAllLocations().Where(x => x.DivisionID == divisionID);
                return new CompositeType() { StringValue = JsonConvert.SerializeObject(list), BoolValue = true };
            }
            catch (Exception ex)
            {

                // On failure StringValue holds the error message, so clients must check BoolValue
                // before parsing StringValue as JSON.
                return new CompositeType() { BoolValue = false, StringValue = ex.Message };
            }
        }

        public CompositeType GetAllInstruments(int locationID)
        {
            try
            {
                // Uses the same fetch-all-then-filter pattern, matching on LocationID.
                var list = new SorbyDataReceiverService().GetAllInstrument().Where(x => x.LocationID == locationID);
                return new CompositeType() { StringValue = JsonConvert.SerializeObject(list), BoolValue = true };
            }
            catch (Exception ex)
            {

                return new CompositeType() { BoolValue = false, StringValue = ex.Message };
            }
        }

        public CompositeType GetAllDivisions()
        {
            try
            {
                // No filter is applied, so every division returned by the service is serialized.
                var list = new SorbyDataReceiverService().GetAllDivision();
                return new CompositeType() { StringValue = JsonConvert.SerializeObject(list), BoolValue = true };
            }
            catch (Exception ex)
            {
                return new CompositeType() { BoolValue = false, StringValue = ex.Message };
            }
        }

        /// <summary>
        /// Forwards all twelve arguments in the same order to
        /// TransactionLogService.InstrumentDataProcess.
        /// </summary>
        public long InstrumentDataProcess(string inputStream, string streamFormat, string streamType, string sourceSystemName, long sourceSystemID,
            short divisionID, int locationID, int flags, string belongsTo, string recordID, string userName, string password)
        {
            try
            {
                TransactionLogService service = new TransactionLogService();
                return service.InstrumentDataProcess(inputStream, streamFormat, streamType, sourceSystemName, sourceSystemID,
           divisionID, locationID, flags, belongsTo, recordID, userName, password);
            }
            catch (Exception ex)
            {
                BVServiceFaultException fault = new BVServiceFaultException(ClientReturnErrorCode.BVInternalError);
                FaultReason faultReason = new FaultReason(ex.ToString());
                throw new FaultException<BVServiceFaultException>(fault, faultReason);
            }
        }

        /// <summary>
        /// hostName is not read, and the reply is always true. It only shows that the service
        /// answered the call.
        /// </summary>
        public bool Ping(string hostName)
        {
            try
            {
                return true;
            }
            catch (Exception ex)
            {
                BVServiceFaultException fault = new BVServiceFaultException(ClientReturnErrorCode.BVInternalError);
                FaultReason faultReason = new FaultReason(ex.ToString());
                throw new FaultException<BVServiceFaultException>(fault, faultReason);
            }
        }
    }

    /// <summary>
    /// Generic reply wrapper: BoolValue flags success and StringValue carries either a JSON payload
    /// or an error message. Field initializers do not run when DataContractSerializer creates an
    /// instance, so the true flag and greeting text apply only to objects built with new.
    /// </summary>
    [DataContract]
    public class CompositeType
    {
        bool boolValue = true;
        string stringValue = "Hello From CYSANEX Intergration Service";

        [DataMember]
        public bool BoolValue
        {
            get { return boolValue; }
            set { boolValue = value; }
        }

        [DataMember]
        public string StringValue
        {
            get { return stringValue; }
            set { stringValue = value; }
        }
    }


    /// <summary>
    /// Print reply that defaults to success, an empty PDF array and an empty FaultReason. A result
    /// built with only BoolValue set therefore still has non-null PDFData and FaultReason. In the
    /// non-direct branch, PDFData is replaced by whatever the printing service put in its out
    /// parameter.
    /// </summary>
    [DataContract]
    public class PrintingResult
    {
        bool boolValue = true;
        byte[] pdfData = new byte[0];
        string faultReason = string.Empty;

        [DataMember]
        public bool BoolValue
        {
            get { return boolValue; }
            set { boolValue = value; }
        }

         [DataMember]
        public byte[] PDFData
        {
            get { return pdfData; }
            set { pdfData = value; }
        }

        [DataMember]
        public string FaultReason
        {
            get { return faultReason; }
            set { faultReason = value; }
        }
    }



    /// <summary>
    /// Fault detail object, not an Exception subclass; it travels as the typed detail of
    /// FaultException. The catch blocks in IntegrationService set only ClientReturnCode through
    /// this constructor, which leaves Inner and Message null.
    /// </summary>
    [DataContract]
    public class BVServiceFaultException
    {
        [DataMember]
        public string Inner
        {
            get;
            set;
        }

        [DataMember]
        public string Message
        {
            get;
            set;
        }

        [DataMember]
        public ClientReturnErrorCode ClientReturnCode
        {
            get;
            set;
        }

        public BVServiceFaultException(ClientReturnErrorCode code)
        {
            ClientReturnCode = code;
        }

    }

    /// <summary>
    /// Error codes sent inside faults. BVInternalError takes the implicit value 1, and it is the
    /// only code IntegrationService raises.
    /// </summary>
    [DataContract]
    public enum ClientReturnErrorCode
    {
        [EnumMember]
        BVInternalBase = 0, // CYSANEX Base Number
        [EnumMember]
        BVInternalError,
    }
}
