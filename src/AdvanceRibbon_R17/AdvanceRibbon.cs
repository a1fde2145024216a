/*
 * Enables or disables the buttons on ribbon tabs titled with the "AC: " prefix according to a
 * licence string, and can strip such tabs or "Advance " tabs from the workspaces of the current
 * CUI file. The constructor caches the ribbon control in a static field; InitializeAdvanceRibbon
 * stores the licence and then calls AdvanceRibbonParser, which walks tabs, panels and row panels
 * and passes each button to RibbonButtonParser. That method trims the button macro with
 * CleanCommandString and asks IsCommandValidForLicence, which checks one of three command lists.
 * The constructor therefore has to run while a ribbon palette set exists, before parsing starts.
 * All diagnostics go to the active document's command line through LogEvent.
 */
using System;
using System.Xml.Linq;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Autodesk.Windows;
using Autodesk.AutoCAD;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Customization;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Ribbon;
using Microsoft.Win32;

namespace AdvanceRibbon
{
    /// <summary>
    /// The fixed Guid gives the class a stable COM class identity, separate from the interface's
    /// own Guid.
    /// </summary>
    [Guid("770CAF87-5695-4a7a-9FE4-9B41C0784CD6")]
    public class AdvanceRibbon : IAdvanceRibbon
    {
        #region Private Declarations
        //Members
        private static RibbonControl ribbonControl;
        /// <summary>
        /// Static, so values set through one instance are seen by every instance.
        /// </summary>
        private static int m_nAcadVer;
        /// <summary>
        /// Compared case-sensitively; only exact "PREMIUM", "PRO", "STANDARD" or "VIEWER" pick a
        /// rule, and any other value enables every button.
        /// </summary>
        private static string m_strLicence;

        //Strings
        private string[] strAllRibbonsIds = new string[] { };

        //Dlls
        [DllImport("acad.exe", CharSet = CharSet.Auto,
          CallingConvention = CallingConvention.Cdecl)]
        static extern int ads_queueexpr(string strExpr);

        [DllImport("acad.exe", EntryPoint = "?acedPostCommand@@YAHPEB_W@Z", CharSet = CharSet.Auto,
         CallingConvention = CallingConvention.Cdecl)]
        static extern int acedPostCommand(string strExpr);
        #endregion

        /// <summary>
        /// With no palette set, ribbonControl keeps its previous value (null on first use), and a
        /// later parse then throws inside its try and only logs.
        /// </summary>
        public AdvanceRibbon()
        {

            if (IS_NULL(RibbonServices.RibbonPaletteSet)) return;

            ribbonControl = RibbonServices.RibbonPaletteSet.RibbonControl;
        }
        
        /// <summary>
        /// Messages get no line break added, so callers that want a new line put "\n" in the text
        /// themselves.
        /// </summary>
        public void LogEvent(string strMessage)
        {
            Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(strMessage);
        }

        /// <summary>
        /// A plain reference test; the catch path treats any failure as null, so callers bail out.
        /// </summary>
        private bool IS_NULL(object obj)
        {
            try
            {
                if (obj == null) return true;
                else return false;
            }
            catch (System.Exception ex)
            {
                LogEvent("Exception in IS_NULL!!\n" + ex.ToString());
                return true;
            }
        }

        /// <summary>
        /// The licence must be stored before AdvanceRibbonParser runs, because
        /// IsCommandValidForLicence reads m_strLicence.
        /// </summary>
        public void InitializeAdvanceRibbon(int nACAD_Ver, string strLicence)
        {
            try
            {
                if (IS_NULL(RibbonServices.RibbonPaletteSet)) return;

                m_nAcadVer = nACAD_Ver;
                m_strLicence = strLicence;
                System.DateTime dtNow = System.DateTime.Now;

                // Time parts are not zero padded, so 09:05:07 is logged as 9:5:7.
                LogEvent("\n" + dtNow.Hour.ToString() + ":" + dtNow.Minute.ToString() + ":" + dtNow.Second.ToString());
                LogEvent("Entered in AdvanceRibbon, licence: " + strLicence);

                AdvanceRibbonParser();

            }
            catch (SystemException SE)
            { LogEvent("Exception in InitializeAdvanceRibbon!!\n" + SE.ToString()); }
        }

