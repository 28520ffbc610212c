// Stand-in for Outlook's object model (Microsoft.Office.Interop.Outlook): one session held in memory
// with the folders Inbox, Drafts, Sent Items and Junk, and only the members that the add-in and
// the host call. Outlook itself is the host and can't run here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook {
    public enum OlDefaultFolders { olFolderSentMail = 5, olFolderInbox = 6, olFolderDrafts = 16, olFolderJunk = 23 }
    public enum OlItemType { olMailItem = 0, olNoteItem = 5 }
    public enum OlBodyFormat { olFormatPlain = 1 }

    public delegate void ApplicationEvents_11_NewMailExEventHandler(string EntryIDCollection);

    public class Application {
        public NameSpace Session { get; } = new NameSpace();
        public NameSpace GetNamespace(string Type) { return Session; }
        public event ApplicationEvents_11_NewMailExEventHandler NewMailEx;

        /// <summary>Outlook raises NewMailEx when mail arrives; the host calls this instead.</summary>
        public void RaiseNewMailEx(string EntryIDCollection) {
            NewMailEx?.Invoke(EntryIDCollection);
        }
    }

    public class NameSpace {
        private readonly Dictionary<OlDefaultFolders, Folder> folders = new Dictionary<OlDefaultFolders, Folder>();

        internal NameSpace() {
            folders[OlDefaultFolders.olFolderInbox] = new Folder(this, "Inbox");
            folders[OlDefaultFolders.olFolderDrafts] = new Folder(this, "Drafts");
            folders[OlDefaultFolders.olFolderSentMail] = new Folder(this, "Sent Items");
            folders[OlDefaultFolders.olFolderJunk] = new Folder(this, "Junk");
        }

        public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType) { return folders[FolderType]; }

        public object GetItemFromID(string EntryIDItem, object EntryIDStore = null) {
            foreach (Folder folder in folders.Values)
                foreach (Item item in folder.Items)
                    if (item.EntryID == EntryIDItem) return item;
            throw new COMException("The item " + EntryIDItem + " was not found.");
        }
    }

    public interface MAPIFolder {
        string Name { get; }
        string FolderPath { get; }
        Items Items { get; }
    }

    public class Folder : MAPIFolder {
        internal readonly NameSpace Session;

        internal Folder(NameSpace session, string name) {
            Session = session;
            Name = name;
            Items = new Items(this);
        }

        public string Name { get; }
        public string FolderPath { get { return "\\\\Outlook\\" + Name; } }
        public Items Items { get; }
    }

    public class Items : IEnumerable {
        private readonly Folder folder;
        internal readonly List<Item> List = new List<Item>();

        internal Items(Folder folder) { this.folder = folder; }

        public int Count { get { return List.Count; } }
        public object this[object Index] { get { return List[(int)Index - 1]; } }
        public IEnumerator GetEnumerator() { return List.GetEnumerator(); }

        /// <summary>Makes a new item of that type in this folder.</summary>
        public object Add(object Type) {
            Item item = (OlItemType)Type == OlItemType.olMailItem ? (Item)new MailItem() : new NoteItem();
            item.MoveTo(folder);
            return item;
        }
    }

    /// <summary>What MailItem and NoteItem share; Outlook's items are separate interfaces.</summary>
    public abstract class Item {
        public string EntryID { get; } = Guid.NewGuid().ToString("N").ToUpperInvariant();
        public string Subject { get; set; } = String.Empty;
        public string Body { get; set; } = String.Empty;
        public bool UnRead { get; set; }
        public object Parent { get; private set; }

        internal void MoveTo(Folder target) {
            (Parent as Folder)?.Items.List.Remove(this);
            target.Items.List.Add(this);
            Parent = target;
        }
    }

    public class NoteItem : Item {
    }

    public class MailItem : Item {
        public string To { get; set; } = String.Empty;
        public string MessageClass { get; set; } = "IPM.Note";
        public OlBodyFormat BodyFormat { get; set; }
        public AddressEntry Sender { get; set; } = new AddressEntry();
        public PropertyAccessor PropertyAccessor { get; } = new PropertyAccessor();

        public object Move(MAPIFolder DestFldr) {
            MoveTo((Folder)DestFldr);
            return this;
        }

        /// <summary>Sending files the item in Sent Items.</summary>
        public void Send() {
            var folder = (Folder)Parent;
            MoveTo((Folder)folder.Session.GetDefaultFolder(OlDefaultFolders.olFolderSentMail));
        }
    }

    public class AddressEntry {
        public string Address { get; set; } = String.Empty;
    }

    public class PropertyAccessor {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public object GetProperty(string SchemaName) {
            object value;
            if (!properties.TryGetValue(SchemaName, out value)) throw new COMException("The property " + SchemaName + " is unknown.");
            return value;
        }

        public void SetProperty(string SchemaName, object Value) { properties[SchemaName] = Value; }
    }

    public class Selection {
        private readonly List<object> items;

        public Selection(IEnumerable items) { this.items = new List<object>(items.Cast<object>()); }

        public int Count { get { return items.Count; } }
        public object this[object Index] { get { return items[(int)Index - 1]; } }
    }

    public class Inspector {
        public Inspector(object currentItem) { CurrentItem = currentItem; }
        public object CurrentItem { get; }
    }

    public class Explorer {
        public Explorer(Selection selection) { Selection = selection; }
        public Selection Selection { get; }
    }
}
