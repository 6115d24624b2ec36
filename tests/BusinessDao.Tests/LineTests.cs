/*
 * Runs the production-line DAOs against a new database that the fixture builds for each test
 * instance. Rows are added through MProductionLine, MSequence and DAsset, or written directly by
 * the fixture's helpers, and then read back one column at a time. GetList takes either a raw
 * condition appended to its query or a one-row parameter table from P with GUID, SortColumn and
 * SortType. Picker queries return candidate rows with an Icon column that puts rows linked through
 * MNodeRelate first as LightStar and the rest as BlackStar.
 */
using System;
using System.Data;
using System.Linq;
using Xunit;

namespace BusinessDao.Tests
{
    /// <summary>Production lines and their sequences: MProductionLine, MSequence.</summary>
    public class LineTests : StandInFixture
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own DAO and database.
        /// </summary>
        private readonly MProductionLine Dao;

        public LineTests()
        {
            Dao = new MProductionLine(Db);
        }

        /// <summary>
        /// The GUID is chosen here rather than by the DAO, so the test can refer to the line later.
        /// </summary>
        private string AddLine(string number, string name)
        {
            string id = NewId();
            Dao.Add(P("GUID", id, "LineNumber", number, "LineName", name, "CreateUser", "u"));
            return id;
        }

        [Fact]
        public void LinesAreAddedListedUpdatedDeletedAndGivenWithTheirSequences()
        {
            string first = AddLine("R1", "Rolling");
            string second = AddLine("R2", "Rivets");
            MSequence sequences = new MSequence(Db);
            sequences.Add(P("SequenceNumber", "20", "SequenceName", "Cut", "LineID", first));
            sequences.Add(P("SequenceNumber", "10", "SequenceName", "Feed", "LineID", first));
            sequences.Add(P("SequenceNumber", "10", "SequenceName", "Drill", "LineID", second));

            // The condition is appended to the DAO's query as written, so it starts with " and"
            // and carries its own order by.
            string rLines = " and LineNumber like 'R%' order by LineNumber";
            Assert.Equal(new[] { "Rolling", "Rivets" }, Column(Dao.GetList(rLines), "LineName"));
            // With a GUID in the parameters the list narrows to that one line, so the desc sort
            // orders a single row.
            Assert.Equal(new[] { "Rivets" }, Column(Dao.GetList(P("GUID", second, "SortColumn", "LineNumber", "SortType", "desc")), "LineName"));
            DataSet both = Dao.GetLineAndSequence(P());
            // One row per sequence, with the line's GUID repeated. Within a line the rows follow
            // SequenceNumber, so Feed (10) comes before Cut (20).
            Assert.Equal(new[] { first, first, second }, Column(both, "GUID"));
            Assert.Equal(new[] { "Feed", "Cut", "Drill" }, Column(both, "SequenceName"));
            // A GUID in the parameters restricts the result to that line's sequences.
            Assert.Equal(new[] { "Drill" }, Column(Dao.GetLineAndSequence(P("GUID", second)), "SequenceName"));

            Dao.Update(P("GUID", first, "LineName", "Rolling 2", "UpdateUser", "v"));
            Dao.Delete(P("GUID", second));
            Assert.Equal(new[] { "Rolling 2" }, Column(Dao.GetList(rLines), "LineName"));
            // Both remaining sequences belong to the first line and show its new name, so the name
            // is read from the line row.
            Assert.Equal(new[] { "Rolling 2", "Rolling 2" }, Column(Dao.GetLineAndSequence(P()), "LineName"));
        }

        [Fact]
        public void SortTypeOtherThanAscOrDescIsDropped()
        {
            AddLine("S2", "B");
            AddLine("S1", "A");
            // The SortType carries extra statement text. Because it is neither asc nor desc it is
            // dropped, and the rows come back in ascending LineNumber order, compared with an
            // ordinal sort of the same values.
            string[] numbers = Column(Dao.GetList(P("SortColumn", "LineNumber", "SortType", "desc; DELETE FROM MProductionLine")), "LineNumber");
            Assert.Equal(numbers.OrderBy(n => n, StringComparer.Ordinal), numbers);
            // The extra text was not run: the S1 line still exists.
            Assert.Equal(new[] { "A" }, Column(Dao.GetList(" and LineNumber = 'S1'"), "LineName"));
        }

        [Fact]
        public void PickersStarTheLinesWorkCentreAndTheAssetsUnderIt()
        {
            string line = AddLine("P1", "Paint"), other = AddLine("P2", "Press");
            // The linked centre is added second and named "B", so neither insert order nor name
            // order puts it first. Only the star does.
            string otherCentre = AddNamed("MWorkCenter", "WorkCenterName", "A centre"), centre = AddNamed("MWorkCenter", "WorkCenterName", "B centre");
            Link(line, centre, "5");
            DAsset assets = new DAsset(Db);
            string[] ids = { NewId(), NewId(), NewId() };
            for (int i = 0; i < 3; i++)
                assets.Add(P("GUID", ids[i], "AssetBarcode", "A" + i, "AssetName", "Asset " + i));
            // Asset 1 is linked to this line and Asset 2 to the other line. Asset 0 has no link.
            Link(ids[1], line, "4");
            Link(ids[2], other, "4");

            // Every work centre is listed, the linked one first with LightStar.
            DataSet centres = Dao.GetWorkCenter(line);
            Assert.Equal(new[] { centre, otherCentre }, Column(centres, "GUID"));
            Assert.Equal(new[] { "LightStar", "BlackStar" }, Column(centres, "Icon"));
            DataSet underLine = Dao.GetAsset(line);
            // Asset 2 is left out because it belongs to the other line. The unlinked Asset 0 still
            // appears, unstarred.
            Assert.Equal(new[] { "Asset 1", "Asset 0" }, Column(underLine, "AssetName"));
            Assert.Equal(new[] { "LightStar", "BlackStar" }, Column(underLine, "Icon"));
        }

        [Fact]
        public void SequencesAreAddedListedUpdatedAndDeleted()
        {
            MSequence dao = new MSequence(Db);
            string line = NewId();
            dao.Add(P("SequenceNumber", "010", "SequenceName", "Weld", "LineID", line, "CreateUser", "u"));
            dao.Add(P("SequenceNumber", "020", "SequenceName", "Grind", "LineID", line, "CreateUser", "u"));

            // Sorting desc puts 020 Grind first, so guids[0] is Grind and guids[1] is Weld.
            DataSet sorted = dao.GetList(P("LineID", line, "SortColumn", "SequenceNumber", "SortType", "desc"));
            Assert.Equal(new[] { "Grind", "Weld" }, Column(sorted, "SequenceName"));
            string[] guids = Column(sorted, "GUID");
            dao.Update(P("GUID", guids[1], "SequenceName", "Spot weld", "UpdateUser", "v"));
            dao.Delete(P("GUID", guids[0]));
            // Here the raw condition filters by line. The leading zeros in the numbers are kept as
            // written.
            Assert.Equal(new[] { "Spot weld" }, Column(dao.GetList(" and LineID = '" + line + "'"), "SequenceName"));
        }
    }
}
