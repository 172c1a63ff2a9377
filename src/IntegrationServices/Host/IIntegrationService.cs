/*
 * Declares the WCF operations the integration host exposes: job loading, transaction intake,
 * storage and sample container lookups, label printing, reference data queries and a liveness
 * check. Every operation except GetData and GetDataUsingDataContract declares
 * BVServiceFaultException as its fault detail, so clients can catch
 * FaultException<BVServiceFaultException> and read a typed error code. Several lookups return
 * CompositeType, whose StringValue carries a JSON payload rather than typed members.
 */
using System.Collections.Generic;
using System.ServiceModel;
using BraveNor.LIMS.ServicesLibrary;

namespace BraveNor.LIMS.IntegrationServices.Host
{
    [ServiceContract]
    public interface IIntegrationService
    {

        [OperationContract]
        string GetData(int value);

        [OperationContract]
        CompositeType GetDataUsingDataContract(CompositeType composite);


        /// <summary>
        /// Credentials are ordinary string parameters of the operation, and the job content arrives
        /// as one XML string.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(BVServiceFaultException))]
        string LoadTOCMJob(string userName, string password, string tocmXML);

        [OperationContract]
        [FaultContract(typeof(BVServiceFaultException))]
        string LoadOMSJob(string userName, string password, string omsXML);

        [OperationContract]
        [FaultContract(typeof(BVServiceFaultException))]
        long ProcessTransaction(string inputStream, string streamFormat);

        [OperationContract]
        [FaultContract(typeof(BVServiceFaultException))]
        long OMSProcessTransaction(string inputStream, string streamFormat, string streamType, string userName, string password);

        [OperationContract]
        [FaultContract(typeof(BVServiceFaultException))]
        long InsertTransactionLog(string inputStream, string streamFormat, string streamType, string sourceSystemName, short divisionID, int flags, string userName, string password);

        [OperationContract]
        [FaultContract(typeof(BVServiceFaultException))]
        List<StorageItemMobile> DownloadStorageData(int locationID);

        [OperationContract]
        [FaultContract(typeof(BVServiceFaultException))]
        List<StorageItemMobile> GetStorageItemByLocationData(int locationID);

        [OperationContract]
        [FaultContract(typeof(BVServiceFaultException))]
        long ProcessOPStorageItem(string inputStream, string streamFormat);

        [OperationContract]
        [FaultContract(typeof(BVServiceFaultException))]
        List<StorageItemMobile> GetSampleContainerByLocationData(int locationID);

        [OperationContract]
        [FaultContract(typeof(BVServiceFaultException))]
        int GetLocationIDByDeviceESN(string esn);

        [OperationContract]
        [FaultContract(typeof(BVServiceFaultException))]
        int GetMaxContainerCutOffID();

        /// <summary>
        /// labelType is nullable here, and the implementation passes it on unchanged to the
        /// printing service.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(BVServiceFaultException))]
        bool SendMultipleSampleLabelsToPrinter(List<long> sampleIDs, string printerName, int? labelType, bool isPrintingByContainer);


        /// <summary>
        /// A null labelType is replaced by a fixed default in the implementation before the PDF is
        /// built.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(BVServiceFaultException))]
        byte[] GetVariousPDFLabel(List<long> sampleIDs, int? labelType, bool isPrintingByContainer);

        [OperationContract]
        [FaultContract(typeof(BVServiceFaultException))]
        PrintingResult SorbyPrintLabel(string data);

        /// <summary>
        /// Returns long?, so a null result can reach the client.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(BVServiceFaultException))]
        long? InsertSorbyIntegration(string action, string type, int id, string belongsTo, string recordID, bool isIntegrated);

        /// <summary>
        /// The result is JSON in StringValue with BoolValue true, or an error message with
        /// BoolValue false. Failures in this operation do not raise the declared fault.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(BVServiceFaultException))]
        CompositeType GetAllLocations(short divisionID);

        [OperationContract]
        [FaultContract(typeof(BVServiceFaultException))]
        CompositeType GetAllInstruments(int locationID);

        [OperationContract]
        [FaultContract(typeof(BVServiceFaultException))]
        CompositeType GetAllDivisions();

        [OperationContract]
        [FaultContract(typeof(BVServiceFaultException))]
        long InstrumentDataProcess(string inputStream, string streamFormat, string streamType, string sourceSystemName, long sourceSystemID, short divisionID, int locationID, int flags, string belongsTo, string recordID, string userName, string password);

        /// <summary>
        /// hostName is not read by the implementation, so a true reply only shows that the service
        /// answered.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(BVServiceFaultException))]
        bool Ping(string hostName);
    }
}
