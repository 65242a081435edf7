/*
 * Runs on a timer to turn mail in Breeze mailboxes into enquiries. Run stops with false when the
 * license lacks Breeze. Otherwise it walks each enabled queue and each of its mailboxes: it
 * gathers the UIds already stored, has an EnquiryMailboxProcessor pull new mail, and hands each
 * resulting enquiry to EnquiryManager. It then records successful and aborted messages and closes
 * the connection. A failure in one mailbox is logged and the walk moves on. SetInterval and
 * GetInterval keep the schedule inside BreezeReplyOptions stored under the app GUID, falling back
 * to the email alert poll interval or 5 minutes.
 */
using Solvalix.Foundation.Commons.Extensions;
using Solvalix.Gemini.Business.Breeze;
using Solvalix.Gemini.Commons.Breeze;
using Solvalix.Gemini.Commons.System;
using Solvalix.Gemini.Commons.Entity;
using Solvalix.Gemini.Contracts;
using Solvalix.Gemini.Contracts.Business;
using Solvalix.Gemini.Extensibility.Apps;
using Solvalix.Gemini.Infrastructure;
using Solvalix.Gemini.Infrastructure.Managers;
using Solvalix.Gemini.Infrastructure.Managers.Breeze;
using Solvalix.Gemini.Infrastructure.TimerJobs;
using System;
using System.Collections.Generic;
using System.Linq;
using Solvalix.Gemini.Infrastructure.Breeze;
using System.Web.SessionState;
using Solvalix.Foundation.Data;
using Unity;

namespace Solvalix.Gemini.Breeze
{
    /// <summary>
    /// Registered as a timer job; its AppGuid equals the Breeze widget's and also keys the options
    /// read and written by the interval methods.
    /// </summary>
    [AppType(AppTypeEnum.TimerJob)]
    [AppName("Breeze Mailbox Processor"), AppDescription("Convert incoming emails to Gemini tickets"), AppGuid("4192EAA7-9D09-4E36-97C3-64FCE039EDB4")]
    public class BreezeTimerApp : TimerJob
    {
        #region Public Methods and Operators

