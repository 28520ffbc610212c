// Stand-in for Outlook as the add-in's host: loads the add-in as Outlook does, delivers files as
// new mail and clicks one ribbon control. Outlook itself can't run here.
// Usage: OutlookHost <ribbonID> <controlId> [file …]
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;

namespace OutlookHost {
    internal class RibbonUI : IRibbonUI {
    }

    internal class RibbonControl : IRibbonControl {
        public string Id { get; set; }
        public object Context { get; set; }
    }

    internal static class Program {
        [STAThread]
        private static int Main(string[] args) {
            if (args.Length < 2) {
                Console.Error.WriteLine("usage: OutlookHost <ribbonID> <controlId> [file …]");
                return 2;
            }
            var application = new Application();
            var addin = new SpamCopAddin.SpamCopAddin(application);
            IRibbonExtensibility ribbon = addin.CreateRibbonExtensibilityObject();
            addin.Startup();
            string customUI = ribbon.GetCustomUI(args[0]);
            if (customUI == "") {
                Console.Error.WriteLine("The add-in has no ribbon for " + args[0] + ".");
                return 1;
            }
            XElement ui = XElement.Parse(customUI);
            Call(ribbon, (string)ui.Attribute("onLoad"), new RibbonUI());

            MAPIFolder inbox = application.Session.GetDefaultFolder(OlDefaultFolders.olFolderInbox);
            var mails = args.Skip(2).Select(file => Deliver(inbox, file)).OfType<MailItem>().ToList();
            if (mails.Count > 0) application.RaiseNewMailEx(String.Join(",", mails.Select(mail => mail.EntryID)));

            XElement element = ui.Descendants().FirstOrDefault(e => (string)e.Attribute("id") == args[1]);
            if (element == null) {
                Console.Error.WriteLine("No control " + args[1] + " in the ribbon " + args[0] + ".");
                return 1;
            }
            var control = new RibbonControl { Id = args[1] };
            if (element.Parent.Name.LocalName == "contextMenu") control.Context = new Selection(inbox.Items);
            else if (args[0] == "Microsoft.Outlook.Mail.Read") control.Context = new Inspector(mails.FirstOrDefault());
            else control.Context = new Explorer(new Selection(inbox.Items));

            foreach (string property in new[] { "Label", "Screentip", "Supertip", "Visible", "Image" }) {
                string callback = (string)element.Attribute("get" + property);
                if (callback == null) continue;
                object value = Call(ribbon, callback, control);
                if (value is Image) value = ((Image)value).Width + "x" + ((Image)value).Height;
                Console.WriteLine(property + ": " + value);
            }
            Call(ribbon, (string)element.Attribute("onAction"), control);

            foreach (OlDefaultFolders id in new[] { OlDefaultFolders.olFolderInbox, OlDefaultFolders.olFolderDrafts, OlDefaultFolders.olFolderSentMail, OlDefaultFolders.olFolderJunk }) {
                MAPIFolder folder = application.Session.GetDefaultFolder(id);
                Console.WriteLine(folder.Name + ":");
                foreach (Item item in folder.Items) {
                    Console.WriteLine("  " + (item.UnRead ? "[ungelesen] " : "") + item.Subject);
                    if (id == OlDefaultFolders.olFolderSentMail) Console.WriteLine("  To: " + ((MailItem)item).To + "\n" + item.Body);
                }
            }
            return 0;
        }

        /// <summary>Outlook calls the ribbon's callbacks by the names that its XML gives.</summary>
        private static object Call(object ribbon, string callback, object argument) {
            return ribbon.GetType().GetMethod(callback).Invoke(ribbon, new[] { argument });
        }

        /// <summary>An .eml file becomes an unread mail in the Inbox, any other file a note.</summary>
        private static Item Deliver(MAPIFolder inbox, string file) {
            string text = File.ReadAllText(file);
            if (!file.EndsWith(".eml", StringComparison.OrdinalIgnoreCase)) {
                var note = (NoteItem)inbox.Items.Add(OlItemType.olNoteItem);
                note.Subject = Path.GetFileName(file);
                note.Body = text;
                return note;
            }
            text = text.Replace("\r\n", "\n").Replace("\n", "\r\n");
            int end = text.IndexOf("\r\n\r\n");
            if (end < 0) end = text.Length;
            string headers = text.Substring(0, end) + "\r\n";
            var mail = (MailItem)inbox.Items.Add(OlItemType.olMailItem);
            mail.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/proptag/0x007D001E", headers);
            mail.Sender.Address = Header(headers, "From");
            Match address = Regex.Match(mail.Sender.Address, "<([^>]*)>");
            if (address.Success) mail.Sender.Address = address.Groups[1].Value;
            mail.Subject = Header(headers, "Subject");
            mail.Body = text.Substring(Math.Min(end + 4, text.Length));
            mail.UnRead = true;
            return mail;
        }

        private static string Header(string headers, string name) {
            Match match = Regex.Match(headers, "^" + name + ":[ \t]*(.*)\r$", RegexOptions.Multiline | RegexOptions.IgnoreCase);
            return match.Groups[1].Value;
        }
    }
}
