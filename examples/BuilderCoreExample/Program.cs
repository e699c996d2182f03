/*
 * Acts as a small console front end for the builder library. It configures the default BuilderCore
 * to print to the console, routes each submitted message through OnSubmitMessage, and enables a
 * build log file at the first argument. It then submits four example messages, sorts the remaining
 * arguments into code file groups for the default platform target, and prints each group by name
 * along with the include directories. Loggers are stopped before the exit code 0 is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using torneTec.Veos.Common.Libraries.BuilderCore;
using torneTec.Veos.Common.Libraries.BuilderCore.IO;
using torneTec.Veos.Common.Libraries.BuilderCore.Messages;
using torneTec.Veos.Common.Libraries.BuilderCore.Output;
using torneTec.Veos.Common.Libraries.BuilderTypes.IO;
using torneTec.Veos.Common.Libraries.VeosTypes;

namespace BuilderCoreExample
{
    /// <summary>
    /// Plays the builder's master process: shows the submitted messages, logs them and groups code files.
    /// Usage: BuilderCoreExample &lt;log file&gt; &lt;code files...&gt;
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            // The log file path is required because args[0] is read unconditionally further down,
            // and a missing argument would throw there; exit code 1 reports the misuse instead.
            if (args.Length < 1)
            {
                Console.Error.WriteLine("Usage: BuilderCoreExample <log file> <code files...>");
                return 1;
            }

            BuilderCore core = BuilderCore.Default;
            core.OutputMethod = Console.Write;
            // Every submitted message is formatted and shown by OnSubmitMessage, and its returned
            // string becomes the message text.
            core.SubmitMessageEvent += OnSubmitMessage;

            core.Preferences.BuildProcessLogging.CreateLogFile = true;
            core.Preferences.BuildProcessLogging.LogFilePath = args[0];
            LogManager.ActivateInstance(LogManager.BuildLog);
            LogManager.InterceptSubmittedMessages = true;

            new ExampleMessage(Severity.Info, "Build started").SubmitWithContext(true);
            new ExampleMessage(Severity.Info, "Compiling code files").SubmitWithContext();
            new ExampleMessage(Severity.Warning, "Implicit conversion in").Submit();
            new ExampleMessage(Severity.Error, "Undefined symbol in").Submit();
            RawBuilderMessage.RemoveContext();

            var codeFiles = new CodeFileCollection(core.Preferences.DefaultPlatformTarget);
            // Skip(1) leaves out the log file path, so with a single argument the collection stays
            // empty and each group prints only its title and colon.
            foreach (string codeFile in args.Skip(1))
            {
                codeFiles.Add(new CodeFileDescriptor(codeFile));
            }

            PrintGroup("C sources", codeFiles.CSourceFiles);
            PrintGroup("C headers", codeFiles.CHeaderFiles);
            PrintGroup("Object files", codeFiles.ObjectFiles);
            PrintGroup("Libraries", codeFiles.LibraryFiles);
            PrintGroup("Assembler files", codeFiles.AssemblerFiles);
            core.WriteLineToOutput("Include directories: " + string.Join(", ", codeFiles.IncludeDirectories));

            // Logging is ended before Main returns.
            LogManager.StopAllLoggers();
            return 0;
        }

        private static void PrintGroup(string title, IEnumerable<ICodeFileDescriptor> files)
        {
            // Names are joined with ", ", so an empty group prints as "C sources: ".
            BuilderCore.Default.WriteLineToOutput(title + ": " + string.Join(", ", files.Select(file => file.Name)));
        }

        /// <summary>
        /// Returns the text of a submitted message and shows it; a null message marks the end of a context.
        /// </summary>
        private static string OnSubmitMessage(IOffSimRawMessage message, OffSimMessageType messageType)
        {
            if (message == null)
            {
                BuilderCore.Default.WriteLineToOutput("(end of context)");
                return string.Empty;
            }

            // The severity comes first, followed by one entry per parameter separated by spaces: a
            // message parameter contributes its LinkInfo and any other parameter its Value.
            string text = message.Severity + ": " + string.Join(" ", message.Parameters.Select(
                parameter => parameter.ParameterType == ParameterType.MessageParameter ? parameter.LinkInfo : parameter.Value));
            // The line is shown under the message's module name, which is "Example" for the
            // messages built here.
            BuilderCore.Default.WriteLineToOutput(message.ModuleName, text);
            return text;
        }

        private sealed class ExampleMessage : RawBuilderMessage
        {
            public ExampleMessage(Severity severity, string text)
                : base(severity)
            {
                ModuleName = "Example";
                AddParameter(text);
                // Info messages carry only their text, while warnings and errors also get a path
                // to main.c, so text such as "Undefined symbol in" is followed by that location.
                if (severity != Severity.Info)
                {
                    // The path is built from the working directory at the moment the message is
                    // constructed.
                    AddParameter(System.IO.Path.Combine(Environment.CurrentDirectory, "main.c"));
                }
            }
        }
    }
}
