/*
 * A Windows Forms design-time designer for a parent control that stops the designer grid from
 * being drawn and removes the BackgroundImage and DrawGrid entries from the Properties window.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Windows.Forms.Design;
// Designer that hidden the Control.Backimage( show in a Form's properties window)
namespace Gui.Wizard
{
    /// <summary>
    ///  Designer
    /// </summary>
    public class FootDesigner : ParentControlDesigner
    {
        protected override bool DrawGrid
        {
            get { return false; }
        }
        protected override void PreFilterProperties(IDictionary properties)
        {
            base.PreFilterProperties(properties);
            // The base call fills the dictionary first, so removal must follow it; each entry is
            // checked first because it may be absent.
            if (properties.Contains("BackgroundImage"))
                properties.Remove("BackgroundImage");
            if (properties.Contains("DrawGrid"))
                 properties.Remove("DrawGrid");
        }

    }
}
