using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using EvdezaServer;
using GarlaRo.Core;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace AntiSpamOutlookAddin.Tests
{
    public class AddInTests : TestEnv
    {
        [Fact]
        public void StartFindsTheSignedInAccountAndFollowsTheExplorer()
        {
            StartAddIn();
            SignIn(Alice);
            addIn.Stop();

            // The second start must find Alice's sign-in from the first run, because nothing else
            // signs her in.
            StartAddIn();
            Assert.True(addIn.isAuth[Alice]);
            Assert.False(addIn.isAuth[Bob]);
            Assert.Equal(Alice, addIn.currentAccount);
            Assert.Equal(StandInServer.Zuid(Alice), UserContext.Instance.Zuid);
            Assert.NotNull(UserContext.Instance.OAuth2Token.GetAccessToken());

            // Switching to one of Bob's folders makes Bob the current account; Bob never signed
            // in, so UserContext loses its Zuid.
            application.ActiveExplorer().CurrentFolder = new Outlook.Folder(Path.Combine(profile, Bob, "Junk"));
            Assert.Equal(Bob, addIn.currentAccount);
            Assert.Null(UserContext.Instance.Zuid);
            application.ActiveExplorer().CurrentFolder = new Outlook.Folder(Path.Combine(profile, Alice, "Inbox"));
            Assert.Equal(StandInServer.Zuid(Alice), UserContext.Instance.Zuid);
        }

        [Fact]
        public void StartWithTheServerUnreachableFindsNoAccountSignedIn()
        {
            StartAddIn();
            SignIn(Alice);
            addIn.Stop();
            System.Environment.SetEnvironmentVariable("EVDEZA_SERVERS", ServersFile("http://127.0.0.1:" + FreePort()));
            StartAddIn();
            Assert.False(addIn.isAuth[Alice]);
            Assert.Null(UserContext.Instance.Zuid);
            Assert.True(ribbon.GetEnabled(Button("Authenticate")));
        }

        /// <summary>
        /// LRUFileCache keeps its list and map in static fields, which outlive any add-in instance.
        /// Clearing them by reflection stands in for a process restart, so only LoadLRUFileCache
        /// can bring entries back.
        /// </summary>
        private static void Restart()
        {
            foreach (string field in new[] { "doublyLinkedList", "hashMap" })
            {
                object value = typeof(LRUFileCache).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                value.GetType().GetMethod("Clear").Invoke(value, null);
            }
        }

        [Fact]
        public void FileCacheEvictsTheLeastRecentFileAndKeepsItsOrderAcrossRestarts()
        {
            Restart();
            addIn = new AntispamAddIn() { addinDataDir = home };
            List<string> files = Enumerable.Range(0, 101).Select(i => Path.Combine(home, "file" + i)).ToList();
            files.ForEach(f => File.WriteAllText(f, f));
            LRUFileCache.put("a", files[0]);
            LRUFileCache.put("b", files[1]);
            LRUFileCache.put("c", files[2]);
            Assert.Equal(files[0], LRUFileCache.get("a"));
            // The order from least to most recent is now b, a, c: the get moved a ahead of b, and
            // the repeated put moved c to the end.
            LRUFileCache.put("c", files[2]);
            LRUFileCache.SaveLRUFileCache();
            Restart();
            LRUFileCache.LoadLRUFileCache();

            // This adds 97 entries to the 3 reloaded ones, making 100, and no file is removed yet.
            for (int i = 3; i < 100; i++)
            {
                LRUFileCache.put("k" + i, files[i]);
            }
            Assert.True(File.Exists(files[1]));
            // The 101st entry evicts the least recent key, b, and deletes its file, files[1]. The
            // keys a and c stay, which shows the reloaded order survived.
            LRUFileCache.put("k100", files[100]);
            Assert.False(File.Exists(files[1]));
            Assert.Null(LRUFileCache.get("b"));
            Assert.Equal(files[2], LRUFileCache.get("c"));
            Assert.Equal(files[0], LRUFileCache.get("a"));
            // The static cache is cleared again so the other tests do not start with this test's
            // entries.
            addIn = null;
            Restart();
        }
    }
}
