/*
 * Keeps a static registry of log writers, all guarded by one lock. CreateNewLogWriter builds a
 * LogWriter from settings and registers it; BuildLog and CodeGenerationLog lazily create and cache
 * one writer each, replacing a cached writer once it has been disposed. ActivateInstance picks
 * which registered writer receives the text of messages forwarded from the message forwarder while
 * InterceptSubmittedMessages is on. StopLogger and StopAllLoggers dispose writers and clear every
 * cached or active reference to them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

using torneTec.Veos.Common.Libraries.BuilderCore.Preferences;
using torneTec.Veos.Common.Libraries.BuilderTypes;
using torneTec.Veos.Common.Libraries.BuilderTypes.Messages;
using torneTec.Veos.Common.Libraries.BuilderTypes.Output;
using torneTec.Veos.Common.Libraries.BuilderTypes.Preferences;
using torneTec.Veos.Common.Libraries.VeosTypes;

namespace torneTec.Veos.Common.Libraries.BuilderCore.Output
{
  public static class LogManager
  {
    #region Fields

    /// <summary>
    /// Single lock for all static state; C# locks are reentrant, so nested calls such as
    /// StopAllLoggers into the InterceptSubmittedMessages setter and UnregisterInstance do not
    /// deadlock.
    /// </summary>
    private static readonly object SyncronizationRoot = new object();

    /// <summary>
    /// Registered writers; ActivateInstance accepts only members of this collection, and
    /// UnregisterInstance removes them.
    /// </summary>
    private static readonly ICollection<ILogWriter> LogWriters = new Collection<ILogWriter>();

    private static bool interceptSubmittedMessages = false;
    private static ILogWriter activeInstance = null;

    #endregion

    #region Properties

    public static bool InterceptSubmittedMessages
    {
      private get
      {
        lock (SyncronizationRoot)
        {
          return interceptSubmittedMessages;
        }
      }
      set
      {
        lock (SyncronizationRoot)
        {
          // Subscribes or unsubscribes only when the value changes, so setting true twice does not
          // attach the handler twice and setting false twice does not fail.
          if (InterceptSubmittedMessages != value)
          {
            if (value == true)
            {
              // attach
              BuilderCore.Default.MessageForwarder.MessageSubmitted += MessageForwarderOnMessageSubmitted;
            }
            else
            {
              // detach
              BuilderCore.Default.MessageForwarder.MessageSubmitted -= MessageForwarderOnMessageSubmitted;
            }
            interceptSubmittedMessages = value;
          }
        }
      }
    }

    public static ILogWriter BuildLog
    {
      get
      {
        lock (SyncronizationRoot)
        {
          // A cached writer that CheckInstance rejects (for example one already disposed) is
          // dropped here, so a fresh writer replaces it on the next line.
          if (buildLogInstance != null && CheckInstance(buildLogInstance) == false)
          {
            buildLogInstance = null;
          }

          if (buildLogInstance == null)
          {
            // Builds the writer from a copy of the current BuildProcessLogging preferences and the
            // current RedirectOutput value; changing either later does not affect a writer already
            // cached.
            buildLogInstance = CreateNewLogWriter(new LoggingSettings(BuilderCore.Default.Preferences.BuildProcessLogging), RedirectOutput);
          }

          return buildLogInstance;
        }
      }
    } 
    private static ILogWriter buildLogInstance = null;




    public static ILogWriter CodeGenerationLog
    {
      get
      {
        lock (SyncronizationRoot)
        {
          if (codeGenLogInstance != null && CheckInstance(codeGenLogInstance) == false)
          {
            codeGenLogInstance = null;
          }

          if (codeGenLogInstance == null)
          {
            // Same lazy create and replace scheme as BuildLog, using the CodeGenerationLogging
            // preferences.
            codeGenLogInstance = CreateNewLogWriter(new LoggingSettings(BuilderCore.Default.Preferences.CodeGenerationLogging), RedirectOutput);
          }

          return codeGenLogInstance;
        }
      }
    }
    private static ILogWriter codeGenLogInstance = null;


    public static bool HasCodeGenerationLog
    {
      get
      {
        lock (SyncronizationRoot)
        {
          // Unlike CodeGenerationLog, this never creates a writer; it is false when none is cached
          // or the cached one is no longer usable.
          return codeGenLogInstance != null && CheckInstance(codeGenLogInstance);
        }
      }
    }

    public static bool RedirectOutput
    {
      get
      {
        lock (SyncronizationRoot)
        {
          // Read only when BuildLog or CodeGenerationLog create a writer, so existing writers keep
          // the redirect flag they were built with.
          return redirectOutput;
        }
      }
      set
      {
        lock (SyncronizationRoot)
        {
          redirectOutput = value;
        }
      }
    }
    
    private static bool redirectOutput = false;



    #endregion

    #region Public Methods



    /// <summary>Activates the given LogWriter (may be null).</summary>
    /// <param name="logWriter">The LogWriter instance to activate.</param>
    public static void ActivateInstance(ILogWriter logWriter)
    {
      lock (SyncronizationRoot)
      {
        // Null is accepted to clear the active writer; a non-null writer that is not registered is
        // ignored and the previous active writer stays in place.
        if (logWriter == null || LogWriters.Contains(logWriter))
          activeInstance = logWriter;
      }
    }

    public static bool TryGetActiveInstance(out ILogWriter logWriter)
    {
      lock (SyncronizationRoot)
      {
        logWriter = null;
        if (activeInstance != null)
          logWriter = activeInstance;

        return (logWriter != null);
      }
    }

    public static void StopAllLoggers()
    {
      lock (SyncronizationRoot)
      {
        // Detaches the message handler before disposing writers, so no forwarded message is
        // written to a writer during teardown.
        InterceptSubmittedMessages = false;

        // Iterates over a copy because UnregisterInstance removes each writer from LogWriters, and
        // changing a collection while enumerating it throws.
        foreach (ILogWriter writer in LogWriters.ToArray())
        {
          UnregisterInstance(writer);
        }
      }
    }

    public static void StopLogger(ILogWriter logWriter)
    {
      lock (SyncronizationRoot)
      {
        UnregisterInstance(logWriter);
      }
    }

    public static ILogWriter CreateNewLogWriter(ILoggingSettings settings, bool redirectOutput = false)
    {
      LogWriter logWriter;

      lock (SyncronizationRoot)
      {
        // A null settings object throws ArgumentNullException before any writer or stream is
        // created.
        if (settings == null)
          throw new ArgumentNullException("settings");

        if (settings.CreateLogFile == true)
        {
          // FileMode.Create in LogWriter creates the file at LogFilePath or truncates an existing
          // one.
          logWriter = new LogWriter(settings.LogFilePath, redirectOutput);
          logWriter.LogFileLevel = settings.LogFileDetailLevel;
          logWriter.OutputModeLevel = settings.DisplayDetailLevel;
        }
        else
        {
          // build log writer without a log file, using an in-memory stream
          logWriter = new LogWriter(new MemoryStream(), redirectOutput);
          logWriter.LogFileLevel = settings.LogFileDetailLevel;
          logWriter.OutputModeLevel = settings.DisplayDetailLevel;
        }

        // Every new writer is registered, so it stays referenced here until StopLogger or
        // StopAllLoggers disposes it.
        RegisterInstance(logWriter);

        return logWriter;
      }
    }

    #endregion

    #region Private Methods

    private static void MessageForwarderOnMessageSubmitted(object sender, ISubmittedMessage messageTree)
    {
      lock (SyncronizationRoot)
      {
        if (activeInstance != null)
        {
          // Only the top message's text is written, not its children's; when no writer is active
          // the message is dropped.
          activeInstance.WriteLine(messageTree.MessageText, messageTree.Severity.ToVerbosityLevel());
        }
      }
    }

    private static void RegisterInstance(ILogWriter logger)
    {
      lock (SyncronizationRoot)
      {
        if (logger == null)
          return;

        LogWriters.Add(logger);
      }
    }

    private static void UnregisterInstance(ILogWriter logWriter)
    {
      lock (SyncronizationRoot)
      {
        if (logWriter == null)
          return;

        if (LogWriters.Contains(logWriter))
          LogWriters.Remove(logWriter);

        // Disposes the writer even if it was not registered, then clears any active or cached
        // field that still points at it.
        logWriter.Dispose();

        InvalidateLogWriter(ref activeInstance, logWriter);

        InvalidateLogWriter(ref buildLogInstance, logWriter);
        InvalidateLogWriter(ref codeGenLogInstance, logWriter);
      }
    }

    private static void InvalidateLogWriter(ref ILogWriter logWriter, ILogWriter compared)
    {
      // ReferenceEquals is used so only a field holding this exact object is cleared, whatever
      // Equals an ILogWriter implements.
      if (ReferenceEquals(compared, logWriter))
        logWriter = null;
    }


    /// <summary>
    /// Only a LogWriter can pass, and only while it is not disposed; any other ILogWriter, or an
    /// exception while checking, counts as unusable.
    /// </summary>
    private static bool CheckInstance(ILogWriter logWriter)
    {
      try
      {
        if (logWriter is LogWriter)
          return ((LogWriter)logWriter).CanWriteToOutput;
      }
      catch (Exception)
      { }

      return false;
    }

    private static VerbosityLevel ToVerbosityLevel(this Severity messageSeverity)
    {
      // Debug maps to Debug and every other severity, Warning and Error included, maps to Verbose.
      switch (messageSeverity)
      {
        case Severity.Debug:
          return VerbosityLevel.Debug;

        default:
          return VerbosityLevel.Verbose;
      }
    } 

    #endregion

  }
}
