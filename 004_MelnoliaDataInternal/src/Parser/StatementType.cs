namespace Melnolia.Data.Internal.Parser
{
    /// <summary>
    /// NotSet means the statement has not been classified yet.
    /// </summary>
    internal enum StatementType
	{
		// Initial statement type.
		NotSet,

		// Any other.
		Other,

		// Select statement.
		Select,

		// Show statement.
		Show,

		Explain,
		Insert,
		Empty,
        Copy,
        Delete,
        Update,
        Alter,
        Create,
        Drop
	}
}
