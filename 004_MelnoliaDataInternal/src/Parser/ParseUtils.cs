using System;

namespace Melnolia.Data.Internal.Parser
{
	/// <summary>
	/// Helpers that read server command tags.
	/// </summary>
	internal static class ParseUtils
	{
		/// <summary>
		/// Tags of commands that answer with rows rather than a row count.
		/// </summary>
		private static readonly string[] s_resultSetTags = { "SELECT", "SHOW", "EXPLAIN", "VALUES", "WITH", "FETCH", "TABLE", "PROFILE" };

		/// <summary>
		/// True when the command tag, such as "SELECT" or "INSERT", names a command that returns a
		/// result set. Only the tag's first word counts.
		/// </summary>
		public static bool ReturnsResultSet(string commandTag)
		{
			if (String.IsNullOrEmpty(commandTag))
			{
				return false;
			}
			string word = commandTag.Trim().Split(' ')[0];
			foreach (string tag in s_resultSetTags)
			{
				if (tag.Equals(word, StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
			}
			return false;
		}
	}
}
