using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Caliburn.Micro;
using MainApp.Commands.App;
using TelemetryLibrary;
using Xunit;

namespace MacDrive.Tests.DesktopApp
{
    /// <summary>
    /// IoC.GetInstance is static, so tests that replace it share this collection and never run in
    /// parallel.
    /// </summary>
    [Collection("IoC")]
    public class SiblingProcessTests
    {
        /// <summary>
        /// The command starts the program beside the app (here a script that leaves a mark); a
        /// program that is not there fails the command.
        /// </summary>
        [Fact]
        public void StartsTheProgramBesideTheAppAndFailsWhenItIsMissing()
        {
            var getInstance = IoC.GetInstance;
            // Every IoC lookup gets a TelemetryService while the command runs; the previous
            // resolver is restored in the finally block.
            IoC.GetInstance = (type, key) => new TelemetryService(JobsClientFactory.CreateJobsClient(), null);
            string directory = Path.GetDirectoryName(typeof(StartSiblingProcessCommand).Assembly.Location);
            string program = Path.Combine(directory, "MDOptions.exe");
            string mark = Path.Combine(directory, "MDOptions.started");
            File.Delete(mark);
            // The "program" is a shell script that only creates the mark file; chmod makes it
            // executable.
            File.WriteAllText(program, $"#!/bin/sh\ntouch '{mark}'\n");
            Process.Start("chmod", $"+x \"{program}\"").WaitForExit();
            try
            {
                new StartSiblingProcessCommand("MDOptions.exe", "Options").Execute(null);
                // The process starts asynchronously, so the mark is polled for up to 100 × 50 ms =
                // 5 s.
                for (int i = 0; i < 100 && !File.Exists(mark); i++)
                    Thread.Sleep(50);
                Assert.True(File.Exists(mark));

                // No file by this name is written beside the app, so starting it must throw.
                var e = Assert.Throws<Win32Exception>(() => new StartSiblingProcessCommand("MDDiskRepair.exe", "Disk Repair").Execute(null));
                Assert.NotEqual(1223, e.NativeErrorCode);
            }
            finally
            {
                IoC.GetInstance = getInstance;
                // File.Delete does nothing when the file is absent, so clean-up holds even if the
                // script never ran.
                File.Delete(program);
                File.Delete(mark);
            }
        }
    }
}
