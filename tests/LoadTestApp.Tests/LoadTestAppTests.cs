using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Xunit;

namespace LoadTestApp.Tests
{
    // Drives the built LoadTestApp.exe under mono as its user does, against the master stand-in on 127.0.0.1:8897.
    // All tests are in this one class, so xunit never runs two of them at the same time.
    public class LoadTestAppTests : IDisposable
    {
        /// <summary>
        /// Build output folder, where the executables and Test_config.txt are expected to sit.
        /// </summary>
        static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// The Guid keeps each test's folder distinct, so a log or config left by one test never
        /// reaches another.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), "LoadTestApp-" + Guid.NewGuid());
        /// <summary>
        /// Every process started through Start, so Dispose can stop whatever a test left running.
        /// </summary>
        readonly List<Process> processes = new List<Process>();

        public LoadTestAppTests()
        {
            Directory.CreateDirectory(folder);
            // Copies are needed because processes run with this folder as their working directory,
            // and the student stub writes its log there.
            File.Copy(Path.Combine(Bin, "Test_config.txt"), Path.Combine(folder, "Test_config.txt"));
            File.Copy(Path.Combine(Bin, "StudentAppFinal.exe"), Path.Combine(folder, "StudentAppFinal.exe"));
        }

        public void Dispose()
        {
            foreach (Process process in processes)
            {
                // Checking HasExited first avoids calling Kill on a process that has already
                // ended.
                if (!process.HasExited)
                {
                    process.Kill();
                }
                // Waiting lets the process release its files before the recursive delete below.
                process.WaitForExit(10000);
            }
            Directory.Delete(folder, true);
        }

        Process Start(string exe, string arguments, StringBuilder output)
        {
            // Quoting the path keeps a build folder containing spaces as one argument to mono.
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Path.Combine(Bin, exe) + "\" " + arguments);
            info.UseShellExecute = false;
            // Standard input is redirected so a test can type commands such as exit.
            info.RedirectStandardInput = true;
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            info.WorkingDirectory = folder;
            info.EnvironmentVariables["PATH"] = Path.GetFullPath(Path.Combine(Bin, "../../../../../stubs")) + ":" + Environment.GetEnvironmentVariable("PATH");
            Process process = new Process { StartInfo = info };
            // Output and error share one builder, and the lock is needed because events arrive on
            // other threads while WaitFor reads.
            DataReceivedEventHandler append = (sender, e) => { lock (output) { output.AppendLine(e.Data); } };
            process.OutputDataReceived += append;
            process.ErrorDataReceived += append;
            process.Start();
            // Asynchronous reads can only begin after Start; without them no events fire and a
            // full pipe could stall the child.
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            processes.Add(process);
            return process;
        }

        static string WaitFor(StringBuilder output, string text, int seconds = 30)
        {
            // Polls every 100 ms, so the default 30 seconds means 300 checks.
            for (int i = 0; i < seconds * 10; i++)
            {
                lock (output)
                {
                    if (output.ToString().Contains(text))
                    {
                        return output.ToString();
                    }
                }
                Thread.Sleep(100);
            }
            // The message carries everything captured so far, to show what the process did print.
            throw new TimeoutException("'" + text + "' not seen in:\n" + output);
        }

        StringBuilder StartMaster(string arguments)
        {
            StringBuilder output = new StringBuilder();
            Start("MasterDriverApp.exe", arguments, output);
            // Blocks until the host is open, so the app never tries to connect before the master
            // listens.
            WaitFor(output, "listening");
            return output;
        }

        [Fact]
        public void ConnectsSetsClockToMasterTimeAndExits()
        {
            File.AppendAllText(Path.Combine(folder, "Test_config.txt"), Environment.NewLine);
            StringBuilder master = StartMaster("");
            StringBuilder app = new StringBuilder();
            Process process = Start("LoadTestApp.exe", "", app);

            string output = WaitFor(app, "Enxter EXIT");
            // Takes the text after "getTime() -> " up to the line end, for example "3:07:12 PM",
            // which the app must pass to the time command.
            string time = WaitFor(master, "getTime() -> ").Split(new[] { "getTime() -> " }, StringSplitOptions.None)[1].Split('\r', '\n')[0];
            Assert.Contains("Connected with Master Testing Application", output);
            Assert.Contains("cmd.exe /C time " + time, output);
            Assert.Contains("Time Resetted to " + time, output);

            process.StandardInput.WriteLine("exit");
            // Closing input after the command signals that nothing more will be typed.
            process.StandardInput.Close();
            WaitFor(app, "Applicatio is terminated");
            Assert.True(process.WaitForExit(10000));
        }

        [Fact]
        public void ReportsMasterNotListening()
        {
            StringBuilder app = new StringBuilder();
            Start("LoadTestApp.exe", "", app);
            WaitFor(app, "Failed to connect with master driver app");
        }

        [Fact]
        public void LaunchesInstancesWithTestDetailsAtTestTime()
        {
            // Past second 45, sleeps into the next minute, e.g. at second 50 for 11 seconds, so
            // the h:mm given to the master still matches when the app checks it.
            if (DateTime.Now.Second > 45)
            {
                Thread.Sleep((61 - DateTime.Now.Second) * 1000);
            }
            // Seven arguments: 2 instances, id 7, the current minute, a participant with embedded
            // quotes, G1, Proj and a description with backslashes, so quoting is checked end to
            // end.
            StartMaster("2 7 " + DateTime.Now.ToString("h:mm") + " \"Ann \\\"A\\\" Lee\" G1 Proj \"C:\\dir\\x\"");
            StringBuilder app = new StringBuilder();
            Start("LoadTestApp.exe", "", app);

            WaitFor(app, "Instance Created 2");
            string log = Path.Combine(folder, "StudentAppFinal.log");
            // Up to 100 tries of 100 ms, until both instances have written their line.
            for (int i = 0; i < 100 && (!File.Exists(log) || File.ReadAllLines(log).Length < 2); i++)
            {
                Thread.Sleep(100);
            }
            // Field order follows the student stub's " | " join of the arguments it received.
            string line = "Ann \"A\" Lee | G1 | 7 | Proj | C:\\dir\\x";
            Assert.Equal(new[] { line, line }, File.ReadAllLines(log));
        }

        [Fact]
        public void LaunchesNothingBeforeTestTime()
        {
            // Test time five minutes ahead, so the app should receive the test but not start it.
            StringBuilder master = StartMaster("1 7 " + DateTime.Now.AddMinutes(5).ToString("h:mm") + " Ann G1 Proj Desc");
            StringBuilder app = new StringBuilder();
            Start("LoadTestApp.exe", "", app);

            WaitFor(master, ") -> No");
            Assert.DoesNotContain("Starting....", WaitFor(app, "Timer Started..."));
            Assert.False(File.Exists(Path.Combine(folder, "StudentAppFinal.log")));
        }
    }
}
