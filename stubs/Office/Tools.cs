// Stand-in for Microsoft.Office.Tools.Outlook (VSTO): the add-in's base class, which the stand-in
// host drives as Outlook's VSTO runtime does, and the form-region types.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using Microsoft.Office.Core;

namespace Microsoft.Office.Tools.Outlook
{
    public interface IFormRegion
    {
    }

    public class FormRegionCollectionBase : ReadOnlyCollection<IFormRegion>
    {
        public FormRegionCollectionBase(IList<IFormRegion> list)
            : base(list)
        {
        }
    }

    /// <summary>A form region: a control that Outlook shows with one item.</summary>
    public class FormRegionBase : UserControl, IFormRegion
    {
        public FormRegionBase(Microsoft.Office.Interop.Outlook.FormRegion formRegion)
        {
            OutlookFormRegion = formRegion;
        }

        /// <summary>Raised before the region is first shown.</summary>
        public event EventHandler FormRegionShowing;

        public Microsoft.Office.Interop.Outlook.FormRegion OutlookFormRegion { get; }

        public object OutlookItem => OutlookFormRegion.Item;

        protected override void OnLoad(EventArgs e)
        {
            FormRegionShowing?.Invoke(this, EventArgs.Empty);
            base.OnLoad(e);
        }
    }

    /// <summary>The base of an Outlook add-in; Start, GetRibbon and Stop are the host's side.</summary>
    public abstract class OutlookAddInBase
    {
        public Microsoft.Office.Interop.Outlook.Application Application { get; private set; }

        public event EventHandler Startup;

        public event EventHandler Shutdown;

        protected virtual IRibbonExtensibility CreateRibbonExtensibilityObject()
        {
            return null;
        }

        public void Start(Microsoft.Office.Interop.Outlook.Application application)
        {
            Application = application;
            Startup?.Invoke(this, EventArgs.Empty);
        }

        public IRibbonExtensibility GetRibbon()
        {
            return CreateRibbonExtensibilityObject();
        }

        public void Stop()
        {
            Shutdown?.Invoke(this, EventArgs.Empty);
        }
    }
}
