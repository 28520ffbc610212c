using Microsoft.Office.Interop.Outlook;
using Office = Microsoft.Office.Core;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SpamCopAddin.Tests {
    /// <summary>
    /// The add-in loaded into a new Outlook session, and a ribbon control as Outlook hands it on.
    /// </summary>
    internal class Outlook : Office.IRibbonControl {
        internal readonly Application Application = new Application();
        internal readonly Ribbon Ribbon;

        internal Outlook() {
            Ribbon = (Ribbon)new SpamCopAddin(Application).CreateRibbonExtensibilityObject();
        }

        public string Id { get; private set; }
        public object Context { get; private set; }

        internal Outlook Control(string id, object context) {
            Id = id;
            Context = context;
            return this;
        }

        internal MAPIFolder Folder(OlDefaultFolders folder) {
            return Application.Session.GetDefaultFolder(folder);
        }

        internal MailItem NewMail(string sender, string headers, string body) {
            var mail = (MailItem)Folder(OlDefaultFolders.olFolderInbox).Items.Add(OlItemType.olMailItem);
            mail.Sender.Address = sender;
            mail.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/proptag/0x007D001E", headers);
            mail.Body = body;
            mail.UnRead = true;
            return mail;
        }
    }
}
