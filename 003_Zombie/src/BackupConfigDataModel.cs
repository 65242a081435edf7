/*
 * Carries the backup options that the settings form posts to the backup action.
 */
namespace Zombie
{
    public class BackupConfigDataModel
    {
        public bool Anonymize { get; set; }
        public string Issues { get; set; }
    }
}
