using System.IO;
using System.Linq;
using Microsoft.Office.Interop.Visio;
using OrgChart.Tests.Helpers;
using RalraTor.OrgChart.Visio;
using RalraTor.OrgChart.Visio.Data;
using VisioHost;
using Xunit;

namespace OrgChart.Tests.Data
{
    /// <summary>Configure Data (owConfigureData): the mapping form, the Position master, the saved mapping, the data error report.</summary>
    public class ConfigureDataTests
    {
        /// <summary>
        /// Reads a cell's result as a string, so Label cells and number or text properties compare
        /// as the text shown.
        /// </summary>
        private static string _cell(Shape shape, string name) => shape.CellsU[name].get_ResultStrU(VisUnitCodes.visUnitsString);

        /// <summary>
        /// Out is TextWriter.Null so the answerer's "dialog" lines go nowhere; Dialogs.Seen still
        /// records them for the asserts.
        /// </summary>
        private static Host _linked(params string[] csvLines)
        {
            var host = new Host { Out = TextWriter.Null };
            host.NewDrawing();
            host.LinkData(Charts.Csv(csvLines));
            return host;
        }

        [Fact]
        public void Ok_maps_the_Position_master_onto_the_columns_and_saves_the_mapping_in_the_drawing()
        {
            using (Host host = Charts.Mapped())
            {
                Shape master = host.Drawing.Masters["Position"].Shapes[1];
                Assert.Equal("ID", _cell(master, "Prop.owKey.Label"));
                Assert.Equal("ReportsTo", _cell(master, "Prop.owParentKey.Label"));
                Assert.Equal("Dotted", _cell(master, "Prop.owDlr1.Label"));

                // The asserted values show row 2's ID, Name and ReportsTo columns landing in
                // Prop.owKey, owName and owParentKey, the cells whose labels the mapping set to
                // those column names.
                Shape ben = host.DragRow(2);   // linking fills the rows labelled by the columns
                Assert.Equal(new[] { "2", "Ben Ford", "1" }, new[] { "Prop.owKey", "Prop.owName", "Prop.owParentKey" }.Select(c => _cell(ben, c)));

                // what the next start reads back from the drawing
                DataMapping saved = DocDataMapping.GetDataMapping(host.Drawing);
                // An unmapped field comes back as DataField.EmptyDataField rather than null, which
                // is why the second dotted line can be compared by its name.
                Assert.Equal(new[] { "ID", "ReportsTo", "Name", "Dotted", DataField.EmptyDataField.Name },
                             new[] { saved.IdField, saved.ReportsToField, saved.NameField, saved.DottedReportsTo1, saved.DottedReportsTo2 }.Select(f => f.Name));
                Assert.Equal(host.Drawing.DataRecordsets[1].DataConnection.FileName, saved.DataFilePath);
                // The mapping form is filled from MappingPicks, a path that adds nothing to Seen,
                // so Seen stays empty only if no message box or error report opened.
                Assert.Empty(host.Dialogs.Seen);   // clean data: no error report
            }
        }

        [Fact]
        public void With_no_linked_data_it_warns_and_opens_Visios_data_selector()
        {
            using (var host = new Host { Out = TextWriter.Null })
            {
                host.NewDrawing();
                // Queued before the press: Press blocks until the warning box closes, and the
                // answerer clicks this OK from inside the box's message loop.
                host.Dialogs.Answers.Enqueue("OK");
                host.Press("owConfigureData");

                Assert.Equal(new[] { Resource.Dialog_owTitle + ": " + Resource.Warning_NoDataSets }, host.Dialogs.Seen);
                Assert.Equal(new[] { (short)VisUICmds.visCmdDataSelectDataForShapes }, host.App.DoCmdHistory);
            }
        }

        [Fact]
        public void Cancel_leaves_the_drawing_unmapped()
        {
            using (Host host = _linked(Charts.People))
            {
                Shape master = host.Drawing.Masters["Position"].Shapes[1];
                string label = _cell(master, "Prop.owKey.Label");
                host.Dialogs.Answers.Enqueue("Cancel");
                host.Press("owConfigureData");

                // The mapping form has no msgbox_text field and is not a ShowDataErrors, so the
                // answerer records it by its type name.
                Assert.Equal(new[] { Resource.Dialog_owTitle + ": DataMappingForm" }, host.Dialogs.Seen);
                Assert.Null(DocDataMapping.GetDataMapping(host.Drawing));
                Assert.Equal(label, _cell(master, "Prop.owKey.Label"));
            }
        }

