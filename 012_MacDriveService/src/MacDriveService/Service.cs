/*
 * Hosts the background services as a Windows service. It creates them when the service object is
 * built, starts them in OnStart and disposes them in OnStop before the base stop logic runs.
 * Dispose frees only the component container.
 */
using System.ComponentModel;
using System.ServiceProcess;
using MacDriveService.Library;

namespace MacDriveService
{
    public class Service : ServiceBase
    {
        private readonly BackgroundServices _backgroundServices;
        private IContainer components;

        public Service()
        {
            InitializeComponent();
            _backgroundServices = new BackgroundServices();
        }

        protected override void OnStart(string[] args)
        {
            base.OnStart(args);
            _backgroundServices.Start();
        }

        protected override void OnStop()
        {
            _backgroundServices.Dispose();
            base.OnStop();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            ServiceName = "Service1";
        }
    }
}
