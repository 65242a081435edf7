/*
 * After an issue is fully created, this listener emails an acknowledgement to its originator, but
 * only when the issue was not created from email. A chain of early returns checks that email
 * alerts are enabled, Breeze is licensed, a Gemini URL is present and the originator value
 * contains "@". It then picks a BreezeGeneric alert template, preferring one tied to the issue's
 * project over one with no projects. BreezeHelper, built on the first URL, renders the body and
 * subject, and EmailHelper sends the message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Solvalix.Foundation.Commons.Extensions;
using Solvalix.Gemini.Api;
using Solvalix.Gemini.Commons.Constants;
using Solvalix.Gemini.Extensibility.Apps;
using Solvalix.Gemini.Extensibility.Events;
using Solvalix.Gemini.Commons;
using Solvalix.Gemini.Commons.Constants.Configs;
using Solvalix.Gemini.Commons.Dto;
using Solvalix.Gemini.Commons.Entity;
using Solvalix.Gemini.Infrastructure;
using Solvalix.Gemini.Infrastructure.Helpers;
using Solvalix.Gemini.Mailer;
using Solvalix.Gemini.Mailer.Helpers;
using Solvalix.Gemini.Mailer.Templates;
using Solvalix.Gemini.Mailer.Templates.Models.Notification;
using Solvalix.Gemini.Commons.Meta;
using Solvalix.Gemini.Extensibility;
using Solvalix.Gemini.Commons.Helpers;
using Solvalix.Gemini.Mailer.Templates.Models;
using Solvalix.Gemini.Services;
using Solvalix.Gemini.Accounts.Models;
using Solvalix.Gemini.Web.Models.System;
using Solvalix.Gemini.Web.Models.Account;
using Solvalix.Gemini.Utilities;
using Solvalix.Gemini.Contracts.Services;
using Solvalix.Gemini.Contracts.Business;
using Solvalix.Gemini.Web.Api.Admins.Models.Configuration;
using Unity;

namespace Solvalix.Gemini.Breeze
{
    /// <summary>
    /// The attributes mark the class as a listener app and give its GUID, display name and
    /// description.
    /// </summary>
    [AppType(AppTypeEnum.Listener),
        AppGuid("5EBDDCA6-C472-40BE-9D56-F11CFA7BE61B"), 
        AppName("Breeze Manual Ticket Notifier"),
        AppDescription("Sends acknowledgement emails for manually created tickets")]

    public class BreezeWebCreateListener : AbstractIssueListener
    {
        public override void AfterCreateFull(IssueDtoEventArgs args)
        {
            if (!GeminiApp.Config.EmailAlertsEnabled) {
                return;
            }
            if (!GeminiApp.LicenseSummary.HasBreeze()) {
                return;
            }
            // Issues that arrived by email are skipped, so only issues with other origins get this
            // acknowledgement.
            if (args.Issue.Entity.OriginatorType == IssueOriginatorType.EmailCreated) {
                return;
            }
            // The first URL's key becomes BreezeHelper's base later, so an empty list would make
            // index 0 fail.
            if (args.GeminiUrls.Count == 0) {
                return;
            }
            // The only address check is for an "@": "a@b" passes, while an empty value or "guest"
            // ends here.
            if (args.Issue.Entity.OriginatorData.IsEmpty() || !args.Issue.Entity.OriginatorData.Contains("@", StringComparison.InvariantCultureIgnoreCase)) 
            {
                return;
            }
            else
            {
                //List out all alert templates
                var alertTemplates = GeminiApp.Container.Resolve<IAlertTemplates>().GetAll();
                //First see if there's a match for this project 
                var alertTemplate = alertTemplates.Find(t =>
                    t.AlertType == AlertTemplateType.BreezeGeneric && t.GetAssociatedProjects().Contains(args.Issue.Entity.ProjectId));
                
                //Then see if there's a default relevant to all projects
                if(alertTemplate == null)
                {
                    // A template with no associated projects is the fallback default. Find returns
                    // the first match in GetAll order, so if several defaults exist, the earliest
                    // one wins.
                    alertTemplate = alertTemplates.Find(t =>
                        t.AlertType == AlertTemplateType.BreezeGeneric && t.GetAssociatedProjects().Count == 0);
                }
                if (alertTemplate == null)
                {
                    return;
                }

                if (alertTemplate != null)
                {
                    var currentUrl = args.GeminiUrls[0].Key;
                    var config = GeminiApp.Config;

                    var breezeHelper = new BreezeHelper(currentUrl);
                    var alertTypeModel = breezeHelper.GetAlertTypeBreezeTemplateModel(args.Issue);
                                
                    // Passing false renders the body, and true renders the template's own subject.
                    // Without a subject, the fallback format gives, for example, "[PRJ-12] -
                    // Printer offline".
                    var body = breezeHelper.GenerateHtml(alertTemplate, alertTypeModel, false);
                
                    //If a custom default subject was defined, we use it. Otherwise format our own custom subject line
                    var subject = alertTemplate.Options.Subject.HasValue() ? breezeHelper.GenerateHtml(alertTemplate, alertTypeModel, true) : string.Format("[{0}] - {1}", alertTypeModel.TheItem.IssueKey, alertTypeModel.TheItem.Title);

                    string errorMessage;
                    // The recipient's address and name come from the model built from the issue,
                    // not from OriginatorData directly.
                    EmailHelper.Send(config, subject, body, alertTypeModel.OriginatorEmail, alertTypeModel.OriginatorName, true, out errorMessage, null);  
                }
            }
        }
    }

}
