/*
 * Tests MProductBarcodeTemplate, which keeps numbered versions of a template file for each product
 * and template type. AddVersion asks GetNewVersion for the next number and then stores the file
 * bytes under it, and Files reads the bytes back in version order. Updates with a file replace the
 * stored bytes and updates with null keep them. The grid pairs the current version with every
 * version row, and Delete marks a row invalid rather than removing it.
 */
using System.Data;
using System.Linq;
using Xunit;

namespace BusinessDao.Tests
{
    /// <summary>Barcode templates with their files: MProductBarcodeTemplate.</summary>
    public class TemplateTests : StandInFixture
    {
        private readonly MProductBarcodeTemplate Dao;

        public TemplateTests()
        {
            Dao = new MProductBarcodeTemplate(Db);
        }

        private void AddVersion(string line, string enabled, byte[] file)
        {
            // GetNewVersion must be called before Add, so that each version takes the next number.
            string version = Dao.GetNewVersion(P("ProductID", "P1", "TemplateType", "A"));
            Dao.Add(P("ProductID", "P1", "TemplateType", "A", "TemplateFileType", "btw", "StartDate", "2020-01-01", "EndDate", "2099-12-31",
                "VersionName", version, "Line", line, "EnableFlag", enabled, "CreateUser", "", "User", "u"), file);
        }

        private byte[][] Files()
        {
            // The Template column comes back as a byte array.
            return Dao.GetList(P("LProductID", "P", "SortColumn", "VersionName")).Tables[0].Rows.Cast<DataRow>().Select(r => (byte[])r["Template"]).ToArray();
        }

        [Fact]
        public void TemplatesAreVersionedAndKeepOrReplaceTheirFile()
        {
            // Numbering starts at 100 and rises by one per version, so two adds give 102. Type B
            // counts on its own and starts at 100.
            Assert.Equal("100", Dao.GetNewVersion(P("ProductID", "P1", "TemplateType", "A")));
            AddVersion("L1", "1", new byte[] { 1, 2, 0, 3 });
            AddVersion("L1", "1", new byte[] { 4 });
            Assert.Equal("102", Dao.GetNewVersion(P("ProductID", "P1", "TemplateType", "A")));
            Assert.Equal("100", Dao.GetNewVersion(P("ProductID", "P1", "TemplateType", "B")));
            // Bytes come back exactly, including the zero inside the first file.
            Assert.Equal(new[] { new byte[] { 1, 2, 0, 3 }, new byte[] { 4 } }, Files());

            string[] guids = Column(Dao.GetList(P("LProductID", "P", "SortColumn", "VersionName")), "GUID");
            // A null file leaves the bytes alone, while the array on the next update replaces
            // them.
            Dao.Update(P("GUID", guids[0], "Line", "L2", "TemplateFileType", "prn", "User", "v"), null);
            Dao.Update(P("GUID", guids[1], "TemplateFileType", "prn", "User", "v"), new byte[] { 9, 9 });
            Assert.Equal(new[] { new byte[] { 1, 2, 0, 3 }, new byte[] { 9, 9 } }, Files());
            DataSet list = Dao.GetList(" where [Line] = 'L2' or [TemplateFileType] = 'prn' order by [VersionName]");
            Assert.Equal(new[] { "btw", "prn" }, Column(list, "TemplateFileType"));
            // Version 100 matches on Line L2 but still reads btw. Version 101 got prn from the
            // update that carried a file.
            Assert.Equal(new[] { "L2", "L1" }, Column(list, "Line"));
        }

        [Fact]
        public void GridGivesTheCurrentVersionAndEveryRowAndBaseDaoUpdatesAndDeletes()
        {
            AddVersion("L1", "1", new byte[] { 1 });
            AddVersion("L2", "1", new byte[] { 2 });
            AddVersion("L1", "0", new byte[] { 3 });

            DataSet grid = Dao.GetGridList(" and [ProductID] = 'P1'");
            // Table 0 holds the current version: 101 is the highest enabled one, since 102 was
            // added disabled. ID joins ProductID and TemplateType.
            Assert.Equal(new object[] { "P1A", "P1", "101", "A" }, new[] { "ID", "ProductID", "VersionName", "TemplateType" }.Select(c => grid.Tables[0].Rows[0][c]));
            Assert.Equal(new[] { "102", "100", "101" }, Column(grid, "VersionName", 1));
            // Table 1 lists every version, with EnableFlag 0 shown as 否 and 1 as 是.
            Assert.Equal(new[] { "否", "是", "是" }, Column(grid, "EnableFlagText", 1));

            string current = (string)grid.Tables[0].Rows[0]["GUID"];
            // Disabling 101 makes 100 the current version.
            Dao.Update(P("GUID", current, "EnableFlag", "0", "User", "w"));
            Assert.Equal("100", Dao.GetGridList("").Tables[0].Rows[0]["VersionName"]);
            // Delete sets ValidFlag to 0 and records the user, so only 100 and 102 stay valid, and
            // w appears as UpdateUser on the invalid row.
            Dao.Delete(P("GUID", current, "User", "w"));
            DataSet valid = Dao.GetList(P("ValidFlag", "1", "SortColumn", "VersionName"));
            Assert.Equal(new[] { "100", "102" }, Column(valid, "VersionName"));
            Assert.Equal(new[] { "w" }, Column(Dao.DBManager.ExecuteDataSet("SELECT UpdateUser FROM MProductBarcodeTemplate WHERE ValidFlag = 0"), "UpdateUser"));
        }
    }
}
