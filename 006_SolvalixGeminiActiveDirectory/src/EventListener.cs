/*
 * Plugin listener that, before an issue is created or updated, writes a user id into each issue
 * custom field named in the stored attribute mappings. The mappings are held statically: the first
 * instance loads them and subscribes to the ADWidgetDataUpdated event, so later changes reload
 * them for every instance.
 */
using Solvalix.Foundation.Commons.Extensions;
using Solvalix.Gemini.Commons.Entity;
using Solvalix.Gemini.Contracts.Business;
using Solvalix.Gemini.Extensibility.Apps;
using Solvalix.Gemini.Extensibility.Events;
using Solvalix.Gemini.Infrastructure.Managers;
using Solvalix.Gemini.Models.Admin;
using System.Collections.Generic;

namespace Solvalix.Gemini.ActiveDirectory
{
    /// <summary>
    /// The class is named EventListener although it lives in SolvalixPlugin.cs.
    /// </summary>
    [AppGuid("3F3CFA8C-576A-494D-9828-94BB1C3E4DF1")]
    [AppType(AppTypeEnum.Plugin)]
    [AppName("Active Directory")]
    [AppDescription("Manage Active Directory attribute mappings to Gemini custom fields")]
    public class EventListener : AbstractIssueListener
    {
        /// <summary>
        /// Null when no mappings are stored, which turns both hooks into no-ops.
        /// </summary>
        static List<MappingData> _mappings = null;
        static bool _subscribed = false;

        public EventListener()
        {
            if (!_subscribed)
            {
                Refresh(GeminiApp.GeminiContext(), null);
                GeminiEventDispatcher.Instance.Subscribe("ADWidgetDataUpdated", Refresh);
                _subscribed = true;
            }
        }

        void Refresh(IGeminiContext context, object obj)
        {
            var mappingData = context.GlobalConfigurationWidgetStore.Get<ADWidgetData>("A7B35450-6490-42FA-BC61-4DE9EEA65162");

            if (mappingData != null && mappingData.Value != null && mappingData.Value.Mappings != null && mappingData.Value.Mappings.Count > 0)
            {
                _mappings = mappingData.Value.Mappings;
            }
            else
            {
                _mappings = null;
            }
        }

        public override Commons.Dto.IssueDto BeforeCreateFull(IssueDtoEventArgs args)
        {
            if (_mappings == null)
            {
                return args.Issue;
            }

            foreach (var mapping in _mappings)
            {
                var customField = args.Issue.CustomFields[mapping.CustomField];

                if (customField != null)
                {
                    // The reporter's id is used, or the acting user's id when ReportedBy is 0:
                    // ReportedBy 0 with user 42 gives "42". Every mapped field receives the same
                    // id.
                    customField.Entity.Data = (args.Issue.Entity.ReportedBy == 0 ? args.User.Id : args.Issue.Entity.ReportedBy).ToString();
                }
            }

            return args.Issue;
        }

        public override Commons.Dto.IssueDto BeforeUpdateFull(IssueDtoEventArgs args)
        {
            // Updates get the same treatment as creation.
            return BeforeCreateFull(args);
        }
    }
}
