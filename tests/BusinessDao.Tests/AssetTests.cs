/*
 * Tests of DAsset built on StandInFixture. Assets are added with barcodes, read back through
 * GetList with named filter and sort values or a raw condition, and checked for existence, update
 * and delete. Further tests cover the dropping of an unknown sort type, the starred work-centre
 * and line pickers, and the filling and clearing of an asset's line, work centre, management body
 * and department from linked nodes.
 */
using System;
using System.Data;
using CommonData;
using Xunit;

namespace BusinessDao.Tests
{
    /// <summary>Assets: DAsset, with the nodes of MNodeRelate above them.</summary>
    public class AssetTests : StandInFixture
    {
        private readonly DAsset Dao;

        public AssetTests()
        {
            Dao = new DAsset(Db);
        }

        [Fact]
        public void AssetRecordsAreAddedFoundListedUpdatedAndDeleted()
        {
            string line = NewId();
            string department = NewId();
            // Press gets a department but no type, and Lathe a type but no department, so each
            // missing field is expected to read back as an empty string.
            Dao.Add(P("AssetBarcode", "B-2", "AssetName", "Press", "ProductLineID", line, "DepartmentID", department, "DepartmentName", "Dept", "CreateUserID", "u"));
            Dao.Add(P("AssetBarcode", "B-1", "AssetName", "Lathe", "ProductLineID", line, "AssetType", "Tool", "CreateUserID", "u"));

            Assert.True(Dao.Exists("B-1"));
            Assert.False(Dao.Exists("B-3"));
            Assert.False(Dao.Exists(null));
            DataSet byLine = Dao.GetList(P("ProductLineID", line, "SortColumn", "AssetBarcode", "SortType", "asc"));
            Assert.Equal(new[] { "Lathe", "Press" }, Column(byLine, "AssetName"));
            Assert.Equal(new[] { "Tool", "" }, Column(byLine, "AssetType"));
            Assert.Equal(new[] { "", department }, Column(byLine, "DepartmentID"));
            Assert.Equal(new[] { "", "Dept" }, Column(byLine, "DepartmentName"));
            // The raw condition starts with and, so GetList is expected to add it to a WHERE
            // clause of its own.
            string ofLine = " and ProductLineID = '" + line + "'";
            Assert.Equal(new[] { "Press" }, Column(Dao.GetList(ofLine + " and AssetName = 'Press'"), "AssetName"));

            // guids[1] is Press, sorted after B-1 Lathe; it is renamed Big Press.
            string[] guids = Column(byLine, "GUID");
            Dao.Update(P("GUID", guids[1], "AssetName", "Big Press", "UpdateUserID", "v"));
            Assert.Equal(new[] { "Lathe", "Big Press" }, Column(Dao.GetList(ofLine), "AssetName"));
            // Both GUIDs go in one table, so one Delete removes both assets.
            Dao.Delete(new WorkParameters(Table("GUID", new[] { guids[0] }, new[] { guids[1] }), false));
            Assert.Empty(Dao.GetList(ofLine).Tables[0].Rows);
        }

        [Fact]
        public void SortTypeOtherThanAscOrDescIsDropped()
        {
            string line = NewId();
            Dao.Add(P("AssetBarcode", "S-1", "ProductLineID", line));
            Dao.Add(P("AssetBarcode", "S-2", "ProductLineID", line));
            // The SortType with an appended DELETE is dropped, so the rows come back in barcode
            // order and S-2 still exists afterwards.
            DataSet ds = Dao.GetList(P("ProductLineID", line, "SortColumn", "AssetBarcode", "SortType", "desc; DELETE FROM DAsset"));
            Assert.Equal(new[] { "S-1", "S-2" }, Column(ds, "AssetBarcode"));
            Assert.True(Dao.Exists("S-2"));
        }

        [Fact]
        public void PickersStarTheLinkedWorkCentreAndLine()
        {
            string node = NewId();
            string near = AddNamed("MWorkCenter", "WorkCenterName", "WC A");
            string far = AddNamed("MWorkCenter", "WorkCenterName", "WC B");
            new MProductionLine(Db).Add(P("LineNumber", "01", "LineName", "Line 1"));
            string line = NewId();
            new MProductionLine(Db).Add(P("GUID", line, "LineNumber", "02", "LineName", "Line 2"));
            Link(node, far, "5");
            Link(node, line, "4");

            DataSet centres = Dao.GetWorkCenter(node);
            Assert.Equal(new[] { far, near }, Column(centres, "GUID"));
            Assert.Equal(new[] { "LightStar", "BlackStar" }, Column(centres, "Icon"));
            DataSet lines = Dao.GetProductLine(node);
            Assert.Equal(new[] { "Line 2", "Line 1" }, Column(lines, "LineName"));
            Assert.Equal(new[] { "LightStar", "BlackStar" }, Column(lines, "Icon"));
        }

        [Fact]
        public void NodeChangeFillsTheAssetAndRemovalClearsWhatStandsAboveTheLine()
        {
            string department = NewId(), line = NewId(), asset = NewId();
            new MDepartment(Db).Add(P("GUID", department, "DepartmentName", "Dept"));
            string body = AddNamed("MManagementBody", "ManagementBodyName", "Body");
            string centre = AddNamed("MWorkCenter", "WorkCenterName", "Centre");
            new MProductionLine(Db).Add(P("GUID", line, "LineNumber", "L", "LineName", "Line"));
            Dao.Add(P("GUID", asset, "AssetBarcode", "N-1"));
            // The links chain the asset up through line, work centre and management body to the
            // department.
            Link(asset, line, "4");
            Link(line, centre, "5");
            Link(centre, body, "3");
            Link(body, department, "2");

            // UpdateNodeChange on the asset is expected to copy the ID and name of every node in
            // that chain onto the asset row.
            Dao.UpdateNodeChange(new DataSet { Tables = { Table("NodeID", new[] { asset }) } });
            DataRow row = Dao.GetList(" and AssetBarcode = 'N-1'").Tables[0].Rows[0];
            Assert.Equal(new object[] { line, "Line", centre, "Centre", body, "Body", department, "Dept" }, new[] { row["ProductLineID"], row["ProductLineName"],
                row["WorkCenterID"], row["WorkCenterName"], row["ManagementBodyID"], row["ManagementBodyName"], row["DepartmentID"], row["DepartmentName"] });

            // With true and the line as the node, the fields above the line are expected to turn
            // NULL on its assets, while the line's own ID and name stay.
            Dao.UpdateNodeChange(new DataSet { Tables = { Table("NodeID", new[] { line }) } }, true);
            row = Dao.GetList(" and AssetBarcode = 'N-1'").Tables[0].Rows[0];
            Assert.Equal(new object[] { line, "Line", DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value }, new[] { row["ProductLineID"], row["ProductLineName"],
                row["WorkCenterID"], row["WorkCenterName"], row["ManagementBodyID"], row["ManagementBodyName"], row["DepartmentID"], row["DepartmentName"] });
        }
    }
}
