/*
 * Hosts IntegrationService in a WCF ServiceHost, prints its first base address, and keeps the
 * service open until Enter is pressed, closing it when the host is disposed.
 */
using System;
using System.ServiceModel;

namespace BraveNor.LIMS.IntegrationServices.Host
{
    public static class Program
    {
        public static void Main()
        {
            using (ServiceHost host = new ServiceHost(typeof(IntegrationService)))
            {
                host.Open();
                Console.WriteLine("IntegrationService listening on {0} (WSDL at ?wsdl). Press Enter to stop.", host.BaseAddresses[0]);
                Console.ReadLine();
            }
        }
    }
}
