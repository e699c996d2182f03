/*
 * Holds default generation and build preferences: a neutral target platform and two logging
 * settings. Both logging settings start with no log file, no display output and Verbose file
 * detail, and the setting objects themselves can only be replaced inside this class.
 */
using torneTec.Veos.Common.Libraries.BuilderCore.CodeGeneration;
using torneTec.Veos.Common.Libraries.BuilderTypes.CodeGeneration;
using torneTec.Veos.Common.Libraries.BuilderTypes.Output;
using torneTec.Veos.Common.Libraries.BuilderTypes.Preferences;

namespace torneTec.Veos.Common.Libraries.BuilderCore.Preferences
{
  internal class GenerationBuildPreferences : IGenerationBuildPreferences
  {
    #region Public Properties

    public ITargetPlatform DefaultPlatformTarget
    {
      get;
      set;
    }


    public ILoggingSettings CodeGenerationLogging
    {
      get;
      private set; 
    }
     

    public ILoggingSettings BuildProcessLogging
    {
      get;
      private set; 
    } 

    #endregion

    #region Constructor

    public GenerationBuildPreferences()
    {
      // With CreateLogFile false, LogManager backs a writer built from these settings with a
      // MemoryStream, and NoOutput keeps it from echoing anything.
      BuildProcessLogging = new LoggingSettings() { CreateLogFile = false, DisplayDetailLevel = VerbosityLevel.NoOutput, LogFileDetailLevel = VerbosityLevel.Verbose };
      CodeGenerationLogging = new LoggingSettings() { CreateLogFile = false, DisplayDetailLevel = VerbosityLevel.NoOutput, LogFileDetailLevel = VerbosityLevel.Verbose };
      DefaultPlatformTarget = new NeutralTargetPlatform();
    } 

    #endregion

  }
}
