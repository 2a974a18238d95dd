/*
 * Runs the built app as its own dotnet process on fresh storage, with the console standing in for
 * the screen. It checks that the app prints the main page, its toolbar, the file prompt and the
 * emulator refusal, and then ends by itself.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace MediaElement.Tests
{
    public class StartTests
    {
        [Fact]
        public async Task StartShowsTheMainPageThenTheEmulatorCheckEndsTheApp()
        {
            var program = typeof(App).Assembly.Location;
            var start = new ProcessStartInfo("dotnet", "\"" + program + "\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                WorkingDirectory = Path.GetDirectoryName(program)
            };
            start.Environment["EXTERNAL_STORAGE"] = Directory.CreateTempSubdirectory().FullName;
            using var process = Process.Start(start);
            // Sends one empty line, then end of input, so every later read of standard input gets
            // null and declines rather than waits.
            process.StandardInput.WriteLine();
            process.StandardInput.Close();
            var screen = await process.StandardOutput.ReadToEndAsync().WaitAsync(TimeSpan.FromMinutes(1));
            Assert.True(process.WaitForExit(10000), "the app is still running");
            Assert.Contains("SytaRo Media Player", screen);
            Assert.Contains("[Open] [Add] [Edit] [Help] [About] [Exit]", screen);
            Assert.Contains("Please choose a file", screen);
            Assert.Contains("Can't run in emulation. Please retry in real android device.", screen);
        }
    }
}
