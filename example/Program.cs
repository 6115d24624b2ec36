/*
 * Inserts a region and two departments through MRegion and MDepartment. It then calls
 * MNodeRelate.Add with the first department's GUID as NodeID and the region's GUID as
 * ParentNodeID. Last, it prints the first table returned by MRegion.GetDepartment for that region
 * and by MDepartment.GetList ordered by DepartmentNumber.
 */
using System;
using System.Data;
using System.Linq;
using BusinessDao;
using CommonData;

namespace Example
{
    /// <summary>
    /// 示例：添加一个地区和两个部门，把其中一个部门关联到地区，然后列出它们<br/>
    /// DAO 使用 App.config 中的 ConnectionString
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// 工作参数对象：一行的数据表，列名和值交替给出
        /// </summary>
        private static WorkParameters Param(params string[] namesAndValues)
        {
            DataTable table = new DataTable();
            // Even positions name the columns and odd positions fill the single row: ("GUID", "X",
            // "RegionName", "North") gives columns GUID and RegionName holding X and North.
            for (int i = 0; i < namesAndValues.Length; i += 2)
                table.Columns.Add(namesAndValues[i]);
            table.Rows.Add(namesAndValues.Where((value, i) => i % 2 == 1).ToArray<object>());
            // true keeps only the first row, which is the only row here.
            return new WorkParameters(table, true);
        }

        public static void Main()
        {
            // These GUIDs are kept so that the relation row can point at the two inserted rows;
            // the second department passes no GUID.
            string region = Guid.NewGuid().ToString().ToUpperInvariant();
            string assembly = Guid.NewGuid().ToString().ToUpperInvariant();
            MRegion regions = new MRegion();
            MDepartment departments = new MDepartment();

            regions.Add(Param("GUID", region, "RegionName", "North", "RegionNumber", "R01", "CreateUser", "example"));
            departments.Add(Param("GUID", assembly, "DepartmentName", "Assembly", "DepartmentNumber", "D01", "CreateUser", "example"));
            departments.Add(Param("DepartmentName", "Paint shop", "DepartmentNumber", "D02", "CreateUser", "example"));
            new MNodeRelate().Add(Param("NodeID", assembly, "ParentNodeID", region, "NodeType", "1", "User", "example"));

            Console.WriteLine("Departments for region North:");
            foreach (DataRow row in regions.GetDepartment(region).Tables[0].Rows)
                Console.WriteLine("  " + row["DepartmentName"] + "  " + row["Icon"]);
            Console.WriteLine("MDepartment.GetList:");
            foreach (DataRow row in departments.GetList(" order by DepartmentNumber").Tables[0].Rows)
                Console.WriteLine("  " + row["DepartmentNumber"] + "  " + row["DepartmentName"]);
        }
    }
}
