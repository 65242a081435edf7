/*
 * Passed to IConnection.PromptDialog; PROMPT_OPTIONAL_AND_REQUIRED is 0 and PROMPT_REQUIRED is 1.
 */
using System.Runtime.InteropServices;

namespace Melnolia.Data.Internal.DotNetDSI
{
	[ComVisible(false)]
	public enum PromptType
	{
		PROMPT_OPTIONAL_AND_REQUIRED,
		PROMPT_REQUIRED
	}
}
