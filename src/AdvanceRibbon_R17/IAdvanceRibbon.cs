/*
 * Interface with a fixed Guid declaring AdvanceRibbon's public operations: licence filtering, tab
 * removal, tab counting and workspace lookup.
 */
using System;
using System.Runtime.InteropServices;

namespace AdvanceRibbon
{
    [Guid("C7BF015E-D8DA-4d91-B7B4-A2CA3B0494DD")]
    public interface IAdvanceRibbon
    {
        void InitializeAdvanceRibbon(int nACAD_Ver, string strLicence);
        void RemoveOldRibbonTabs(bool bRemove91, bool bRemove10);
        int nr_ribbons_advance();

        string getWorkspace();
    }
}
