/*
 * Acts as the Outlook ribbon extension: Outlook asks GetCustomUI for the ribbon XML of the
 * Explorer or read-mail window, then calls the Get* callbacks for labels, tips, images and
 * visibility, and the On*Click callbacks when a button is pressed. A report click turns the
 * control's context (a selection, an inspector or an explorer) into mail items and passes each one
 * to ReportAsSpam. ReportAsSpam takes selected header lines through ParseHeader, sends a
 * plain-text report built from them and the body, then can mark the original read and move it to
 * the junk folder. AutoResponder looks in mails from the configured sender for a report link and
 * opens it in the browser. All behaviour depends on the static Settings values, which the
 * constructor loads before any callback can run.
 */
using System;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using Office = Microsoft.Office.Core;
using System.Runtime.InteropServices;
using System.Globalization;
using System.Diagnostics;
using System.Text;
using System.Collections.Generic;

namespace SpamCopAddin {
    /// <summary>
    /// Office calls the ribbon callbacks through COM by name, so the class must be COM-visible and
    /// each callback must stay public with the signature the ribbon XML names.
    /// </summary>
    [ComVisible(true)]
    public class Ribbon : Office.IRibbonExtensibility {
        #region Constructor + IRibbonExtensibility Members

        /// <summary>
        /// Settings.ReadRegistry fills the static settings here, so ReportSpamTo, MarkAsRead,
        /// MoveToJunkMails and the autoresponder values are set before Outlook calls any callback.
        /// </summary>
        public Ribbon() {
            // Load Property Settings from Registry
            Settings.ReadRegistry();
        }

        /// <summary>
        /// Returns the ribbon XML stored as a resource for the two Outlook window types handled;
        /// any other ribbon ID gets the empty string, which gives that window no custom ribbon.
        /// </summary>
        public string GetCustomUI(string ribbonID) {
            var customUI = String.Empty;

            switch (ribbonID) {
                case ("Microsoft.Outlook.Explorer"):
                    customUI = Properties.Resources.Explorer;
                    break;
                case ("Microsoft.Outlook.Mail.Read"):
                    customUI = Properties.Resources.ReadMail;
                    break;
            }
            return customUI;
        }
        #endregion
        #region Create Outlook Ribbons

        /// <summary>
        /// Fires when the ribbon UI is loaded.
        /// </summary>
        /// <param name="ribbonUI">A IRibbonUI of the Outlook Explorer/Inspector</param>
        public void Ribbon_Load(Office.IRibbonUI ribbonUI) {
            // Keep a reference to the ribbon UI
            SpamCopAddin.m_Ribbon = ribbonUI;
        }
        #endregion

        #region Report As Spam

        /// <summary>
        /// Report as Spam, set properties/MarkAsRead/Move to junk mail folder after send.
        /// </summary>
        /// <remarks>
        /// Outlook Property:
        /// http://schemas.microsoft.com/mapi/proptag/0x007D001E
        /// </remarks>
        /// <param name="spammail">MailItem</param>
        internal void ReportAsSpam(MailItem spammail) {
            // The string read here is the input to ParseHeader, which splits it on CR LF and keeps
            // only a fixed set of header fields.
            string transportHeaders = (string)spammail.PropertyAccessor.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x007D001E");
            string spamMessage = spammail.Body;

            string reportMessage = ParseHeader(transportHeaders);

            // The report is created as a new item in the session's default Drafts folder and sent
            // right away.
            Folder folder = (Folder)Globals.SpamCopAddin.Application.Session.GetDefaultFolder(OlDefaultFolders.olFolderDrafts);
            MailItem newSpamReport = (MailItem)folder.Items.Add(OlItemType.olMailItem);
            newSpamReport.Subject = Properties.Resources.NewSpamReport;
            newSpamReport.To = Settings.ReportSpamTo;
            // The filtered header block already ends with a blank line; one more CR LF then
            // separates it from the plain body text of the spam, and plain format keeps the header
            // lines as built.
            newSpamReport.Body = reportMessage + "\r\n" + spamMessage;
            newSpamReport.BodyFormat = OlBodyFormat.olFormatPlain;
            newSpamReport.Send();


            // Marking read and moving happen only after Send returns without throwing; if Send
            // throws, both are skipped and the exception reaches the caller's catch.
            if (Settings.MarkAsRead) spammail.UnRead = false;
            NameSpace ns = Globals.SpamCopAddin.Application.GetNamespace("MAPI");
            MAPIFolder parentFolder = (MAPIFolder)spammail.Parent;
            MAPIFolder junkFolder = ns.GetDefaultFolder(OlDefaultFolders.olFolderJunk);
            // The folder paths are compared so that a mail already in the junk folder is not moved
            // onto itself; with MoveToJunkMails off, the mail stays where it is.
            if (Settings.MoveToJunkMails && (parentFolder.FolderPath != junkFolder.FolderPath)) spammail.Move(junkFolder);
        }
        #endregion

