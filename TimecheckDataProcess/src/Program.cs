using System.ServiceProcess;

namespace TimecheckDataProcess
{
    /// <summary>
    /// Entry point; the executable must be started by the service control manager.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[] 
			{ 
				new TimeCheckDataProcessService() 
			};
            // Blocks until the service stops.
            ServiceBase.Run(ServicesToRun);
        }
    }
}
