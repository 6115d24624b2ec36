/*
 * Tests six smaller DAOs: certificates, organisation products, TC barcodes, sync history, asset
 * types and UPC curve data. Where a test needs rows that no DAO method writes, they go in through
 * DBManager.ExecuteNonQuery. Results are read back through GetList, GetGridList or a direct
 * SELECT. Several DAOs take the acting user from a "User" parameter and record it as CreateUser or
 * UpdateUser.
 */
using System.Data;
using Xunit;

namespace BusinessDao.Tests
{
    /// <summary>Certificates, organisation products, TC barcodes, sync history, asset types and curves.</summary>
    public class RecordTests : StandInFixture
    {

        [Fact]
        public void CertificatesAreAddedListedUpdatedAndDeleted()
        {
            DCertificate dao = new DCertificate(Db);
            dao.Add(P("WorkerName", "Wang", "FacilityId", "F2", "CertificateOne", "C-1", "CreateUser", "u"));
            dao.Add(P("WorkerName", "Li", "FacilityId", "F1", "CreateUser", "u"));

            DataSet all = dao.GetList(" and WorkerName in ('Wang', 'Li')");
            Assert.Equal(new[] { "Li", "Wang" }, Column(all, "WorkerName"));
            // Li was added without CertificateOne, and Column turns the database null into an
            // empty string.
            Assert.Equal(new[] { "", "C-1" }, Column(all, "CertificateOne"));
            // GetGridList with the same condition returns the same rows in the same order.
            Assert.Equal(Column(all, "GUID"), Column(dao.GetGridList(" and WorkerName in ('Wang', 'Li')"), "GUID"));
            string[] guids = Column(all, "GUID");
            Assert.Equal(new[] { "Wang" }, Column(dao.GetList(P("GUID", guids[1])), "WorkerName"));

            // guids[1] is Wang. The user given as "User" shows up as UpdateUser.
            dao.Update(P("GUID", guids[1], "User", "v", "WorkerName", "Wang Wei"));
            dao.Delete(P("GUID", guids[0], "User", "v"));
            // A Delete with no GUID leaves the remaining row in place, as the next assertions
            // show.
            dao.Delete(P("User", "v"));
            DataSet left = dao.GetList("");
            Assert.Equal(new[] { "Wang Wei" }, Column(left, "WorkerName"));
            Assert.Equal(new[] { "v" }, Column(left, "UpdateUser"));
            // Li's GUID no longer appears in the list.
            Assert.Empty(dao.GetList(P("GUID", guids[0])).Tables[0].Rows);
        }

        [Fact]
        public void OrganisationProductsAreAddedUpdatedAndDeleted()
        {
            DOrganizationProduct dao = new DOrganizationProduct(Db);
            string org = "2B3C0C3E-0000-4000-8000-000000000001";
            dao.Add(P("OrgGUID", org, "ProductID", "P1", "OrgName", "Plant", "ProductName", "Pump", "User", "u"));
            dao.Add(P("OrgGUID", org, "ProductID", "P2", "OrgName", "Plant", "ProductName", "Gear", "User", "u"));
            // Keyed by OrgGUID and ProductID, this changes only P2's name.
            dao.Update(P("OrgGUID", org, "ProductID", "P2", "ProductName", "Spare", "User", "v"));
            // Keyed by OrgGUID alone, this renames the organisation on both of its rows.
            dao.Update(P("OrgGUID", org, "OrgName", "Works", "User", "v"));

            DataSet all = dao.DBManager.ExecuteDataSet("SELECT ProductID, ProductName, OrgName FROM DOrganizationProduct ORDER BY ProductID");
            Assert.Equal(new[] { "Pump", "Spare" }, Column(all, "ProductName"));
            Assert.Equal(new[] { "Works", "Works" }, Column(all, "OrgName"));
            dao.Delete(P("OrgGUID", org, "ProductID", "P1"));

            DataSet left = dao.DBManager.ExecuteDataSet("SELECT ProductID, ProductName, CreateUser, UpdateUser FROM DOrganizationProduct");
            Assert.Equal(new[] { "P2" }, Column(left, "ProductID"));
            // CreateUser comes from the Add and UpdateUser from the later Update, both through
            // "User".
            Assert.Equal(new object[] { "P2", "Spare", "u", "v" }, left.Tables[0].Rows[0].ItemArray);
        }

