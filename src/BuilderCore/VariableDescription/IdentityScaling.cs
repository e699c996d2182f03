/*
 * Provides a single shared scaling that leaves values unchanged. It has a fixed name that cannot
 * be set and returns a fixed ASAM MCD-2 MC COMPU_METHOD block. The block uses RAT_FUNC, whose
 * formula is (a·x² + b·x + c)/(d·x² + e·x + f); with coefficients 0 1 0 0 0 1 that gives (0 + 1·x
 * + 0)/(0 + 0 + 1) = x, so for example 5 stays 5. The name in the block matches
 * IdentityScalingName.
 */
using System;

using torneTec.Veos.Common.Libraries.BuilderTypes.Expression.Derivation;
using torneTec.Veos.Common.Libraries.BuilderTypes.VariableDescription;

namespace torneTec.Veos.Common.Libraries.BuilderCore.VariableDescription
{
  /// <summary>
  /// The identity scaling leaves the physical value unchanged when converting it to the external display value.
  /// </summary>
  public sealed class IdentityScaling : IScaling
  {
    #region Constants

    private const string IdentityScalingName = "__Identity";

    private const string IdentityScalingAsapMcdString =
@"
    /begin COMPU_METHOD
      /* Name of CompuMethod    */      __Identity
      /* Long identifier        */      """"
      /* Conversion Type        */      RAT_FUNC
      /* Format                 */      ""%%g""
      /* Units                  */      """"
      /* Coefficients           */      COEFFS 0 1 0 0 0 1
    /end COMPU_METHOD"; 

    #endregion

    #region Fields

    private static IScaling instance = null;
    private static readonly object SyncRoot = new object();

    #endregion

    #region Properties

    /// <summary>
    /// Created lazily under the lock, so concurrent first calls still end up with one shared
    /// instance.
    /// </summary>
    public static IScaling Instance
    {
      get
      {
        lock (SyncRoot)
        {
          if (instance == null)
            instance = new IdentityScaling();

          return instance;
        }
      }
    }

    #endregion

    #region IScaling Member

    public string Name
    {
      get
      {
        return IdentityScalingName;
      }
      set
      {
        // Setting the name always throws, so the fixed name cannot drift from the one written in
        // the COMPU_METHOD text.
        throw new InvalidOperationException("The name of the Identity scaling must not be set.");
      }
    } 

    #endregion

    #region Constructor

    /// <summary>
    /// Private, so Instance is the only way to obtain the scaling.
    /// </summary>
    private IdentityScaling()
    {
      // no op
    } 

    #endregion

    #region Public Methods

    public string ToAsapMcd2McRawString()
    {
      // Returns the same constant text on every call, with nothing built from instance state.
      return IdentityScalingAsapMcdString;
    } 

    #endregion

  }
}
