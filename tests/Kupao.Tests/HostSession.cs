using System;
using System.Diagnostics;
using System.IO;

namespace Kupao.Tests
{
    // Plays the game as a player does: the host program fed a script of commands, on its own save folder.
    public sealed class HostSession : IDisposable
    {
        public string SaveFolder { get; } = Path.Combine(Path.GetTempPath(), "kupao-test-" + Guid.NewGuid().ToString("N"));
        public string Server { get; set; } = "http://127.0.0.1:1/";

        public (string output, string log) Run(string script)
        {
            ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Host.dll"))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            start.Environment["KUPAO_SAVE"] = SaveFolder;
            start.Environment["KUPAO_SERVER"] = Server;
            using Process host = Process.Start(start);
            var log = host.StandardError.ReadToEndAsync();
            host.StandardInput.Write(script.Replace("; ", "\n") + "\nquit\n");
            host.StandardInput.Close();
            string output = host.StandardOutput.ReadToEnd();
            host.WaitForExit();
            return (output, log.Result);
        }

        public void Dispose()
        {
            if (Directory.Exists(SaveFolder))
                Directory.Delete(SaveFolder, true);
        }
    }
}
