using System.Windows;
using NorroDex;

namespace CalreNo
{
    /// <summary>
    /// The live player for one tuner, started by the tray menu with "IP PORT TUNER".
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// The loopback address until startup sets it, so that the window a bad start still opens
        /// closes cleanly.
        /// </summary>
        public static string IpAddress { get; private set; } = "127.0.0.1";
        public static int PortNo { get; private set; }
        public static int TunerId { get; private set; }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Before the argument check, so that Application_Exit always has a matching Initialize.
            MediaPlayer.Initialize("");

            try
            {
                IpAddress = e.Args[0];
                PortNo = int.Parse(e.Args[1]);
                TunerId = int.Parse(e.Args[2]);
            }
            catch
            {
                Shutdown();
            }
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            MediaPlayer.Terminate();
        }
    }
}
