/*
 * Exercises the add-in's anti-spam API once it is started and signed in. The first test adds,
 * reads, searches and deletes entries in named sender lists. The second reports mail as spam or
 * phishing, blocks and unblocks a sender, and reads each message's spam flags back as JSON. Both
 * tests take the API from the running add-in and the context from UserContext.Instance, so
 * StartAddIn and SignIn must come first.
 */
using System;
using System.Collections.Generic;
using EvdezaServer;
using GarlaRo.Common;
using GarlaRo.Core;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AntiSpamOutlookAddin.Tests
{
    public class AntiSpamApiTests : TestEnv
    {
        [Fact]
        public void ListCallsAddReadSearchAndDelete()
        {
            StartAddIn();
            SignIn(Alice);
            IAntiSpamAPI api = addIn.antiSpamAPI;
            UserContext context = UserContext.Instance;
            // Add takes either one address or a list of them, and the list key is just the string
            // passed in; a key with no entries reads back as empty, as the userBLEmail read below
            // checks.
            api.AddSpamMarkingData(context, "trustedEmail", "friend@x.com");
            api.AddSpamMarkingData(context, "userWLEmail", new List<string>() { "w1@x.com", "w2@y.com" });
            Assert.Equal(new[] { "friend@x.com" }, api.GetSpamMarkingData(context, "trustedEmail"));
            Assert.Equal(new[] { "w1@x.com", "w2@y.com" }, api.GetSpamMarkingData(context, "userWLEmail"));
            Assert.Empty(api.GetSpamMarkingData(context, "userBLEmail"));
            Assert.Equal(new[] { "w2@y.com" }, api.SearchSpamMarkingData(context, "userWLEmail", "Y.COM"));

            api.DeleteSpamMarkingData(context, "userWLEmail", new List<string>() { "w1@x.com" });
            Assert.Equal(new[] { "w2@y.com" }, api.GetSpamMarkingData(context, "userWLEmail"));

            // A duplicate add surfaces as a plain Exception wrapping a GarlaRoException whose
            // Message is the server's JSON reply, so the reason is read from data.moreInfo.
            Exception duplicate = Assert.Throws<Exception>(() => api.AddSpamMarkingData(context, "trustedEmail", "friend@x.com"));
            Assert.IsType<GarlaRoException>(duplicate.InnerException);
            Assert.Equal("Data already exists", (string)JObject.Parse(duplicate.InnerException.Message)["data"]["moreInfo"]);
        }

        [Fact]
        public void MailCallsAreSeenInTheSpamData()
        {
            StartAddIn();
            SignIn(Alice);
            IAntiSpamAPI api = addIn.antiSpamAPI;
            UserContext context = UserContext.Instance;
            string accountId = StandInServer.AccountId(Alice);
            api.ReportSpam(context, accountId, new List<string>() { "m1", "m2" });
            api.ReportPhishing(context, accountId, "m3", false);
            api.BlockSender(context, accountId, "m4", false, "bad@spam.com");
            // GetSpamData returns a JSON string with the flags under "data"; for a message never
            // reported it returns null instead, as the last assertion shows.
            JToken m2 = JObject.Parse(api.GetSpamData(context, accountId, "m2"))["data"];
            JToken m3 = JObject.Parse(api.GetSpamData(context, accountId, "m3"))["data"];
            JToken m4 = JObject.Parse(api.GetSpamData(context, accountId, "m4"))["data"];
            Assert.True((bool)m2["spam"] && !(bool)m2["phishing"]);
            Assert.True((bool)m3["phishing"]);
            Assert.True((bool)m4["spam"] && (bool)m4["senderBlocked"]);
            // Blocking a sender also puts its address on the rejectEmail list, not only a flag on
            // the message.
            Assert.Equal(new[] { "bad@spam.com" }, api.GetSpamMarkingData(context, "rejectEmail"));

            // Unblocking takes the address off rejectEmail again and clears senderBlocked on the
            // message it was blocked from.
            api.UnblockSender(context, accountId, "m4", true, "bad@spam.com");
            Assert.Empty(api.GetSpamMarkingData(context, "rejectEmail"));
            Assert.False((bool)JObject.Parse(api.GetSpamData(context, accountId, "m4"))["data"]["senderBlocked"]);
            Assert.Null(api.GetSpamData(context, accountId, "never-seen"));
        }
    }
}
