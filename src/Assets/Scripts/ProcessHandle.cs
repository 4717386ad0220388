/*
 * Keeps this application to one instance and runs the lockedExe program alongside it. In Awake, if
 * another process from the same executable file is running, it logs an error, marks itself not
 * unique and quits. It then starts lockedExe unless a process with that name already runs. On
 * quit, only a unique instance kills the lockedExe processes, so a rejected duplicate leaves them
 * running for the first instance.
 */
using System.Diagnostics;
using UnityEngine;

namespace Assets.Scripts
{
    public class ProcessHandle : MonoBehaviour
    {
        public string lockedExe;

        /// <summary>
        /// Set to false only when another instance of this executable is found.
        /// </summary>
        private bool unique = true;
        
        void Awake()
        {
            UniqueProcess();
            // Matches by file name without extension, e.g. "tools/helper.exe" becomes "helper", so
            // any process of that name counts.
            var isRun = Process.GetProcessesByName(System.IO.Path.GetFileNameWithoutExtension(lockedExe)).Length > 0;
            if (!isRun)
            {
              StartProcess();
            }
        }

        void OnApplicationQuit()
        {
            if (unique)
            {
                EndProcess();
            }
        }

        void StartProcess()
        {
            var subProcess = new Process {StartInfo = {FileName = lockedExe}};
            subProcess.Start();
        }
        
        void EndProcess()
        {
            var processes  = Process.GetProcessesByName(System.IO.Path.GetFileNameWithoutExtension(lockedExe));
            var count = processes.Length;
            if (count <= 0) return;
            for(var i=0; i<count; i++)
            {
                var process = processes[i];
                // Kills every process with that name, including ones this instance did not start.
                process.Kill();
            }
        }

        void UniqueProcess()
        {
            if (RunningInstance() == null) return;
            UnityEngine.Debug.LogError("Has Instance exist");
            unique = false;
            Application.Quit();
        }

        static Process RunningInstance()
        {
            var current = Process.GetCurrentProcess();
            // Candidates share the process name; the loop then requires the same main module path.
            var processes = Process.GetProcessesByName(current.ProcessName);
            // Loop through the running processes in with the same name 
            foreach (var process in processes)
            {
                // Ignore the current process 
                if (process.Id == current.Id) continue;
                // Make sure that the process is running from the exe file. 
                if (current.MainModule != null && process.MainModule != null && process.MainModule.FileName == current.MainModule.FileName)
                {
                    return process;
                }
            }

            // Return null if the process is not found 
            return null;
        }
    }
}
