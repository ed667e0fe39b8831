// Stand-in for the add-in framework's Outlook events (AddinExpress.MSO), with only the members
// the Outlook add-in calls. The host raises the application events through the Raise... methods
// of ADXOutlookAppEvents, and a new item in a folder through ADXOutlookItemsEvents.RaiseItemAdd;
// the Outlook objects are passed as object. ADXOutlookItemEvents hooks the events of the one mail
// it is connected to, which the Outlook stand-in's mail raises.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Microsoft.Office.Interop.Outlook;

namespace AddinExpress.MSO
{
    public class ADXOlItemSendEventArgs : EventArgs
    {
        public ADXOlItemSendEventArgs(object item)
        {
            Item = item;
        }

        public object Item { get; private set; }
        public bool Cancel { get; set; }
    }

    public delegate void ADXOlItemSend_EventHandler(object sender, ADXOlItemSendEventArgs e);

    public delegate void ADXOlInspector_EventHandler(object sender, object inspector, string folderName);

    public delegate void ADXOlExplorer_EventHandler(object sender, object explorer);

    public delegate void ADXOlNewMailEx_EventHandler(object sender, string entryIDCollection);

    public class ADXOutlookAppEvents : Component
    {
        public ADXOutlookAppEvents(IContainer container)
        {
            container?.Add(this);
        }

        public event ADXOlItemSend_EventHandler ItemSend;
        public event EventHandler Startup;
        public event EventHandler Quit;
        public event ADXOlInspector_EventHandler NewInspector;
        public event ADXOlInspector_EventHandler InspectorActivate;
        public event ADXOlInspector_EventHandler InspectorClose;
        public event ADXOlExplorer_EventHandler ExplorerSelectionChange;
        public event ADXOlNewMailEx_EventHandler NewMailEx;

        /// <summary>Host side: an item is about to be sent; false when the add-in cancelled it.</summary>
        public bool RaiseItemSend(object item)
        {
            ADXOlItemSendEventArgs e = new ADXOlItemSendEventArgs(item);
            ItemSend?.Invoke(this, e);
            return !e.Cancel;
        }

        public void RaiseStartup()
        {
            Startup?.Invoke(this, EventArgs.Empty);
        }

        public void RaiseQuit()
        {
            Quit?.Invoke(this, EventArgs.Empty);
        }

        public void RaiseNewInspector(object inspector, string folderName)
        {
            NewInspector?.Invoke(this, inspector, folderName);
        }

        public void RaiseInspectorActivate(object inspector, string folderName)
        {
            InspectorActivate?.Invoke(this, inspector, folderName);
        }

        public void RaiseInspectorClose(object inspector, string folderName)
        {
            InspectorClose?.Invoke(this, inspector, folderName);
        }

        public void RaiseNewMailEx(string entryIDCollection)
        {
            NewMailEx?.Invoke(this, entryIDCollection);
        }
    }

    /// <summary>
    /// Events of the items of one folder (or of one item) it is connected to. Subclasses override
    /// the events they handle.
    /// </summary>
    public class ADXOutlookItemsEvents : IDisposable
    {
        private static readonly List<ADXOutlookItemsEvents> connected = new List<ADXOutlookItemsEvents>();

        private object folder;

        public ADXOutlookItemsEvents(ADXAddinModule module)
        {
        }

        /// <summary>Connects to folder (or item); with eventsEnabled false nothing is raised.</summary>
        public void ConnectTo(object folder, bool eventsEnabled, bool recursive = false)
        {
            RemoveConnection();
            this.folder = folder;
            if (eventsEnabled)
                lock (connected)
                    connected.Add(this);
        }

        public void RemoveConnection()
        {
            lock (connected)
                connected.Remove(this);
            folder = null;
        }

        public void Dispose()
        {
            RemoveConnection();
        }

        public virtual void ItemAdd(object item, object sourceFolder)
        {
        }

        /// <summary>Host side: item was added to folder.</summary>
        public static void RaiseItemAdd(object folder, object item)
        {
            ADXOutlookItemsEvents[] targets;
            lock (connected)
                targets = connected.Where(c => c.folder == folder).ToArray();
            foreach (ADXOutlookItemsEvents target in targets)
                target.ItemAdd(item, folder);
        }
    }

    /// <summary>
    /// Events of the one mail it is connected to (close, attachment added, forward). Subclasses
    /// override the events they handle.
    /// </summary>
    public class ADXOutlookItemEvents
    {
        private ItemEvents_10_Event events;

        public ADXOutlookItemEvents(ADXAddinModule module)
        {
        }

        /// <summary>The connected item.</summary>
        public object ItemObj { get; private set; }

        /// <summary>Connects to item; with eventsEnabled false nothing is raised.</summary>
        public void ConnectTo(object item, bool eventsEnabled)
        {
            RemoveConnection();
            ItemObj = item;
            events = eventsEnabled ? item as ItemEvents_10_Event : null;
            if (events == null)
                return;
            events.Close += OnClose;
            events.AttachmentAdd += ProcessAttachmentAdd;
            events.Forward += OnForward;
        }

        public void RemoveConnection()
        {
            if (events != null)
            {
                events.Close -= OnClose;
                events.AttachmentAdd -= ProcessAttachmentAdd;
                events.Forward -= OnForward;
            }
            events = null;
            ItemObj = null;
        }

        public virtual void ProcessClose(ADXCancelEventArgs e)
        {
        }

        public virtual void ProcessAttachmentAdd(object attachment)
        {
        }

        public virtual void ProcessForward(object forward, ADXCancelEventArgs e)
        {
        }

        private void OnClose(ref bool cancel)
        {
            ADXCancelEventArgs e = new ADXCancelEventArgs { Cancel = cancel };
            ProcessClose(e);
            cancel = e.Cancel;
        }

        private void OnForward(object forward, ref bool cancel)
        {
            ADXCancelEventArgs e = new ADXCancelEventArgs { Cancel = cancel };
            ProcessForward(forward, e);
            cancel = e.Cancel;
        }
    }
}
