/*
 * Stores a job XML from the TOCM or OMS entry point: after the user check, the job row and each
 * direct Sample child get new IDs in their tables, and the job XML is returned with Source and
 * those IDs filled in.
 */
using System.Xml.Linq;

namespace BraveNor.LIMS.ServicesLibrary
{
    public class SorbyIntegrationServiceService
    {
        public string LoadTOCMJob(string userName, string password, string tocmXML)
        {
            return LoadJob(userName, password, tocmXML, "TOCM");
        }

        public string LoadOMSJob(string userName, string password, string omsXML)
        {
            return LoadJob(userName, password, omsXML, "OMS");
        }

        private static string LoadJob(string userName, string password, string jobXML, string source)
        {
            LimsData.CheckUser(userName, password);
            XElement job = XElement.Parse(jobXML);
            job.SetAttributeValue("Source", source);
            long jobID = LimsData.Insert(new XElement("Job", job.Attributes()));
            job.SetAttributeValue("ID", jobID);
            // Each sample is inserted on its own, so a failure midway leaves the job and earlier
            // samples stored.
            foreach (XElement sample in job.Elements("Sample"))
            {
                sample.SetAttributeValue("JobID", jobID);
                sample.SetAttributeValue("ID", LimsData.Insert(new XElement("Sample", sample.Attributes())));
            }
            return job.ToString();
        }
    }
}
