/*
 * Checks the WorkParameters and Function helpers against a small two-row table built in memory.
 * Names are matched without regard to case, and either the first row is used or all rows are
 * joined with commas. Values come out as SQL literals, and the helpers convert text to integers
 * and test byte arrays.
 */
using System.Data;
using CommonData;
using Xunit;

namespace BusinessDao.Tests
{
    public class CommonDataTests
    {
        /// <summary>
        /// Row two has a null Name, so joining all rows leaves an empty item after the comma. Memo
        /// is empty in both rows so the NULL literal can be checked.
        /// </summary>
        private static WorkParameters TwoRows(bool firstRow)
        {
            DataTable table = new DataTable();
            table.Columns.Add("GUID");
            table.Columns.Add("Name");
            table.Columns.Add("Memo");
            table.Rows.Add("g1", "O'Neil", "");
            table.Rows.Add("g2", null, "");
            return new WorkParameters(table, firstRow);
        }

        [Fact]
        public void WorkParametersMatchNamesWithoutCaseAndTakeFirstRowOrAllRows()
        {
            WorkParameters first = TwoRows(true);
            Assert.Equal("g1", first.GetParam("guid"));
            Assert.Equal("g1,g2", TwoRows(false).GetParam("Guid"));
            Assert.Equal("O'Neil,", TwoRows(false).GetParam("NAME"));
            Assert.Null(first.GetParam("Missing"));
        }

        [Fact]
        public void WorkParametersWriteSqlLiterals()
        {
            WorkParameters param = TwoRows(true);
            // The apostrophe is doubled and the value wrapped as N'...'. A missing name gives an
            // empty literal, not null.
            Assert.Equal("N'O''Neil'", param.GetSqlParam("Name"));
            Assert.Equal("N''", param.GetSqlParam("Missing"));
            // GetNullSqlParam writes NULL both for an empty value and for a missing column, and
            // still writes N'...' for a non-empty value.
            Assert.Equal("NULL", param.GetNullSqlParam("Memo"));
            Assert.Equal("NULL", param.GetNullSqlParam("Missing"));
            Assert.Equal("N'g1'", param.GetNullSqlParam("GUID"));
            Assert.True(param.Contains("memo"));
            Assert.False(param.Contains("Missing"));
        }

        [Fact]
        public void FunctionQuotesConvertsAndTestsBytes()
        {
            Assert.Equal("a''b''", Function.Quote("a'b'"));
            Assert.Equal(12, Function.toInt32("12"));
            // Text that is not a whole integer, and null, both convert to 0.
            Assert.Equal(0, Function.toInt32("12a"));
            Assert.Equal(0, Function.toInt32(null));
            Assert.True(Function.isEmpty(null));
            // isEmpty is true only for null or a zero-length array. A single zero byte counts as
            // content.
            Assert.True(Function.isEmpty(new byte[0]));
            Assert.False(Function.isEmpty(new byte[] { 0 }));
        }
    }
}