        /// <summary>
        /// Returns true once all queues are walked, even when some mailboxes failed; it returns
        /// false only when the license check fails. The issueManager passed in is shared by the
        /// three managers created below.
        /// </summary>
        public override bool Run(IssueManager issueManager)
        {
            LogDebugMessage("Breeze Processing");

            LicenseSummary license = GeminiApp.LicenseSummary;
            if (!license.HasBreeze())
            {
                LogDebugMessage("No Breeze License, aborting!");
                return false;
            }

            var queueManager = new EnquiryQueueManager(issueManager);
            var enquiryManager = new EnquiryManager(issueManager);
            var mailboxManager = new EnquiryMailboxManager(issueManager);
            var queues = queueManager.GetAll();
           
            foreach (EnquiryQueue queue in queues)
            {
                if (!queue.Enabled)
                {
                    LogDebugMessage(string.Format("Skipping disabled queue: {0}", queue.Name));
                    continue;
                }

                foreach (EnquiryMailbox mailbox in queue.EnquiryMailboxes)
                {
                    // Configure a new MailboxProcessor which handle the IMAP/POP connection for the mailbox
                    var mailboxPorcessor = new EnquiryMailboxProcessor(GeminiApp.Config.Url, GeminiApp.Container.Resolve<Contracts.Breeze.IEnquiryMailboxRepository>());
                    // Everything for one mailbox runs in this try, so an exception ends only that
                    // mailbox's pass.
                    try
                    {                                               
                        #region Read All Previously Processed Mailbox Messages

                        // Pages through stored messages 1000 at a time at offset take * currPage
                        // until a page is null or empty. For 2500 stored messages the offsets are
                        // 0, 1000 and 2000, and the query at 3000 ends the loop. The UId set is
                        // handed to the processor.
                        int currPage = 0;
                        int take = 1000;

                        // Fetch all previously processed emails
                        HashSet<string> previouslyProcessedEmails = new HashSet<string>();
                        List<MailboxMessage> rows = mailboxManager.GetMessages(mailbox.Id, take, take * currPage);
                        while(rows != null && rows.Any())
                        {
                            previouslyProcessedEmails.AddRange(rows.Select(m => m.UId));
                            currPage += 1;
                            rows = mailboxManager.GetMessages(mailbox.Id, take, take * currPage);
                        }

                        #endregion

                        #region Process Mailbox

                        // Process the mailbox and generate an enquiry (a queue item) for each mailbox email
                        string errors = "";
                        // Key holds the new enquiries and Value the pulled mailbox messages;
                        // problems come back through errors rather than as exceptions.
                        Pair<List<Enquiry>, List<MailboxMessage>> pullResults = mailboxPorcessor.Process(mailbox, previouslyProcessedEmails, ref errors);
                        LogDebugMessage(string.Format("Downloaded {0} messages from {1}", pullResults.Key.Count, mailbox.Name));

                        if (errors.HasValue())
                        {
                            // Running the BG task should not fail if an error occurs during a particular mailbox messages processing
                            LogException(new Exception(mailbox.Name + " - " + errors));
                        }

                        // Check which messages sucessfully processed and those which should be aborted to prevent endless retries
                        List<string> processedMessages = new List<string>();
                        List<string> markAsProcessed = new List<string>();
                        foreach (var enquiry in pullResults.Key)
                        {
                            enquiry.EnquiryQueue = queue;
                            enquiry.EnquiryMailbox = mailbox;

                            // Override mailbox's given project if given
                            if(!enquiry.ProjectId.HasValue)
                            {
                                // Only an enquiry without a project takes the queue's project; a
                                // project already set is kept.
                                enquiry.ProjectId = queue.ProjectId;
                            }

                            // Process each enquiry. This is an attempt to convert the enquiry. As a result,
                            // the whole mailbox will be marked as processed if at least one message processes sucessfully
                            ProcessBag bag = enquiryManager.Process(enquiry);

                            // Both lists collect the enquiry RawId, which is matched against
                            // pulled messages further down.
                            if(!bag.Abort)
                            {
                                processedMessages.Add(bag.Enquiry.RawId);
                            }
                            else
                            {
                                markAsProcessed.Add(bag.Enquiry.RawId);
                            }

                            // Is an error occured during the enquiry processing, then log this error
                            // and prevent the whole task to abort, so we can proceed processing other mailbox messages
                            if(bag.Message != null && bag.Message.Any())
                            {
                                foreach(string m in bag.Message)
                                {
                                    LogException(new Exception(mailbox.Name + " - " + m));
                                }
                            }
                        }

                        #endregion

                        #region Update Mailbox's Messages

                        // Nothing is written when no enquiry came back.
                        if(processedMessages.Count > 0 || markAsProcessed.Count > 0)
                        {
                            // Only successful RawIds go to UpdateMailboxEmails; aborted ones are
                            // added to the list afterwards.
                            if(processedMessages.Count > 0)
                            {
                                // Notice about all the sucessfull enquiries (all the processed messages)
                                mailboxPorcessor.UpdateMailboxEmails(mailbox, processedMessages);
                            }

                            processedMessages.AddRange(markAsProcessed);   // if marked to be aborted, hide again
                            List<MailboxMessage> markedToDelete = new List<MailboxMessage>();
                            if(mailbox.Mode == MailboxMode.POP)
                            {
                                // For POP, RawIds are compared directly with the UIds of the
                                // pulled messages.
                                markedToDelete = pullResults.Value.FindAll(s => processedMessages.Contains(s.UId));
                            }
                            else
                            {
                                // Fetch all references of ONLY the processed messages.
                                // Some messages (e.g. duplicates) processed sucessfully, but the 
                                // reference is not updated as "hidden"
                                List<Pair<string, string>> imapPopProcessedMessages = mailboxPorcessor.GetMessageReferences()?.FindAll(s => processedMessages.Contains(s.Key));
                                if(imapPopProcessedMessages != null && imapPopProcessedMessages.Count() > 0)
                                {
                                    // Each reference's Key is matched against the processed RawIds
                                    // and its Value against pulled message UIds; a null reference
                                    // list leaves nothing marked.
                                    markedToDelete = pullResults.Value.FindAll(s => imapPopProcessedMessages.Select(a => a.Value).Contains(s.UId));
                                }
                            }
                            
                            if(markedToDelete.Count > 0)
                            {
                                // Prevent the already processed messages from being pulled again when
                                // the task is running again.
                                mailboxManager.UpdateMessages(markedToDelete);
                            }
                        }

                        #endregion

                        // Also attempted in the catch below, where a failure to close is swallowed
                        // so it cannot escape Run.
                        mailboxPorcessor.CloseConnection(mailbox);
                    }
                    catch (Exception exception)
                    {
                        new SessionManager().CloseSession();
                        LogException(new Exception(mailbox.Name + " - " + exception.Message));
                        try
                        {
                            mailboxPorcessor.CloseConnection(mailbox);
                        }
                        catch { }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Run creates its managers and processors per call, so there is nothing to release here.
        /// </summary>
        public override void Shutdown()
        {
        }


        /// <summary>
        /// Reads any stored BreezeReplyOptions so their other settings survive, replaces only
        /// Interval, and saves under AppGuid; with nothing stored, fresh options are saved.
        /// </summary>
        public override void SetInterval(IGlobalConfigurationWidgetStore dataStore, TimerJobSchedule schedule)
        {
            var data = dataStore.Get<BreezeReplyOptions>(AppGuid);
            var reply = new BreezeReplyOptions();

            if (data != null && data.Value != null)
            {
                reply = data.Value;
            }

            reply.Interval = schedule;

            dataStore.Save(AppGuid, reply);
        }

        /// <summary>
        /// Falls back to the configured email alert poll interval in minutes when nothing is
        /// stored, the stored schedule does not parse, or it has no cron and zero hours and
        /// minutes. A configured value converting to 0 becomes 5. Example: nothing stored and a
        /// poll interval of 10 give a 10 minute schedule.
        /// </summary>
        public override TimerJobSchedule GetInterval(IGlobalConfigurationWidgetStore dataStore)
        {
            var data = dataStore.Get<BreezeReplyOptions>(AppGuid);

            if (data == null || data.Value == null || data.Value.Interval == null)
            {
                int pollIntervalMinutes  = GeminiApp.Config.EmailAlertsPollInterval.ToInt();
                
                return new TimerJobSchedule(pollIntervalMinutes == 0 ? 5 : pollIntervalMinutes);
            }

           // The stored interval is turned to text and parsed as JSON into a schedule.
           var schedule = (data.Value.Interval ?? string.Empty).ToString().FromJson<TimerJobSchedule>();

           if (schedule == null || (schedule.Cron.IsEmpty() && schedule.IntervalInHours.GetValueOrDefault() == 0 && schedule.IntervalInMinutes.GetValueOrDefault() == 0))
           {
               int pollIntervalMinutes  = GeminiApp.Config.EmailAlertsPollInterval.ToInt();
               return new TimerJobSchedule(pollIntervalMinutes == 0 ? 5 : pollIntervalMinutes);
           }

            return schedule;
        }

        #endregion
    }
}
