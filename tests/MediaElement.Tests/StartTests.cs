using System.Diagnostics;
using System.IO;
using Xunit;

namespace MediaElement.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartShowsTheMainPageThenTheEmulatorCheckEndsTheApp()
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
            process.StandardInput.WriteLine();
            process.StandardInput.Close();
            var screen = process.StandardOutput.ReadToEndAsync();
            Assert.True(process.WaitForExit(60000), "the app is still running");
            Assert.Contains("SytaRo Media Player", screen.Result);
            Assert.Contains("[Open] [Add] [Edit] [Help] [About] [Exit]", screen.Result);
            Assert.Contains("Please choose a file", screen.Result);
            Assert.Contains("Can't run in emulation. Please retry in real android device.", screen.Result);
        }
    }
}
