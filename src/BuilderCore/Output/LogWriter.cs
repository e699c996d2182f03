/*
 * Writes log lines to a StreamWriter and can echo them to the builder output, filtering each line
 * by two separate thresholds. Writes, disposal and the disposed check all go through one static
 * lock shared by every instance. Disposing flushes and closes the stream and, for a file-backed
 * writer whose file exists, submits a message naming the log file.
 */
using System;
using System.IO;

using torneTec.Veos.Common.Libraries.BuilderCore.Messages;
using torneTec.Veos.Common.Libraries.BuilderTypes.Output;

namespace torneTec.Veos.Common.Libraries.BuilderCore.Output
{
  public class LogWriter : ILogWriter
  {
    #region Fields

    /// <summary>
    /// Static, so writes from all LogWriter instances are serialized against each other, not only
    /// per instance.
    /// </summary>
    private static readonly object Syncroot = new object();

    private readonly StreamWriter outputStream;

    #endregion

    #region Properties

    private bool disposed;
    private bool redirectOutput = false;

    public VerbosityLevel OutputModeLevel { get; set; }
    public VerbosityLevel LogFileLevel { get; set; }

    internal bool RedirectOutput
    {
      get { return redirectOutput; }
      set { redirectOutput = value; }
    }

    /// <summary>
    /// LogManager uses this to detect disposed writers and replace them.
    /// </summary>
    internal bool CanWriteToOutput
    {
      get
      {
        lock (Syncroot)
        {
          return !disposed;
        }
      }
    }
    #endregion

    #region Constructor/Destructor

    // prevent instantiation
    protected LogWriter()
    {
      LogFileLevel = VerbosityLevel.Verbose;
      OutputModeLevel = VerbosityLevel.Verbose;
    }

    internal LogWriter(string fileName, bool redirectToOutput = false)
      : this()
    {
      this.redirectOutput = redirectToOutput;
      // FileShare.ReadWrite lets other readers open the file while it is written, and AutoFlush
      // pushes each line to the stream at once.
      this.outputStream = new StreamWriter(new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite));
      this.outputStream.AutoFlush = true;
    }

    internal LogWriter(Stream outStream, bool redirectToOutput = false) 
      : this()
    {
      this.redirectOutput = redirectToOutput;
      this.outputStream = new StreamWriter(outStream);
      this.outputStream.AutoFlush = true;
    }

    ~LogWriter()
    {
      Dispose(false);
    }

    #endregion

    #region Methods

    public void WriteLine(string message, VerbosityLevel verbosityLevel)
    {
      lock (Syncroot)
      {
        // Throws ObjectDisposedException once the writer has been disposed.
        this.CheckDisposed();

        // Echoed only when redirect is on, the display threshold is not NoOutput, and the message
        // level is not below that threshold in the enum's numeric order.
        if (this.OutputModeLevel != VerbosityLevel.NoOutput && RedirectOutput == true && this.OutputModeLevel <= verbosityLevel)
        {
          BuilderCore.Default.WriteLineToOutput(message, true);
        } 
        
        // File output is filtered on its own threshold, so one call can reach the output, the
        // stream, both or neither.
        if (this.LogFileLevel != VerbosityLevel.NoOutput && outputStream != null && this.LogFileLevel <= verbosityLevel)
        {
          this.outputStream.WriteLine(message);
        }
        
      }
    }

    public void WriteLine(string message)
    {
      // A line written without a level is treated as Verbose.
      this.WriteLine(message, VerbosityLevel.Verbose);
    }

    public void WriteDebugMessage(string message)
    {
      this.WriteLine(message, VerbosityLevel.Debug);
    }

    public void WriteTraceMessage(string message)
    {
      this.WriteLine(message, VerbosityLevel.Trace);
    }

    public void WriteVerboseMessage(string message)
    {
      this.WriteLine(message, VerbosityLevel.Detailed);
    }

    public void Dispose()
    {
      this.Dispose(disposing: true);
      // The finalizer is skipped because the stream has already been closed.
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Called with false from the finalizer, where the stream is left alone and only the flag is
    /// set; disposed is set in both cases, so a second call does nothing.
    /// </summary>
    private void Dispose(bool disposing)
    {
      lock (Syncroot)
      {
        if (!this.disposed)
        {
          if (disposing)
          {
            System.IO.Stream stream = outputStream.BaseStream;

            // determine whether the stream points to a file or not
            if (stream is System.IO.FileStream)
            {
              string filename = ((FileStream)stream).Name;

              // submit message informing about the log file location on the current system 
              SubmitFinishLogMessage(filename);
            }

            // flush output
            outputStream.Flush();

            outputStream.Close();
          }
        }
        this.disposed = true;
      }
    }

    #endregion

    #region Private Methods

    private static void SubmitFinishLogMessage(string fileName)
    {
      if (!string.IsNullOrWhiteSpace(fileName))
      {
        // The message is submitted only for a non-blank name of a file that exists.
        if (File.Exists(fileName))
        {
          LoggingFinishedMessage message = new LoggingFinishedMessage(fileName);
          message.Submit();
        }
      }
    }

    private void CheckDisposed()
    {
      lock (Syncroot)
      {
        if (this.disposed)
        {
          throw new ObjectDisposedException(this.GetType().FullName);
        }
      }
    }

    #endregion
  }
}
