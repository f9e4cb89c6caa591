/*
 * Exercises Build's progress stages and status display on its own BackgroundWorker and a
 * StatusBar, without creating any TIA Portal objects.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using MVVMLib.Services;
using Xunit;
using BuildState = tiaOpennessLib.Build.BuildState;

namespace tiaOpennessLib.Tests
{
    public class BuildTests
    {
        [Fact]
        public void UpdateMovesProgressReportsItAndLogsTheStageMessage()
        {
            var build = new Build("Line1");
            // ReportProgress throws InvalidOperationException unless WorkerReportsProgress is on,
            // which the second test relies on, so it is switched on before any Update call.
            build.bgWorker.WorkerReportsProgress = true;
            var reports = new ConcurrentQueue<int>();
            // ProgressChanged is raised through the worker's async operation, which has no
            // synchronization context in a test and so is posted to pool threads; the test
            // therefore waits for both reports and sorts them before comparing.
            var reported = new CountdownEvent(2);
            build.bgWorker.ProgressChanged += (sender, e) => { reports.Enqueue(e.ProgressPercentage); reported.Signal(); };

            // The start stage moves progress to 5 but adds nothing to the log, while create plc
            // moves it to 60 and logs its message.
            build.Update("start");
            Assert.Equal(5, build.progress);
            Assert.Equal("", build.log.text);

            build.Update("create plc");
            Assert.Equal(60, build.progress);
            Assert.Contains("PLC created", build.log.text);
            Assert.True(reported.Wait(5000));
            Assert.Equal(new[] { 5, 60 }, reports.OrderBy(x => x));
        }

        [Fact]
        public void UpdateFailsForAnUnknownStageOrWhenTheWorkerDoesNotReportProgress()
        {
            var build = new Build("Line1");
            Assert.Throws<InvalidOperationException>(() => build.Update("create plc"));
            build.bgWorker.WorkerReportsProgress = true;
            // With reporting on, an unknown stage name such as compile ends in
            // NullReferenceException rather than a message of its own.
            Assert.Throws<NullReferenceException>(() => build.Update("compile"));
        }

        [Theory]
        [InlineData(BuildState.NotStarted, "", "status", false, false)]
        [InlineData(BuildState.Building, "Building...", "status", false, false)]
        [InlineData(BuildState.WaitingForPermission, "Awaiting permission from TIA Portal... ", "warning", true, false)]
        [InlineData(BuildState.WaitingForUserInput, "Awaiting input from user... ", "warning", true, false)]
        [InlineData(BuildState.Cancelled, "Build cancelled", "warning", true, false)]
        [InlineData(BuildState.Failed, "Build failed", "error", true, false)]
        [InlineData(BuildState.Complete, "Build complete", "status", true, true)]
        public void SetStateShowsTheStateAndSetsOnlyItsFlags(BuildState state, string text, string type, bool retryAvailable, bool isComplete)
        {
            var build = new Build("Line1");
            var statusBar = new StatusBar();
            // Cancelled sets retryAvailable first, so the rows expecting false show that each
            // SetState also clears the flags its own state doesn't set.
            build.SetState(BuildState.Cancelled, statusBar);

            build.SetState(state, statusBar);

            Assert.Equal(state, build.buildState);
            Assert.Equal(text, statusBar.text);
            Assert.Equal(type, statusBar.type);
            Assert.Equal(retryAvailable, build.retryAvailable);
            Assert.Equal(isComplete, build.isComplete);
        }
    }
}
