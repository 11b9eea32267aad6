using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace UDManager
{
    static class Program
    {
        /// <summary>
        /// The main entry point. An address given while another UDManager runs is handed to it,
        /// and this start ends without a window.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            if (args.Length > 0)
            {
                if (HandOver(args[0]))
                    return;
                Application.Run(new UDManager(args[0]));
            }
            else
                Application.Run(new UDManager());
        }

        /// <summary>
        /// Writes the address as the first line of Settings.auxUrlFile, where a running UDManager's
        /// watcher reads it and deletes the file. The file still there after two seconds means
        /// none runs: it is removed and false returned.
        /// </summary>
        internal static bool HandOver(string address)
        {
            Settings.initializeVariables();
            string file = Path.Combine(Settings.strUserDir, Settings.auxUrlFile);
            File.WriteAllText(file, address + Environment.NewLine);
            for (int i = 0; i < 20; i++)
            {
                Thread.Sleep(100);
                if (!File.Exists(file))
                    return true;
            }
            File.Delete(file);
            return false;
        }
    }
}
