// Stand-in for AutoCAD's ribbon (Autodesk.Windows, Autodesk.AutoCAD.Ribbon): a ribbon held in memory,
// only the members AdvanceRibbon calls and those the host needs to build it.
using System.Collections.Generic;

namespace Autodesk.Windows
{
    public class RibbonControl
    {
        public List<RibbonTab> Tabs { get; } = new List<RibbonTab>();
        public RibbonTab ActiveTab { get; set; }
    }

    public class RibbonTab
    {
        public string Title { get; set; }
        public List<RibbonPanel> Panels { get; } = new List<RibbonPanel>();
    }

    public class RibbonPanel
    {
        public RibbonPanelSource Source { get; set; }
    }

    public class RibbonPanelSource
    {
        public List<RibbonItem> Items { get; } = new List<RibbonItem>();
    }

    public class RibbonItem
    {
    }

    public class RibbonButton : RibbonItem
    {
        public bool IsEnabled { get; set; } = true;
    }

    public class RibbonRowPanel : RibbonItem
    {
        public List<RibbonItem> Items { get; } = new List<RibbonItem>();
    }
}

namespace Autodesk.AutoCAD.Ribbon
{
    public static class RibbonServices
    {
        // Null until the host sets up a ribbon.
        public static RibbonPaletteSet RibbonPaletteSet { get; set; }
    }

    public class RibbonPaletteSet
    {
        public Autodesk.Windows.RibbonControl RibbonControl { get; set; }
    }

    public class RibbonCommandButton : Autodesk.Windows.RibbonButton
    {
        public string Macro { get; set; }
    }
}
