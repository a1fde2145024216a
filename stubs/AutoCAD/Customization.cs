// Stand-in for AutoCAD's CUI API (Autodesk.AutoCAD.Customization): a CUI file read from and written to
// disk, as plain XML of the stand-in's own shape:
//   <CustomizationSection MenuGroupName="...">
//     <Workspace Name="..."/>
//     <RibbonWorkspace Id="..." Title="..."> <Tab SourceId="..." Title="..."/> </RibbonWorkspace>
//   </CustomizationSection>
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.AutoCAD.Customization
{
    public class CustomizationSection
    {
        private readonly string m_strFileName;
        private readonly XDocument m_doc;

        public CustomizationSection(string fileName)
        {
            m_strFileName = fileName;
            m_doc = XDocument.Load(fileName);
            MenuGroupName = (string)m_doc.Root.Attribute("MenuGroupName");
            Workspaces.AddRange(m_doc.Descendants("Workspace").Select(w => new Workspace { Name = (string)w.Attribute("Name") }));
            foreach (XElement w in m_doc.Descendants("RibbonWorkspace"))
            {
                RibbonWorkspace rw = new RibbonWorkspace { Title = (string)w.Attribute("Title"), Id = (string)w.Attribute("Id") };
                rw.Tabs.AddRange(w.Elements("Tab").Select(t => new RibbonWorkspaceTab
                {
                    TabSourceId = (string)t.Attribute("SourceId"),
                    Tab = new Autodesk.Windows.RibbonTab { Title = (string)t.Attribute("Title") }
                }));
                MenuGroup.RibbonCollection.RibbonContents.Workspaces.Add(rw);
            }
        }

        public string MenuGroupName { get; }
        public WorkspaceCollection Workspaces { get; } = new WorkspaceCollection();
        public MenuGroup MenuGroup { get; } = new MenuGroup();

        // Writes a saved ribbon workspace into the section, in place of the one with that id.
        public string UpdateWSRibbon(string title, string id, XElement saved)
        {
            m_doc.Descendants("RibbonWorkspace").Single(w => (string)w.Attribute("Id") == id).ReplaceWith(saved);
            return title + ": " + saved.Elements("Tab").Count() + " tabs";
        }

        // Writes the section back to the file it was read from; the flag is not used by the stand-in.
        public void Save(bool flag)
        {
            m_doc.Save(m_strFileName);
        }
    }

    public class Workspace
    {
        public string Name { get; set; }
    }

    public class WorkspaceCollection : List<Workspace>
    {
    }

    public class MenuGroup
    {
        public RibbonCollection RibbonCollection { get; } = new RibbonCollection();
    }

    public class RibbonCollection
    {
        public RibbonContents RibbonContents { get; } = new RibbonContents();
    }

    public class RibbonContents
    {
        public RibbonWorkspaceCollection Workspaces { get; } = new RibbonWorkspaceCollection();
    }

    public class RibbonWorkspaceCollection : List<RibbonWorkspace>
    {
    }

    public class RibbonWorkspace
    {
        public string Title { get; set; }
        public string Id { get; set; }
        public RibbonWorkspaceTabCollection Tabs { get; } = new RibbonWorkspaceTabCollection();

        // The workspace as it stands in memory, for CustomizationSection.UpdateWSRibbon.
        public XElement Save()
        {
            return new XElement("RibbonWorkspace", new XAttribute("Id", Id), new XAttribute("Title", Title),
                Tabs.Select(t => new XElement("Tab", new XAttribute("SourceId", t.TabSourceId), new XAttribute("Title", t.Tab.Title))));
        }
    }

    public class RibbonWorkspaceTab
    {
        public Autodesk.Windows.RibbonTab Tab { get; set; }
        public string TabSourceId { get; set; }
    }

    public class RibbonWorkspaceTabCollection : List<RibbonWorkspaceTab>
    {
        public void Remove(string tabSourceId)
        {
            RemoveAll(t => t.TabSourceId == tabSourceId);
        }
    }
}
