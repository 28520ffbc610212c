using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Office.Interop.Outlook;
using Xunit;

namespace SpamCopAddin.Tests {
    public class RibbonTests {
        [Fact]
        public void CustomUINamesOnlyCallbacksOfTheRibbon() {
            var outlook = new Outlook();
            Assert.Equal("", outlook.Ribbon.GetCustomUI("Microsoft.Outlook.Mail.Compose"));
            foreach (string ribbonID in new[] { "Microsoft.Outlook.Explorer", "Microsoft.Outlook.Mail.Read" }) {
                var callbacks = XDocument.Parse(outlook.Ribbon.GetCustomUI(ribbonID)).Descendants().SelectMany(e => e.Attributes())
                    .Where(a => a.Name.LocalName.StartsWith("on") || a.Name.LocalName.StartsWith("get")).Select(a => a.Value).ToList();
                Assert.Contains("OnReportAsSpamClick", callbacks);
                foreach (string callback in callbacks)
                    Assert.True(typeof(Ribbon).GetMethod(callback) != null, callback + " in " + ribbonID);
            }
        }

        [Fact]
        public void ControlsGetTheirTextsAndImagesById() {
            var outlook = new Outlook();
            Assert.Equal("Spam melden", outlook.Ribbon.GetLabel(outlook.Control("ContextMenuMultipleItems", null)));
            Assert.Equal("Einstellungen", outlook.Ribbon.GetLabel(outlook.Control("SettingsGroup", null)));
            Assert.Equal("SpamCop-Einstellungen konfigurieren", outlook.Ribbon.GetScreentip(outlook.Control("Settings", null)));
            Assert.StartsWith("Die ausgewählte E-Mail als Spam melden", outlook.Ribbon.GetSupertip(outlook.Control("ReportAsSpam", null)));
            Assert.Equal("ContextMenuMailItem", outlook.Ribbon.GetSupertip(outlook.Control("ContextMenuMailItem", null)));
            Assert.Equal(32, outlook.Ribbon.GetImage(outlook.Control("ReportAsSpam", null)).Width);
            Assert.Equal(16, outlook.Ribbon.GetImage(outlook.Control("ContextMenuTestItem", null)).Width);
            Assert.Null(outlook.Ribbon.GetImage(outlook.Control("Help", null)));
        }

        [Fact]
        public void OnlyMailShowsTheReportControls() {
            var outlook = new Outlook();
            MailItem mail = outlook.NewMail("a@example.org", "", "");
            var note = outlook.Folder(OlDefaultFolders.olFolderInbox).Items.Add(OlItemType.olNoteItem);

            Assert.True(outlook.Ribbon.GetVisible(outlook.Control("ReportAsSpam", new Explorer(new Selection(new[] { note })))));
            Assert.True(outlook.Ribbon.GetVisible(outlook.Control("ReportAsSpam", new Inspector(mail))));
            Assert.False(outlook.Ribbon.GetVisible(outlook.Control("ReportAsSpam", new Inspector(note))));
            Assert.True(outlook.Ribbon.GetVisible(outlook.Control("ContextMenuMailItem", new Selection(new[] { mail }))));
            Assert.False(outlook.Ribbon.GetVisible(outlook.Control("ContextMenuMultipleItems", new Selection(new[] { mail, note }))));
            Assert.False(outlook.Ribbon.GetVisible(outlook.Control("ContextMenuTestItem", new Selection(new[] { mail }))));
            Assert.False(outlook.Ribbon.GetVisible(outlook.Control("ContextMenuAutoresponderItem", new Selection(new[] { mail }))));
        }

        [Fact]
        public void HelpFileLiesWhereTheHelpButtonLooksForIt() {
            foreach (string lang in new[] { "", "de" }) {
                string file = Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, lang, Properties.Resources.ProductTitle + ".chm");
                Assert.StartsWith("ITSF", File.ReadAllText(file));
            }
        }
    }
}
