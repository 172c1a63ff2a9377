/*
 * Reads the whole Location, Instrument and Division tables into small transfer classes, without
 * filtering. Each row needs its ID and foreign-key attributes, since casting a missing attribute
 * to int throws; a missing Name just becomes null.
 */
using System.Collections.Generic;
using System.Linq;

namespace BraveNor.LIMS.ServicesLibrary
{
    public class SorbyDataReceiverService
    {
        public List<Location> GetAllLocations()
        {
            return LimsData.Rows("Location").Select(x => new Location { ID = (int)x.Attribute("ID"), DivisionID = (int)x.Attribute("DivisionID"), Name = (string)x.Attribute("Name") }).ToList();
        }

        public List<Instrument> GetAllInstrument()
        {
            return LimsData.Rows("Instrument").Select(x => new Instrument { ID = (int)x.Attribute("ID"), LocationID = (int)x.Attribute("LocationID"), Name = (string)x.Attribute("Name") }).ToList();
        }

        public List<Division> GetAllDivision()
        {
            return LimsData.Rows("Division").Select(x => new Division { ID = (int)x.Attribute("ID"), Name = (string)x.Attribute("Name") }).ToList();
        }
    }

    /// <summary>
    /// A Location belongs to a Division through DivisionID; an Instrument points to its Location
    /// the same way.
    /// </summary>
    public class Location
    {
        public int ID { get; set; }
        public int DivisionID { get; set; }
        public string Name { get; set; }
    }

    public class Instrument
    {
        public int ID { get; set; }
        public int LocationID { get; set; }
        public string Name { get; set; }
    }

    public class Division
    {
        public int ID { get; set; }
        public string Name { get; set; }
    }
}
