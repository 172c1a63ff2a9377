/*
 * Appends one SorbyIntegration row and returns its new ID. A null belongsTo or recordID leaves
 * that attribute out, since SetAttributeValue with null writes nothing; isIntegrated is stored as
 * true or false.
 */
using System.Xml.Linq;

namespace BraveNor.LIMS.ServicesLibrary
{
    public class SorbyIntegrationTableService
    {
        public long? InsertSorbyIntegration(string action, string type, int id, string belongsTo, string recordID, bool isIntegrated)
        {
            XElement row = new XElement("SorbyIntegration");
            row.SetAttributeValue("Action", action);
            row.SetAttributeValue("Type", type);
            row.SetAttributeValue("ObjectID", id);
            row.SetAttributeValue("BelongsTo", belongsTo);
            row.SetAttributeValue("RecordID", recordID);
            row.SetAttributeValue("IsIntegrated", isIntegrated);
            return LimsData.Insert(row);
        }
    }
}
