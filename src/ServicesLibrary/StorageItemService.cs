/*
 * Lists storage rows at one location for handhelds, from the StorageItem table, the
 * SampleContainer table, or both.
 */
using System.Collections.Generic;
using System.Linq;

namespace BraveNor.LIMS.ServicesLibrary
{
    public class StorageItemService
    {
        public List<StorageItemMobile> GetStorageItemByLocationData(int locationID)
        {
            return ByLocation("StorageItem", locationID);
        }

        public List<StorageItemMobile> DownloadStorageData(int locationID)
        {
            // Storage items come first, then containers.
            return ByLocation("StorageItem", locationID).Concat(ByLocation("SampleContainer", locationID)).ToList();
        }

        internal static List<StorageItemMobile> ByLocation(string table, int locationID)
        {
            // Matches LocationID exactly; every row needs ID and LocationID attributes, and
            // LocationID in the result is taken from the argument.
            return LimsData.Rows(table).Where(x => (int)x.Attribute("LocationID") == locationID)
                .Select(x => new StorageItemMobile { ID = (long)x.Attribute("ID"), Barcode = (string)x.Attribute("Barcode"), Name = (string)x.Attribute("Name"), LocationID = locationID }).ToList();
        }
    }
}
