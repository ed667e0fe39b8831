// Stand-in for the add-in framework's Outlook forms (AddinExpress.OL), with only the members the
// Outlook add-in calls. A forms collection item creates its form class (FormClassName, looked up
// in the loaded assemblies) once per Outlook window it is applied to, and raises the form's
// ADXBeforeFormShow each time.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using AddinExpress.MSO;

namespace AddinExpress.OL
{
    public enum ADXOlCachingStrategy { }

    public enum ADXOlExplorerAllowedDropRegions { }

    public enum ADXOlExplorerItemTypes { olMailItem = 1 }

    public enum ADXOlExplorerLayout { }

    public enum ADXOlInspectorAllowedDropRegions { }

    public enum ADXOlInspectorItemTypes { olMail = 1 }

    public enum ADXOlInspectorLayout { }

    public enum ADXOlInspectorMode { }

    public enum ADXRegionState { Normal }

    public class ADXOlForm : Form
    {
        public delegate void BeforeFormShow_EventHandler();

        public delegate void ADXCloseButtonClickEventHandler(object sender, ADXCloseButtonClickEventArgs e);

        public class ADXCloseButtonClickEventArgs : EventArgs
        {
            public bool CloseForm { get; set; } = true;
        }

        public event BeforeFormShow_EventHandler ADXBeforeFormShow;
        /// <summary>
        /// Nothing in this stub raises ADXCloseButtonClick, so CloseForm is never read. In Add-in
        /// Express the event is raised when the user clicks the form's close button.
        /// </summary>
        public event ADXCloseButtonClickEventHandler ADXCloseButtonClick;

        public ADXRegionState RegionState { get; set; }

        public void RaiseBeforeFormShow()
        {
            ADXBeforeFormShow?.Invoke();
        }
    }

    public class ADXOlFormsManager : Component
    {
        public ADXOlFormsManager(IContainer container)
        {
            container?.Add(this);
            Items = new ADXOlFormsCollection(this);
        }

        public ADXOlFormsCollection Items { get; private set; }

        internal ADXAddinModule Owner { get; private set; }

        public void SetOwner(ADXAddinModule module)
        {
            Owner = module;
        }
    }

    public class ADXOlFormsCollection : Collection<ADXOlFormsCollectionItem>
    {
        private readonly ADXOlFormsManager manager;

        internal ADXOlFormsCollection(ADXOlFormsManager manager)
        {
            this.manager = manager;
        }

        protected override void InsertItem(int index, ADXOlFormsCollectionItem item)
        {
            item.Manager = manager;
            base.InsertItem(index, item);
        }
    }

    public class ADXOlFormsCollectionItem : Component
    {
        private readonly Dictionary<object, ADXOlForm> forms = new Dictionary<object, ADXOlForm>();
        private object currentWindow;

        public ADXOlFormsCollectionItem(IContainer container)
        {
            container?.Add(this);
        }

        internal ADXOlFormsManager Manager { get; set; }

        public bool AlwaysShowHeader { get; set; }
        public ADXOlCachingStrategy Cached { get; set; }
        public bool CloseButton { get; set; }
        public bool Enabled { get; set; } = true;
        public ADXOlExplorerAllowedDropRegions ExplorerAllowedDropRegions { get; set; }
        public ADXOlExplorerItemTypes ExplorerItemTypes { get; set; }
        public ADXOlExplorerLayout ExplorerLayout { get; set; }
        public string FormClassName { get; set; }
        public ADXOlInspectorAllowedDropRegions InspectorAllowedDropRegions { get; set; }
        public ADXOlInspectorItemTypes InspectorItemTypes { get; set; }
        public ADXOlInspectorLayout InspectorLayout { get; set; }
        public ADXOlInspectorMode InspectorMode { get; set; }
        public bool IsDragDropAllowed { get; set; }

        /// <summary>Shows the form in the Outlook window (inspector or explorer), made on first use.</summary>
        public void ApplyTo(object window)
        {
            if (!Enabled)
                return;
            ADXOlForm form;
            if (!forms.TryGetValue(window, out form))
                forms[window] = form = CreateForm();
            currentWindow = window;
            form.RaiseBeforeFormShow();
        }

        public ADXOlForm GetCurrentForm()
        {
            return currentWindow == null ? null : GetForm(currentWindow);
        }

        public ADXOlForm GetForm(object window)
        {
            ADXOlForm form;
            return forms.TryGetValue(window, out form) ? form : null;
        }

        private ADXOlForm CreateForm()
        {
            IEnumerable<System.Reflection.Assembly> assemblies = AppDomain.CurrentDomain.GetAssemblies();
            if (Manager?.Owner != null)
                assemblies = new[] { Manager.Owner.GetType().Assembly }.Concat(assemblies);
            Type formType = assemblies.Select(a => a.GetType(FormClassName)).FirstOrDefault(t => t != null);
            if (formType == null)
                throw new TypeLoadException("Form class " + FormClassName + " was not found.");
            return (ADXOlForm)Activator.CreateInstance(formType);
        }
    }
}
