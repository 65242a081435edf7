using Melnolia.Data.Internal.DotNetDSI;

namespace Melnolia.Data.Internal.Parser
{
	/// <summary>
	/// SQL text that cannot be split into statements, or holds no statement.
	/// </summary>
	internal class ParsingException : DSIException
	{
		public ParsingException(string message)
			: base(ErrorCode.DIAG_SYNTAX_ERR_OR_ACCESS_VIOLATION, message, 0)
		{
		}
	}
}
