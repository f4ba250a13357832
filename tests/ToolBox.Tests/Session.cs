/*
 * Runs the editor program as a child process in a fresh temporary project directory. Its
 * HTTP_PROXY points at a DownloadServer that serves a temporary copy of the "files" folder from
 * the test output. The constructor must run before Start, which reads server.port. Start launches
 * the process and pipes commands to its standard input. Output lines arrive on another thread into
 * one lock-guarded buffer. Quit sends "quit" and waits, and Asset reads back what the editor wrote
 * into the project.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

namespace Belrerel {

    // A user's session: the editor stand-in in a new project, pointed through HTTP_PROXY at a download server stand-in
    // on loopback that runs in the test, with a copy of the files the server ships.
    public class Session {

        /// <summary>
        /// Every Session gets its own project and server directories, so tests never share files.
        /// </summary>
        public string project = Directory.CreateTempSubdirectory("project").FullName;
        public string serverFiles = Directory.CreateTempSubdirectory("server").FullName;
        public DownloadServer server;
        Process editor;
        StringBuilder output = new StringBuilder();

        public Session() {
            string shipped = Path.Combine(AppContext.BaseDirectory, "files");
            foreach (string file in Directory.GetFiles(shipped, "*", SearchOption.AllDirectories)) {
                string target = Path.Combine(serverFiles, Path.GetRelativePath(shipped, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            server = new DownloadServer(serverFiles, 0);
        }

        public void Start(params string[] commands) {
            // Locates the editor by swapping the tests/ToolBox.Tests segment of the test output
            // path for stubs/Editor; for example, .../tests/ToolBox.Tests/bin/Debug/... becomes
            // .../stubs/Editor/bin/Debug/....
            string editorPath = AppContext.BaseDirectory.Replace(Path.Combine("tests", "ToolBox.Tests"), Path.Combine("stubs", "Editor"));
            ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(editorPath, "Editor.dll")) {
                WorkingDirectory = project, RedirectStandardInput = true, RedirectStandardOutput = true
            };
            start.Environment["HTTP_PROXY"] = "http://127.0.0.1:" + server.port;
            // Cleared so that a second Run on the same Session returns only that run's text.
            output.Clear();
            editor = Process.Start(start);
            // Runs on a reader thread and shares the lock with Output; the null Data that marks
            // the end of the stream is skipped.
            editor.OutputDataReceived += (sender, line) => { lock (output) { if (line.Data != null) { output.AppendLine(line.Data); } } };
            editor.BeginOutputReadLine();
            Send(commands);
        }

        public void Send(params string[] commands) {
            foreach (string command in commands) { editor.StandardInput.WriteLine(command); }
        }

        public void WaitFor(Func<bool> condition) {
            // Polls at most 300 times, 50 ms apart, for about 15 seconds, then returns quietly
            // even if the condition is still false; the caller's asserts catch that.
            for (int i = 0; i < 300 && !condition(); i++) { Thread.Sleep(50); }
        }

        public string Output {
            get { lock (output) { return output.ToString(); } }
        }

        public string Quit(params string[] commands) {
            Send(commands);
            Send("quit");
            // Kills the editor after 60 seconds; the untimed WaitForExit that follows also waits
            // for the redirected output to drain before Output is read.
            if (!editor.WaitForExit(60000)) { editor.Kill(); }
            editor.WaitForExit();
            return Output;
        }

        public string Run(params string[] commands) {
            Start(commands);
            return Quit();
        }

        public string Asset(string path) {
            // Returns null for a missing file, which tests use to assert that nothing was
            // installed.
            return File.Exists(Path.Combine(project, path)) ? File.ReadAllText(Path.Combine(project, path)) : null;
        }
    }
}
