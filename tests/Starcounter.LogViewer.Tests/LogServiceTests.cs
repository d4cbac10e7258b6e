/*
 * Checks that LogService.Start launches the assembly that holds LogService, from its own folder,
 * with the given path as the only argument.
 */
using System.IO;
using Xunit;

namespace Starcounter.LogViewer.Tests
{
    public class LogServiceTests
    {
        [Fact]
        public void StartRunsTheViewersOwnExeOnTheFile()
        {
            var viewer = new FileInfo(typeof(LogService).Assembly.Location);
            var process = new LogService().Start("server.log");
            try
            {
                Assert.Equal(viewer.FullName, process.StartInfo.FileName);
                Assert.Equal(viewer.Directory.FullName, process.StartInfo.WorkingDirectory);
                Assert.Equal("server.log", process.StartInfo.Arguments);
            }
            finally
            {
                // Start really launches a process, so the test kills it if it is still running.
                if (!process.HasExited)
                    process.Kill();
            }
        }
    }
}