        #region AutoResponder
        /// <summary>
        /// Autoresponder
        /// Checks if the given Mail is an autoresponder message from SpamCop.
        /// </summary>
        /// <param name="mail">Outlook mail</param>
        /// <remarks>
        /// Doku SpamCop Mail Handling:
        /// http://spamcop.net/fom-serve/cache/665.html
        /// </remarks>
        public void AutoResponder(MailItem mail) {
            try {
                // Acts only on ordinary mails (message class IPM.Note), only while OpenBrowser is
                // on, and only when the sender address contains the configured autoresponder text;
                // upper-casing both sides makes the match case-insensitive.
                if (mail.MessageClass == "IPM.Note" && Settings.OpenBrowser && mail.Sender.Address.ToUpper().Contains(Settings.AutoResponder.ToUpper())) {
                    string urlStart = "http://www.spamcop.net/sc?id=";
                    string mailContent = mail.Body;
                    // Only the first occurrence of the link prefix is used; a mail without it is
                    // left untouched and stays unread.
                    int urlIndex = mailContent.IndexOf(urlStart);
                    if (urlIndex > -1)
                    {
                        // The link runs from the prefix to the next carriage return, or to the end
                        // of the body if none follows; for example, prefix + "abc" followed by CR
                        // LF yields prefix + "abc".
                        int i = mailContent.IndexOf('\r', urlIndex + urlStart.Length);
                        if (i < 0) i = mailContent.Length;

                        string url = mailContent.Substring(urlIndex, i - urlIndex).Trim();
                        Uri expected = new Uri(urlStart);
                        Uri target;
                        // The extracted text is opened only if it parses as an absolute URI with
                        // the same scheme and the same host as the prefix, the host compared
                        // case-insensitively; otherwise nothing is opened and the mail stays
                        // unread.
                        if (Uri.TryCreate(url, UriKind.Absolute, out target) &&
                            target.Scheme == expected.Scheme &&
                            String.Equals(target.Host, expected.Host, StringComparison.OrdinalIgnoreCase))
                        {
                            Process.Start(target.AbsoluteUri);
                            // Mark mail as read
                            mail.UnRead = false;
                        }
                    }
                }
            }
            catch (COMException) {

            }
            catch (Exception ex) {
                // COM errors are dropped silently by the empty catch above, and any other
                // exception is shown here; because both are caught inside this method, a caller's
                // loop goes on with the next mail.
                MessageBox.Show(ex.Message, Properties.Resources.ProductTitle);
            }
        }
        #endregion

        #region Ribbon Callback methods

