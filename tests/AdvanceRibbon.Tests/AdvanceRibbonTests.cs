// The plug-in's jobs, through the AdvanceRibbon class set up as the example (the host's part) sets it up.
using System;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.Windows;
using AdvanceRibbon;
using Xunit;

// The AutoCAD stand-in holds static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test first sets up its own ribbon or CUI copy through Host, so the static palette and
/// MENUNAME left by an earlier test are replaced before the plug-in runs.
/// </summary>
public class AdvanceRibbonTests
{
    private static string EnabledMacros(RibbonControl ribbon)
    {
        // Walks the "AC: " tabs in tab, panel and row order, so Modeling gives
        // "^Cgrtcwall,^Cgrtcbill,^Cgrtclayerstandard" before Help's "^Cgrtchelp"; an enabled
        // button with an empty macro would add an empty entry.
        return string.Join(",", Host.AdvanceButtons(ribbon).Where(tb => tb.Item2.IsEnabled).Select(tb => tb.Item2.Macro.Trim()));
    }

    [Fact]
    public void InitializeAdvanceRibbon_DisablesWhatTheLicenceDeniesOnACTabsAndLogsIt()
    {
        RibbonControl ribbon = Host.LoadRibbon();
        StringWriter commandLine = new StringWriter();
        Console.SetOut(commandLine);

        new AdvanceRibbon.AdvanceRibbon().InitializeAdvanceRibbon(17, "VIEWER");

        Assert.False(Host.AdvanceButtons(ribbon).First(tb => tb.Item2.Macro == "^Cgrtcbill ").Item2.IsEnabled);
        // The plain "Home" tab holds the same bill macro, but without the "AC: " prefix it must
        // stay enabled.
        Assert.True(((RibbonButton)ribbon.Tabs[0].Panels[0].Source.Items[0]).IsEnabled);
        // The logged command drops the macro's "^C" prefix and keeps its trailing space.
        Assert.Contains("Invalid command: grtcbill ", commandLine.ToString());
    }

    /// <summary>
    /// An unknown licence name is expected to enable as much as PREMIUM, and no row lists the Help
    /// tab's empty-macro button, so it stays disabled in every case.
    /// </summary>
    [Theory]
    [InlineData("PREMIUM", "^Cgrtcwall,^Cgrtcbill,^Cgrtclayerstandard,^Cgrtchelp")]
    [InlineData("PRO", "^Cgrtcwall,^Cgrtcbill,^Cgrtchelp")]
    [InlineData("STANDARD", "^Cgrtcwall,^Cgrtchelp")]
    [InlineData("VIEWER", "^Cgrtchelp")]
    [InlineData("UNKNOWN", "^Cgrtcwall,^Cgrtcbill,^Cgrtclayerstandard,^Cgrtchelp")]
    public void InitializeAdvanceRibbon_EnablesEachTiersCommandsAndNeverAnEmptyMacro(string strLicence, string strEnabled)
    {
        RibbonControl ribbon = Host.LoadRibbon();

        new AdvanceRibbon.AdvanceRibbon().InitializeAdvanceRibbon(17, strLicence);

        Assert.Equal(strEnabled, EnabledMacros(ribbon));
    }

    [Fact]
    public void InitializeAdvanceRibbon_WithNoRibbonPalette_ChangesNothing()
    {
        RibbonControl ribbon = Host.LoadRibbon();
        IAdvanceRibbon advanceRibbon = new AdvanceRibbon.AdvanceRibbon();
        // After this, the built ribbon is reachable only through the local variable, which shows
        // whether the plug-in touches buttons with no palette set.
        RibbonServices.RibbonPaletteSet = null;

        advanceRibbon.InitializeAdvanceRibbon(17, "VIEWER");

        Assert.True(Host.AdvanceButtons(ribbon).All(tb => tb.Item2.IsEnabled));
    }

    [Fact]
    public void NrRibbonsAdvance_CountsTheACTabs()
    {
        Host.LoadRibbon();

        // Of the three tabs LoadRibbon builds, only "AC: Modeling" and "AC: Help" carry the
        // prefix.
        Assert.Equal(2, new AdvanceRibbon.AdvanceRibbon().nr_ribbons_advance());
    }

    [Theory]
    [InlineData(true, true, "Drafting & Annotation: Home, View|3D Modeling: Home")]
    [InlineData(true, false, "Drafting & Annotation: Home, AC: Modeling, AC: Help, View|3D Modeling: Home, AC: Modeling")]
    [InlineData(false, true, "Drafting & Annotation: Home, Advance Concrete, View|3D Modeling: Home, Advance Documentation")]
    [InlineData(false, false, "Drafting & Annotation: Home, Advance Concrete, AC: Modeling, AC: Help, View|3D Modeling: Home, AC: Modeling, Advance Documentation")]
    public void RemoveOldRibbonTabs_SavesEachWorkspaceWithoutTheFlaggedTabs(bool bRemove91, bool bRemove10, string strTabsLeft)
    {
        string strCuiFile = Host.LoadCui();

        // The data shows the first flag dropping the "AC: " tabs and the second the "Advance ..."
        // tabs, while "Home" and "View" stay.
        new AdvanceRibbon.AdvanceRibbon().RemoveOldRibbonTabs(bRemove91, bRemove10);

        // The workspaces are read back from the file, so this also checks that the change was
        // saved.
        Assert.Equal(strTabsLeft, string.Join("|", Host.WorkspaceTabs(strCuiFile)));
    }

    [Theory]
    [InlineData(null, "2D Drafting")]
    [InlineData("<Workspace Name=\"3D Modeling\"/><Workspace Name=\"3D Visualization\"/>", "3D Visualization")]
    [InlineData("<Workspace Name=\"3D Modeling\"/><Workspace Name=\"Drafting\"/>", "3D Modeling")]
    [InlineData("", "")]
    public void GetWorkspace_Names2DOrVisualizationElseTheFirstElseNone(string strWorkspaces, string strExpected)
    {
        string strCuiFile = Host.LoadCui();
        // Null keeps the sample file; an empty string leaves a section with no workspaces,
        // expected to yield an empty name.
        if (strWorkspaces != null)
            File.WriteAllText(strCuiFile, "<CustomizationSection MenuGroupName=\"ACAD\">" + strWorkspaces + "</CustomizationSection>");

        Assert.Equal(strExpected, new AdvanceRibbon.AdvanceRibbon().getWorkspace());
    }
}
