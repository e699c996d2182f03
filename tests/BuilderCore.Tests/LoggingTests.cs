/*
 * Exercises LogManager with the logging settings held by the shared BuilderCore.Default
 * preferences. The first test sends display output to a StringBuilder through OutputMethod and
 * writes a log file, then checks what each side received and what stopping the log does. Because
 * the settings, OutputMethod, RedirectOutput and the active logger are shared state, its finally
 * block resets all of them and stops every logger so later tests start clean. The second test uses
 * only in-memory logs and checks that stopping them sends nothing extra.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using torneTec.Veos.Common.Libraries.BuilderCore.Messages;
using torneTec.Veos.Common.Libraries.BuilderCore.Output;
using torneTec.Veos.Common.Libraries.BuilderTypes.Output;
using torneTec.Veos.Common.Libraries.BuilderTypes.Preferences;
using torneTec.Veos.Common.Libraries.VeosTypes;
using Xunit;

namespace torneTec.Veos.Common.Libraries.BuilderCore.Tests
{
    public class LoggingTests
    {
        [Fact]
        public void BuildLogFileGetsLinesAtItsLevelAndReportsItsPathWhenStopped()
        {
            // A fresh file name under the temp folder, so no earlier run's file is reused by
            // accident.
            string logFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".log");
            // This object belongs to the shared default preferences, which is why the finally
            // block writes every field back.
            ILoggingSettings settings = BuilderCore.Default.Preferences.BuildProcessLogging;
            var output = new StringBuilder();
            BuilderCore.Default.OutputMethod = text => output.Append(text);
            settings.CreateLogFile = true;
            settings.LogFilePath = logFile;
            // With display at Detailed and file at Trace, the assertions below expect the display
            // to get the verbose-level line but not the trace or debug line, and the file to get
            // the trace and verbose lines but not the debug line.
            settings.DisplayDetailLevel = VerbosityLevel.Detailed;
            settings.LogFileDetailLevel = VerbosityLevel.Trace;
            LogManager.RedirectOutput = true;
            // The file is filled beforehand with ten longer lines, so the assertion below that
            // none remain shows the log overwrites the file rather than appending to it.
            File.WriteAllLines(logFile, Enumerable.Repeat("line of an earlier, longer log", 10));
            try
            {
                using (var master = new Master())
                {
                    ILogWriter log = LogManager.BuildLog;
                    // Activating the log and turning on interception makes the submitted builder
                    // message show up in the log and on the display.
                    LogManager.ActivateInstance(log);
                    LogManager.InterceptSubmittedMessages = true;
                    ILogWriter active;
                    Assert.True(LogManager.TryGetActiveInstance(out active));
                    Assert.Same(log, active);
                    Assert.Same(log, LogManager.BuildLog);

                    new TestMessage("submitted", Severity.Warning).Submit();
                    log.WriteDebugMessage("debug line");
                    log.WriteTraceMessage("trace line");
                    log.WriteVerboseMessage("detailed line");
                    // A submitted message is expected to be written as "Severity: text", here
                    // "Warning: submitted", ahead of the lines written directly.
                    Assert.Equal("Warning: submitted" + Environment.NewLine + "detailed line" + Environment.NewLine, output.ToString());
                    // The file is read back only after the logger is stopped.
                    LogManager.StopLogger(log);

                    string[] lines = File.ReadAllLines(logFile);
                    // Only the first three lines are checked, so anything written after them on
                    // stop does not fail the test.
                    Assert.Equal(new[] { "Warning: submitted", "trace line", "detailed line" }, lines.Take(3));
                    Assert.DoesNotContain("debug line", lines);
                    Assert.DoesNotContain("line of an earlier, longer log", lines);

                    // Stopping a log that writes a file is expected to hand the master a
                    // LoggingFinishedMessage. Its single parameter links to the file as
                    // "<url>path</url>".
                    var finished = Assert.IsType<LoggingFinishedMessage>(master.Messages.Last());
                    Assert.Equal(DialogFormat.LoggingFinishedMessage, finished.DialogFormat);
                    Assert.Equal("<url>" + logFile + "</url>", finished.Parameters.Single().LinkInfo);
                    // After stopping, no logger is active, the stopped writer throws when used,
                    // and BuildLog gives a new writer.
                    Assert.False(LogManager.TryGetActiveInstance(out active));
                    Assert.Throws<ObjectDisposedException>(() => log.WriteLine("too late"));
                    Assert.NotSame(log, LogManager.BuildLog);
                }
            }
            finally
            {
                // Stops all loggers before the shared settings are restored, even if an assertion
                // failed.
                LogManager.StopAllLoggers();
                LogManager.RedirectOutput = false;
                BuilderCore.Default.OutputMethod = null;
                settings.CreateLogFile = false;
                settings.LogFilePath = string.Empty;
                settings.DisplayDetailLevel = VerbosityLevel.NoOutput;
                settings.LogFileDetailLevel = VerbosityLevel.Verbose;
                File.Delete(logFile);
            }
        }

        [Fact]
        public void InMemoryLogsStopSilentlyAndNoSettingsAreRefused()
        {
            using (var master = new Master())
            {
                // The code generation log is expected not to exist yet; reading CodeGenerationLog
                // below makes HasCodeGenerationLog true.
                Assert.False(LogManager.HasCodeGenerationLog);
                ILogWriter codeGenerationLog = LogManager.CodeGenerationLog;
                // Any settings object can back a new writer; this one is never activated and is
                // used only to show that StopAllLoggers disposes it too.
                ILogWriter other = LogManager.CreateNewLogWriter(BuilderCore.Default.Preferences.BuildProcessLogging);
                LogManager.ActivateInstance(codeGenerationLog);
                LogManager.InterceptSubmittedMessages = true;
                new TestMessage("logged").Submit();
                codeGenerationLog.WriteLine("written");
                Assert.True(LogManager.HasCodeGenerationLog);
                // Activating null leaves no active instance.
                LogManager.ActivateInstance(null);
                ILogWriter active;
                Assert.False(LogManager.TryGetActiveInstance(out active));

                // Stopping all loggers is expected to dispose every writer and drop the code
                // generation log.
                LogManager.StopAllLoggers();

                Assert.False(LogManager.HasCodeGenerationLog);
                Assert.Throws<ObjectDisposedException>(() => other.WriteLine("stopped"));
                // Only the intercepted message is expected to reach the master: stopping in-memory
                // logs sends no logging-finished message.
                Assert.Equal(new[] { OffSimMessageType.RegularMessage }, master.Types);
                Assert.Throws<ArgumentNullException>(() => LogManager.CreateNewLogWriter(null));
            }
        }
    }
}
