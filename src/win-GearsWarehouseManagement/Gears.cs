/*
 * Runs one SQL text on a newly opened SQL Server connection and loads every row it returns into a
 * new DataTable. RetriveData2 and RetriveData3 differ only in the command time-out they pass down:
 * 30 seconds, or none. GearsParameter bundles the document number, user, transaction type, table,
 * factor and connection string handed to a single call.
 */
namespace GearsLibrary
{
    #region Namespaces

    using System.Data;
    using System.Data.SqlClient;

    #endregion

    public class Gears
    {
        public class GearsParameter
        {
            public string _DocNo;
            public string _UserId;
            public string _TransType;
            public string _Table;
            public int _Factor;
            public string _Connection;
        }

        #region Procedures/Functions
        public static DataTable RetriveData2(string sSql, string sConnection)
        {
            return RetriveData(sSql, sConnection, 30);
        }

        /// <summary>
        /// For the long-running calls: no command time-out
        /// </summary>
        public static DataTable RetriveData3(string sSql, string sConnection)
        {
            return RetriveData(sSql, sConnection, 0);
        }

        private static DataTable RetriveData(string sSql, string sConnection, int iTimeout)
        {
            DataTable odt = new DataTable();
            using (SqlConnection conn = new SqlConnection(sConnection))
            {
                conn.Open();
                SqlCommand cmd = new SqlCommand(sSql, conn);
                // A CommandTimeout of 0 makes SqlClient wait without limit; the reader is loaded
                // to its end before the connection is closed.
                cmd.CommandTimeout = iTimeout;
                using (SqlDataReader odr = cmd.ExecuteReader())
                {
                    odt.Load(odr);
                }
            }
            return odt;
        }
        #endregion
    }
}
