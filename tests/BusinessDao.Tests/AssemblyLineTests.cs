/*
 * Tests of DAssemblyLineImport built on StandInFixture. Plan rows are added and then read back
 * through GetList, which takes either named filter and sort values or a raw WHERE clause with
 * ORDER BY. The tests check filtering, sort order, updates, deletes, the import that replaces a
 * date range, and the trimming of shift and product lookups.
 */
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Xunit;

namespace BusinessDao.Tests
{
    /// <summary>Assembly-line plans: DAssemblyLineImport.</summary>
    public class AssemblyLineTests : StandInFixture
    {
        private readonly DAssemblyLineImport Dao;

        public AssemblyLineTests()
        {
            Dao = new DAssemblyLineImport(Db);
        }

        private void AddPlan(string product, string line, string date, string plan)
        {
            // Every plan gets product ID P1 and shift 1, so the tests tell plans apart by name,
            // line, date and plan number.
            Dao.Add(P("ProductID", "P1", "ProductName", product, "Line", line, "WorkDate", date, "ShiftNum", "1", "PlanNum", plan, "CreateUser", "u", "UpdateUser", "u"));
        }

        [Fact]
        public void PlanRowsAreAddedListedUpdatedAndDeleted()
        {
            AddPlan("Pump A", "L1", "2026-03-01", "10");
            AddPlan("Pump B", "L1", "2026-03-03", "20");
            AddPlan("Pump C", "L1", "2026-04-02", "30");
            AddPlan("Pump D", "L2", "2026-03-02", "40");
            AddPlan("Valve", "L1", "2026-03-02", "50");

            // Pump C falls in April, Pump D is on L2 and Valve lacks Pump, so only Pump A and Pump
            // B are expected; the name filter must match more than an equal name, and desc puts
            // 03-03 first.
            DataSet ds = Dao.GetList(P("ProductName", "Pump", "BeginDate", "2026-03-01", "EndDate", "2026-03-31", "Line", "L1", "SortColumn", "WorkDate", "SortType", "desc"));
            Assert.Equal(new[] { "Pump B", "Pump A" }, Column(ds, "ProductName"));

            string[] guids = Column(ds, "GUID");
            // guids[0] is Pump B, which gets plan 25; guids[1] is Pump A, which is deleted.
            Dao.Update(P("GUID", guids[0], "PlanNum", "25", "UpdateUser", "v"));
            Dao.Delete(P("GUID", guids[1], "UpdateUser", "v"));
            // With Pump A gone and Pump C past the cut-off, only Valve (03-02) and Pump B (03-03)
            // are left valid on L1.
            DataSet left = Dao.GetList(" WHERE ValidFlag = 1 AND WorkDate < '2026-03-31' AND Line = 'L1' ORDER BY WorkDate");
            Assert.Equal(new[] { "Valve", "Pump B" }, Column(left, "ProductName"));
            Assert.Equal(new[] { "50", "25" }, Column(left, "PlanNum"));
        }

        [Fact]
        public void ImportVoidsTheRangeAndWritesTheNewRows()
        {
            DataTable range = Table("UpdateUser BeginDate EndDate ProductID Line", new[] { "u", "2026-05-01", "2026-05-31", "P9", "L9" });
            string columns = "ProductID ProductName Line WorkDate ShiftNum PlanNum Memo UpdateUser";
            string sql = " WHERE ValidFlag = 1 AND ProductID = 'P9' ORDER BY WorkDate";

            Dao.AddAndUpdate(range, Table(columns, new[] { "P9", "Gear", "L9", "2026-05-02", "1", "5", "", "u" }, new[] { "P9", "Gear", "L9", "2026-05-03", "2", "6", "", "u" }));
            Assert.Equal(new[] { "5", "6" }, Column(Dao.GetList(sql), "PlanNum"));

            // The second import over the same range is expected to leave only its own row valid.
            Dao.AddAndUpdate(range, Table(columns, new[] { "P9", "Gear", "L9", "2026-05-04", "1", "7", "late", "u" }));
            Assert.Equal(new[] { "late" }, Column(Dao.GetList(sql), "Memo"));

            Dao.DeleteBatch(range);
            Assert.Empty(Dao.GetList(sql).Tables[0].Rows);
        }

        [Fact]
        public void ShiftsAndProductsAreReadTrimmed()
        {
            Dao.DBManager.ExecuteNonQuery("INSERT INTO tb_shift (shiftNo, shiftNum, BeginTime) VALUES (1, N'A   ', N'08:00') INSERT INTO tb_shift (shiftNo, shiftNum, BeginTime) VALUES (2, N'B ', N'20:00')"
                + " INSERT INTO tb_productInformation (allPartNum, engName, chnName) VALUES (N'X2', N'Pump  ', N'泵 ') INSERT INTO tb_productInformation (allPartNum, engName, chnName) VALUES (N'X1', N'Gear ', N'齿轮')"
                + " INSERT INTO tb_productInformation (allPartNum, engName, chnName, finProductNum) VALUES (N'X2', N'Pump', N'泵', N'F2')");

            Assert.Equal(new[] { "A", "B" }, Column(Dao.GetShift(), "shiftNum").OrderBy(s => s));
            DataSet products = Dao.GetProduct();
            // The two X2 rows are expected as one product after X1, with trailing spaces trimmed
            // from every name.
            Assert.Equal(new[] { "X1", "X2" }, Column(products, "allPartNum"));
            Assert.Equal(new[] { "Gear", "Pump" }, Column(products, "engName"));
            Assert.Equal(new[] { "齿轮", "泵" }, Column(products, "chnName"));
        }

        [Fact]
        public void SortTypeOtherThanDescIsAscAndBracketInSortColumnStaysInTheName()
        {
            AddPlan("Sort A", "S1", "2026-06-01", "1");
            AddPlan("Sort B", "S1", "2026-06-02", "2");
            // A SortType that is not exactly desc, here one with an appended statement, gives
            // ascending order.
            Assert.Equal(new[] { "Sort A", "Sort B" }, Column(Dao.GetList(P("Line", "S1", "SortColumn", "WorkDate", "SortType", "desc; DELETE FROM DAssemblyLineImport")), "ProductName"));
            // The bracket is expected to stay inside one column name that does not exist, so the
            // query fails and SqlClient throws SqlException.
            Assert.Throws<SqlException>(() => Dao.GetList(P("Line", "S1", "SortColumn", "WorkDate] desc, [PlanNum")));
        }
    }
}