        /// <summary>
        /// Each case leaves out one column the hierarchy needs, or maps ID and ReportsTo to the
        /// same column, paired with the warning text expected.
        /// </summary>
        public static TheoryData<string[], string> UnusablePicks => new TheoryData<string[], string>
        {
            { new[] { "NameField=Name", "ReportsToField=ReportsTo" }, Resource.DataMappingErrors_IdNotMapped },
            { new[] { "IdField=ID", "NameField=Name" }, Resource.DataMappingErrors_ReportsToIdNotMapped },
            { new[] { "IdField=ID", "ReportsToField=ReportsTo" }, Resource.DataMappingErrors_NameNotMapped },
            { new[] { "IdField=ID", "ReportsToField=ID", "NameField=Name" }, Resource.DataMappingErrors_IdAndReportsToIdIdentical },
        };

        [Theory]
        [MemberData(nameof(UnusablePicks))]
        public void An_unusable_hierarchy_is_refused_with_its_own_warning(string[] picks, string warning)
        {
            using (Host host = _linked(Charts.People))
            {
                // Order matters: the refused OK puts the warning over the still-open form, so the
                // warning takes the first answer and the form then takes the Cancel.
                host.Dialogs.Answers.Enqueue("OK");       // the warning
                host.Dialogs.Answers.Enqueue("Cancel");   // the mapping form, still open
                host.ConfigureData(picks);

                Assert.Equal(new[] { Resource.Dialog_owTitle + ": " + warning, Resource.Dialog_owTitle + ": DataMappingForm" }, host.Dialogs.Seen);
                // A refused OK followed by Cancel saves no mapping in the drawing.
                Assert.Null(DocDataMapping.GetDataMapping(host.Drawing));
            }
        }

        [Fact]
        public void Data_errors_are_reported_each_in_its_section()
        {
            using (Host host = _linked(
                "ID,Name,ReportsTo",
                "A1,Ada Lane,",
                "B2,Ben Ford,A1",
                "C3,Cleo Marsh,ZZ",     // orphan
                "D4,Dan Reyes,",        // a second top, heading nobody
                "B2,Bea Twin,A1",       // duplicate ID
                "E5,Eve Stone,F6",      // a reporting loop
                "F6,Finn Hale,E5"))
            {
                host.Dialogs.Answers.Enqueue("Close");
                host.ConfigureData("IdField=ID", "NameField=Name", "ReportsToField=ReportsTo");

                // The error report is the only dialog: the answerer reads its text from txtReport,
                // and the queued Close dismisses it.
                string report = Assert.Single(host.Dialogs.Seen);
                // Rows count data lines from 1 below the header, so Cleo is row 3 and Bea row 5;
                // the loop is printed from Eve round to Eve again.
                Assert.Equal(new[]
                {
                    Resource.Dialog_owTitle + ": " + Resource.DataErrors_MappingFieldsHeader,
                    "\t" + Resource.DataErrors_EmployeeID + "\tID",
                    "\t" + Resource.DataErrors_SupervisorID + "\tReportsTo",
                    "",
                    Resource.DataErrors_Header,
                    "",
                    Resource.DataErrors_OrphanHeader,
                    "\tCleo Marsh (row 3)",
                    "",
                    Resource.DataErrors_TopHeader,
                    "\tDan Reyes (row 4)",
                    "",
                    Resource.DataErrors_DuplicatesHeader,
                    "\tBea Twin (row 5)",
                    "",
                    Resource.DataErrors_CircularHeader,
                    "\tEve Stone (row 6) < Finn Hale (row 7) < Eve Stone (row 6)",
                    "",
                }, report.Split(new[] { "\r\n" }, System.StringSplitOptions.None));
                Assert.Equal("ID", DocDataMapping.GetDataMapping(host.Drawing).IdField.Name);   // saved all the same
            }
        }
    }
}
