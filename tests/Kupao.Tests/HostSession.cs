using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Text.Json.Nodes;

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

        string Prefs => Path.Combine(SaveFolder, "playerprefs.json");

        // Saved data as the game keeps it: each key's JSON text in the PlayerPrefs file of the save folder.
        public JsonNode Saved(string key)
        {
            string text = (string)JsonNode.Parse(File.ReadAllText(Prefs))["strings"][key];
            return text == null ? null : JsonNode.Parse(text);
        }

        // A save made before the game starts: key -> JSON text.
        public void WriteSave(Dictionary<string, string> strings)
        {
            Directory.CreateDirectory(SaveFolder);
            File.WriteAllText(Prefs, JsonSerializer.Serialize(new { strings }));
        }

        // One key of the save set between runs, the others kept.
        public void Save(string key, JsonNode value)
        {
            JsonNode prefs = JsonNode.Parse(File.ReadAllText(Prefs));
            prefs["strings"][key] = value.ToJsonString();
            File.WriteAllText(Prefs, prefs.ToJsonString());
        }

        public static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void Dispose()
        {
            if (Directory.Exists(SaveFolder))
                Directory.Delete(SaveFolder, true);
        }
    }
}
