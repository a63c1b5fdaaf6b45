using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using CamScan;
using Xunit;

namespace CamScan.Tests
{
    public class ProcessorCallApplicationHelperTests
    {
        [Fact]
        public void StartsWaitsAndRaisesEnded()
        {
            // The test runs through /bin/sh, so it needs a Unix shell.
            string outFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".txt");
            var helper = new ProcessorCallApplicationHelper();
            var ended = new ManualResetEvent(false);
            helper.EventProcessorEnded += (s, e) => ended.Set();
            try
            {
                // the name is one that no running process has
                Assert.True(helper.ProcessorCallApplication("/bin/sh", "-c \"echo done > " + outFile + "\"", true, Path.GetFileNameWithoutExtension(outFile)));
                // The call was asked to wait, so the output file should exist as soon as it
                // returns.
                Assert.True(File.Exists(outFile));
                // The ended event may come on another thread, so the test waits for it, for at
                // most five seconds.
                Assert.True(ended.WaitOne(5000));
            }
            finally
            {
                File.Delete(outFile);
            }
        }

        [Fact]
        public void RefusesAProgramThatIsAlreadyRunning()
        {
            var helper = new ProcessorCallApplicationHelper();
            bool ended = false;
            helper.EventProcessorEnded += (s, e) => ended = true;

            // a full path to the program, and the name its process runs under
            string name = Process.GetCurrentProcess().ProcessName;
            // The program at this path need not exist. The refusal is expected from the name
            // matching this test's own running process.
            Assert.False(helper.ProcessorCallApplication(Path.Combine(Path.GetTempPath(), name), "", true, name));
            // A refused call raises no ended event.
            Assert.False(ended);
        }
    }
}
