namespace GeminiHostExample
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;

    /// <summary>
    /// mono GeminiHostExample.exe APP URL [name=value ...]
    /// e.g. zombie getissues term=login | zombie dobackup Issues=1,2 Anonymize=true | zombie download | zombie configuration
    /// The host database is the GEMINI_DB connection string (default: PostgreSQL on 127.0.0.1:5432, database gemini).
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// The apps the host knows, by the name given first on the command line.
        /// </summary>
        public static readonly Dictionary<string, Type> Apps = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
        {
            { "zombie", typeof(Zombie.Zombie) }
        };

        public static int Main(string[] args)
        {
            if (args.Length < 2 || !Apps.ContainsKey(args[0]))
            {
                Console.Error.WriteLine($"usage: GeminiHostExample.exe ({string.Join("|", Apps.Keys)}) URL [name=value ...]");
                return 2;
            }

            var form = new NameValueCollection();
            for (var i = 2; i < args.Length; i++)
            {
                var pair = args[i].Split(new[] { '=' }, 2);
                form.Add(pair[0], pair.Length > 1 ? pair[1] : string.Empty);
            }

            var host = new AppHost("http://localhost/gemini");
            HostData.Load(host.Context);

            try
            {
                Console.WriteLine(AppHost.Describe(host.Call(Apps[args[0]], args[1], form)));
                return 0;
            }
            catch (ArgumentException ex)
            {
                Console.Error.WriteLine(ex.Message);
                return 2;
            }
        }
    }
}
