namespace Melnolia.Data.Internal.DotNetDSI.DataEngine
{
  /// <summary>
  /// Defines an object for holding attributes that control string comparison and collation operations.
  /// </summary>
  /// <exclude />
  [System.Runtime.InteropServices.ComVisible(false)]
  public class DSICollatingSequence
  {
    #region Fields

    /// <summary>
    /// The collation method.
    /// </summary>
    public CollationMethod CollationMethod { get; set; }

    /// <summary>
    /// The type of collation.
    /// </summary>
    public CollationType CollationType { get; set; }

    /// <summary>
    /// If true, collation is accent sensitive.
    /// </summary>
    public bool IsAccentSensitive { get; set; }

    /// <summary>
    /// If true, collation is case sensitive.
    /// </summary>
    public bool IsCaseSensitive { get; set; }

    /// <summary>
    /// If true, collation is hiragana sensitive.
    /// </summary>
    public bool IsHiraganaSensitive { get; set; }

    /// <summary>
    /// Specifies under what locale rules the comparison is done.
    /// ISO-639 language code, with unspecified (ANY) being specified with the "" value.
    /// </summary>
    public string Language { get; set; }

    /// <summary>
    /// Specifies under what locale rules the comparison is done.
    /// ISO-3166 2-digit country code, with unspecified (ANY) being specified with the "" value.
    /// </summary>
    public string Region { get; set; }

    /// <summary>
    /// Specifies which non-standard rules should be applied.
    /// </summary>
    public string Variant { get; set; }

    #endregion

    /// <summary>
    /// Method to check is the specified collating sequence equals 
    /// the collating sequence of this instance.
    /// </summary>
    /// <param name="sequence">The collating sequence.</param>
    /// <returns>
    /// This method returns true if the specified collating sequence equals the 
    /// collating sequence of this instance.
    /// </returns>
    public bool IsEqual(DSICollatingSequence sequence)
    {
      // Language, Region and Variant are compared with ordinal string equality, so "EN" and "en"
      // count as different; a null argument gives false.
      return ((sequence != null) &&
              (this.CollationMethod == sequence.CollationMethod) &&
              (this.Language == sequence.Language) &&
              (this.Region == sequence.Region) &&
              (this.Variant == sequence.Variant) &&
              (this.CollationType == sequence.CollationType) &&
              (this.IsCaseSensitive == sequence.IsCaseSensitive) &&
              (this.IsAccentSensitive == sequence.IsAccentSensitive) && 
              (this.IsHiraganaSensitive == sequence.IsHiraganaSensitive));
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <exclude />
    public DSICollatingSequence()
    {
      // initalize to default values
      this.CollationMethod  = CollationMethod.COLL_BINARY;
      // The default is binary, case and accent sensitive, in English with no region or variant.
      this.Language         = "en";
      this.Region           = "";
      this.Variant          = "";
      this.CollationType    = CollationType.STANDARD;
      this.IsCaseSensitive  = true;
      this.IsAccentSensitive = true;
      this.IsHiraganaSensitive = false;
    }
  }
}
