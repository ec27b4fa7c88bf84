/*
 * Runs the built launcher as a child process with two user session ids, waits until it logs that
 * both sessions are active, then sends it SIGINT as Ctrl+C would. It then checks the settings line
 * logged for each session, an abort event for each and the exit code. Standard output arrives on
 * another thread through OutputDataReceived, so all reads and writes of the buffer share one lock.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Xunit;

namespace Launcher.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void LauncherStartsTheGivenSessionsAndAbortsThemOnCtrlC()
        {
            var userSessionIds = new[] { "10000000-0000-0000-0000-000000000001", "10000000-0000-0000-0000-000000000002" };
            var startInfo = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, WorkingDirectory = AppContext.BaseDirectory };
            // The launcher is loaded from the test's own output folder, which is also its working
            // directory.
            startInfo.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Launcher.dll"));
            foreach (var userSessionId in userSessionIds)
                startInfo.ArgumentList.Add(userSessionId);

            var output = new StringBuilder();
            using (var process = Process.Start(startInfo))
            {
                process.OutputDataReceived += (sender, e) =>
                {
                    // The handler runs on a pool thread while the test thread polls Output(), so
                    // both sides lock the same StringBuilder.
                    lock (output)
                    {
                        output.AppendLine(e.Data);
                    }
                };
                process.BeginOutputReadLine();
                string Output()
                {
                    lock (output)
                    {
                        return output.ToString();
                    }
                }

                var deadline = DateTime.UtcNow.AddSeconds(60);
                // Polls every 100 ms for up to 60 s; on timeout the test goes on and the asserts
                // below fail instead.
                while (!Output().Contains("statistics: 2 active sessions") && DateTime.UtcNow < deadline)
                    Thread.Sleep(100);

                // The kill command delivers SIGINT, so this step needs a system that has kill.
                Process.Start("kill", $"-INT {process.Id}").WaitForExit();
                // Allows 30 s for a clean shutdown before killing the process; the parameterless
                // WaitForExit after it also waits until redirected output is drained, so Output()
                // is complete for the asserts.
                if (!process.WaitForExit(30000))
                    process.Kill();
                process.WaitForExit();

                Assert.Contains($"User session {userSessionIds[0]}: connector rdp, environment Desktops, target desktop01.lab.test, user tester01", Output());
                Assert.Contains($"User session {userSessionIds[1]}: connector citrix, environment Desktops, target farm01, user tester01", Output());
                foreach (var userSessionId in userSessionIds)
                    Assert.Contains($"User session {userSessionId} event AbortRequestReceived", Output());
                Assert.Equal(255, process.ExitCode);
            }
        }
    }
}