        [Fact]
        public void TcBarcodesAreAddedAndListedWithTheirProducts()
        {
            DTcBarCodeSku dao = new DTcBarCodeSku(Db);
            // TC7 is present in tblTcExtend but never added through the DAO, so it stays out of
            // the grid.
            dao.DBManager.ExecuteNonQuery("INSERT INTO tb_productInformation (ProductId, allPartNum, engName) VALUES (N'1', N'A-1', N'Pump') INSERT INTO tb_productInformation (ProductId, allPartNum, engName) VALUES (N'2', N'A-2', N'Gear')"
                + " INSERT INTO tblTcExtend (Tcbarcode, Tc_Card, Tc_part) VALUES (N'TC9', N'K2', N'A-2') INSERT INTO tblTcExtend (Tcbarcode, Tc_Card, Tc_part) VALUES (N'TC8', N'K1', N'A-1')"
                + " INSERT INTO tblTcExtend (Tcbarcode, Tc_Card, Tc_part) VALUES (N'TC7', N'K3', N'A-1')");
            dao.Add(P("TcBarCode", "TC9", "WorkerName", "w"));
            dao.Add(P("TcBarCode", "TC8", "WorkerName", "w"));

            DataSet all = dao.GetGridList(P());
            // Only the added barcodes appear, each joined to its tblTcExtend row and, by part
            // number, to its product: TC8 to A-1 to Pump.
            Assert.Equal(new[] { "TC8", "TC9" }, Column(all, "Tcbarcode"));
            Assert.Equal(new[] { "A-1", "A-2" }, Column(all, "allPartNum"));
            Assert.Equal(new[] { "Pump", "Gear" }, Column(all, "engName"));
            Assert.Equal(new[] { "K1", "K2" }, Column(all, "Tc_Card"));
            Assert.Equal(new[] { "TC9" }, Column(dao.GetGridList(P("TcBarCode", "TC9")), "Tcbarcode"));
            // ProductId 1 maps to A-1. That part has both TC8 and TC7, but only the added TC8 is
            // returned.
            Assert.Equal(new[] { "TC8" }, Column(dao.GetGridList(P("ProductId", "1")), "Tcbarcode"));
        }

        [Fact]
        public void SyncHistoryCountsThisMonthsFilesOfEachType()
        {
            DVeldetraQADSynHistory dao = new DVeldetraQADSynHistory(Db);
            // With no rows the count is already 1, and one current Item row makes it 2.
            Assert.Equal(1, dao.GetFileCount(P("SynType", "Item")));
            dao.Add(P("SynType", "Item", "SynFileDir", "/in/item1.csv", "User", "u"));
            // The directly written row is dated in an earlier month. It does not raise the count,
            // and Bom rows stay at 1.
            dao.DBManager.ExecuteNonQuery("INSERT INTO DVeldetraQADSynHistory (SynDate, SynType) VALUES (N'2020-01-15', N'Item')");
            Assert.Equal(2, dao.GetFileCount(P("SynType", "Item")));
            Assert.Equal(1, dao.GetFileCount(P("SynType", "Bom")));

            // This DAO's condition starts with " where", not " and".
            DataSet added = dao.GetList(" where SynFileDir = '/in/item1.csv'");
            Assert.Equal(new[] { "u" }, Column(added, "CreateUser"));
            string guid = Column(added, "GUID")[0];
            Assert.Equal(new[] { "/in/item1.csv" }, Column(dao.GetList(P("GUID", guid)), "SynFileDir"));
        }

        [Fact]
        public void AssetTypesAreListedByConditionAndSorted()
        {
            MAssetType dao = new MAssetType(Db);
            dao.DBManager.ExecuteNonQuery("INSERT INTO MAssetType (AssetTypeID, AssetTypeName, Sort) VALUES (1, N'Tool', 2) INSERT INTO MAssetType (AssetTypeID, AssetTypeName, Sort) VALUES (2, N'Press', 3)"
                + " INSERT INTO MAssetType (AssetTypeID, AssetTypeName, Sort) VALUES (3, N'Lathe', 1)");
            Assert.Equal(new[] { "Tool", "Press" }, Column(dao.GetList(" and Sort > 1 order by Sort"), "AssetTypeName"));
            // Sorting desc by Sort gives 3, 2, 1: Press, Tool, Lathe.
            Assert.Equal(new[] { "Press", "Tool", "Lathe" }, Column(dao.GetList(P("SortColumn", "Sort", "SortType", "desc")), "AssetTypeName"));
        }

        [Fact]
        public void CurveDataIsTheLatestNamedCurveOfTheUpcPair()
        {
            tblUpc1Upcv dao = new tblUpc1Upcv(Db);
            // U1/V1 has three rows, and the latest one has an empty curve name. U2 has its own
            // curve.
            dao.DBManager.ExecuteNonQuery("INSERT INTO tblUpc1Upcv VALUES (N'U1', N'V1', N'c-old', N'2026-01-01') INSERT INTO tblUpc1Upcv VALUES (N'U1', N'V1', N'c-new', N'2026-02-01')"
                + " INSERT INTO tblUpc1Upcv VALUES (N'U1', N'V1', N'', N'2026-03-01') INSERT INTO tblUpc1Upcv VALUES (N'U2', N'V1', N'c-other', N'2026-04-01')"
                + " INSERT INTO tblUpcvFile VALUES (N'c-old', N'1,2') INSERT INTO tblUpcvFile VALUES (N'c-new', N'3,4') INSERT INTO tblUpcvFile VALUES (N'c-other', N'5,6')"
                + " INSERT INTO tblProductFileData VALUES (N'U1', N'7,8') INSERT INTO tblProductFileData VALUES (N'U2', N'9')");

            // c-new is chosen: the later row with an empty name and the earlier c-old are both
            // passed over, and U2's row is not considered.
            Assert.Equal(new[] { "3,4" }, Column(dao.GetUpc1UpcvCurveData(P("UpcId1", "U1", "UpcIdv", "V1")), "CurveData"));
            // Curve data here comes from tblProductFileData, looked up by UPC1 alone.
            Assert.Equal(new[] { "7,8" }, Column(dao.GetProductFileData(P("UPC1", "U1")), "CurveData"));
        }
    }
}
