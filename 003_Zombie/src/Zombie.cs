/*
 * A Gemini config app that builds a database backup on demand and serves it as a zip file.
 * Configuration renders the settings view. GetIssues feeds an issue autocomplete, and DoBackup
 * takes the chosen options and runs three SQL scripts from the sql folder beside the assembly.
 * DoBackup then writes the rows of gemini_backup to a text file and zips it to backups/backup.zip.
 * download streams that same zip, so it only works once DoBackup has written it, and each new
 * backup overwrites the last.
 */
namespace Zombie
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Web.Mvc;
    using Solvalix.Foundation.Commons.Extensions;
    using Solvalix.Gemini.Commons.Dto;
    using Solvalix.Gemini.Commons.Entity;
    using Solvalix.Gemini.Extensibility;
    using Solvalix.Gemini.Extensibility.Apps;
    using Solvalix.Gemini.Infrastructure.Apps;
    using Ionic.Zip;

    /// <summary>
    /// Defines the <see cref="Zombie" />.
    /// </summary>
    [AppType(AppTypeEnum.Config)]
    [AppControlGuid("DBDEE2EA-8214-4420-B069-F84638659825")]
    [AppRequiresConfigScreen(true)]
    [AppKey("Zombie")]
    [AppName("Zombie!")]
    [AppAuthor("Solvalix")]
    [AppGuid("2E736C46-B722-4163-8413-B8BEE42A0CAB")]
    [AppDescription("Backup Gemini")]
    [OutputCache(Duration = 0, NoStore = true, Location = System.Web.UI.OutputCacheLocation.None)]
    public class Zombie : BaseAppController
    {
        /// <summary>
        /// The Show.
        /// </summary>
        /// <param name="issue">The issue<see cref="IssueDto"/>.</param>
        /// <returns>The <see cref="WidgetResult"/>.</returns>
        public override WidgetResult Show(IssueDto issue = null)
        {
            // The widget body is just the app description, shown as html.
            return new WidgetResult()
            {
                Markup = { Html = this.AppDescription },
                Success = true
            };
        }

        /// <summary>
        /// The Caption.
        /// </summary>
        /// <param name="issue">The issue<see cref="IssueDto"/>.</param>
        /// <returns>The <see cref="WidgetResult"/>.</returns>
        public override WidgetResult Caption(IssueDto issue = null)
        {
            return new WidgetResult()
            {
                Success = true,
                Markup = { Html = this.AppName }
            };
        }

        /// <summary>
        /// The Configuration.
        /// </summary>
        /// <returns>The <see cref="WidgetResult"/>.</returns>
        public override WidgetResult Configuration()
        {
            // The settings view template is rendered against the current user's url.
            return new WidgetResult()
            {
                Success = true,
                Markup = new WidgetMarkup("views/settings.cshtml", this.UserContext.Url)
            };
        }

        /// <summary>
        /// The GetIssues.
        /// </summary>
        /// <param name="term">The term<see cref="string"/>.</param>
        /// <returns>The <see cref="ActionResult"/>.</returns>
        [AppUrl("getissues")]
        public ActionResult GetIssues(string term)
        {
            var retval = new List<IssueAutocompleteModel>();

            var issues = this.IssueManager.GetIssues(term, true, 50);

            foreach (var issue in issues)
            {
                // The text joins the issue key and title, so key "ABC-7" with title "Login" gives
                // "ABC-7 - Login", while ItemId keeps the entity id.
                retval.Add(new IssueAutocompleteModel() { ItemText = $"{issue.IssueKey} - {issue.Entity.Title}", ItemId = issue.Entity.Id });
            }

            return this.JsonSuccess(retval);
        }

        /// <summary>
        /// The DoBackup.
        /// </summary>
        /// <param name="data">The data<see cref="BackupConfigDataModel"/>.</param>
        /// <returns>The <see cref="ActionResult"/>.</returns>
        [AppUrl("dobackup")]
        public ActionResult DoBackup(BackupConfigDataModel data)
        {
            try
            {
                // The scripts are read from, and the backups written to, folders next to the
                // executing assembly, so both folders must exist there.
                var rootFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                // The anonymize choice comes from the raw request value and becomes the text "1"
                // or "0" for the script placeholder.
                var anonymizeData = Request["Anonymize"].ToBool() ? "1" : "0";
                var includeItems = data.Issues.HasValue() ? "1" : "0";
                // With no issues chosen, includeItems is "0" and the item list placeholder gets a
                // pair of single quotes.
                var itemList = data.Issues.HasValue() ? GetItemList(data.Issues) : "''";
                var createFile = new FileInfo(rootFolder + "/sql/CreateProcedure.sql");
                var insertFile = new FileInfo(rootFolder + "/sql/InsertProcedure.sql");
                var executeFile = new FileInfo(rootFolder + "/sql/CreateResult.sql");

                // The joined script keeps the order create, insert, result, and placeholders are
                // replaced only in the result script text.
                var script = createFile.OpenText().ReadToEnd() + ' ' + insertFile.OpenText().ReadToEnd() + ' ' +
                             executeFile.OpenText().ReadToEnd().Replace("@@@anonymizeData@@@", anonymizeData)
                                 .Replace("@@@includeItems@@@", includeItems)
                                 .Replace("@@@ItemList@@@", itemList);

                // The split only matches GO on its own line between Environment.NewLine breaks, so
                // a GO with other line endings or trailing spaces stays inside a batch.
                var commands = script.Split(new[] { $"{Environment.NewLine}GO{Environment.NewLine}" }, StringSplitOptions.RemoveEmptyEntries);

                foreach (var com in commands)
                {
                    // Batches that hold nothing but CRLF breaks and whitespace are skipped rather
                    // than sent to the server.
                    if (!string.IsNullOrWhiteSpace(com.Replace("\r\n", string.Empty)))
                    {
                        SQLService.Instance.ExecuteQuery(com);
                    }
                }

                var backupTextFilePath = rootFolder + "/backups" + "/Zombie!.sql";

                // Each row's data column becomes one line of the text file, in id order.
                var backupLines2 = SQLService.Instance.RunQuery<string>("SELECT data from gemini_backup order by id asc");

                System.IO.File.WriteAllLines(backupTextFilePath, backupLines2);

                string zipFilePath;

                using (var zipfile = new ZipFile())
                {
                    zipFilePath = rootFolder + "/backups" + "/backup.zip";
                    // The text file sits at the zip root under its own name.
                    zipfile.AddFile(backupTextFilePath, ".");
                    zipfile.Save(zipFilePath);
                }

                // Only backup.zip is left once the intermediate text file is deleted.
                System.IO.File.Delete(backupTextFilePath);

                // The client gets the server path of the zip in the JSON success reply.
                return this.JsonSuccess(zipFilePath);
            }
            catch (Exception ex)
            {
                // Any failure, such as a missing script, a SQL error or a rejected issue list, is
                // logged and returned as a JSON error.
                this.LogException(ex);
                return this.JsonError(ex);
            }
        }

        /// <summary>
        /// Checks that the issue list only holds numeric issue ids and separators.
        /// </summary>
        /// <param name="issues">The issues<see cref="string"/>.</param>
        /// <returns>The <see cref="string"/>.</returns>
        private static string GetItemList(string issues)
        {
            // For example "12, 40" passes and is returned unchanged, while "12;40" throws.
            if (!issues.All(c => (c >= '0' && c <= '9') || c == ',' || char.IsWhiteSpace(c)))
            {
                throw new ArgumentException("Issues must be a list of numeric issue ids.", nameof(issues));
            }

            return issues;
        }

        /// <summary>
        /// The download.
        /// </summary>
        /// <returns>The <see cref="ActionResult"/>.</returns>
        [AppUrl("download")]
        public ActionResult download()
        {
            var rootFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // FileMode.Open throws if no backup has been made yet, and the stream is sent as a
            // download named Zombie!.zip.
            return this.File(new FileStream(rootFolder + "/backups" + "/backup.zip", FileMode.Open), "application/zip, application/octet-stream", "Zombie!.zip");
        }
    }
}
