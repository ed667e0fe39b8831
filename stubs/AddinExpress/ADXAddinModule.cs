// Stand-in for the add-in framework (AddinExpress.MSO): the module an Office host loads, with
// only the members the add-ins call. The host's part is done through these public members:
//   ADXAddinModule.Load(assemblyPath, hostApplication, hostApp, hostMajorVersion)
//       creates the add-in's module class (the assembly's ADXAddinModule subclass), hands it the
//       host object, and refuses a host the module's SupportedApps does not name;
//   module.RaiseAddinStartupComplete()   raises AddinStartupComplete;
//   module.RaiseRibbonBeforeLoad(xml)    raises OnRibbonBeforeLoad, returns the ribbon XML to load;
//   module.GetContainer().Components     the module's controls (ADXControl: Id, Caption, ...);
//   control.PerformClick()               clicks a visible, enabled button (raises OnClick);
//   ADXRibbonCommand.PerformAction(), ADXRibbonMenu.PerformCreate(), the Raise... methods of
//   ADXOutlookAppEvents and ADXOutlookItemsEvents, and of AddinExpress.OL's forms (Forms.cs).
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace AddinExpress.MSO
{
    [Flags]
    public enum ADXOfficeHostApp
    {
        ohaExcel = 1,
        ohaWord = 2,
        ohaOutlook = 4,
        ohaPowerPoint = 8
    }

    public class ADXAddinModule : Component
    {
        private const string AddinsKey = @"Software\Microsoft\Office\Addins\";

        public ADXAddinModule()
        {
            CurrentInstance = this;
        }

        public static ADXAddinModule CurrentInstance { get; private set; }

        public object HostApplication { get; private set; }
        public int HostMajorVersion { get; private set; }

        public string AddinName { get; set; }
        public bool RegisterForAllUsers { get; set; }
        public ADXOfficeHostApp SupportedApps { get; set; }

        public event EventHandler AddinStartupComplete;
        public event ADXRibbonBeforeLoad_EventHandler OnRibbonBeforeLoad;

        public virtual IContainer GetContainer()
        {
            return null;
        }

        /// <summary>
        /// The stand-in host shows the controls straight from the module, so nothing was
        /// installed in the host that would have to be removed.
        /// </summary>
        public virtual void UninstallControls()
        {
        }

        /// <summary>Host side: creates the add-in module of the assembly for this host.</summary>
        public static ADXAddinModule Load(string assemblyPath, object hostApplication, ADXOfficeHostApp hostApp, int hostMajorVersion)
        {
            Type[] types;
            // Under Mono an add-in with WPF types cannot load those (no PresentationFramework); the rest still can.
            try { types = Assembly.LoadFrom(assemblyPath).GetExportedTypes(); }
            catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null && t.IsPublic).ToArray(); }
            Type moduleType = types
                .First(t => t.IsSubclassOf(typeof(ADXAddinModule)) && !t.IsAbstract);
            ADXAddinModule module = (ADXAddinModule)Activator.CreateInstance(moduleType);
            if ((module.SupportedApps & hostApp) == 0)
                throw new NotSupportedException(moduleType.FullName + " does not support " + hostApp + ".");
            module.HostApplication = hostApplication;
            module.HostMajorVersion = hostMajorVersion;
            return module;
        }

        public void RaiseAddinStartupComplete()
        {
            AddinStartupComplete?.Invoke(this, EventArgs.Empty);
        }

        public string RaiseRibbonBeforeLoad(string xml)
        {
            ADXRibbonBeforeLoadEventArgs e = new ADXRibbonBeforeLoadEventArgs(xml);
            OnRibbonBeforeLoad?.Invoke(this, e);
            return e.Xml;
        }

        /// <summary>Registers the add-in for the current user: its assembly under its ProgId.</summary>
        public static void ADXRegister(Type t)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(AddinsKey + ProgIdOf(t)))
            {
                key.SetValue("Assembly", t.Assembly.Location);
                key.SetValue("LoadBehavior", 3);
            }
        }

        public static void ADXUnregister(Type t)
        {
            Registry.CurrentUser.DeleteSubKeyTree(AddinsKey + ProgIdOf(t), false);
        }

        private static string ProgIdOf(Type t)
        {
            ProgIdAttribute progId = (ProgIdAttribute)Attribute.GetCustomAttribute(t, typeof(ProgIdAttribute));
            return progId != null ? progId.Value : t.FullName;
        }
    }

    /// <summary>Passed to click handlers as the clicked control.</summary>
    public interface IRibbonControl
    {
    }

    public delegate void ADXRibbonOnAction_EventHandler(object sender, IRibbonControl control, bool pressed);

    /// <summary>
    /// Common part of the stand-in's ribbon and backstage controls. A control made with a
    /// container is one of its components, so the host finds it there.
    /// </summary>
    public abstract class ADXControl : Component, IRibbonControl
    {
        protected ADXControl()
        {
        }

        protected ADXControl(IContainer container)
        {
            container?.Add(this);
        }

        public string Id { get; set; }
        public string Caption { get; set; }
        public bool Visible { get; set; } = true;
        public bool Enabled { get; set; } = true;

        /// <summary>Host side: a click on the control; a hidden or disabled one takes none.</summary>
        public void PerformClick()
        {
            if (Visible && Enabled)
                Click();
        }

        protected virtual void Click()
        {
        }
    }

    /// <summary>A button that raises OnClick when clicked.</summary>
    public abstract class ADXButtonControl : ADXControl
    {
        protected ADXButtonControl()
        {
        }

        protected ADXButtonControl(IContainer container) : base(container)
        {
        }

        public event ADXRibbonOnAction_EventHandler OnClick;

        protected override void Click()
        {
            OnClick?.Invoke(this, this, false);
        }
    }

    public class ADXBackstageLabelControl : ADXControl
    {
        public ADXBackstageLabelControl(IContainer container) : base(container)
        {
        }
    }

    public class ADXBackstageRegularButton : ADXButtonControl
    {
        public ADXBackstageRegularButton(IContainer container) : base(container)
        {
        }
    }

    public class ADXBackstageButton : ADXButtonControl
    {
        public ADXBackstageButton(IContainer container) : base(container)
        {
        }
    }
}
