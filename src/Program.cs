/*
 * Registers Service1 with the service controller and runs it until the service is stopped.
 */
using System.ServiceProcess;

namespace RENVENO
{
    static class Program
    {
        static void Main()
        {
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[]
            {
                new Service1()
            };
            ServiceBase.Run(ServicesToRun);
        }
    }
}
