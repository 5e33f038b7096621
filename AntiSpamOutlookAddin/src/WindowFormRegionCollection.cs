/*
 * Gives typed access to an Outlook window's form regions by picking the AntispamFormRegion out of
 * the base collection.
 */
using System.Collections.Generic;
using Microsoft.Office.Tools.Outlook;

namespace AntiSpamOutlookAddin
{
    [System.Diagnostics.DebuggerNonUserCode]
    sealed class WindowFormRegionCollection : FormRegionCollectionBase
    {
        /// <summary>
        /// Scans in order and returns the first region whose runtime type is exactly
        /// AntispamFormRegion, so subclasses don't match. Returns null if none exists.
        /// </summary>
        internal AntispamFormRegion AntispamFormRegion
        {
            get
            {
                foreach (IFormRegion formRegion in this)
                    if (formRegion.GetType() == typeof(AntispamFormRegion))
                        return (AntispamFormRegion)formRegion;

                return null;
            }
        }

        public WindowFormRegionCollection(IList<IFormRegion> list)
            : base(list)
        {
        }
    }
}
