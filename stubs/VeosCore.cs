// Stand-in for the product's VeosCore library (not available here): only the types and members that BuilderCore uses.
using System.Collections.Generic;

namespace torneTec.Veos.Common.Libraries.VeosCore
{
    public enum PlatformType
    {
        Unknown,
        CP_UNSPECIFIED
    }

    public enum ByteOrder
    {
        BO_Unknown,
        BO_LittleEndian,
        BO_BigEndian
    }

    public interface ITargetBaseType
    {
        ByteOrder ByteOrder { get; }
    }

    public interface ITsmConfiguration
    {
        string ObjFileExtension { get; }
        string LibFileExtension { get; }
        bool CPlusPlusSourceFileBuildSupported { get; }
        IDictionary<string, ITargetBaseType> TargetBaseTypes { get; }
    }
}
