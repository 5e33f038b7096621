/*
 * Checks the shared helpers. The exception type hides internal causes behind one generic message.
 * The properties file keeps key order and keeps values that hold "=" or are empty. The
 * data-protection helper round-trips text through a form without spaces. The logger writes plain
 * messages and nested exceptions to one log file under the home folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GarlaRo.Common;
using Xunit;

namespace AntiSpamOutlookAddin.Tests
{
    public class CommonTests : TestEnv
    {
        [Fact]
        public void ErrorCodeAndWrappedExceptionsGiveTheGenericMessage()
        {
            Assert.Equal("An internal error has occurred", new GarlaRoException(GarlaRoException.ErrorCode.API101).Message);
            // Wrapping keeps the cause as InnerException while Message stays the generic text.
            GarlaRoException wrapped = new GarlaRoException(new IOException("disk"));
            Assert.Equal("An internal error has occurred", wrapped.Message);
            Assert.Equal("disk", wrapped.InnerException.Message);
        }

        [Fact]
        public void PropertiesRoundTripKeepsOrderAndValuesWithEquals()
        {
            string file = Path.Combine(home, "new", "p.txt");
            // A missing file reads as empty. Saving with true succeeds inside the new "new"
            // folder, while the two-argument call throws DirectoryNotFoundException for the absent
            // "none" folder.
            Assert.Empty(PropertiesUtil.GetPropertiesFromFile(file));
            Dictionary<string, string> saved = new Dictionary<string, string>() { { "z", "1" }, { "a", "x=y" }, { "m", "" } };
            PropertiesUtil.SavePropertiesToFile(saved, file, true);
            Assert.Equal(saved.ToList(), PropertiesUtil.GetPropertiesFromFile(file).ToList());
            Assert.Throws<DirectoryNotFoundException>(() => PropertiesUtil.SavePropertiesToFile(saved, Path.Combine(home, "none", "p.txt")));
        }

        [Fact]
        public void DataProtectionRoundTripGivesTextWithNoSpace()
        {
            // The non-ASCII character checks that the round trip keeps the text intact, not only
            // its ASCII part.
            string encrypted = DataProtectionUtil.Encrypt("refresh token é");
            Assert.DoesNotContain(" ", encrypted);
            Assert.NotEqual("refresh token é", encrypted);
            Assert.Equal("refresh token é", DataProtectionUtil.Decrypt(encrypted));
        }

        [Fact]
        public void LogKeepsTheExceptionWithItsInnerException()
        {
            EvdezaMailLogger.WriteLog("first line");
            // The inner exception's message must reach the log too, not just the outer one.
            EvdezaMailLogger.WriteException(new Exception("outer", new InvalidOperationException("inner cause")));
            string log = File.ReadAllText(Path.Combine(home, "config", "EvdezaMail", "EvdezaMail.log"));
            Assert.Contains("first line", log);
            Assert.Contains("outer", log);
            Assert.Contains("inner cause", log);
        }
    }
}
