// Stands in for System.ServiceProcess.ServiceController, which Mono on Linux does not implement (no Windows SCM):
// "ProxyService" is BelreTra.ProxyService.exe run by mono-service, whose pid is kept in ProxyService.lock beside it.
// As under the service manager, it is Running only once OnStart has returned: mono-service starts catching SIGTERM
// just after that, and until then the live service is StartPending.
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Stopped = 1, StartPending = 2, Running = 4
    }

    public class ServiceController
    {
        private readonly string name, dir, exe, lockFile;
        private ServiceControllerStatus? status;

        public ServiceController(string name)
        {
            if (name != "ProxyService")
            {
                throw new InvalidOperationException("Service " + name + " was not found on computer '.'.");
            }
            this.name = name;
            dir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/');
            exe = Path.Combine(dir, "BelreTra.ProxyService.exe");
            lockFile = Path.Combine(dir, "ProxyService.lock");
        }

        public ServiceControllerStatus Status
        {
            get
            {
                if (status == null)
                {
                    status = LiveStatus();
                }
                return status.Value;
            }
        }

        public void Start()
        {
            if (LivePid() != 0)
            {
                throw new InvalidOperationException("Cannot start service " + name + ": it is already running.");
            }
            // mono-service creates its lock file exclusively and silently quits if one exists; a killed service leaves it stale.
            File.Delete(lockFile);
            Run("mono-service", "-l:" + lockFile + " -d:" + dir + " " + exe);
        }

        public void Stop()
        {
            int pid = LivePid();
            if (pid == 0)
            {
                throw new InvalidOperationException("Cannot stop service " + name + ": it is not running.");
            }
            Run("kill", "-TERM " + pid);
        }

        public void WaitForStatus(ServiceControllerStatus desiredStatus)
        {
            WaitForStatus(desiredStatus, TimeSpan.MaxValue);
        }

        public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
        {
            Stopwatch waited = Stopwatch.StartNew();
            while ((status = LiveStatus()) != desiredStatus)
            {
                if (waited.Elapsed >= timeout)
                {
                    throw new TimeoutException("Time out has expired and the operation has not been completed.");
                }
                Thread.Sleep(250);
            }
        }

        public void Refresh()
        {
            status = null;
        }

        private ServiceControllerStatus LiveStatus()
        {
            int pid = LivePid();
            if (pid == 0)
            {
                return ServiceControllerStatus.Stopped;
            }
            return CatchesSigterm(pid) ? ServiceControllerStatus.Running : ServiceControllerStatus.StartPending;
        }

        // Bit 15 (SIGTERM) of the caught-signal mask in /proc/<pid>/status; a process that has just quit counts as not catching it.
        private static bool CatchesSigterm(int pid)
        {
            try
            {
                foreach (string line in File.ReadAllLines("/proc/" + pid + "/status"))
                {
                    if (line.StartsWith("SigCgt:"))
                    {
                        return (Convert.ToUInt64(line.Substring(7).Trim(), 16) & 0x4000) != 0;
                    }
                }
                return false;
            }
            catch (IOException)
            {
                return false;
            }
        }

        // Pid from the lock file if that process lives and is this service (a stale lock file or a reused pid counts as stopped).
        private int LivePid()
        {
            try
            {
                int pid;
                if (!int.TryParse(File.ReadAllText(lockFile).Trim(), out pid) || pid <= 0)
                {
                    return 0;
                }
                return File.ReadAllText("/proc/" + pid + "/cmdline").Contains(exe) ? pid : 0;
            }
            catch (IOException)
            {
                return 0;
            }
            catch (UnauthorizedAccessException)
            {
                return 0;
            }
        }

        private static void Run(string file, string args)
        {
            using (Process p = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false }))
            {
                p.WaitForExit();
                if (p.ExitCode != 0)
                {
                    throw new InvalidOperationException(file + " " + args + " failed with exit code " + p.ExitCode + ".");
                }
            }
        }
    }
}
