// The start: does the host's part (AutoCAD's, here its stand-in in stubs/AutoCAD) and calls the plug-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Customization;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.Windows;
using AdvanceRibbon;

public static class Host
{
    // Copies the sample CUI file to a temporary folder and points MENUNAME at the copy, without ".cui".
    public static string LoadCui()
    {
        // A new folder per call: RemoveOldRibbonTabs saves over this copy, so the sample file is
        // never changed.
        string strMenuName = Path.Combine(Directory.CreateTempSubdirectory().FullName, "acad");
        File.Copy(Path.Combine(AppContext.BaseDirectory, "acad.cui"), strMenuName + ".cui");
        Application.SetSystemVariable("MENUNAME", strMenuName);
        return strMenuName + ".cui";
    }

    // Builds a ribbon with one plain tab and two "AC: " tabs and sets it as the ribbon palette.
    public static RibbonControl LoadRibbon()
    {
        // This repeats the Home tab's macro, to show that only the "AC: " copy gets disabled.
        RibbonRowPanel row = new RibbonRowPanel { Items = { Button("^Cgrtcbill "), Button("^Cgrtclayerstandard ") } };
        RibbonControl ribbon = new RibbonControl { Tabs = {
            Tab("Home", Button("^Cgrtcbill ")),
            Tab("AC: Modeling", Button("^Cgrtcwall "), row),
            Tab("AC: Help", Button("^Cgrtchelp "), Button("")) } };
        // The plug-in finds the ribbon here; while this is null, initializing changes nothing.
        RibbonServices.RibbonPaletteSet = new RibbonPaletteSet { RibbonControl = ribbon };
        return ribbon;
    }

    // The command buttons of the "AC: " tabs, row panels included, each with its tab.
    public static IEnumerable<(RibbonTab, RibbonCommandButton)> AdvanceButtons(RibbonControl ribbon)
    {
        return from t in ribbon.Tabs where t.Title.StartsWith("AC: ")
               from i in t.Panels.SelectMany(p => p.Source.Items)
               from b in i is RibbonRowPanel row ? row.Items : new List<RibbonItem> { i }
               // Row panels are opened one level deep; any other item type on an "AC: " tab makes
               // this cast throw.
               select (t, (RibbonCommandButton)b);
    }

    // Each ribbon workspace of a CUI file, read anew, with the tabs it holds.
    public static IEnumerable<string> WorkspaceTabs(string strCuiFile)
    {
        return new CustomizationSection(strCuiFile).MenuGroup.RibbonCollection.RibbonContents.Workspaces
            .Select(rw => rw.Title + ": " + string.Join(", ", rw.Tabs.Select(tab => tab.Tab.Title)));
    }

    private static RibbonTab Tab(string strTitle, params RibbonItem[] items)
    {
        RibbonPanelSource source = new RibbonPanelSource();
        source.Items.AddRange(items);
        return new RibbonTab { Title = strTitle, Panels = { new RibbonPanel { Source = source } } };
    }

    private static RibbonCommandButton Button(string strMacro)
    {
        return new RibbonCommandButton { Macro = strMacro };
    }

    public static void Main()
    {
        string strCuiFile = LoadCui();
        RibbonControl ribbon = LoadRibbon();
        IAdvanceRibbon advanceRibbon = new AdvanceRibbon.AdvanceRibbon();

        advanceRibbon.InitializeAdvanceRibbon(17, "VIEWER");
        Console.WriteLine();
        foreach ((RibbonTab t, RibbonCommandButton b) in AdvanceButtons(ribbon))
            Console.WriteLine(t.Title + " | \"" + b.Macro + "\" | " + (b.IsEnabled ? "enabled" : "disabled"));
        Console.WriteLine("AC: tabs: " + advanceRibbon.nr_ribbons_advance());
        Console.WriteLine("Workspace: " + advanceRibbon.getWorkspace());

        // This rewrites the CUI file, so the workspaces are listed afterwards, read back from
        // disk.
        advanceRibbon.RemoveOldRibbonTabs(true, true);
        Console.WriteLine();
        foreach (string strWorkspace in WorkspaceTabs(strCuiFile))
            Console.WriteLine(strWorkspace);
    }
}
