namespace GeminiHostExample
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.IO;
    using System.Linq;
    using Solvalix.Gemini.Breeze;
    using Solvalix.Gemini.Commons.Entity;
    using Solvalix.Gemini.Infrastructure.Helpers;
    using Solvalix.Gemini.Infrastructure.TimerJobs;
    using Solvalix.Gemini.Mailer;
    using Solvalix.Gemini.Testing;

    /// <summary>
    /// mono GeminiHostExample.exe APP [GET|POST] URL [name=value ...] [@file=path ...]
    /// e.g. zombie getissues term=login | zombie dobackup Issues=1,2 Anonymize=true | zombie download | zombie configuration
    /// | breeze show issue=1 | breeze addreply/1 breeze-to=carol@client.test breeze-comments-wysiwyg-content=Hello @file=notes.txt
    /// | breeze checkupdates/2 sinceWhenUtc=0 | breeze GET close-ticket/apply issue=1 | breezemerge merge/2 merge=OPS-4 link=true linkName=Duplicate
    /// | breeze GET api/breezereply/getoptions/1 | breeze POST api/breezereply/reply/1 body={"To":"carol@client.test","Reply":"Hi","From":[{"Id":1,"Email":"support@shop.test"}],"FromSelected":1}
    /// | breeze timer | breeze interval [minutes=15] | breeze listener issue=2
    /// | testing configuration | testing show issue=6 | testing apps/solvalix/testing/runner/run planId=5 newname=Nightly
    /// | activedirectory timer | activedirectory test | activedirectory interval [minutes=15] | activedirectory groups
    /// | activedirectory members group=Developers | activedirectory user username=jsmith [password=...] | activedirectory property "dn=cn=John Smith,cn=Users,dc=example,dc=test" name=mail
    /// | activedirectory listener issue=1 [update=1]   (the directory: scripts/ldap-start)
    /// | testhistory show issue=5 | testhistory runhistory/report/5 | testing GET api/testing/plan/get/5 | testplanitems copy issue=6
    /// The host database is the GEMINI_DB connection string (default: PostgreSQL on 127.0.0.1:5432, database gemini).
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// The apps the host knows, by the name given first on the command line.
        /// </summary>
        public static readonly Dictionary<string, Type> Apps = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
        {
            { "zombie", typeof(Zombie.Zombie) },
            { "breeze", typeof(BreezeController) },
            { "breezemerge", typeof(BreezeMergeController) },
            { "testing", typeof(TestingController) },
            { "testcases", typeof(TestCasesController) },
            { "testplans", typeof(TestPlansController) },
            { "testplanitems", typeof(TestPlanItemsController) },
            { "testplayer", typeof(TestGeminiPlayerController) },
            { "testhistory", typeof(TestGeminiRunHistoryController) },
            { "testitems", typeof(TestingLinkToItemWidget) },
            { "testitemcases", typeof(TestingItemInCaseController) },
            { "activedirectory", typeof(Solvalix.Gemini.ActiveDirectory.ActiveDirectory) }
        };

        /// <summary>
        /// The methods a command may name before its url.
        /// </summary>
        public static readonly string[] Methods = { "GET", "POST", "DELETE" };

        public static int Main(string[] args)
        {
            // Several commands in one run, each after a lone "--", share the host and its data.
            var commands = new List<string[]>();
            for (var start = 0; start <= args.Length; start++)
            {
                var end = Array.IndexOf(args, "--", start);
                end = end < 0 ? args.Length : end;
                commands.Add(args.Skip(start).Take(end - start).ToArray());
                start = end;
            }

            if (commands.Any(c => c.Length < (c.Length > 1 && Methods.Contains(c[1]) ? 3 : 2) || !Apps.ContainsKey(c[0])))
            {
                Console.Error.WriteLine($"usage: GeminiHostExample.exe ({string.Join("|", Apps.Keys)}) [GET|POST|DELETE] URL [name=value ...] [@file=path ...] [-- more ...]");
                return 2;
            }

            var host = new AppHost("http://localhost/gemini");
            HostData.Load(host.Context);
            var loaded = new HashSet<System.Reflection.Assembly>();
            foreach (var command in commands)
            {
                var app = Apps[command[0]];
                if (loaded.Add(app.Assembly))
                {
                    if (app.Assembly == typeof(BreezeController).Assembly)
                    {
                        HostData.LoadBreeze(host);
                    }
                    else if (app.Assembly == typeof(TestingController).Assembly)
                    {
                        TestingData.Load(host);
                    }
                    else if (app.Assembly == typeof(Solvalix.Gemini.ActiveDirectory.ActiveDirectory).Assembly)
                    {
                        ActiveDirectoryData.Load(host);
                    }
                }

                if (Run(host, app, command) != 0)
                {
                    return 2;
                }
            }

            return 0;
        }

        /// <summary>
        /// Runs one command and prints what the app answers and the mail it sent.
        /// </summary>
        private static int Run(AppHost host, Type app, string[] args)
        {
            var method = Methods.Contains(args[1]) ? args[1] : null;
            var first = method == null ? 2 : 3;
            var url = args[first - 1];
            var values = new List<Pair<string, string>>();
            var files = new List<HostPostedFile>();
            for (var i = first; i < args.Length; i++)
            {
                var pair = args[i].Split(new[] { '=' }, 2);
                if (pair[0].StartsWith("@"))
                {
                    files.Add(new HostPostedFile(Path.GetFileName(pair[1]), "application/octet-stream", File.ReadAllBytes(pair[1])));
                }
                else
                {
                    values.Add(new Pair<string, string>(pair[0], pair.Length > 1 ? pair[1] : string.Empty));
                }
            }

            try
            {
                var result = Call(host, app, method, url, values, files);
                Console.WriteLine(AppHost.Describe(result));
                if ((app.Assembly == typeof(BreezeController).Assembly || app.Assembly == typeof(TestingController).Assembly) && AppHost.RenderView(app, result) != null)
                {
                    Console.WriteLine(AppHost.RenderView(app, result));
                }

                foreach (var mail in MailOutbox.Sent)
                {
                    Console.WriteLine($"mail from {mail.From} to {mail.To} cc {mail.CC} bcc {mail.Bcc}: {mail.Subject} ({mail.Attachments.Count} attachments)\n{mail.Body}");
                }

                MailOutbox.Sent.Clear();
                return 0;
            }
            catch (ArgumentException ex)
            {
                Console.Error.WriteLine(ex.Message);
                return 2;
            }
        }

        /// <summary>
        /// The host's call for the url: its Web API (api/...), the timer job (timer, interval), the issue
        /// listener (listener), copy, delete, the item import (import), or the app's own urls. The form
        /// holds the values; the import takes them in their order.
        /// </summary>
        private static object Call(AppHost host, Type app, string method, string url, List<Pair<string, string>> values, List<HostPostedFile> files)
        {
            var form = new NameValueCollection();
            values.ForEach(v => form.Add(v.Key, v.Value));

            if (app == typeof(Solvalix.Gemini.ActiveDirectory.ActiveDirectory))
            {
                return host.CallActiveDirectory(url, form);
            }

            if (url.StartsWith("api/", StringComparison.OrdinalIgnoreCase))
            {
                return host.CallApi(app.Assembly, method ?? "GET", url, form["body"]);
            }

            switch (url)
            {
                case "timer":
                    return $"run: {host.RunTimerJob(app.Assembly)}";
                case "interval":
                    var job = new BreezeTimerApp();
                    if (form["minutes"] != null)
                    {
                        job.SetInterval(host.Context.GlobalConfigurationWidgetStore, new TimerJobSchedule(int.Parse(form["minutes"])));
                    }

                    return job.GetInterval(host.Context.GlobalConfigurationWidgetStore);
                case "copy":
                    host.Create(app, form);
                    return host.CopyIssue(int.Parse(form["issue"]));
                case "delete":
                    host.Create(app, form);
                    host.DeleteIssue(int.Parse(form["issue"]));
                    return $"deleted {form["issue"]}";
                case "import":
                    return $"imported: {host.ImportFields(app, int.Parse(form["issue"]), values)}";
                case "listener":
                    host.IssueCreated(app.Assembly, int.Parse(form["issue"]));
                    return $"sent {MailOutbox.Sent.Count} mail(s)";
                case "close-ticket/apply":
                    if (form["data"] == null && form["issue"] != null)
                    {
                        // The close link the host puts into a ticket's e-mails.
                        form["data"] = SecretsHelper.Encrypt($"{DateTime.UtcNow.Ticks}+{form["issue"]}", SecretsHelper.EncryptionKey + "breeze_$");
                        form.Remove("issue");
                    }

                    break;
            }

            return host.Call(app, url, form, method ?? "POST", files);
        }
    }
}
