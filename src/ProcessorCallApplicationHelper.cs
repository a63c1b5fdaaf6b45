using System;
using System.IO;
using System.Diagnostics;


namespace CamScan
{
    class ProcessorCallApplicationHelper
    {
        public event EventHandler EventProcessorEnded;

        protected void OnProcessorEnded()
        {
            if (EventProcessorEnded != null)
            {
                EventProcessorEnded(null,null);
            }
        }

        /// <summary>
        /// Always returns true; with bWait the caller blocks until the program exits.
        /// </summary>
        public static bool ProcessorCallApplication(string strExe, string strParameters, bool bWait)
        {
            using (Process pApp = System.Diagnostics.Process.Start(strExe, strParameters))
            {
                if (bWait)
                {
                    pApp.WaitForExit();
                }
            }

            return true;
        }

        public bool ProcessorCallApplication(string strExe, string strParameters, bool bWait, string strExeName)
        {
            Process[] pr = Process.GetProcessesByName(strExeName);
            // Returns false without starting anything only when a process named strExeName is
            // already running.
            if (pr.GetLength(0) > 0)
            {
                return false;
            }

            Process pApp = new Process();
            pApp.Exited += (sender, e) =>
            {
                OnProcessorEnded();      
                pApp.Dispose();
            };
            pApp.EnableRaisingEvents = true;
            // With no synchronizing object, Exited is raised on a thread-pool thread, so listeners
            // that touch WPF controls must go through the Dispatcher.
            pApp.SynchronizingObject = null;
            pApp.StartInfo.FileName = strExe;
            pApp.StartInfo.Arguments = strParameters;
            pApp.StartInfo.WorkingDirectory = Directory.GetParent(strExe).ToString();

            try
            {
                pApp.Start();
                if (bWait)
                {
                    pApp.WaitForExit();
                }
            }
            catch (Exception )
            {
                // A failed start still raises EventProcessorEnded, so listeners are notified
                // whether or not the program ran.
                OnProcessorEnded();            
                pApp.Dispose();
            }

            return true;
        }
    }
}