        #region Check AR tabs for compatible commands

        /// <summary>
        /// Under VIEWER only these commands stay enabled. Entries are lowercase and end in a space
        /// because macros are matched after their first two characters are dropped and the text is
        /// lowercased, with no trimming; a macro of two prefix characters followed by "GRTCABOUT "
        /// becomes "grtcabout " and matches.
        /// </summary>
        private List<string> m_listViewerActiveCommands = new List<string> { "grtcucs ", "grtcliveupdateautocheck ", "grtcliveupdatedisplay ", "grtcconfigqnew ", 
            "grtcdblclkmodel ", "grtcponsel ", "grtcbrowser ", "grtcabout ", "grtchelp ", "grtcselftraining ", "grtcdisptype ", "grtcsetucs ", 
            "grtcstylepage ", "grtcxxx ", "grtcdebugpolygon ", "grtcloadas ", "grtcliveupdate ", "grtcbactiv ", "grtcbview ", "grtcsactive ", 
            "grtcsvis ", "grtcsnext ", "grtcsprev ", "grtcsproperties ", "grtcelproperties ", "grtcpproperties ", "grtcweb ", "grtcsupport ", 
            "grtccontact ", "grtcadvantage ", "grtcbproperties ", "grtcdactive ", "grtcdproperties ", "grtcdblclkdraft ", "grtcdocviewcontextmenu ", 
            "grtcplactive ", "grtcplproperties ", "grtcdblclkdoc ", "grtcplrefresh ", "grtcregen ", "grtcoeload ", "grtcresupd ", "grtcdumplog ", 
            "grtcsymproperties ", "grtcsymtransf ", "grtcannotman ", "grtcsymbolman ", "grtcrebarproperties ", "grtcrepartproperties ", "grtcreparttest ", 
            "grtcmeshproperties ", "grtcrepartmeshproperties ", "grtcrdimproperties ", "grtcrdimtest ", "grtcrdimold ", "grtcbentmeshproperties ", 
            "grtcrepartbentmeshproperties ", "grtcmeshcutproperties ", "grtcmeshcutregen ", "grtcdimtransf ", "grtcdimtest ", "grtclistproperties ", "grste ", 
            "grtcdynamicreinforcementproperties ", "grtcroofproperties " };

        /// <summary>
        /// Under STANDARD these commands are disabled and all others enabled; entries carrying an
        /// option, such as "grtcrebardetailing _g ", match only a macro with exactly that text.
        /// </summary>
        private List<string> m_listStdDisabledCommands = new List<string> { "grtcbill ", "grtclayerstandard ", "grtcexportto3ddwg ", "grtcstairs ", "grtcprecaststairpbm ", "grtcprecaststairsb ", "grtcelconv ",
            "grtcexparche ", "grtcelsolid ", "grtcbindacistostructural ", "grtcunbindacisfromstructural ", "grtcconverttostructural ", "grtciso ", "grtcimparchedxf ",
            "grtccreatedrawingset ", "grtcrepartmesh ", "grtcrepartmeshupdate ", "grtcrepartmeshaddhole ", "grtcrepartmeshmodify ", "grtcrepartmeshdelhole ",
            "grtcdefineview ", "grtcrebar3dviewer ", "grtcmeshscraps ", "grtcmeshscrapsoptimize ", "grtcmaterialsmanager ", "grtcrebarweightestimate ",
            "grtcsketchtranslate ", "grtcsketchintersect ", "grtcsketchintersectplane ", "grtcsketchonline ", "grtcsketchangle ", "grtcsketchdistance ",
            "grtcsketchfactor ", "grtcsketchvector ", "grtcsketchline ", "grtcsketchplane ", "grtcsketchcolorlegend ", "grtcsketchrestoreall ", "grtcinsertdynamicreinforcement ", "grtccopydynamicreinforcement ", "grtcdefinedynamicreinforcement ", "grtcsavedynamicreinforcement ", "grtcclosedynamicreinforcement ", "grtcrenumbersolutionsreference ", "grtcsolutionvisibilityproperties ", "grtcsolutionmultiplicationfactor ", "grtccomposingdynamicreinforcement ", "grtcrebarnewelevation ", "grtcrebarnewsection ", "grtcrebarnewneisometry ", "grtcrebarnewnwisometry ", "grtcrebarnewseisometry ", "grtcrebarnewswisometry ", "grtcroof ", "grtcbindstructural ", "grtcramp ", "grtcfusesurface ", "grtcdbcreate ", "grtcdbcreatefromdwg ", "grtcdbconnect ", "grtcdbcheckin ", "grtcdbcheckout ", "grtcdbupdate ", "grtcdbrefresh ", "grtcdbhighlight ", "grtcrebardetailing _g ", "grtcrebardetailing _c ", "grtcmaterialmanager ", "grtcrebarclashcheck ", "grtccomposingdynamicreinforcement " };

