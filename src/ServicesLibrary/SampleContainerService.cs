/*
 * Lists SampleContainer rows at a location as StorageItemMobile records, through the same lookup
 * StorageItemService uses.
 */
using System.Collections.Generic;

namespace BraveNor.LIMS.ServicesLibrary
{
    public class SampleContainerService
    {
        public List<StorageItemMobile> GetSampleContainerByLocationData(int locationID)
        {
            return StorageItemService.ByLocation("SampleContainer", locationID);
        }
    }
}
