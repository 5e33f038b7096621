/*
 * The anti-spam calls the add-in makes. Mail actions take the user context, an account id and
 * message ids, while the sender-list calls take a spam category that names the list to read or
 * change.
 */
using System;
using System.Collections.Generic;

namespace GarlaRo.Core
{
    /// <summary>
    /// The anti-spam calls: the mail actions and the sender lists.
    /// </summary>
    public interface IAntiSpamAPI
    {
        void BlockSender(UserContext context, string accountId, string messageId, bool isSpam, string emailId);
        /// <summary>
        /// Returns the raw JSON text. AntispamFormRegion reads its "data" object for the phishing,
        /// spam and senderBlocked flags.
        /// </summary>
        String GetSpamData(UserContext context, string accountId, string messageId);
        void ReportPhishing(UserContext context, string accountId, string messageId, bool isSpam);
        void UnblockSender(UserContext context, string accountId, string messageId, bool isSpam, string emailId);
        void ReportSpam(UserContext context, string accountId, List<string> messageIds);
        /// <summary>
        /// The list calls address a list by category alone, with no account id, so they act for the
        /// user in the context.
        /// </summary>
        List<String> GetSpamMarkingData(UserContext context, string spamCategory);
        void AddSpamMarkingData(UserContext context, string spamCategory, string emailId);
        void AddSpamMarkingData(UserContext context, string spamCategory, List<string> emailIds);
        void DeleteSpamMarkingData(UserContext context, String spamCategory, List<string> emailIds);
        List<string> SearchSpamMarkingData(UserContext context, string spamCategory, string searchKey);
    }
}
