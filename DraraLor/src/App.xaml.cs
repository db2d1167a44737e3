/*
 * Starts the player from a single command-line argument and holds the connection details that the
 * rest of the program reads. Startup splits the argument into a host, a port and a record id and
 * stores them in the shared Environment instance; MainWindow reads them later to fetch record info
 * and open the stream. Exit shuts the media player down.
 */
using System;
using System.Windows;
using NorroDex;


namespace DraraLor
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : System.Windows.Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // The player is initialized before the argument check, so it is set up even when
            // startup ends right away.
            MediaPlayer.Initialize("");

            if (e.Args.Length != 1)
            {
                Shutdown();
                return;
            }

            try
            {
                string[] urlParts = e.Args[0].Split('?');

                string[] kvps = urlParts[1].Split('&');
                string[] hostPort = kvps[0].Split(':');
                string[] pv0 = hostPort[0].Split('=');
                string[] pv1 = kvps[1].Split('=');
                Environment iEnv = Environment.GetInstance();
                iEnv.IPAddress = pv0[1];
                iEnv.PortNo = int.Parse(hostPort[1]);
                iEnv.RecordID = int.Parse(pv1[1]);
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

    internal class Environment
    {
        private static Environment instance = new Environment();
        private Environment() {
            IPAddress = "127.0.0.1";
        }

        public static Environment GetInstance()
        {
            return instance;
        }

        public string IPAddress { get; set; }
        public int PortNo { get; set; }
        public int RecordID { get; set; }
    }
}
