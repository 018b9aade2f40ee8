using System;
using System.IO;
using System.Linq;
using SqlServerStandIn;
using Xunit;
using GearsParameter = GearsLibrary.Gears.GearsParameter;

// The stand-in's record is one for the run: tests read it in turn.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GearsWarehouseManagement.Tests
{
    /// <summary>One SQL Server stand-in for the run, on a free port.</summary>
    static class StandIn
    {
        public static readonly GearsDatabase Database = new GearsDatabase(Path.Combine(AppContext.BaseDirectory, "warehouse.json"));
        /// <summary>
        /// Port 0 lets the system pick a free port, which Server.Port reads back. This field must
        /// stay below Database and above Connection.
        /// </summary>
        static readonly TdsServer Server = new TdsServer(Database, 0);
        public static readonly string Connection = "Data Source=127.0.0.1," + Server.Port + ";User ID=gears;Password=gears;Encrypt=False";
        public static readonly string NL = Environment.NewLine;

        /// <summary>
        /// Every Doc carries user jdoe, which the expected statements depend on.
        /// </summary>
        public static GearsParameter Doc(string docNo, string transType = "WMSINB", int factor = 1, string table = null)
        {
            return new GearsParameter { _DocNo = docNo, _UserId = "jdoe", _TransType = transType, _Factor = factor, _Table = table, _Connection = Connection };
        }

        /// <summary>The call returns the result, and the stand-in receives these statements while it runs.</summary>
        public static void Sends(string result, Func<string> call, params string[] statements)
        {
            // Received is shared by the whole run, so only statements after the mark belong to
            // this call.
            int mark = Database.Received.Count;
            Assert.Equal(result, call());
            Assert.Equal(statements, Database.Received.Skip(mark).Select(r => r.Text));
        }
    }
}
