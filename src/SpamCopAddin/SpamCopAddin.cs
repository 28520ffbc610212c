using Microsoft.Office.Interop.Outlook;
using Office = Microsoft.Office.Core;
using Talnevik;

namespace SpamCopAddin {
    /// <summary>
    /// The add-in object that Outlook creates with its Application and loads.
    /// </summary>
    public class SpamCopAddin {
        internal static Office.IRibbonUI m_Ribbon;
        private readonly Ribbon ribbon;

        public SpamCopAddin(Application application) {
            Application = application;
            Globals.SpamCopAddin = this;
            ribbon = new Ribbon();
            // Every new mail goes through the autoresponder check.
            Application.NewMailEx += Application_NewMailEx;
        }

        public Application Application { get; private set; }

        public Office.IRibbonExtensibility CreateRibbonExtensibilityObject() {
            return ribbon;
        }

        /// <summary>
        /// Runs the prerequisite checks; each tells the user itself when it fails.
        /// </summary>
        public void Startup() {
            if (PrerequisiteChecker.PlattformCheck()) PrerequisiteChecker.WindowsCheck();
        }

        private void Application_NewMailEx(string EntryIDCollection) {
            NameSpace ns = Application.GetNamespace("MAPI");
            foreach (string entryID in EntryIDCollection.Split(',')) {
                var mail = ns.GetItemFromID(entryID) as MailItem;
                if (mail != null) ribbon.AutoResponder(mail);
            }
        }
    }

    internal static class Globals {
        internal static SpamCopAddin SpamCopAddin { get; set; }
    }
}
