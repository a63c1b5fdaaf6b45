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
            string outFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".txt");
            var helper = new ProcessorCallApplicationHelper();
            var ended = new ManualResetEvent(false);
            helper.EventProcessorEnded += (s, e) => ended.Set();
            try
            {
                Assert.True(helper.ProcessorCallApplication("/bin/sh", "-c \"echo done > " + outFile + "\"", true, "sh"));
                Assert.True(File.Exists(outFile));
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

            Assert.False(helper.ProcessorCallApplication(Process.GetCurrentProcess().ProcessName, "", true, ""));
            Assert.False(ended);
        }
    }
}
