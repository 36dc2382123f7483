using System.Linq;
using Microsoft.Office.Interop.Visio;
using OrgChart.Tests.Helpers;
using RalraTor.OrgChart.Visio.Data;
using Xunit;

namespace OrgChart.Tests.Data
{
    /// <summary>The hierarchy rules the data jobs rest on: DataTree over a linked CSV file.</summary>
    public class DataTreeTests
    {
        /// <summary>
        /// Each call opens its own application and blank drawing, so no tree shares data with
        /// another; the column names ID, ReportsTo and Name are fixed, whatever the CSV header
        /// holds.
        /// </summary>
        private static DataTree _tree(DataMapping.enumMappingType type, params string[] csvLines)
        {
            Document drawing = new ApplicationClass().Documents.Add("");
            DataRecordset rs = drawing.DataRecordsets.Add(Charts.Csv(csvLines));
            return new DataTree(rs, "ID", "ReportsTo", "Name", type);
        }

        private static string _parentOf(DataTree tree, string name) =>
            tree.NodeList.Single(n => n.Name == name).ParentNode?.Name;

        /// <summary>
        /// In the first case the column is numeric, so the test passes only if the doubles become
        /// the text "1" again, since OrgId is compared with the string given; the second case mixes
        /// a lower-case "e5" among upper-case IDs.
        /// </summary>
        [Theory]
        [InlineData("1", "2", "3", "4", "5")]        // numeric column: the recordset gives doubles
        [InlineData("A1", "B2", "C3", "D4", "e5")]   // text column
        public void Each_person_hangs_under_the_row_whose_ID_is_their_ReportsTo(string ada, string ben, string cleo, string dan, string eve)
        {
            DataTree tree = _tree(DataMapping.enumMappingType.ID,
                "ID,Name,ReportsTo",
                ada + ",Ada,",
                cleo + ",Cleo," + ada,
                ben + ",Ben," + ada,
                dan + ",Dan," + ben,
                eve + ",Eve," + ben);

            DataTreeNode top = Assert.Single(tree.TopNodes);
            Assert.Equal("Ada", top.Name);
            Assert.Equal(ada, top.OrgId);
            Assert.Equal(new[] { "Ben", "Cleo" }, top.Children.Select(c => c.Name));   // sorted by name
            Assert.Equal("Ada", _parentOf(tree, "Ben"));
            Assert.Equal("Ben", _parentOf(tree, "Eve"));
            // Ada is level 1, Ben and Cleo level 2, Dan and Eve level 3, so levels start at 1 at
            // the top.
            Assert.Equal(new[] { 1, 2, 2, 3, 3 }, tree.NodeList.Select(n => n.Level).OrderBy(l => l));
            // The count takes in everyone below, not only direct reports: Ben, Cleo, Dan and Eve
            // make 4.
            Assert.Equal(4, top.DescendantCount);
            Assert.Empty(tree.OrphanNodes);
            Assert.Empty(tree.DuplicateNodes);
        }

        [Fact]
        public void Orphans_tops_and_duplicates_are_told_apart_and_rows_with_no_ID_left_out()
        {
            DataTree tree = _tree(DataMapping.enumMappingType.ID,
                "ID,Name,ReportsTo",
                "A1,Ada,",
                "B2,Ben,A1",
                ",Nobody,A1",        // no ID: not a person of the chart
                "C3,Cleo,ZZ",        // manager not in the data
                "D4,Dan,C3",
                "E5,Eve,",           // a second top
                "b2,Bea,A1");        // the same ID as Ben in other case

            // Nodes keep file order and the row with an empty ID is missing; Bea is still a node
            // although her ID repeats Ben's.
            Assert.Equal(new[] { "Ada", "Ben", "Cleo", "Dan", "Eve", "Bea" }, tree.NodeList.Select(n => n.Name));
            Assert.Equal(new[] { "Ada", "Eve" }, tree.TopNodes.Select(n => n.Name));
            DataTreeNode orphan = Assert.Single(tree.OrphanNodes);
            Assert.Equal("Cleo", orphan.Name);
            Assert.True(orphan.IsOrphanNode);
            Assert.Equal("Cleo", _parentOf(tree, "Dan"));   // an orphan still heads its own people
            // Dan is at level 2 under Cleo, so the orphan Cleo counts as level 1, like a top.
            Assert.Equal(2, tree.GetNodeById("D4").Level);
            // B2 and b2 count as the same ID, and the later row, Bea, is the one listed as the
            // duplicate.
            Assert.Equal("Bea", Assert.Single(tree.DuplicateNodes).Name);
        }

        [Fact]
        public void Ids_written_with_a_trailing_point_nought_still_match_the_ReportsTo_written_the_same_way()
        {
            // X and Z make both columns text, so "1.0" and "2.0" stay as written, and the match
            // rests on ID and ReportsTo being written alike.
            DataTree tree = _tree(DataMapping.enumMappingType.ID, "ID,Name,ReportsTo", "1.0,Ada,", "2.0,Ben,1.0", "X,Xia,2.0", "Z,Zed,X");   // text columns

            Assert.Equal("Ada", _parentOf(tree, "Ben"));
            Assert.Equal("Ben", _parentOf(tree, "Xia"));
            Assert.Empty(tree.OrphanNodes);
        }

        [Fact]
        public void When_the_ReportsTo_column_is_gone_from_the_data_everyone_is_a_top()
        {
            // The header has Boss where DataTree is told ReportsTo, so nobody has a manager and
            // Ben does not hang under Ada.
            DataTree tree = _tree(DataMapping.enumMappingType.ID, "ID,Name,Boss", "1,Ada,", "2,Ben,1");

            Assert.Equal(new[] { "Ada", "Ben" }, tree.TopNodes.Select(n => n.Name));
        }

        [Fact]
        public void In_a_WBS_mapping_the_code_gives_the_parent()
        {
            // The parent comes from dropping the last dotted part: 1.2 and 1.1 go under 1, and
            // 1.1.1 under 1.1, which makes Payroll's level 3.
            DataTree tree = _tree(DataMapping.enumMappingType.WBS,
                "ID,Name,ReportsTo",
                "1,Board,",
                "1.2,Sales,",
                "1.1,Finance,",
                "1.1.1,Payroll,9");   // the ReportsTo column is not read

            Assert.Equal("Board", Assert.Single(tree.TopNodes).Name);
            Assert.Equal("Board", _parentOf(tree, "Sales"));
            Assert.Equal("Finance", _parentOf(tree, "Payroll"));
            Assert.Equal(3, tree.GetNodeById("1.1.1").Level);
        }
    }
}
