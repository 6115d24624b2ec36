using System.Data;
using Xunit;
using static BusinessDao.Tests.StandInFixture;

namespace BusinessDao.Tests
{
    /// <summary>Departments, regions and their links.</summary>
    public class OrganizationTests : IClassFixture<StandInFixture>
    {
        private readonly string Db;

        public OrganizationTests(StandInFixture fixture)
        {
            Db = fixture.ConnectionString;
        }

        [Fact]
        public void DepartmentRecordsAreAddedListedUpdatedAndDeleted()
        {
            MDepartment dao = new MDepartment(Db);
            dao.Add(P("DepartmentName", "Assembly", "DepartmentNumber", "D1", "CreateUser", "u"));
            dao.Add(P("DepartmentName", "Bob's Paint", "DepartmentNumber", "D2", "CreateUser", "u"));

            Assert.Equal(new[] { "Assembly", "Bob's Paint" }, Column(dao.GetList(" and DepartmentNumber like 'D%' order by DepartmentNumber"), "DepartmentName"));
            DataSet sorted = dao.GetList(P("SortColumn", "DepartmentNumber", "SortType", "desc"));
            Assert.Equal(new[] { "Bob's Paint", "Assembly" }, Column(sorted, "DepartmentName"));

            string[] guids = Column(sorted, "GUID");
            dao.Update(P("GUID", guids[0], "DepartmentName", "Paint", "UpdateUser", "v"));
            dao.Delete(P("GUID", guids[1]));
            DataSet left = dao.GetList("");
            Assert.Equal(new[] { "Paint" }, Column(left, "DepartmentName"));
            Assert.Equal(new[] { "v" }, Column(left, "UpdateUser"));
        }
    }
}
