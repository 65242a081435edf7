/*
 * Holds one issue entry for autocomplete: the issue id and its display text.
 */
namespace Zombie
{
    public class IssueAutocompleteModel
    {
        public int ItemId { get; set; }
        public string ItemText { get; set; }
    }
}
