/*
 * A storage item or sample container as exchanged with handhelds, marked for WCF data contract
 * serialization.
 */
using System.Runtime.Serialization;

namespace BraveNor.LIMS.ServicesLibrary
{
    [DataContract]
    public class StorageItemMobile
    {
        [DataMember]
        public long ID { get; set; }

        [DataMember]
        public string Barcode { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public int LocationID { get; set; }
    }
}
