/*
 * Round-trips settings: clears the registry key, fills the dialog and clicks OK to save, wipes the
 * static values in memory, then reads the registry back and checks each value returns.
 */
using Xunit;

namespace SpamCopAddin.Tests {
    public class SettingsTests {
        [Fact]
        public void WhatTheDialogsOkWritesComesBackThroughReadRegistry() {
            // The false argument skips the error when the key is absent, so each run starts empty.
            Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree("Software\\SpamCopAddin", false);
            Settings.ReadRegistry();
            Assert.False(Settings.IsReportSpamToDefined);
            Assert.False(Settings.OpenBrowser);

            using (var dialog = new Settings()) {
                dialog.Show();
                dialog.reportSpamToBox.Text = "submit.x@spam.spamcop.net";
                dialog.moveToJunkMailsBox.Checked = true;
                dialog.autoResponderBox.Text = "@reply.spamcop.net";
                dialog.openBrowserBox.Checked = true;
                dialog.okButton.PerformClick();
            }
            // Wiping the statics means the asserts below pass only if ReadRegistry restores them.
            Settings.ReportSpamTo = Settings.AutoResponder = "";
            Settings.MoveToJunkMails = Settings.OpenBrowser = false;
            Settings.ReadRegistry();

            Assert.Equal("submit.x@spam.spamcop.net", Settings.ReportSpamTo);
            Assert.Equal("@reply.spamcop.net", Settings.AutoResponder);
            Assert.False(Settings.MarkAsRead);
            Assert.True(Settings.MoveToJunkMails);
            Assert.True(Settings.OpenBrowser);
        }
    }
}
