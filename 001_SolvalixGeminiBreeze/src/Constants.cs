/*
 * Fixed identifier strings for the Breeze app and its content control.
 */
using Solvalix.Gemini.Commons;
using Solvalix.Gemini.Commons.Dto;

namespace Solvalix.Gemini.Breeze
{
	public class Constants
	{
		public const string AppId = "4192EAA7-9D09-4E36-97C3-64FCE039EDB4";
		public const string ContentControlId = "BCADBC94-44C0-4116-8008-5A57F26E6573";
        
	}
}
