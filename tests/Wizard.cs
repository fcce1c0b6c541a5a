/*
 * Runs the built program as a child process under a private HOME, feeds it commands on standard
 * input and returns what it prints. A Wizard makes its folder and a fake xdg-open when constructed
 * and builds .olm archives there with Olm. Dispose removes everything, so each test wraps a Wizard
 * in using. Stub and FreePort serve tests that need a helper script or a server port.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace OLMWizard.Tests
{
    /// <summary>
    /// Runs the built program as a person would, with HOME at a new folder holding a Desktop, and
    /// an xdg-open that only notes what it was asked to open.
    /// </summary>
    public sealed class Wizard : IDisposable
    {
        /// <summary>
        /// The GUID in N format has no hyphens and differs per instance, so tests running at the
        /// same time get separate homes.
        /// </summary>
        public readonly string Home = Path.Combine(Path.GetTempPath(), "olmwizard-" + Guid.NewGuid().ToString("N"));

        public Wizard()
        {
            Directory.CreateDirectory(Desktop);
            Directory.CreateDirectory(Path.Combine(Home, "bin"));
            string opener = Path.Combine(Home, "bin", "xdg-open");
            // The fake xdg-open appends its first argument to opened.txt in HOME, and the owner
            // read, write and execute mode lets it run.
            File.WriteAllText(opener, "#!/bin/sh\necho \"$1\" >> \"$HOME/opened.txt\"\n");
            File.SetUnixFileMode(opener, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        }

        public string Desktop => Path.Combine(Home, "Desktop");

        /// <summary>
        /// Environment settings for the program, such as where its servers are.
        /// </summary>
        public readonly Dictionary<string, string> Settings = new Dictionary<string, string>();

        public static string Stub(string name)
        {
            // Keeps the path up to /tests/bin/ and points into the stubs folder beside tests; a
            // base directory without /tests/bin/ makes IndexOf return -1 and Substring throw.
            return AppContext.BaseDirectory.Substring(0, AppContext.BaseDirectory.IndexOf("/tests/bin/")) + "/stubs/" + name;
        }

        public static int FreePort()
        {
            // Port 0 lets the system pick a free loopback port, and the listener is stopped at
            // once so the caller can bind that port.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            return port;
        }

        public string Run(params string[] commands)
        {
            // The program's build output is expected at the same relative place under src/bin as
            // this test build under tests/bin.
            string program = AppContext.BaseDirectory.Replace("/tests/bin/", "/src/bin/") + "OLMWizard.dll";
            ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + program + "\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            start.Environment["HOME"] = Home;
            // Home/bin comes first on PATH so the fake xdg-open is found before any real one;
            // Settings are applied afterwards and can override these values.
            start.Environment["PATH"] = Path.Combine(Home, "bin") + ":" + Environment.GetEnvironmentVariable("PATH");
            start.Environment.Remove("XDG_CONFIG_HOME");
            foreach (KeyValuePair<string, string> setting in Settings)
            {
                start.Environment[setting.Key] = setting.Value;
            }
            using Process process = Process.Start(start);
            StringBuilder errors = new StringBuilder();
            process.ErrorDataReceived += (sender, e) => errors.AppendLine(e.Data);
            // Standard error is collected through events while standard output is read to its end,
            // so neither pipe can fill up and stall the child.
            process.BeginErrorReadLine();
            // quit is appended and input is closed so the program ends after the last command.
            process.StandardInput.Write(string.Join("\n", commands) + "\nquit\n");
            process.StandardInput.Close();
            string output = process.StandardOutput.ReadToEnd();
            // The wait is 300000 ms, five minutes; any text on standard error fails the test with
            // that text as the message.
            Assert.True(process.WaitForExit(300000), "the program did not end");
            Assert.True(errors.ToString().Trim().Length == 0, errors.ToString());
            return output;
        }

        /// <summary>
        /// Makes a .olm archive: a name ending in '/' is a folder entry, any other name is a file
        /// entry holding the text after '='.
        /// </summary>
        public string Olm(string path, params string[] entries)
        {
            path = Path.Combine(Home, path);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // Removing an existing file first lets the same name be rebuilt in Create mode.
            File.Delete(path);
            using ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create);
            foreach (string entry in entries)
            {
                // Only the first '=' splits, so file text may itself contain '='; names are stored
                // exactly as given, including '..' steps.
                string[] parts = entry.Split('=', 2);
                using StreamWriter writer = new StreamWriter(zip.CreateEntry(parts[0]).Open());
                writer.Write(parts.Length > 1 ? parts[1] : "");
            }
            return path;
        }

        public void Dispose()
        {
            Directory.Delete(Home, true);
        }
    }
}
