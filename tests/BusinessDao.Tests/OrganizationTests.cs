/*
 * Tests the department and region DAOs: adding, listing by raw condition or by sort parameters,
 * updating and deleting, and the picker queries. Links are written through MNodeRelate by the
 * fixture's Link: type "1" from a department to a region, and type "2" from a management body to a
 * department. Pickers put rows linked to the given id first with Icon LightStar and the rest after
 * with BlackStar. Pickers for parents list every parent, while pickers for children leave out
 * children linked to some other parent.
 */
using System.Data;
using Xunit;

namespace BusinessDao.Tests
{
    /// <summary>Departments, regions and their links.</summary>
    public class OrganizationTests : StandInFixture
    {

        [Fact]
        public void DepartmentRecordsAreAddedListedUpdatedAndDeleted()
        {
            MDepartment dao = new MDepartment(Db);
            dao.Add(P("DepartmentName", "Assembly", "DepartmentNumber", "D1", "CreateUser", "u"));
            // The apostrophe in the name checks that written values are quoted.
            dao.Add(P("DepartmentName", "Bob's Paint", "DepartmentNumber", "D2", "CreateUser", "u"));

            Assert.Equal(new[] { "Assembly", "Bob's Paint" }, Column(dao.GetList(" and DepartmentNumber like 'D%' order by DepartmentNumber"), "DepartmentName"));
            // Sorting desc by DepartmentNumber puts D2 first, so guids[0] is Bob's Paint and
            // guids[1] is Assembly.
            DataSet sorted = dao.GetList(P("SortColumn", "DepartmentNumber", "SortType", "desc"));
            Assert.Equal(new[] { "Bob's Paint", "Assembly" }, Column(sorted, "DepartmentName"));

            string[] guids = Column(sorted, "GUID");
            dao.Update(P("GUID", guids[0], "DepartmentName", "Paint", "UpdateUser", "v"));
            dao.Delete(P("GUID", guids[1]));
            // An empty condition lists every remaining department. UpdateUser shows the value
            // passed to Update.
            DataSet left = dao.GetList("");
            Assert.Equal(new[] { "Paint" }, Column(left, "DepartmentName"));
            Assert.Equal(new[] { "v" }, Column(left, "UpdateUser"));
        }

        private string AddRegion(MRegion dao, string name)
        {
            string id = NewId();
            // The name also serves as the region number.
            dao.Add(P("GUID", id, "RegionName", name, "RegionNumber", name, "CreateUser", "u"));
            return id;
        }

        private string AddDepartment(string name)
        {
            string id = NewId();
            // Added without a CreateUser.
            new MDepartment(Db).Add(P("GUID", id, "DepartmentName", name, "DepartmentNumber", name));
            return id;
        }

        [Fact]
        public void DepartmentPickersStarWhatIsLinkedToTheDepartment()
        {
            MDepartment dao = new MDepartment(Db);
            // South is added after North, so name and insert order would both put North first.
            // Only the link puts South first.
            string north = AddRegion(new MRegion(Db), "North"), south = AddRegion(new MRegion(Db), "South");
            string department = AddDepartment("Q1"), otherDepartment = AddDepartment("Q2");
            string[] bodies = { AddNamed("MManagementBody", "ManagementBodyName", "Body 0"), AddNamed("MManagementBody", "ManagementBodyName", "Body 1"),
                AddNamed("MManagementBody", "ManagementBodyName", "Body 2") };
            Link(department, south, "1");
            Link(bodies[1], department, "2");
            Link(bodies[2], otherDepartment, "2");

            // Every region is listed, the linked South first.
            DataSet regions = dao.GetRegion(department);
            Assert.Equal(new[] { "South", "North" }, Column(regions, "RegionName"));
            Assert.Equal(new[] { "LightStar", "BlackStar" }, Column(regions, "Icon"));
            DataSet managementBodies = dao.GetManagementBody(department);
            // Body 2 is missing because it is linked to the other department. Body 0 has no link
            // and is listed unstarred.
            Assert.Equal(new[] { "Body 1", "Body 0" }, Column(managementBodies, "ManagementBodyName"));
            Assert.Equal(new[] { "LightStar", "BlackStar" }, Column(managementBodies, "Icon"));
            // Asked from a body's side, every department is listed, including otherDepartment,
            // which is linked only to Body 2.
            DataSet departments = dao.GetDepartment(bodies[1]);
            Assert.Equal(new[] { department, otherDepartment }, Column(departments, "GUID"));
            Assert.Equal(new[] { "LightStar", "BlackStar" }, Column(departments, "Icon"));
        }

        [Fact]
        public void RegionsAreAddedListedUpdatedDeletedAndPickTheirDepartments()
        {
            MRegion dao = new MRegion(Db);
            string east = AddRegion(dao, "East"), west = AddRegion(dao, "West");
            string[] departments = { AddDepartment("E1"), AddDepartment("E2"), AddDepartment("E3") };
            Link(departments[1], east, "1");
            Link(departments[2], west, "1");

            DataSet picked = dao.GetDepartment(east);
            // departments[2] is left out because it is linked to west. departments[0] has no link
            // and follows unstarred.
            Assert.Equal(new[] { departments[1], departments[0] }, Column(picked, "GUID"));
            Assert.Equal(new[] { "LightStar", "BlackStar" }, Column(picked, "Icon"));
            DataSet regions = dao.GetRegion(departments[2]);
            // From the department's side both regions are listed, west starred first.
            Assert.Equal(new[] { west, east }, Column(regions, "GUID"));
            Assert.Equal(new[] { "LightStar", "BlackStar" }, Column(regions, "Icon"));

            string eastAndWest = " and RegionName in ('East', 'West') order by RegionName";
            Assert.Equal(new[] { "East", "West" }, Column(dao.GetList(eastAndWest), "RegionName"));
            Assert.Equal(new[] { "West" }, Column(dao.GetList(P("GUID", west, "SortColumn", "RegionName", "SortType", "asc")), "RegionName"));
            // The name stays West so the eastAndWest condition still matches. Only RegionNumber
            // changes.
            dao.Update(P("GUID", west, "RegionName", "West", "RegionNumber", "W9", "UpdateUser", "v"));
            dao.Delete(P("GUID", east));
            Assert.Equal(new[] { "W9" }, Column(dao.GetList(eastAndWest), "RegionNumber"));
        }
    }
}
