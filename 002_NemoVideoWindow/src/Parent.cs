/*
 * Ends the current process once the process that started it exits. StartMonit starts a background
 * thread that finds the parent process through ProcessExtensions.Parent and blocks in WaitForExit
 * on it. When the wait returns, the thread logs a warning and kills the current process. Any
 * exception on that path is logged and also leads to the kill. The parent is found by matching
 * Windows performance-counter instances.
 */
using System;
using System.Diagnostics;
using System.Threading;

namespace NemoVideoWindow
{
    class ApplicationMonitor
    {
        public ApplicationMonitor()
        {
        }

        ManualResetEvent m_evtQuit = new ManualResetEvent(true);
        Thread m_thMonit;
        public static void MonitThread(object param)
        {
            ApplicationMonitor appmon = (ApplicationMonitor)param;
            while (appmon != null)
            {
                try
                {
                    if (!appmon.WaitParentExit())
                        appmon.KillApplication();
                }
                catch (System.Exception e)
                {
                    LogHelper.Error(e.ToString());
                    appmon.KillApplication();
                }
            }
        }
        public void StartMonit()
        {
            m_thMonit = new Thread(new ParameterizedThreadStart(MonitThread));
            // A background thread, so the program ends on Application.Shutdown without waiting for the parent.
            m_thMonit.IsBackground = true;
            m_thMonit.Start(this);
        }

        public bool WaitParentExit()
        {
            // Parent() runs twice here, once for the logged name and once for the wait, and each
            // run repeats the counter lookups.
            string parentname = Process.GetCurrentProcess().Parent().ProcessName;
            Process.GetCurrentProcess().Parent().WaitForExit();
            LogHelper.Warning("WaitParentExit not Ok:" + parentname);
            // Always false, so MonitThread goes straight on to KillApplication once the parent has
            // exited.
            return false;
        }
        public void KillApplication()
        {
            Process.GetCurrentProcess().Kill();
        }
    }

    public static class ProcessExtensions
    {
        private static string FindIndexedProcessName(int pid)
        {
            var processName = Process.GetProcessById(pid).ProcessName;
            var processesByName = Process.GetProcessesByName(processName);
            string processIndexdName = null;

            // Counter instances of processes that share a name are called name, name#1, name#2 and
            // so on. Each one's ID Process counter is read until it equals pid; with three
            // processes named app, the names tried are app, app#1 and app#2.
            for (var index = 0; index < processesByName.Length; index++)
            {
                processIndexdName = index == 0 ? processName : processName + "#" + index;
                using var processId = new PerformanceCounter("Process", "ID Process", processIndexdName);
                if ((int)processId.NextValue() == pid)
                {
                    return processIndexdName;
                }
            }
            return processIndexdName;
        }

        private static Process FindPidFromIndexedProcessName(string indexedProcessName)
        {
            // Reads the parent's pid from the Creating Process ID counter of the matched instance.
            using var parentId = new PerformanceCounter("Process", "Creating Process ID", indexedProcessName);
            return Process.GetProcessById((int)parentId.NextValue());
        }

        public static Process Parent(this Process process)
        {
            return FindPidFromIndexedProcessName(FindIndexedProcessName(process.Id));
        }
    }
}
