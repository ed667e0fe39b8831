using System;
using System.Drawing;
using System.Windows;
using System.Windows.Media;

namespace com.milato.cs4outlook.custom
{
    public static class UIHelper
    {
        /// <summary>
        /// Factor from screen pixels (as Outlook gives window positions) to WPF units: 1 at 96 dpi,
        /// 0.8 at 120 dpi.
        /// </summary>
        public static double CalculateDpiScaleFactor()
        {
            using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
                return 96.0 / graphics.DpiX;
        }

        /// <summary>The nearest element of type T above the child in the visual tree, or null.</summary>
        public static T FindVisualParent<T>(DependencyObject child) where T : DependencyObject
        {
            DependencyObject parent = child == null ? null : VisualTreeHelper.GetParent(child);
            while (parent != null && !(parent is T))
                parent = VisualTreeHelper.GetParent(parent);
            return parent as T;
        }

        /// <summary>The first element of type T below the parent in the visual tree, or null.</summary>
        public static T FindChild<T>(this DependencyObject parent) where T : DependencyObject
        {
            if (parent == null)
                return null;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                T found = child as T ?? FindChild<T>(child);
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
