// Stand-in for the add-in framework's ribbon controls (AddinExpress.MSO), with only the members
// the add-ins call. Tabs, groups and menus hold their controls in Controls; the host clicks a
// button with PerformClick(), runs a command with PerformAction() (false: the add-in cancelled
// the built-in action) and builds a dynamic menu with PerformCreate() (raises OnCreate).
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AddinExpress.MSO
{
    [System.Flags]
    public enum ADXRibbons : long
    {
        msrOutlookMailCompose = 0x100000,
        msrOutlookExplorer = 0x200000
    }

    public enum ADXRibbonXControlSize
    {
        RibbonControlSizeRegular,
        RibbonControlSizeLarge
    }

    public enum ADXRibbonXItemSize
    {
        RibbonItemSizeLarge = 1
    }

    public class ADXCancelEventArgs : System.EventArgs
    {
        public bool Cancel { get; set; }
    }

    public class ADXRibbonBeforeLoadEventArgs : System.EventArgs
    {
        public ADXRibbonBeforeLoadEventArgs(string xml)
        {
            Xml = xml;
        }

        public string Xml { get; set; }
    }

    public delegate void ADXRibbonBeforeLoad_EventHandler(object sender, ADXRibbonBeforeLoadEventArgs e);

    public delegate void ADXRibbonCommandOnAction_EventHandler(object sender, IRibbonControl control, bool pressed, ADXCancelEventArgs e);

    public delegate void ADXRibbonCreateMenu_EventHandler(object sender, ADXRibbonCreateMenuEventArgs e);

    public class ADXRibbonCreateMenuEventArgs : System.EventArgs
    {
        private readonly ADXRibbonControls controls;

        public ADXRibbonCreateMenuEventArgs(ADXRibbonControls controls)
        {
            this.controls = controls;
        }

        public void AddControl(Component control)
        {
            controls.Add(control);
        }

        public void Clear()
        {
            controls.Clear();
        }
    }

    public class ADXRibbonControls : Collection<Component>
    {
    }

    public class ADXRibbonTab : ADXControl
    {
        public ADXRibbonTab(IContainer container) : base(container)
        {
        }

        public string IdMso { get; set; }
        public ADXRibbons Ribbons { get; set; }
        public ADXRibbonControls Controls { get; } = new ADXRibbonControls();
    }

    public class ADXRibbonGroup : ADXControl
    {
        public ADXRibbonGroup(IContainer container) : base(container)
        {
        }

        public bool CenterVertically { get; set; }
        public ADXRibbonControls Controls { get; } = new ADXRibbonControls();
        public int Image { get; set; }
        public ImageList ImageList { get; set; }
        public Color ImageTransparentColor { get; set; }
        public string InsertAfterIdMso { get; set; }
        public string InsertBeforeIdMso { get; set; }
        public ADXRibbons Ribbons { get; set; }
    }

    public class ADXRibbonButton : ADXButtonControl
    {
        public ADXRibbonButton()
        {
        }

        public ADXRibbonButton(IContainer container) : base(container)
        {
        }

        public string Description { get; set; }
        public int Image { get; set; }
        public ImageList ImageList { get; set; }
        public Color ImageTransparentColor { get; set; }
        public string InsertAfterIdMso { get; set; }
        public ADXRibbons Ribbons { get; set; }
        public string ScreenTip { get; set; }
        public bool ShowCaption { get; set; } = true;
        public ADXRibbonXControlSize Size { get; set; }
    }

    public class ADXRibbonMenu : ADXControl
    {
        public ADXRibbonMenu(IContainer container) : base(container)
        {
        }

        public ADXRibbonControls Controls { get; } = new ADXRibbonControls();
        public bool Dynamic { get; set; }
        public int Image { get; set; }
        public ImageList ImageList { get; set; }
        public Color ImageTransparentColor { get; set; }
        public ADXRibbonXItemSize ItemSize { get; set; }
        public ADXRibbons Ribbons { get; set; }
        public string ScreenTip { get; set; }
        public ADXRibbonXControlSize Size { get; set; }

        public event ADXRibbonCreateMenu_EventHandler OnCreate;

        /// <summary>Host side: the menu is opened; a dynamic one lets the add-in fill it anew.</summary>
        public void PerformCreate()
        {
            if (Dynamic)
                OnCreate?.Invoke(this, new ADXRibbonCreateMenuEventArgs(Controls));
        }
    }

    public class ADXRibbonMenuSeparator : ADXControl
    {
        public ADXRibbonMenuSeparator()
        {
        }

        public ADXRibbonMenuSeparator(IContainer container) : base(container)
        {
        }

        public ADXRibbons Ribbons { get; set; }
    }

    /// <summary>Takes over the host's built-in control IdMso.</summary>
    public class ADXRibbonCommand : ADXControl
    {
        public ADXRibbonCommand(IContainer container) : base(container)
        {
        }

        public string IdMso { get; set; }
        public ADXRibbons Ribbons { get; set; }

        public event ADXRibbonCommandOnAction_EventHandler OnAction;

        /// <summary>Host side: the built-in control is used; false when the add-in cancelled it.</summary>
        public bool PerformAction(bool pressed = false)
        {
            ADXCancelEventArgs e = new ADXCancelEventArgs();
            OnAction?.Invoke(this, this, pressed, e);
            return !e.Cancel;
        }
    }
}
