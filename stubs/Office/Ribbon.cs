// Stand-in for the VSTO ribbon runtime (Microsoft.Office.Tools.Ribbon and
// Microsoft.Office.Core.RibbonControlSize). It keeps what the add-in sets and lets the caller
// raise Load and Click, which Outlook raises for real.
using System;
using System.Collections.Generic;

namespace Microsoft.Office.Core
{
    public enum RibbonControlSize
    {
        RibbonControlSizeLarge
    }
}

namespace Microsoft.Office.Tools.Ribbon
{
    public enum RibbonControlIdType
    {
        Office
    }

    public class RibbonUIEventArgs : EventArgs { }

    public class RibbonControlEventArgs : EventArgs { }

    public delegate void RibbonUIEventHandler(object sender, RibbonUIEventArgs e);

    public delegate void RibbonControlEventHandler(object sender, RibbonControlEventArgs e);

    public class RibbonFactory
    {
        public RibbonTab CreateRibbonTab() { return new RibbonTab(); }

        public RibbonGroup CreateRibbonGroup() { return new RibbonGroup(); }

        public RibbonButton CreateRibbonButton() { return new RibbonButton(); }
    }

    public class RibbonComponent
    {
        public string Name { get; set; }
        public string Label { get; set; }

        /// <summary>
        /// The layout calls do nothing in this stub; in the VSTO ribbon they hold back and then
        /// redo the layout of its controls.
        /// </summary>
        public void SuspendLayout() { }

        public void ResumeLayout(bool performLayout) { }

        public void PerformLayout() { }
    }

    public class RibbonControlId
    {
        public RibbonControlIdType ControlIdType { get; set; }
        public string OfficeId { get; set; }
    }

    public class RibbonTab : RibbonComponent
    {
        public RibbonControlId ControlId { get; } = new RibbonControlId();
        public IList<RibbonGroup> Groups { get; } = new List<RibbonGroup>();
    }

    public class RibbonGroup : RibbonComponent
    {
        public IList<RibbonButton> Items { get; } = new List<RibbonButton>();
    }

    public class RibbonButton : RibbonComponent
    {
        public Microsoft.Office.Core.RibbonControlSize ControlSize { get; set; }
        public System.Drawing.Image Image { get; set; }
        public bool ShowImage { get; set; }

        public event RibbonControlEventHandler Click;

        /// <summary>
        /// Raises Click, as Outlook does when the user presses the button.
        /// </summary>
        public void RaiseClick()
        {
            Click?.Invoke(this, new RibbonControlEventArgs());
        }
    }

    public class RibbonBase
    {
        public RibbonBase(RibbonFactory factory)
        {
            Factory = factory;
        }

        public RibbonFactory Factory { get; }
        public IList<RibbonTab> Tabs { get; } = new List<RibbonTab>();
        public string Name { get; set; }
        public string RibbonType { get; set; }

        public event RibbonUIEventHandler Load;

        /// <summary>
        /// Raises Load, as Outlook does when it shows the ribbon.
        /// </summary>
        public void RaiseLoad()
        {
            Load?.Invoke(this, new RibbonUIEventArgs());
        }

        public void SuspendLayout() { }

        public void ResumeLayout(bool performLayout) { }

        /// <summary>
        /// This method is empty in this stub, so disposing releases nothing; the VSTO base class
        /// disposes the ribbon's components.
        /// </summary>
        protected virtual void Dispose(bool disposing) { }
    }
}
