/*
 * Runs the host program under mono as a child process against Corridor_Rheintal.dll and checks
 * what it prints. The tests check one output line per job, that the proxy DLL's write time changes
 * only when the template is newer than it, and that a template that won't compile produces an
 * error message. Run captures standard output and standard error. Tests that move or rewrite the
 * template restore it in finally blocks.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Corridor_Rheintal.Tests
{
    public class SubassemblyTests
    {
        private static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;
        private static readonly string TemplateFile = Path.Combine(Folder, "ProxyDllTemplate.tpl");
        private static readonly string DllFile = Path.Combine(Folder, "38e861fb0a7e4cb585995152f6ce337b_Proxy.dll");

        [Fact]
        public void HostCallsTheFourJobsThroughTheCompiledProxy()
        {
            string expected = "";
            foreach (string job in new[] { "GetLogicalNames", "GetInputParameters", "GetOutputParameters", "Draw" })
            {
                // Each line ends in Environment.NewLine, and the joined string must equal the
                // whole of standard output.
                expected += "Kabelkanalformstein_einzuegig_V2021." + job + " 38e861fb0a7e4cb585995152f6ce337b 13.0.1361.0" + Environment.NewLine;
            }
            Assert.Equal(expected, Run(out _));
        }

        [Fact]
        public void ProxyIsCompiledAgainOnlyWhenTheTemplateIsNewer()
        {
            string output = Run(out _);
            DateTime dllTime = File.GetLastWriteTime(DllFile);

            // With the template one minute older than the DLL, the DLL's write time must stay
            // unchanged.
            File.SetLastWriteTime(TemplateFile, dllTime.AddMinutes(-1));
            Run(out _);
            Assert.Equal(dllTime, File.GetLastWriteTime(DllFile));

            // One second newer is enough to make the DLL's write time change.
            File.SetLastWriteTime(TemplateFile, dllTime.AddSeconds(1));
            Run(out _);
            Assert.NotEqual(dllTime, File.GetLastWriteTime(DllFile));

            // With the template gone, the output must match the first run, so the existing DLL is
            // used.
            File.Move(TemplateFile, TemplateFile + ".away");
            try
            {
                Assert.Equal(output, Run(out _));
            }
            finally
            {
                File.Move(TemplateFile + ".away", TemplateFile);
            }
        }

        [Fact]
        public void TemplateThatDoesNotCompileIsReported()
        {
            string template = File.ReadAllText(TemplateFile);
            try
            {
                File.WriteAllText(TemplateFile, "not C#");
                Run(out string error);
                Assert.Contains("Failed to compile assembly from source!", error);
            }
            finally
            {
                File.WriteAllText(TemplateFile, template);
            }
        }

        private static string Run(out string error)
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", "Civil3D.exe Corridor_Rheintal.dll Subassembly.Kabelkanalformstein_einzuegig_V2021");
            start.WorkingDirectory = Folder;
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;
            using (Process process = Process.Start(start))
            {
                // Standard output is returned and standard error goes to the out parameter.
                string output = process.StandardOutput.ReadToEnd();
                error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }
    }
}
