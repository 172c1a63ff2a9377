/*
 * Records incoming data streams as TransactionLog rows and returns each row's new ID. Every entry
 * point that takes credentials checks them before anything is parsed or saved; Read then checks
 * that the stream is well-formed XML or JSON, and Log stores the stream with whatever context
 * fields were given. ProcessOPStorageItem also moves storage items to new locations before logging
 * the stream.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using BraveNor.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BraveNor.LIMS.ServicesLibrary
{
    public class TransactionLogService
    {
        public long ProcessTransaction(string inputStream, string streamFormat)
        {
            return Log(inputStream, streamFormat);
        }

        public long OMSProcessTransaction(string inputStream, string streamFormat, string streamType, string userName, string password)
        {
            LimsData.CheckUser(userName, password);
            // Named arguments skip the optional fields this source does not supply, leaving them
            // null.
            return Log(inputStream, streamFormat, streamType, "OMS", userName: userName);
        }

        public long ProcessTransaction(string inputStream, string streamFormat, string streamType, string sourceSystemName, short divisionID, int flags, string userName, string password)
        {
            LimsData.CheckUser(userName, password);
            return Log(inputStream, streamFormat, streamType, sourceSystemName, divisionID: divisionID, flags: flags, userName: userName);
        }

        public long InstrumentDataProcess(string inputStream, string streamFormat, string streamType, string sourceSystemName, long sourceSystemID,
            short divisionID, int locationID, int flags, string belongsTo, string recordID, string userName, string password)
        {
            LimsData.CheckUser(userName, password);
            return Log(inputStream, streamFormat, streamType, sourceSystemName, sourceSystemID, divisionID, locationID, flags, belongsTo, recordID, userName);
        }

        public long ProcessOPStorageItem(string inputStream, string streamFormat)
        {
            // Read both checks the format and returns it upper-cased, so xml and XML take the same
            // branch.
            List<StorageItemMobile> items = Read(inputStream, streamFormat) == "XML"
                ? XMLSerializer.Deserialize<List<StorageItemMobile>>(inputStream)
                : JsonConvert.DeserializeObject<List<StorageItemMobile>>(inputStream);
            // All moves happen inside one Change: an unknown ID throws before Save, so none of the
            // batch is written and nothing is logged.
            LimsData.Change(root =>
            {
                foreach (StorageItemMobile item in items)
                {
                    XElement row = root.Elements("StorageItem").FirstOrDefault(x => (long)x.Attribute("ID") == item.ID);
                    if (row == null)
                    {
                        throw new KeyNotFoundException("No storage item with ID " + item.ID);
                    }
                    row.SetAttributeValue("LocationID", item.LocationID);
                }
            });
            return Log(inputStream, streamFormat);
        }

        private static string Read(string inputStream, string streamFormat)
        {
            // The format is matched ignoring case; the parse results are discarded, and the calls
            // only serve to make malformed input throw.
            string format = streamFormat.ToUpperInvariant();
            if (format == "XML")
            {
                XDocument.Parse(inputStream);
            }
            else if (format == "JSON")
            {
                JToken.Parse(inputStream);
            }
            else
            {
                // Any other format, such as CSV, is refused before anything is stored.
                throw new NotSupportedException("Stream format " + streamFormat + " is not supported");
            }
            return format;
        }

        private static long Log(string inputStream, string streamFormat, string streamType = null, string sourceSystemName = null, long? sourceSystemID = null,
            short? divisionID = null, int? locationID = null, int? flags = null, string belongsTo = null, string recordID = null, string userName = null)
        {
            // The format is stored upper-cased, and the time is the server's local time.
            XElement row = new XElement("TransactionLog", new XAttribute("StreamFormat", Read(inputStream, streamFormat)), new XAttribute("Time", DateTime.Now));
            // SetAttributeValue with null adds nothing, so only the context given by the caller
            // appears on the row.
            row.SetAttributeValue("StreamType", streamType);
            row.SetAttributeValue("SourceSystemName", sourceSystemName);
            row.SetAttributeValue("SourceSystemID", sourceSystemID);
            row.SetAttributeValue("DivisionID", divisionID);
            row.SetAttributeValue("LocationID", locationID);
            row.SetAttributeValue("Flags", flags);
            row.SetAttributeValue("BelongsTo", belongsTo);
            row.SetAttributeValue("RecordID", recordID);
            row.SetAttributeValue("UserName", userName);
            // The raw stream is kept verbatim as an attribute.
            row.SetAttributeValue("InputStream", inputStream);
            return LimsData.Insert(row);
        }
    }
}
