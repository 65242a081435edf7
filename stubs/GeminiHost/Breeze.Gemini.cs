// Stands in for the Gemini host's API: Solvalix.Gemini.GeminiApp's settings, licence and service container as Breeze reads them.
namespace Solvalix.Gemini
{
    using Rhino.Licensing;
    using Solvalix.Gemini.Commons.Entity;
    using Solvalix.Gemini.Contracts.Breeze;
    using Solvalix.Gemini.Contracts.Business;
    using Unity;

    public static partial class GeminiApp
    {
        /// <summary>
        /// The host's settings.
        /// </summary>
        public static GeminiConfiguration Config { get; set; } = new GeminiConfiguration();

        /// <summary>
        /// What the host's licence allows. The stand-in holds no licence.
        /// </summary>
        public static LicenseSummary LicenseSummary { get; } = new LicenseSummary();

        /// <summary>
        /// The host's licence itself.
        /// </summary>
        public static GeminiLicense GeminiLicense { get; } = new GeminiLicense();

        /// <summary>
        /// The host's services: its alert templates, mail servers and mailboxes, on the running host's repositories.
        /// </summary>
        public static IUnityContainer Container { get; } = new UnityContainer()
            .RegisterInstance<IAlertTemplates>(new Infrastructure.AlertTemplateRepository())
            .RegisterInstance<IEnquiryMailboxRepository>(new Infrastructure.EnquiryMailboxRepository())
            .RegisterInstance<IEnquirySmtpServerRepository>(new Infrastructure.EnquirySmtpServerRepository());
    }

    /// <summary>
    /// What the host's licence allows.
    /// </summary>
    public partial class LicenseSummary
    {
        /// <summary>
        /// Whether the licence includes Breeze; unlicensed here.
        /// </summary>
        public bool HasBreeze()
        {
            return false;
        }
    }

    /// <summary>
    /// The host's licence.
    /// </summary>
    public partial class GeminiLicense
    {
        /// <summary>
        /// The kind of licence; none here.
        /// </summary>
        public LicenseType LicenseType
        {
            get { return LicenseType.None; }
        }
    }
}

namespace Solvalix.Gemini.Commons.Entity
{
    /// <summary>
    /// The host's settings (its web.config and system settings).
    /// </summary>
    public partial class GeminiConfiguration
    {
        public string Url { get; set; }
        public bool EmailAlertsEnabled { get; set; }
        public string EmailAlertsPollInterval { get; set; }
        public string SMTPServer { get; set; }
        public string SMTPServerPort { get; set; }
        public string SMTPAuthenticationMode { get; set; }
        public string SMTPEncodingType { get; set; }
        public string SMTPPOPBeforeSMTP { get; set; }
        public string SMTPSSLMode { get; set; }
        public string SMTPUseSSL { get; set; }
        public string SMTPAuthenticationUsername { get; set; }
        public string SMTPAuthenticationPassword { get; set; }
        public string SMTPFromEmailAddress { get; set; }
        public string SMTPFromDisplayName { get; set; }
        public string SmtpOAuthClientId { get; set; }
        public string SmtpOAuthClientSecret { get; set; }
        public string SmtpTokenStore { get; set; }
        public string SmtpOAuthProvider { get; set; }
        public string SmtpOAuthScopes { get; set; }
        public string SmtpOAuthTenantId { get; set; }
    }
}
