/*
 * Mutable logging options: whether to write a log file, its path, and separate detail thresholds
 * for display and file. The copy constructor takes a snapshot, so later edits to the copy do not
 * change the source object.
 */
using System;

using torneTec.Veos.Common.Libraries.BuilderTypes.Output;
using torneTec.Veos.Common.Libraries.BuilderTypes.Preferences;

namespace torneTec.Veos.Common.Libraries.BuilderCore.Preferences
{
  internal class LoggingSettings : ILoggingSettings
  {
    #region Properties

    public bool CreateLogFile
    {
      get;
      set;
    }

    public string LogFilePath
    {
      get;
      set;
    }

    public VerbosityLevel DisplayDetailLevel
    {
      get;
      set;
    }

    public VerbosityLevel LogFileDetailLevel
    {
      get;
      set;
    } 

    #endregion

    #region Constructor

    internal LoggingSettings()
    {
      CreateLogFile = false;
      // These defaults (Detailed display, Trace file, empty path) differ from those
      // GenerationBuildPreferences sets through its initializers.
      DisplayDetailLevel = VerbosityLevel.Detailed;
      LogFileDetailLevel = VerbosityLevel.Trace;
      LogFilePath = String.Empty;
    }

    /// <summary>
    /// Runs the default constructor first, then overwrites all four properties; a null source
    /// throws ArgumentNullException.
    /// </summary>
    internal LoggingSettings(ILoggingSettings settingsToClone)
      : this()
    {
      if (settingsToClone == null)
      {
        throw new ArgumentNullException("settingsToClone");
      }

      this.CreateLogFile = settingsToClone.CreateLogFile;
      this.DisplayDetailLevel = settingsToClone.DisplayDetailLevel;
      this.LogFileDetailLevel = settingsToClone.LogFileDetailLevel;
      this.LogFilePath = settingsToClone.LogFilePath;
    }

    #endregion

  }
}
