/*
 * Maps a device ESN to its location by an exact, case-sensitive match on the first DeviceLocation
 * row; an unknown ESN throws KeyNotFoundException.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace BraveNor.LIMS.ServicesLibrary
{
    public class LinkTableService
    {
        public int GetLocationIDByDeviceESN(string esn)
        {
            XElement device = LimsData.Rows("DeviceLocation").FirstOrDefault(x => (string)x.Attribute("ESN") == esn);
            if (device == null)
            {
                throw new KeyNotFoundException("No device with ESN " + esn);
            }
            return (int)device.Attribute("LocationID");
        }
    }
}
