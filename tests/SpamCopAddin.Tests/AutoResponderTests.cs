using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Microsoft.Office.Interop.Outlook;
using Xunit;

namespace SpamCopAddin.Tests {
    public class AutoResponderTests {
        private static Outlook AutoResponder(bool openBrowser) {
            var outlook = new Outlook();
            Settings.AutoResponder = "@reply.spamcop.net";
            Settings.OpenBrowser = openBrowser;
            return outlook;
        }

        [Fact]
        public void NewMailFromTheAutoResponderOpensItsLinkAndIsMarkedRead() {
            // Mono 6.8 starts a URL only where it is a program: its hand-over to xdg-open returns
            // before it runs it. So the link becomes a program here, in a folder of its own.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            string browser = Path.Combine(folder, "http:/www.spamcop.net/sc?id=z6789abc");
            Directory.CreateDirectory(Path.GetDirectoryName(browser));
            File.WriteAllText(browser, "#!/bin/sh\necho \"$0\" > " + folder + "/opened\n");
            Process.Start("chmod", "+x " + browser).WaitForExit();
            string currentDirectory = Environment.CurrentDirectory;
            Environment.CurrentDirectory = folder;
            var outlook = AutoResponder(true);
            MailItem mail = outlook.NewMail("x@Reply.SpamCop.net", "", "Bitte bestätigen:\r\nhttp://www.spamcop.net/sc?id=z6789abc\r\nDanke");
            try {
                outlook.Application.RaiseNewMailEx(mail.EntryID);
            }
            finally {
                Environment.CurrentDirectory = currentDirectory;
            }

            Assert.False(mail.UnRead);
            for (int i = 0; i < 100 && !File.Exists(folder + "/opened"); i++) Thread.Sleep(100);
            Assert.EndsWith("http://www.spamcop.net/sc?id=z6789abc\n", File.ReadAllText(folder + "/opened"));
        }

        [Fact]
        public void MailWithoutTheServiceLinkOrWithTheBrowserOffStaysUnread() {
            var outlook = AutoResponder(true);
            MailItem otherHost = outlook.NewMail("x@reply.spamcop.net", "", "http://www.example.org/sc?id=z6789abc");
            MailItem otherSender = outlook.NewMail("x@example.org", "", "http://www.spamcop.net/sc?id=z6789abc");
            outlook.Application.RaiseNewMailEx(otherHost.EntryID + "," + otherSender.EntryID);
            Assert.True(otherHost.UnRead);
            Assert.True(otherSender.UnRead);

            outlook = AutoResponder(false);
            MailItem mail = outlook.NewMail("x@reply.spamcop.net", "", "http://www.spamcop.net/sc?id=z6789abc");
            outlook.Application.RaiseNewMailEx(mail.EntryID);
            Assert.True(mail.UnRead);
        }
    }
}
