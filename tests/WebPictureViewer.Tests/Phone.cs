/*
 * Runs the phone host as a child process over redirected standard streams and cuts its transcript
 * into screens. Each Phone owns one temporary data folder that every Run passes to the host, so
 * state written by one run is seen by the next, and Dispose removes it. Run returns the whole
 * transcript, and After then picks out the screen that follows a given echoed command.
 */
using System.Diagnostics;

namespace WebPictureViewer.Tests
{
    // A phone of the test's own: the phone host with a fresh data folder, driven by a person's commands.
    public sealed class Phone : IDisposable
    {
        /// <summary>
        /// A new Guid per instance keeps tests that run in parallel from sharing saved state.
        /// </summary>
        public string DataFolder { get; } = Path.Combine(Path.GetTempPath(), "wp7phone-" + Guid.NewGuid());

        public string Proxy { get; set; }

        // starts the app, types the commands and returns all that the phone showed
        public string Run(params string[] commands)
        {
            var start = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false
            };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "PhoneHost.dll"));
            start.Environment["PHONE_DATA"] = DataFolder;
            // Requests go to Proxy when one is set, except those to the loopback address, where
            // the Web server listens.
            start.Environment["HTTP_PROXY"] = Proxy ?? "";
            start.Environment["NO_PROXY"] = "127.0.0.1";
            using (Process host = Process.Start(start))
            {
                // Both streams are drained before any command is written, so a host that prints a
                // lot cannot block on a full pipe while this side is still writing input.
                Task<string> output = host.StandardOutput.ReadToEndAsync();
                Task<string> errors = host.StandardError.ReadToEndAsync();
                foreach (string command in commands)
                {
                    host.StandardInput.WriteLine(command);
                }
                // Closing input marks the end of the commands. The host is then given up to two
                // minutes, and its whole process tree is killed if it is still running.
                host.StandardInput.Close();
                if (!host.WaitForExit(120000))
                {
                    host.Kill(true);
                }
                return output.Result + errors.Result;
            }
        }

        // the screen shown after the command: its last time, or its nth (from 1)
        public static string After(string output, string command, int nth = 0)
        {
            // Screens are found by the echo "> command" plus a newline. With nth at 0 the last
            // echo is used; otherwise the loop steps forward nth times from the start, so nth 2
            // lands on the second echo.
            int at = output.LastIndexOf("> " + command + "\n", StringComparison.Ordinal);
            for (int i = 0, from = 0; i < nth; i++, from = at + 1)
            {
                at = output.IndexOf("> " + command + "\n", from, StringComparison.Ordinal);
            }
            // The cut skips the echo itself, whose length is the command plus three (8 characters
            // for tiles), and ends at the next echo.
            string rest = output.Substring(at + command.Length + 3);
            int next = rest.IndexOf("\n> ", StringComparison.Ordinal);
            return next < 0 ? rest : rest.Substring(0, next);
        }

        public void Dispose()
        {
            if (Directory.Exists(DataFolder))
            {
                Directory.Delete(DataFolder, true);
            }
        }
    }
}