        /// <summary>
        /// Under PRO these commands are disabled and all others enabled.
        /// </summary>
        private List<string> m_listProDisabledCommands = new List<string> { "grtclayerstandard ", "grtcexparche ","grtcimparchedxf ","grtccreatedrawingset ", "grtcmaterialsmanager ", "grste ", "grtcsketchtranslate ",
            "grtcsketchintersect " ,"grtcsketchintersectplane " ,"grtcsketchonline " ,"grtcsketchangle " ,"grtcsketchdistance ",
            "grtcsketchfactor " ,"grtcsketchvector " ,"grtcsketchline " ,"grtcsketchplane " ,"grtcsketchcolorlegend " ,"grtcsketchrestoreall ", "grtcdefinedynamicreinforcement ", 
            "grtcsavedynamicreinforcement ", "grtcclosedynamicreinforcement ", "grtcdbcreate ", "grtcdbcreatefromdwg ", "grtcdbconnect ", "grtcdbcheckin ", "grtcdbcheckout ", "grtcdbupdate ", "grtcdbrefresh ", 
            "grtcdbhighlight ", "grtcmaterialmanager ", "grtcrebarweightestimate ", "grtccomposingdynamicreinforcement " };
        #endregion

        #region Remove, parser and modify

        private void AdvanceRibbonParser()
        {
            LogEvent("Viewer Commands - " + m_listViewerActiveCommands.Count.ToString() + 
                     "\nStandard Commands - " + m_listStdDisabledCommands.Count.ToString() + 
                     "\nPro Commands - " + m_listProDisabledCommands.Count.ToString());

            // A single exception stops the whole walk, leaving the remaining buttons and tabs as
            // they were.
            try
            {
                foreach (RibbonTab t in ribbonControl.Tabs)
                {
                    if (t.Title.StartsWith("AC: "))
                    {
                        LogEvent("\n" + t.Title);
                        // Each matching tab is activated in turn, so the last "AC: " tab processed
                        // is left active.
                        ribbonControl.ActiveTab = t;

                        foreach (RibbonPanel p in t.Panels)
                        {
                            // For each item in each panel, activate it
                            foreach (RibbonItem itemActive in p.Source.Items)
                            {
                                // Only top-level buttons and buttons one level inside a
                                // RibbonRowPanel are checked; other item kinds and deeper nesting
                                // are not visited.
                                if (itemActive is RibbonButton)
                                {
                                    RibbonButtonParser(itemActive);                                                                       
                                }

                                if (itemActive is RibbonRowPanel)
                                {
                                    foreach (RibbonItem item in ((RibbonRowPanel)itemActive).Items)
                                    {
                                        if (item is RibbonButton)
                                        {
                                            RibbonButtonParser(item);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                LogEvent("FILTER DONE!!!!! I love this line.");
            }
            catch (SystemException SE)
            {
                LogEvent("Exception in FilterAdvanceRibbon!!\n" + SE.ToString());
            }


        }

        private void RibbonButtonParser(RibbonItem itemActive)
        {
            try
            {
                RibbonButton itemButton = itemActive as RibbonButton;

                // The direct cast throws InvalidCastException for a button that is not a
                // RibbonCommandButton; that is logged and the button's state is left unchanged.
                string strActive = ((RibbonCommandButton)itemButton).Macro;

                // A null or empty macro becomes null here, ToLower in IsCommandValidForLicence
                // then fails, and the button ends up disabled under every licence, even PREMIUM.
                strActive = CleanCommandString(strActive);

                // Setting true explicitly also re-enables a button disabled by an earlier run
                // under a stricter licence.
                if (IsCommandValidForLicence(strActive))
                    itemButton.IsEnabled = true;
                else
                {
                    itemButton.IsEnabled = false;
                    LogEvent("Invalid command: " + strActive);
                }

            }
            catch (SystemException SE)
            {
                LogEvent("Exception in RibbonItemsParser!!\n" + SE.ToString());
            }
        }
        
        /// <summary>
        /// PREMIUM and unknown licences allow everything, PRO and STANDARD allow everything outside
        /// their list, and VIEWER allows only its list; a lowercase "pro", for example, falls to
        /// default and allows everything.
        /// </summary>
        private bool IsCommandValidForLicence(string strCommand)
        {
            try
            {
                strCommand = strCommand.ToLower();
                switch (m_strLicence)
                {
                    case "PREMIUM":
                        return true;
                    case "PRO":
                        if (!m_listProDisabledCommands.Contains(strCommand))
                            return true;
                        break;
                    case "STANDARD":
                        if (!m_listStdDisabledCommands.Contains(strCommand))
                            return true;
                        break;
                    case "VIEWER":
                        if (m_listViewerActiveCommands.Contains(strCommand))
                            return true;
                        break;
                    default:
                        return true;
                }
                // Reached only through a break, meaning the command is on a PRO or STANDARD
                // disabled list or missing from the VIEWER list.
                return false;
            }
            catch (System.Exception ex)
            {
                LogEvent("Exception in IsCommandValidForLicence!!\n" + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Drops the first two characters of the macro; a two-character macro yields an empty
        /// string, and a one-character macro makes Remove throw, which is logged and returned as
        /// null.
        /// </summary>
        private string CleanCommandString(string strCommand)
        {
            try
            {
                if (String.IsNullOrEmpty(strCommand)) return null;
                return strCommand.Remove(0, 2);
            }
            catch (System.Exception ex) { LogEvent("Exception in CleanCommandString!!\n" + ex.ToString()); return null; }
        }
        #endregion

        #region Remove Tabs
        /// <summary>
        /// Reads the ribbon control fresh from RibbonServices rather than the cached field, and
        /// counts the tabs carrying the "AC: " prefix.
        /// </summary>
        public int nr_ribbons_advance()
        {
            RibbonControl ribbon = RibbonServices.RibbonPaletteSet.RibbonControl;
            int n = 0;
            foreach (RibbonTab t in ribbon.Tabs)
            {
                if (t.Title.StartsWith("AC: "))
                    { n++; }
            }
            return n;
        }

        /// <summary>
        /// bRemove10 selects tabs titled "AC: …" and bRemove91 those titled "Advance …"; both may
        /// be set. Each changed workspace is written back, and the CUI file is saved once at the
        /// end.
        /// </summary>
        public void RemoveOldRibbonTabs(bool bRemove91, bool bRemove10)
        {
            // Any SystemException is swallowed with no log message, so edits made before the
            // failure are not saved.
            try
            {
                LogEvent("Remove All Tabs: " + bRemove91.ToString() + bRemove10.ToString());

                //Find the CUI
                string strMenuFile = Autodesk.AutoCAD.ApplicationServices.Application.GetSystemVariable("MENUNAME").ToString();
                // The CUI path comes from the MENUNAME system variable with ".cui" appended.
                strMenuFile += ".cui";
                CustomizationSection cs;

                //Loads the file.  Keep in mind there is an override to permit path/file to be passed as well
                cs = new CustomizationSection(strMenuFile);

                if (IS_NULL(cs))
                    return;

                LogEvent("CUI Name: " + cs.MenuGroupName);
                //Grab the ribbon
                RibbonWorkspaceCollection ribbonWorkspaces = cs.MenuGroup.RibbonCollection.RibbonContents.Workspaces;

                if (IS_NULL(ribbonWorkspaces))
                    return;

                // For now we save it if we removed (modified) it.
                bool bShouldSave = false;

                //Loop through and find the old tab.  Removal can only be done using the Id.
                for (int i = 0; i < ribbonWorkspaces.Count; i++)
                {
                    RibbonWorkspace rw = ribbonWorkspaces[i];

                    if (IS_NULL(rw))
                        continue;

                    LogEvent("WorkspaceRibbon: " + rw.Title + "\n");
                    RibbonWorkspaceTabCollection wsTabs = rw.Tabs;
                    // A workspace with no tab collection ends the whole method, so later
                    // workspaces are skipped and nothing is saved.
                    if (IS_NULL(wsTabs))
                       return;

                    bool bWorkspaceChanged = false;

                    // Remove our old Ribbons
                    for (int j = 0; j < wsTabs.Count; j++)
                    {
                        RibbonWorkspaceTab tab = wsTabs[j];

                        LogEvent("WorkspaceTab: " + tab.Tab.Title);

                        //Ribbon Tab of concern
                        Autodesk.Windows.RibbonTab rt = tab.Tab;
                       
                        bool bRemoveTheTab = false;

                        if ((bRemove10 && rt.Title.StartsWith("AC: ")) ||
                            (bRemove91 && rt.Title.StartsWith("Advance ")))
                            bRemoveTheTab = true;

                        if (bRemoveTheTab)
                        {
                            wsTabs.Remove(tab.TabSourceId);
                            LogEvent("Tabs: " + wsTabs.Count);
                            LogEvent("Tab Removed: " + rt.Title);
                            bWorkspaceChanged = true;                        
                            // Stepping back keeps the index on the tab that moved into the freed
                            // slot; removing index 2 of 5 moves the old index 3 to 2, which the
                            // next pass reads.
                            j--; // Because the Ribbon tab was removed
                        }                            
                    }

                    //Update the workspace that was changed
                    if (bWorkspaceChanged)
                    {
                        // The edited workspace is written back into the section, looked up by its
                        // title and id, with the content from rw.Save().
                        string strReturned = cs.UpdateWSRibbon(rw.Title, rw.Id, rw.Save());
                        LogEvent("Updated: " + rw.Title + " " + rw.Id + " " + strReturned);
                        // The same workspace index is visited again; once its matching tabs are
                        // gone no change is flagged, so the loop moves on.
                        i--;
                        bShouldSave = true;
                    }                   
                }

                if (bShouldSave)
                {
                    LogEvent("CUI Modified, save!");
                    cs.Save(true);
                }
            }
            catch (SystemException)
            {
            }
        }
        #endregion

        /// <summary>
        /// Returns the first workspace, in collection order, whose name contains "2D", "2d" or
        /// "Visualization"; otherwise the first workspace, or "" when there are none. For the names
        /// "3D Modeling", "Visualization", "2D Drafting" it returns "Visualization".
        /// </summary>
        public string getWorkspace()
        {
            string strMenuFile = Autodesk.AutoCAD.ApplicationServices.Application.GetSystemVariable("MENUNAME").ToString();
            strMenuFile += ".cui";
            CustomizationSection cs;

            //Loads the file.  Keep in mind there is an override to permit path/file to be passed as well
            cs = new CustomizationSection(strMenuFile);

            WorkspaceCollection workspaces = cs.Workspaces;
            int nCount = workspaces.Count;

            for (int i = 0; i < nCount; i++)
            {
                Workspace workspace = workspaces[i];
                string strTitle = workspace.Name;
                if (strTitle.Contains("2D") || strTitle.Contains("2d"))
                    return workspace.Name;
                else if (strTitle.Contains("Visualization"))
                    return workspace.Name;
            }
            if (nCount > 0)
                return workspaces[0].Name;

            return "";
        }
    
    }

}
