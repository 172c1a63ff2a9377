/*
 * Returns the highest ContainerCutOff row ID, or 0 when the table has no rows.
 */
using System.Linq;

namespace BraveNor.LIMS.ServicesLibrary
{
    public class CommonService
    {
        public int GetMaxContainerCutOffID()
        {
            return LimsData.Rows("ContainerCutOff").Select(x => (int)x.Attribute("ID")).DefaultIfEmpty(0).Max();
        }
    }
}
