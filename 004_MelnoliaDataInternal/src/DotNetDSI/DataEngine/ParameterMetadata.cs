namespace Melnolia.Data.Internal.DotNetDSI.DataEngine
{
  /// <summary>
  /// Parameter metadata for a parameter. Normally retrieved from a stored procedure.
  /// This is a abstract, non-driver specific definition of a standard ADO.NET parameter.
  /// </summary>
  /// <exclude />
  [System.Runtime.InteropServices.ComVisible(false)]
  public class ParameterMetadata 
  {
    #region Constructors

    public ParameterMetadata(int number, ParameterDirection direction, TypeMetadata typeMetadata, 
                             string name, bool isCaseSensitive, Nullability nullability)
    {
      Direction       = direction;
      IsCaseSensitive = isCaseSensitive;
      Name            = name;
      Nullability     = nullability;
      Number          = number;
      TypeMetadata    = typeMetadata;
      // Length -1 means no length was given; the constructors that take a length store it as
      // passed, without checking it.
      Length          = -1;
    }

    /// <summary>
    /// Number and TypeMetadata can only be set here; both have private setters.
    /// </summary>
    public ParameterMetadata(int number, ParameterDirection direction, TypeMetadata typeMetadata, 
                             bool isCaseSensitive)
    {
      Direction       = direction;
      IsCaseSensitive = isCaseSensitive;
      Number          = number;
      TypeMetadata    = typeMetadata;
      // Name-less constructors leave Name null and Nullability Unknown.
      Name            = null;
      Nullability     = Nullability.Unknown;
      Length          = -1;
    }

    public ParameterMetadata(int number, ParameterDirection direction, TypeMetadata typeMetadata, long length,
                             string name, bool isCaseSensitive, Nullability nullability)
    {
      Direction       = direction;
      IsCaseSensitive = isCaseSensitive;
      Length          = length;
      Name            = name;
      Nullability     = nullability;
      Number          = number;
      TypeMetadata    = typeMetadata;
    }

    public ParameterMetadata(int number, ParameterDirection direction, TypeMetadata typeMetadata, long length,
                             bool isCaseSensitive)
    {
      Direction       = direction;
      IsCaseSensitive = isCaseSensitive;
      Length          = length;
      Number          = number;
      TypeMetadata    = typeMetadata;
      Name            = null;
      Nullability     = Nullability.Unknown;
    }

    #endregion

    #region Properites

    /// <summary>
    /// The direction of the parameter
    /// </summary>
    public ParameterDirection Direction { get; set; }

    /// <summary>
    /// Indicates if the parameter name is case sensitive
    /// </summary>
    public bool IsCaseSensitive { get; set; }

    /// <summary>
    /// Indicates the length of a parameter, or -1 if no length was specified
    /// </summary>
    public long Length { get; set; }

    /// <summary>
    /// The cased, unqualified form of the name of a parameter.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Parameter nullability.  Can be one of the following values:
    /// Nullability_Unknown
    /// Nullability_Nullable
    /// Nullability_Nonullable
    /// </summary>
    public Nullability Nullability { get; set; }

    /// <summary>
    /// Parameter number. The first parameter of a stored procedure is 1; the second is 2, and so on.
    /// A zero value corresponds to the return value (if one exists) from a stored procedure.
    /// </summary>
    public int Number { get; private set; }

    /// <summary>
    /// Indicates the TypeMetadata for the current parameter
    /// </summary>
    public TypeMetadata TypeMetadata { get; private set; }

    #endregion
  }
}
