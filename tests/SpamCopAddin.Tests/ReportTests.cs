using Microsoft.Office.Interop.Outlook;
using Xunit;

namespace SpamCopAddin.Tests {
    public class ReportTests {
        private const string Headers = "Delivered-To: me@example.org\r\n" +
            "Return-Path: <spam@example.com>\r\n" +
            "Received: from mail.example.com (mail.example.com [192.0.2.1])\r\n" +
            "\tby mx.example.org; Mon, 1 Jan 2024 10:00:00 +0000\r\n" +
            "Content-Type: text/plain;\r\n" +
            "\tcharset=utf-8\r\n" +
            "Message-Id: <1@example.com>\r\n" +
            "Subject: Billig\r\n";

        private static Outlook Report(bool markAsRead, bool moveToJunkMails) {
            var outlook = new Outlook();
            Settings.ReportSpamTo = "submit.x@spam.spamcop.net";
            Settings.MarkAsRead = markAsRead;
            Settings.MoveToJunkMails = moveToJunkMails;
            return outlook;
        }

        [Fact]
        public void ReportFromInspectorIsSentAndTheSpamMarkedReadAndMoved() {
            var outlook = Report(true, true);
            MailItem spam = outlook.NewMail("spam@example.com", Headers, "Jetzt kaufen!");

            outlook.Ribbon.OnReportAsSpamClick(outlook.Control("ReportAsSpam", new Inspector(spam)));

            Items sent = outlook.Folder(OlDefaultFolders.olFolderSentMail).Items;
            Assert.Equal(1, sent.Count);
            var report = (MailItem)sent[1];
            Assert.Equal("submit.x@spam.spamcop.net", report.To);
            Assert.Equal("New Sapmcop REPORT", report.Subject);
            Assert.Equal(OlBodyFormat.olFormatPlain, report.BodyFormat);
            Assert.Equal("Return-Path: <spam@example.com>\r\n" +
                "Received: from mail.example.com (mail.example.com [192.0.2.1])\r\n" +
                "  by mx.example.org; Mon, 1 Jan 2024 10:00:00 +0000\r\n" +
                "Message-Id: <1@example.com>\r\n" +
                "Subject: Billig\r\n\r\n\r\nJetzt kaufen!", report.Body);
            Assert.False(spam.UnRead);
            Assert.Same(outlook.Folder(OlDefaultFolders.olFolderJunk), spam.Parent);
        }

        [Fact]
        public void SettingsOffLeaveTheSpamUnreadWhereItIs() {
            var outlook = Report(false, false);
            MailItem spam = outlook.NewMail("spam@example.com", Headers, "");
            object note = outlook.Folder(OlDefaultFolders.olFolderInbox).Items.Add(OlItemType.olNoteItem);

            outlook.Ribbon.OnReportAsSpamClick(outlook.Control("ContextMenuTestItem", new Selection(new[] { note, spam })));

            Assert.Equal(1, outlook.Folder(OlDefaultFolders.olFolderSentMail).Items.Count);
            Assert.True(spam.UnRead);
            Assert.Same(outlook.Folder(OlDefaultFolders.olFolderInbox), spam.Parent);
        }

        [Fact]
        public void SpamInJunkStaysThere() {
            var outlook = Report(true, true);
            MailItem spam = outlook.NewMail("spam@example.com", Headers, "");
            spam.Move(outlook.Folder(OlDefaultFolders.olFolderJunk));

            outlook.Ribbon.OnReportAsSpamClick(outlook.Control("ReportAsSpam", new Inspector(spam)));

            Assert.Equal(1, outlook.Folder(OlDefaultFolders.olFolderSentMail).Items.Count);
            Assert.Equal(1, outlook.Folder(OlDefaultFolders.olFolderJunk).Items.Count);
        }
    }
}
