using torneTec.Veos.Common.Libraries.BuilderTypes.CodeGeneration;
using torneTec.Veos.Common.Libraries.VeosCore;

namespace torneTec.Veos.Common.Libraries.BuilderCore.CodeGeneration
{
    /// <summary>
    /// Stub Class without a specific target platform
    /// </summary>
    public class NeutralTargetPlatform : ITargetPlatform
    {
        /// <summary>
        /// Gets the platform specification.
        /// </summary>
        /// <value>
        /// Always the unknown platform type.
        /// </value>
        public PlatformType PlatformSpecification
        {
            // The stub names no platform, so callers cannot branch on a platform type here.
            get { return PlatformType.Unknown; }
        }

        /// <summary>
        /// Gets the desired target platform configuration.
        /// </summary>
        /// <value>
        /// Always <see langword="null"/>.
        /// </value>
        public ITsmConfiguration DesiredTargetPlatform
        {
            // Callers must handle a null configuration, because this stub never supplies one.
            get { return null; }
        }
    }
}
