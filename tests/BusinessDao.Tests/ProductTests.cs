/*
 * Tests MNodeRelate, which stores node-to-parent links with a type, an optional Beat and the users
 * who wrote them. Also tests MProduct, whose lookups and pickers join a product to the asset it is
 * linked to, and through that asset to the asset's line, work centre and management body. Links
 * and assets are written through the DAOs, and names for centres, bodies and lines directly by the
 * fixture's AddNamed.
 */
using System.Data;
using CommonData;
using Xunit;

namespace BusinessDao.Tests
{
    /// <summary>Node links and products: MNodeRelate, MProduct.</summary>
    public class ProductTests : StandInFixture
    {
        [Fact]
        public void NodeLinksAreAddedListedUpdatedDeletedAndVoided()
        {
            MNodeRelate dao = new MNodeRelate(Db);
            string product = NewId(), asset = NewId(), other = NewId();
            dao.Add(P("NodeID", product, "NodeName", "Pump", "ParentNodeID", asset, "NodeType", "6", "Beat", "30", "User", "u"));
            dao.Add(P("NodeID", asset, "NodeName", "Press", "ParentNodeID", other, "NodeType", "4", "User", "u"));

            DataSet all = dao.GetList(" order by NodeName");
            Assert.Equal(new[] { "Press", "Pump" }, Column(all, "NodeName"));
            // Press was added without a Beat, so it reads as an empty string once Column converts
            // the value.
            Assert.Equal(new[] { "", "30" }, Column(all, "Beat"));
            string[] guids = Column(all, "GUID");
            // A GUID narrows the list to one row. CreateUser holds the value given as "User" at
            // Add.
            Assert.Equal(new[] { "u" }, Column(dao.GetList(P("GUID", guids[1])), "CreateUser"));

            dao.Update(P("GUID", guids[1], "NodeName", "Big pump", "User", "v"));
            // This update is keyed by NodeID with no GUID and gives no User. Afterwards the
            // asset's row still reads u as UpdateUser.
            dao.Update(P("NodeID", asset, "NodeName", "Big press"));
            Assert.Equal(new[] { "Big press", "Big pump" }, Column(dao.GetList(" order by NodeName"), "NodeName"));
            Assert.Equal(new[] { "u", "v" }, Column(dao.GetList(" order by NodeName"), "UpdateUser"));

            dao.Add(P("NodeID", product, "ParentNodeID", other, "NodeType", "6"));
            dao.ChangeValidFlag(P("NodeID", product, "ParentNodeID", asset, "User", "w"));
            // After the second link of the product is added and ChangeValidFlag is called for the
            // product and asset pair, the list holds the new link, which has no name and sorts
            // first, and the asset's link. The product's link to the asset no longer appears.
            Assert.Equal(new[] { product, asset }, Column(dao.GetList(" order by NodeName"), "NodeID"));
            // Built with firstRow false, GUID is every listed GUID joined with commas, so one
            // Delete removes them all.
            dao.Delete(new WorkParameters(dao.GetList("").Tables[0], false));
            Assert.Empty(dao.GetList("").Tables[0].Rows);
        }

        [Fact]
        public void ProductsAreAddedListedUpdatedDeletedAndFound()
        {
            MProduct dao = new MProduct(Db);
            dao.Add(P("ProductID", "P-2", "CreateUser", "u"));
            dao.Add(P("ProductID", "P-1", "CreateUser", "u"));
            // This row goes straight into tb_productInformation, which is where Exists looks.
            dao.DBManager.ExecuteNonQuery("INSERT INTO tb_productInformation (allPartNum, finProductNum) VALUES (N'A-1', N'F-1')");

            DataSet all = dao.GetList(" and ProductID like 'P-%'");
            Assert.Equal(new[] { "P-1", "P-2" }, Column(all, "ProductID"));
            string[] guids = Column(all, "GUID");
            Assert.Equal(new[] { "P-2" }, Column(dao.GetList(P("GUID", guids[1])), "ProductID"));
            dao.Update(P("GUID", guids[1], "ProductID", "P-3", "UpdateUser", "v"));
            // guids[1] is P-2, renamed to P-3. guids[0], P-1, is deleted.
            dao.Delete(P("GUID", guids[0]));
            Assert.Equal(new[] { "P-3" }, Column(dao.GetList(""), "ProductID"));

            // Exists matches allPartNum or finProductNum in tb_productInformation. P-3 exists only
            // in MProduct and is not found, and null gives false.
            Assert.True(dao.Exists("A-1"));
            Assert.True(dao.Exists("F-1"));
            Assert.False(dao.Exists("P-3"));
            Assert.False(dao.Exists(null));
        }

        [Fact]
        public void ProductPickersStarWhatTheProductsAssetStandsUnder()
        {
            string asset = NewId(), product = NewId();
            string centre = AddNamed("MWorkCenter", "WorkCenterName", "C1"), body = AddNamed("MManagementBody", "ManagementBodyName", "M1");
            AddNamed("MWorkCenter", "WorkCenterName", "C2");
            AddNamed("MManagementBody", "ManagementBodyName", "M2");
            string line = AddNamed("MProductionLine", "LineNumber", "L1");
            AddNamed("MProductionLine", "LineNumber", "L2");
            MProduct dao = new MProduct(Db);
            DAsset assets = new DAsset(Db);
            // Only A1 points to a line, a work centre and a management body. A2 points to none of
            // them.
            assets.Add(P("GUID", asset, "AssetBarcode", "A1", "ProductLineID", line, "WorkCenterID", centre, "ManagementBodyID", body));
            assets.Add(P("AssetBarcode", "A2"));
            dao.Add(P("GUID", product, "ProductID", "P1"));
            dao.Add(P("ProductID", "P2"));
            // Only P1 is linked, with type "6" and a Beat of 30, to A1. P2 has no link.
            new MNodeRelate(Db).Add(P("NodeID", product, "ParentNodeID", asset, "NodeType", "6", "Beat", "30"));

            DataSet picked = dao.GetAsset(product);
            Assert.Equal(new[] { "A1", "A2" }, Column(picked, "AssetBarcode"));
            // The unlinked asset reads a Beat of 0, not empty.
            Assert.Equal(new[] { "30", "0" }, Column(picked, "Beat"));
            string[] starred = { "LightStar", "BlackStar" };
            Assert.Equal(starred, Column(picked, "Icon"));
            // Each picker stars the one row that the product's asset points to (C1, L1 or M1) and
            // lists the other after it.
            Assert.Equal(starred, Column(dao.GetWorkCenter(product), "Icon"));
            Assert.Equal(starred, Column(dao.GetProductLine(product), "Icon"));
            Assert.Equal(starred, Column(dao.GetManagementBody(product), "Icon"));

            DataSet products = dao.GetProductByAssetID(asset);
            // ProductNumber carries the ProductID values. P1, linked to the asset, comes first.
            Assert.Equal(new[] { "P1", "P2" }, Column(products, "ProductNumber"));
            Assert.Equal(new[] { "30", "0" }, Column(products, "Beat"));
            Assert.Equal(starred, Column(products, "Icon"));
            // Looking up by the asset's line, centre or body stars P1 too, through the same asset.
            Assert.Equal(starred, Column(dao.GetProductByProductLineID(line), "Icon"));
            Assert.Equal(starred, Column(dao.GetProductByWorkCenterID(centre), "Icon"));
            Assert.Equal(starred, Column(dao.GetProductByManagementBodyID(body), "Icon"));
        }
    }
}
