// Stand-in for the host program (Microsoft Visio), NOT the real Visio interop assembly.
// Loads the stand-in's plain XML template format (the real .vstx format is not read):
//
//   <StandInVisioDocument>
//     <DocumentSheet> ...rows and cells... </DocumentSheet>
//     <Page name="Page-1" autoSize="1"> ...page sheet cells... <Shape .../>* </Page>     (0..n; none: one blank page)
//     <Master name="Position" nameU="Position"> <Shape .../> </Master>                  (0..n)
//   </StandInVisioDocument>
//
//   <Shape name="..." type="shape|group|1d" text="..." data1=".." data2=".." data3="..">
//     <Cell name="Width" f="1.5"/>                       any cell by name (standard, Char.*, Para.*, GeometryN.*)
//     <User name="owClass" Value='"owPosition"' Prompt='""'/>      a named row; every other attribute
//     <Prop name="owKey" Label='"Key"' Type="0" Invisible="0"/>   is a column of the row, holding a formula
//     <Connection name="owTopCenter" X="Width*0.5" Y="Height"/>
//     <Hyperlink name="owHyperlink" Description='""'/>
//     <Action name="owCollapse" Menu='"Collapse"' Action='QUEUEMARKEREVENT("..."&ID())'/>   a shape menu item
//     <Geometry NoFill="0"> <Vertex X="0" Y="0"/> ... </Geometry>  the next GeometryN section
//     <Shape .../>                                        subshapes (a shape with subshapes is a group)
//   </Shape>
//
// Values are ShapeSheet formulas: strings in double quotes ("" inside), numbers with optional
// units. IDs are given in document order per master or page (first shape 1), so formulas may
// refer to Sheet.N; drops renumber those references.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Office.Interop.Visio.StandIn
{
    internal static class TemplateLoader
    {
        internal const string RootName = "StandInVisioDocument";

        internal static void Load(Document doc, string path)
        {
            XDocument x;
            try { x = XDocument.Load(path); }
            catch (Exception ex) when (ex is System.Xml.XmlException || ex is IOException)
            {
                throw new InvalidDataException("Cannot read the stand-in template " + path + ": " + ex.Message, ex);
            }
            XElement root = x.Root;
            if (root == null || root.Name.LocalName != RootName)
                throw new InvalidDataException(path + " is not a stand-in template (root element <" + RootName + "> expected).");
            foreach (XElement el in root.Elements())
            {
                switch (el.Name.LocalName)
                {
                    case "DocumentSheet":
                        _applySheet(doc.DocumentSheet, el);
                        break;
                    case "Page":
                        {
                            string name = (string)el.Attribute("name");
                            Page page = string.IsNullOrEmpty(name) ? doc.Pages.Add() : doc.Pages.AddNamed(name);
                            page.Background = (short)((string)el.Attribute("background") == "1" ? 1 : 0);
                            if (el.Attribute("autoSize") != null) page.AutoSize = (string)el.Attribute("autoSize") != "0";
                            _applySheet(page.PageSheet, el);
                            foreach (XElement s in el.Elements("Shape")) _buildShape(page.Surface, null, s);
                            break;
                        }
                    case "Master":
                        {
                            string name = (string)el.Attribute("name") ?? throw new InvalidDataException("A <Master> needs a name.");
                            Master m = doc.Masters.Add(name, (string)el.Attribute("nameU"));
                            foreach (XElement s in el.Elements("Shape")) _buildShape(m.Surface, null, s);
                            break;
                        }
                    default:
                        throw new InvalidDataException("Unknown element <" + el.Name.LocalName + "> in " + path + ".");
                }
            }
        }

        private static Shape _buildShape(Surface surface, Shape parent, XElement el)
        {
            Shape s = surface.NewShape(parent);
            s.NameValue = (string)el.Attribute("name");
            s.NameUValue = (string)el.Attribute("nameU");
            string type = ((string)el.Attribute("type") ?? "shape").ToLowerInvariant();
            switch (type)
            {
                case "group": s.IsGroupValue = true; break;
                case "1d": s.OneDim = true; break;
                case "shape": break;
                default: throw new InvalidDataException("Unknown shape type '" + type + "'.");
            }
            s.Text = (string)el.Attribute("text") ?? "";
            s.Data1 = (string)el.Attribute("data1") ?? "";
            s.Data2 = (string)el.Attribute("data2") ?? "";
            s.Data3 = (string)el.Attribute("data3") ?? "";
            _applySheet(s, el);
            foreach (XElement c in el.Elements("Shape")) _buildShape(surface, s, c);
            return s;
        }

        private static void _applySheet(Shape sh, XElement el)
        {
            foreach (XElement c in el.Elements())
            {
                string kind = c.Name.LocalName;
                switch (kind)
                {
                    case "Shape":
                        break;
                    case "Cell":
                        {
                            string name = (string)c.Attribute("name") ?? throw new InvalidDataException("A <Cell> needs a name.");
                            string f = (string)c.Attribute("f") ?? (string)c.Attribute("formula") ?? "";
                            Cell cell = sh.Store.Find(name, true) ?? throw new InvalidDataException("Unknown cell '" + name + "' in " + sh.Name + ".");
                            cell.SetFormula(f);
                            break;
                        }
                    case "Prop":
                    case "User":
                    case "Hyperlink":
                    case "Connection":
                    case "Action":
                        {
                            short sec = kind == "Prop" ? CellNames.SecProp : kind == "User" ? CellNames.SecUser
                                : kind == "Hyperlink" ? CellNames.SecHyperlink : kind == "Action" ? CellNames.SecAction : CellNames.SecConnection;
                            short row = sh.Store.AddRow(sec, (string)c.Attribute("name"));
                            string[] cols = CellNames.Columns(sec, row);
                            foreach (XAttribute a in c.Attributes())
                            {
                                if (a.Name.LocalName == "name") continue;
                                int col = CellNames.ColumnIndex(cols, a.Name.LocalName);
                                if (col < 0) throw new InvalidDataException("Unknown column '" + a.Name.LocalName + "' in a <" + kind + "> row.");
                                sh.Store.FindSrc(sec, row, (short)col, true).SetFormula(a.Value);
                            }
                            break;
                        }
                    case "Geometry":
                        {
                            short sec = CellNames.SecFirstGeometry;
                            while (sh.Store.GetSection(sec, false) != null) sec++;
                            sh.Store.FindSrc(sec, 0, 0, true);
                            foreach (XAttribute a in c.Attributes())
                            {
                                int col = CellNames.ColumnIndex(CellNames.GeometryComponentColumns, a.Name.LocalName);
                                if (col < 0) throw new InvalidDataException("Unknown geometry attribute '" + a.Name.LocalName + "'.");
                                sh.Store.FindSrc(sec, 0, (short)col, true).SetFormula(a.Value);
                            }
                            short r = 1;
                            foreach (XElement v in c.Elements("Vertex"))
                            {
                                foreach (XAttribute a in v.Attributes())
                                {
                                    int col = CellNames.ColumnIndex(CellNames.GeometryVertexColumns, a.Name.LocalName);
                                    if (col < 0) throw new InvalidDataException("Unknown vertex attribute '" + a.Name.LocalName + "'.");
                                    sh.Store.FindSrc(sec, r, (short)col, true).SetFormula(a.Value);
                                }
                                r++;
                            }
                            break;
                        }
                    default:
                        throw new InvalidDataException("Unknown element <" + kind + "> in a sheet.");
                }
            }
        }
    }
}
