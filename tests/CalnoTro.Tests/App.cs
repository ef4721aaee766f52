using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Xunit;

namespace CalnoTro.Tests
{
    /// <summary>
    /// The program started as a user starts it (dotnet CalnoTro.dll in its own folder), with a
    /// temporary HOME, driven by typed commands. An xdg-open of its own, first on its PATH, records
    /// what the program opens in HOME/opened.txt.
    /// </summary>
    sealed class App : IDisposable
    {
        readonly Process process;
        readonly StringBuilder output = new StringBuilder();
        int cursor;

        /// <summary>Starts the program; unless told, waits until it has shown its window.</summary>
        public App(Action<string> prepareHome = null, bool waitForWindow = true)
        {
            Home = Directory.CreateTempSubdirectory("calnotro-").FullName;
            Directory.CreateDirectory(Desktop);
            prepareHome?.Invoke(Home);
            string bin = Directory.CreateDirectory(Path.Combine(Home, "bin")).FullName;
            File.WriteAllText(Path.Combine(bin, "xdg-open"), "#!/bin/sh\necho \"$1\" >> \"$HOME/opened.txt\"\n");
            File.SetUnixFileMode(Path.Combine(bin, "xdg-open"), UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            var start = new ProcessStartInfo("dotnet", "CalnoTro.dll")
            {
                WorkingDirectory = AppContext.BaseDirectory,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            start.Environment["HOME"] = Home;
            start.Environment["PATH"] = bin + ":" + Environment.GetEnvironmentVariable("PATH");
            process = Process.Start(start);
            process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            process.ErrorDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            if (waitForWindow)
                WaitFor("== end ==");
        }

        public string Home { get; }

        public string Desktop => Path.Combine(Home, "Desktop");

        /// <summary>Waits until the program has opened that many paths or addresses, and returns them all.</summary>
        public string[] Opened(int count)
        {
            string file = Path.Combine(Home, "opened.txt");
            var until = DateTime.Now.AddSeconds(30);
            string[] opened;
            while ((opened = File.Exists(file) ? File.ReadAllLines(file) : new string[0]).Length < count && DateTime.Now < until)
                Thread.Sleep(50);
            return opened;
        }

        /// <summary>The paths of the files that the program holds open.</summary>
        public string[] OpenFiles() =>
            new DirectoryInfo("/proc/" + process.Id + "/fd").GetFileSystemInfos().Select(fd => fd.LinkTarget).Where(target => target != null).ToArray();

        public void Send(params string[] lines)
        {
            foreach (var line in lines)
                process.StandardInput.WriteLine(line);
        }

        /// <summary>Waits for the text in what the program printed since the last wait, and returns up to it.</summary>
        public string WaitFor(string text, int seconds = 60)
        {
            var until = DateTime.Now.AddSeconds(seconds);
            while (true)
            {
                lock (output)
                {
                    string all = output.ToString();
                    int index = all.IndexOf(text, cursor, StringComparison.Ordinal);
                    if (index >= 0)
                    {
                        string seen = all.Substring(cursor, index + text.Length - cursor);
                        cursor = index + text.Length;
                        return seen;
                    }
                    if (DateTime.Now > until)
                        Assert.Fail("Not printed: " + text + "\n--- output since the last wait ---\n" + all.Substring(cursor));
                }
                Thread.Sleep(20);
            }
        }

        public string Show()
        {
            Send("show");
            string seen = WaitFor("== end ==");
            return seen.Substring(seen.LastIndexOf("== Window", StringComparison.Ordinal));
        }

        /// <summary>Shows the window again until it holds the text (work posted to the main loop lands).</summary>
        public string ShowUntil(string text, int seconds = 60)
        {
            var until = DateTime.Now.AddSeconds(seconds);
            string shown;
            while (!(shown = Show()).Contains(text))
            {
                if (DateTime.Now > until)
                    Assert.Fail("Not shown: " + text + "\n" + shown);
                Thread.Sleep(100);
            }
            return shown;
        }

        /// <summary>Answers the alert with that message (its first button unless told).</summary>
        public string Alert(string message, string answer = "")
        {
            string seen = WaitFor("Alert: " + message);
            seen += WaitFor("Buttons:");
            Send(answer);
            return seen;
        }

        public void Dispose()
        {
            try
            {
                Send("quit");
                if (!process.WaitForExit(10000))
                    process.Kill(true);
            }
            catch (Exception)
            {
            }
            Directory.Delete(Home, true);
        }
    }
}