        public void OnReportAsSpamClick(Office.IRibbonControl control) {
            // Without a report address nothing is sent: the user is told so and the settings
            // dialog opens, and the report is not retried after the dialog closes.
            if (!Settings.IsReportSpamToDefined) {
                MessageBox.Show(Properties.Resources.ReportSpamTo_Undefined, Properties.Resources.ProductTitle, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0);
                using (Settings newSettingsWindow = new Settings())
                    newSettingsWindow.ShowDialog();
            }
            else {
                Cursor.Current = Cursors.WaitCursor;
                try {
                    // Control from contextMenu (Selection), Inspector or Explorer Report As Spam
                    if (control.Context is Selection) {
                        // Context menus pass a Selection; the control Id decides whether a summary
                        // of counted mail and non-mail items is shown afterwards.
                        var selection = (Selection)control.Context;
                        switch (control.Id) {
                            case ("ContextMenuMailItem"):
                            case ("ContextMenuMultipleItems"):
                                int countMails = 0;
                                int countNotMails = 0;
                                // Outlook collections are 1-based, so the loop runs from 1 up to
                                // and including Count.
                                for (int i = 1; i <= selection.Count; i++) {
                                    if (selection[i] is MailItem) {
                                        ReportAsSpam((MailItem)selection[i]);
                                        countMails++;
                                    }
                                    else countNotMails++;
                                }
                                // The resource is a format string that takes the number of
                                // reported mails as {0} and the number of skipped non-mail items
                                // as {1}.
                                MessageBox.Show(String.Format(Properties.Resources.ReportAsSpamReport, countMails, countNotMails), Properties.Resources.ReportAsSpamReportTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                                break;
                            // The test entry reports the mails the same way but shows no summary.
                            case ("ContextMenuTestItem"):
                                for (int i = 1; i <= selection.Count; i++)
                                    if (selection[i] is MailItem) ReportAsSpam((MailItem)selection[i]);
                                break;
                        }
                        Marshal.ReleaseComObject(selection);
                    }
                    else if (control.Context is Inspector) {
                        var insp = (Inspector)control.Context;
                        // An inspector window reports only the single item it shows, and only when
                        // that item is a mail.
                        if (insp.CurrentItem is MailItem) {
                            var mail = (MailItem)insp.CurrentItem;
                            ReportAsSpam(mail);
                        }
                        Marshal.ReleaseComObject(insp);
                    }
                    else if (control.Context is Explorer) {
                        var explorer = (Explorer)control.Context;
                        // From the explorer ribbon, the explorer's current selection is used, with
                        // the same counting and summary as the context menu.
                        Selection selection = explorer.Selection;
                        int countMails = 0;
                        int countNotMails = 0;
                        for (int i = 1; i <= selection.Count; i++) {
                            if (selection[i] is MailItem) {
                                ReportAsSpam((MailItem)selection[i]);
                                countMails++;
                            }
                            else countNotMails++;
                        }
                        MessageBox.Show(String.Format(Properties.Resources.ReportAsSpamReport, countMails, countNotMails), Properties.Resources.ReportAsSpamReportTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        Marshal.ReleaseComObject(selection);
                        Marshal.ReleaseComObject(explorer);
                    }
                }
                catch (Exception ex) {
                    // An exception from one item ends the loop, so items after it are not
                    // reported, no summary is shown, and the COM releases above are skipped.
                    MessageBox.Show(ex.Message, Properties.Resources.ProductTitle);
                }
                finally {
                    // Restores the normal cursor whether reporting succeeded or failed.
                    Cursor.Current = Cursors.Default;
                }
            }
        }
        /// <summary>
        /// Opens the settings dialog
        /// </summary>
        /// <param name="control">The control.</param>
        public void OnSpamCopSettingsClick(Office.IRibbonControl control) {
            using (Settings newSettingsWindow = new Settings())
                newSettingsWindow.ShowDialog();
        }

        /// <summary>
        /// Opens the info dialog
        /// </summary>
        /// <param name="control">The control.</param>
        public void OnSpamCopAboutClick(Office.IRibbonControl control) {
            AboutBox aboutBox = new AboutBox();
            try {
                aboutBox.ShowDialog();
            }
            finally {
                aboutBox.Dispose();
            }
        }
        /// <summary>
        /// Opens spamcop help in the default help application
        /// </summary>
        /// <param name="control">The control.</param>
        public void OnSpamCopHelpClick(Office.IRibbonControl control)
        {
            string lang = string.Empty;
            // Only German gets a language subfolder; for any other UI language lang stays empty.
            // For "de" the path is base + "de" + "\\" + title + ".chm"; otherwise it is base +
            // "\\" + title + ".chm".
            if (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "de")
                lang = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;

            try
            {
                Cursor.Current = Cursors.WaitCursor;
                // The compiled help file is opened by starting hh.exe with its full path, and the
                // file name comes from the product title resource.
                Process.Start("hh.exe", AppDomain.CurrentDomain.SetupInformation.ApplicationBase + lang + "\\" + Properties.Resources.ProductTitle + ".chm");
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }
        public void OnAutoResponderCheckClick(Office.IRibbonControl control) {
            Cursor.Current = Cursors.WaitCursor;
            try {
                if (control.Context is Selection) {
                    var selection = (Selection)control.Context;
                    // Only the ContextMenuAutoresponderItem control in a selection context
                    // triggers checks; each mail is passed to AutoResponder, which catches its own
                    // errors.
                    switch (control.Id) {
                        case ("ContextMenuAutoresponderItem"):
                            for (int i = 1; i <= selection.Count; i++) {
                                if (selection[i] is MailItem) AutoResponder((MailItem)selection[i]);
                            }
                            break;
                    }
                    Marshal.ReleaseComObject(selection);
                }
            }
            catch (Exception ex) {
                MessageBox.Show(ex.Message, Properties.Resources.ProductTitle);
            }
            finally {
                Cursor.Current = Cursors.Default;
            }
        }
        #endregion

        #region Get Images for custom Ribbons
        /// <summary>
        /// Maps control Ids to image resources, using a 32-pixel image for the ribbon button and a
        /// 16-pixel one for the context menu entries; any other Id gets null.
        /// </summary>
        public System.Drawing.Bitmap GetImage(Office.IRibbonControl control) {
            switch (control.Id) {
                case "ReportAsSpam":
                    return Properties.Resources.ReportAsSpam_Image32;
                case "ContextMenuMailItem":
                case "ContextMenuMultipleItems":
                case "ContextMenuTestItem":
                    return Properties.Resources.ReportAsSpam_Image16;
                case "About":
                    return Properties.Resources.SpamCopShield32x32;
            }
            return null;
        }
        #endregion

        #region Manipulate Caption
        /// <summary>
        /// Gets the supertip.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <returns></returns>
        public string GetSupertip(Office.IRibbonControl control) {
            // Any Id without a case falls back to the Id itself as text, so a control added to the
            // ribbon XML but not here still shows its Id.
            switch (control.Id) {
                case "ReportAsSpam":
                    return Properties.Resources.ReportAsSpam_Supertip;
                case "Settings":
                    return Properties.Resources.Settings_Supertip;
                case "Help":
                    return Properties.Resources.Help_Supertip;
                case "About":
                    return Properties.Resources.About_Supertip;
            }
            return control.Id;
        }

        /// <summary>
        /// Gets the screentip.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <returns></returns>
        public string GetScreentip(Office.IRibbonControl control) {
            switch (control.Id) {
                case "ReportAsSpam":
                    return Properties.Resources.ReportAsSpam_Screentip;
                case "Settings":
                    return Properties.Resources.Settings_Screentip;
                case "Help":
                    return Properties.Resources.Help_Screentip;
                case "About":
                    return Properties.Resources.About_Screentip;
            }
            return control.Id;
        }

        /// <summary>
        /// Gets the label.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <returns></returns>
        public string GetLabel(Office.IRibbonControl control) {
            switch (control.Id) {
                case "ReportGroup":
                    return Properties.Resources.ReportGroup_Label;
                case "ReportAsSpam":
                    return Properties.Resources.ReportAsSpam_Label;
                // The settings group and the settings button share one label resource.
                case "SettingsGroup":
                    return Properties.Resources.Settings_Label;
                case "Settings":
                    return Properties.Resources.Settings_Label;
                case "Help":
                    return Properties.Resources.Help_Label;
                case "About":
                    return Properties.Resources.About_Label;
                case "ContextMenuMailItem":
                case "ContextMenuMultipleItems":
                    return Properties.Resources.ReportAsSpam_Label;
                case "ContextMenuTestItem":
                    return Properties.Resources.ContextMenuTestItem_Label;
                case "ContextMenuAutoresponderItem":
                    return Properties.Resources.ContextMenuAutoresponderItem_Label;
            }
            return control.Id;
        }
        #endregion

        #region GetVisible
        public bool GetVisible(Office.IRibbonControl control) {
            // The test and autoresponder context entries are always hidden, before any context is
            // checked.
            if (control.Id == "ContextMenuTestItem" || control.Id == "ContextMenuAutoresponderItem") return false;

            // The control is visible by default, for example in an Explorer context; an inspector
            // shows it only for a mail item, and a selection only if every item in it is a mail.
            bool showControl = true;
            try {
                // Control from contextMenu (Selection), Inspector or Explorer Report As Spam
                if (control.Context is Inspector) {
                    var insp = (Inspector)control.Context;
                    showControl = (insp.CurrentItem is MailItem);
                    Marshal.ReleaseComObject(insp);
                }
                else if (control.Context is Selection) {
                    var selection = (Selection)control.Context;
                    // The first non-mail item hides the control; an empty selection leaves it
                    // visible.
                    for (int i = 1; i <= selection.Count; i++) 
                        if (!(selection[i] is MailItem)) { 
                            showControl = false;
                            break;
                        }
                    Marshal.ReleaseComObject(selection);
                }
            }
            catch (Exception) {
                // Any failure while checking the context hides the control.
                showControl = false;
            }
            return showControl;
        }

        #endregion

        #region Helper
        /// <summary>
        /// Builds the header block of a report in four steps: it splits the text into CR LF
        /// terminated lines, keeps the listed fields with their folded continuation lines, cuts
        /// each kept header into chunks of at most 65 characters, and ends the result with a blank
        /// line.
        /// </summary>
        private static string ParseHeader(string content)
        {
            var mailHeader = new List<string>();
            // Works on UTF-8 bytes: i is the byte offset where the current line starts, and each
            // line is decoded from the bytes between i and the CR found at j. A final line without
            // a trailing CR LF is never read.
            byte[] bytes = Encoding.UTF8.GetBytes(content);
            int i = 0;
            // collect records whether the last unfolded line was a kept header, so that only its
            // folded continuation lines are appended to it.
            bool collect = false;
            for (int j = 0; j < bytes.Length; j++)
            {
                if ((bytes[j] == 13) && (bytes[j + 1] == 10))
                {
                    // Tabs become spaces, so a folded line that starts with a tab is treated like
                    // one that starts with a space.
                    string line = Encoding.UTF8.GetString(bytes, i, j - i).Replace("\t", " ");
                    if (!line.StartsWith(" ")) collect = true;

                    if (line.StartsWith("Received:", StringComparison.OrdinalIgnoreCase))
                        mailHeader.Add(line);
                    else if (line.StartsWith("From:", StringComparison.OrdinalIgnoreCase))
                        mailHeader.Add(line);
                    else if (line.StartsWith("To:", StringComparison.OrdinalIgnoreCase))
                        mailHeader.Add(line);
                    else if (line.StartsWith("Subject:", StringComparison.OrdinalIgnoreCase))
                        mailHeader.Add(line);
                    else if (line.StartsWith("Date:", StringComparison.OrdinalIgnoreCase))
                        mailHeader.Add(line);
                    else if (line.StartsWith("Message-ID:", StringComparison.OrdinalIgnoreCase))
                        mailHeader.Add(line);
                    else if (line.StartsWith("X-Mailer:", StringComparison.OrdinalIgnoreCase))
                        mailHeader.Add(line);
                    else if (line.StartsWith("Return-Path:", StringComparison.OrdinalIgnoreCase))
                        mailHeader.Add(line);
                    // A line that starts with white space is folded: it continues the header before
                    // it and is kept only with a kept header.
                    else if (line.StartsWith(" ") && collect)
                        mailHeader[mailHeader.Count - 1] += line;
                    else
                        collect = false;

                    // Moves the line start past the CR LF pair.
                    i = j + 2;
                }
            }
            var formatedHeader = new List<string>();
            // Headers longer than 65 characters are cut into chunks; shorter ones are copied
            // unchanged.
            for (int j = 0; j < mailHeader.Count; j++)
                if (mailHeader[j].Length > 65)
                {
                    int b = 0;
                    while (b + 65 < mailHeader[j].Length)
                    {
                        string wrappedLine = String.Empty;
                        // Every chunk after the first starts with a space, so it reads as a folded
                        // continuation of the header above it.
                        if (b > 0) wrappedLine += " ";
                        // Each chunk takes the next 65 characters and breaks at the last space in
                        // them; if there is no space, or only one at position 0, all 65 are taken.
                        // Example: in a 100-character header with a space at 60, the first line is
                        // characters 0 to 59, b becomes 60, and the remaining 40 characters go to
                        // the last line.
                        string segment = mailHeader[j].Substring(b, 65);
                        int index = segment.LastIndexOf(" ");
                        if (index <= 0) index = segment.Length;
                        wrappedLine += segment.Substring(0, index);
                        b += index; 
                        if (!String.IsNullOrEmpty(wrappedLine.Trim())) formatedHeader.Add(wrappedLine);
                    }
                    // The remainder after the last chunk also gets a leading space; in the example
                    // above, it then starts with two spaces, the added one and the one at 60.
                    string lastLine = " " + mailHeader[j].Substring(b, mailHeader[j].Length - b);
                    if (!String.IsNullOrEmpty(lastLine.Trim())) formatedHeader.Add(lastLine);
                }
                else
                    formatedHeader.Add(mailHeader[j]);

            string exportHeader = String.Empty;
            // Lines that are blank after trimming are dropped, and each kept line ends with CR LF.
            for (int b = 0; b < formatedHeader.Count; b++)
                if (!String.IsNullOrEmpty(formatedHeader[b].Trim())) exportHeader += formatedHeader[b] + "\r\n";

            // The extra CR LF leaves an empty line, which separates the header block from the body
            // that ReportAsSpam appends.
            exportHeader += "\r\n";
            return exportHeader;
        }
        #endregion
    }
}
