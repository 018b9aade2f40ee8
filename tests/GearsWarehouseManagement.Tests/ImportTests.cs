/*
 * Exercises the four sheet-import calls of GWarehouseManagement against the shared server from
 * StandIn. Each test builds a DataTable, makes the call, and checks two things: the returned
 * message text, and what Database.Received recorded for the stored procedure. These calls take no
 * connection argument and read the static W._connectionString instead, so the constructor sets
 * that field before every test. Sheet and HasTheCellsPadded together pin down the table shape the
 * procedures receive: string cells padded out to 100 per row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SqlServerStandIn;
using Xunit;
using static GearsWarehouseManagement.Tests.StandIn;
using W = GearsWarehouseManagement.GWarehouseManagement;

namespace GearsWarehouseManagement.Tests
{
    /// <summary>The calls that send the ERP's Excel sheets by RPC, on the connection the ERP sets.</summary>
    public class ImportTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this runs before every test and undoes the
        /// unreachable address that the last test writes into the static field.
        /// </summary>
        public ImportTests()
        {
            W._connectionString = Connection;
        }

        /// <summary>
        /// Every column is a string named C1 to Cn, and each row array may hold no more values than
        /// there are columns. Sheet(3) with no rows gives the empty table that the missing-argument
        /// test needs.
        /// </summary>
        static DataTable Sheet(int columns, params object[][] rows)
        {
            var sheet = new DataTable();
            for (int i = 1; i <= columns; i++) sheet.Columns.Add("C" + i, typeof(string));
            foreach (object[] row in rows) sheet.Rows.Add(row);
            return sheet;
        }

        /// <summary>
        /// Returns the latest record of the named procedure. Enumerable.Last throws when there is
        /// none, so a call that never reached the server fails here.
        /// </summary>
        static Received Last(string procedure) => Database.Received.Last(r => r.Procedure == procedure);

        /// <summary>
        /// The recorded argument must be a List&lt;object[]&gt; whose rows are the given cells
        /// followed by empty strings up to 100. For example, a 3-cell row gets 97 "" appended, so
        /// row count, order and every cell are compared.
        /// </summary>
        static void HasTheCellsPadded(object rows, params string[][] cells)
        {
            var table = Assert.IsType<List<object[]>>(rows);
            Assert.Equal(cells.Select(c => c.Concat(Enumerable.Repeat("", 100 - c.Length)).ToArray<object>()), table);
        }

        [Fact]
        public void ImportExcel()
        {
            // Each row's message starts with \n and the document number. A-'02 keeps its single
            // quote, as the padded check below confirms.
            Assert.Equal("\nIB-0002: Row 1: item ITM-999 is not known.\nIB-0002: Row 2: quantity is not a number.",
                W.ImportExcel("IB-0002", "WMSINB", Sheet(3, new object[] { "ITM-999", "5", "A-01" }, new object[] { "ITM-100", "five", "A-'02" })));
            Received call = Last("sp_Import_Excel");
            // The first two arguments are the document number and the transaction type; the third
            // is the table.
            Assert.Equal(new object[] { "IB-0002", "WMSINB" }, call.Arguments.Take(2));
            HasTheCellsPadded(call.Arguments[2], new[] { "ITM-999", "5", "A-01" }, new[] { "ITM-100", "five", "A-'02" });
        }

        [Fact]
        public void ImportExcelOIS()
        {
            // Unlike Sheet, this table has named columns: five header fields, then one int column
            // per item, headed by the item code.
            var sheet = new DataTable();
            foreach (string column in new[] { "Customer", "Store", "Area", "Route", "Remarks" }) sheet.Columns.Add(column);
            sheet.Columns.Add("ITM-100", typeof(int));
            sheet.Columns.Add("ITM-200", typeof(int));
            // Row 1 has 0 for ITM-200 and row 2 has DBNull for ITM-100. The expected statements
            // carry only the nonzero item of each row, so each row produces one EXECUTE here.
            sheet.Rows.Add("CUS-01", "ST-01", "NCR", "R1", "rush", 5, 0);
            sheet.Rows.Add("CUS-02", "ST-'02", "NCR", "R2", "", DBNull.Value, 3);
            // mark counts the records made before the call, so only this call's traffic is
            // compared.
            int mark = Database.Received.Count;

            // Both lines use OIS000042, the number the numbering query returns. XLS-7 appears in
            // none of the expected statements.
            Assert.Equal("\nOIS000042: Line added to OIS000042.\nOIS000042: Line added to OIS000042.", W.ImportExcelOIS("XLS-7", "OIS", sheet));
            const string next = "SELECT Prefix + REPLICATE('0', Serieswidth - LEN(Seriesnumber)) + CAST(Seriesnumber + 1 AS VARCHAR) FROM IT.DocNumberSettings where Module = @Module AND ISNULL(IsDefault,0) = 1";
            // The rows go as literal text, so ST-'02 arrives with its quote doubled as ST-''02.
            // Int cells are sent unquoted, and the numbering query runs again before each row.
            Assert.Equal(new[]
            {
                next,
                "EXECUTE sp_ImportOIS_Excel @Docnumber='OIS000042',@TransType='OIS',@C1='CUS-01',@C2='ST-01',@C3='NCR',@C4='R1',@C5='rush',@C6='ITM-100',@C7=5",
                next,
                "EXECUTE sp_ImportOIS_Excel @Docnumber='OIS000042',@TransType='OIS',@C1='CUS-02',@C2='ST-''02',@C3='NCR',@C4='R2',@C5='',@C6='ITM-200',@C7=3",
            }, Database.Received.Skip(mark).Select(r => r.Text));
            // The numbering query's only argument, @Module, is the transaction type.
            Assert.Equal(new object[] { "OIS" }, Database.Received[mark].Arguments);
        }

        [Fact]
        public void OpenFunctions()
        {
            // OpenFunction returns the procedure's single message after a \n. The document number
            // is argument 0 and the padded table is argument 1.
            Assert.Equal("\nOpened.", W.OpenFunction("PL-0001", Sheet(2, new object[] { "ITM-100", "3" })));
            Assert.Equal("PL-0001", Last("sp_OpenFunction").Arguments[0]);
            HasTheCellsPadded(Last("sp_OpenFunction").Arguments[1], new[] { "ITM-100", "3" });

            Assert.Equal("\nOpened for VR.", W.OpenFunctionVR("PL-0001", Sheet(1, new object[] { "VR-9" })));
            HasTheCellsPadded(Last("sp_OpenFunctionVR").Arguments[1], new[] { "VR-9" });
        }

        [Fact]
        public void MissingArgumentsAreReportedAndSendNothingAndAnUnreachableServerIsReported()
        {
            // These validation messages end with Environment.NewLine, unlike the row messages
            // above, which begin with \n.
            string n = Environment.NewLine;
            int mark = Database.Received.Count;
            // An empty document number and an empty transaction type each add a line, and an empty
            // sheet adds a third line that begins with a space.
            Assert.Equal("Parameter Docnumber Code must be supplied!" + n + "Parameter TransType Code must be supplied!" + n + " data table must not be empty!" + n,
                W.ImportExcel("", "", Sheet(3)));
            Assert.Equal("Parameter TransType Code must be supplied!" + n + " data table must not be empty!" + n, W.ImportExcelOIS("XLS-7", "", Sheet(6)));
            Assert.Equal(" data table must not be empty!" + n, W.OpenFunction("PL-0001", Sheet(2)));
            Assert.Equal(" data table must not be empty!" + n, W.OpenFunctionVR("PL-0001", Sheet(1)));
            // The count is unchanged, so all four calls were refused before reaching the server.
            Assert.Equal(mark, Database.Received.Count);

            // Port 1 with a one-second timeout makes the connection fail. The exception text comes
            // back after \n, a space and the document number.
            W._connectionString = "Data Source=127.0.0.1,1;Connect Timeout=1;Encrypt=False";
            Assert.StartsWith("\n IB-0001: A network-related or instance-specific error", W.ImportExcel("IB-0001", "WMSINB", Sheet(1, new object[] { "x" })));
        }
    }
}
