/*
 * Wraps warehouse document workflows (validation, submission, generation, billing posting and
 * table imports) as static calls to SQL Server stored procedures. Each call returns a message
 * string, where empty means nothing to report. Most methods follow one path: they check the
 * required GearsParameter fields and return the collected messages if any are missing. Submit
 * methods then call their matching _Validate method and stop if it returned text, build an EXECUTE
 * string with values escaped by SqlText, run it through GearsLibrary.Gears.RetriveData2 or
 * RetriveData3 on gp._Connection, and gather the Msg column into the result. The table-import
 * methods instead open their own SqlConnection from the static _connectionString, which must be
 * set first, and DoSendEmail reads mail settings from a settings table before sending through
 * SmtpClient.
 */
namespace GearsWarehouseManagement
{
    #region Namespaces

    using GearsLibrary;
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using System.Net;
    using System.Net.Sockets;
    using System.Net.Mail;
    using GearsParameter = GearsLibrary.Gears.GearsParameter;




    #endregion


    /// <summary>
    /// Holds no state apart from _connectionString, and each member is static, so callers use calls
    /// such as GWarehouseManagement.Inbound_Submit(gp). The return value is never null: an empty
    /// string means the step passed, and any other text is a set of messages separated by line
    /// breaks for the caller to show.
    /// </summary>
    public class GWarehouseManagement
    {
        public static bool Version20151228_1016AM = true;
        /// <summary>
        /// Connection string used only by ImportExcel, OpenFunction, OpenFunctionVR and
        /// ImportExcelOIS; the other methods use gp._Connection. If it is left at its empty
        /// default, SqlConnection.Open throws inside those methods' try blocks, and the exception
        /// text is returned as a message instead of being thrown.
        /// </summary>
        public static string _connectionString = "";
        #region Procedures/Functions
        /// <summary>
        /// Read each time one of the table-import methods creates its SqlConnection, so a change to
        /// _connectionString takes effect on the next call.
        /// </summary>
        public static string ConnectionString()
        {
            return _connectionString;
        }

        /// <summary>
        /// Doubles every apostrophe so a value can sit inside a single-quoted T-SQL literal: it's
        /// becomes it''s, which the server reads back as it's. Null passes through as null, and
        /// concatenating null into the EXECUTE text adds nothing, giving the empty literal ''.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        //Validate Functions
        /// <summary>
        /// This function is the Inbound Validator
        /// </summary>
        public static string Inbound_Validate(GearsParameter gp)
        {
            // Runs sp_validate_Inbound for a document and transaction type. Inbound_Submit,
            // Inbound_Submit1 and Inbound_Partial_Submit call it before submitting, so any text it
            // returns blocks all three. Both field checks run before the early return, so a caller
            // missing both fields gets two lines at once.
            string sErr = "";
            if (string.IsNullOrEmpty(gp._DocNo)) { sErr = sErr + "Parameter DocNumber must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(gp._TransType)) { sErr = sErr + "Parameter Transtype must not be empty! " + Environment.NewLine; }

            // Returning here keeps an empty DocNo or TransType from reaching the procedure as an
            // empty literal.
            if (!string.IsNullOrEmpty(sErr))
            {
                return sErr;
            }

            if (string.IsNullOrEmpty(sErr))
            {
                // With _DocNo D1 and _TransType T1, the text sent is EXECUTE sp_validate_Inbound
                // 'D1','T1'.
                string sSql = "EXECUTE sp_validate_Inbound '" + SqlText(gp._DocNo) + "','" + SqlText(gp._TransType) + "'";
                DataTable odt = GearsLibrary.Gears.RetriveData2(sSql, gp._Connection);
                // Messages are gathered only when the result has more than one row. Zero rows or
                // one row leave sErr empty, which callers read as a pass. With two or more rows,
                // the Msg column of every row, the first included, becomes one line each. Most
                // methods below use this same rule.
                if (odt.Rows.Count > 1)
                {
                    foreach (DataRow odr in odt.Rows)
                    {
                        sErr = sErr + odr["Msg"].ToString() + Environment.NewLine;
                    }
                }
            }
            return sErr;
        }


        public static string Inbound_Submit(GearsParameter gp)
        {
            // Submits an inbound document through three gates: the required fields (DocNo, UserId,
            // TransType and a nonzero Factor), then Inbound_Validate, then sp_submit_Inbound. A
            // failure at any gate returns its text without running the later gates.
            string sErr = "";
            if (string.IsNullOrEmpty(gp._DocNo)) { sErr = sErr + "Parameter Docno must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(gp._UserId)) { sErr = sErr + "Parameter UserID must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(gp._TransType)) { sErr = sErr + "Parameter Transtype must not be empty!" + Environment.NewLine; }
            // Only zero is rejected; a value such as 2 passes this check and is sent on unchanged.
            if ((gp._Factor == 0)) { sErr = sErr + "Parameter Factor must be 1 or -1 " + Environment.NewLine; }

            if (!string.IsNullOrEmpty(sErr))
            {
                return sErr;
            }

            if (string.IsNullOrEmpty(sErr))
            {
                // sErr is replaced rather than appended to, which loses nothing because it is
                // empty at this point.
                sErr = Inbound_Validate(gp);
            }

            if (string.IsNullOrEmpty(sErr))
            {
                // Arguments go in the order DocNo, UserId, Factor, TransType. Factor is written
                // inside quotes as its ToString text, for example '-1', and does not go through
                // SqlText.
                string sSql = "EXECUTE sp_submit_Inbound '" + SqlText(gp._DocNo) + "','" + SqlText(gp._UserId) + "','" + gp._Factor + "','" + SqlText(gp._TransType) + "'";
                DataTable odt = GearsLibrary.Gears.RetriveData2(sSql, gp._Connection);
                // Uses the same more-than-one-row message rule as Inbound_Validate.
                if (odt.Rows.Count > 1)
                {
                    foreach (DataRow odr in odt.Rows)
                    {
                        sErr = sErr + odr["Msg"].ToString() + Environment.NewLine;
                    }
                }
            }
            return sErr;
        }

        public static string Inbound_Submit1(GearsParameter gp)
        {
            // Uses the same field checks, Inbound_Validate step and sp_submit_Inbound text as
            // Inbound_Submit. It differs only in running the query through RetriveData3 instead of
            // RetriveData2.
            string sErr = "";
            if (string.IsNullOrEmpty(gp._DocNo)) { sErr = sErr + "Parameter Docno must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(gp._UserId)) { sErr = sErr + "Parameter UserID must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(gp._TransType)) { sErr = sErr + "Parameter Transtype must not be empty!" + Environment.NewLine; }
            if ((gp._Factor == 0)) { sErr = sErr + "Parameter Factor must be 1 or -1 " + Environment.NewLine; }

            if (!string.IsNullOrEmpty(sErr))
            {
                return sErr;
            }

            if (string.IsNullOrEmpty(sErr))
            {
                // The validation step still goes through Inbound_Validate, which uses
                // RetriveData2; only the submit below uses RetriveData3.
                sErr = Inbound_Validate(gp);
            }

            if (string.IsNullOrEmpty(sErr))
            {
                string sSql = "EXECUTE sp_submit_Inbound '" + SqlText(gp._DocNo) + "','" + SqlText(gp._UserId) + "','" + gp._Factor + "','" + SqlText(gp._TransType) + "'";
                DataTable odt = GearsLibrary.Gears.RetriveData3(sSql, gp._Connection);
                if (odt.Rows.Count > 1)
                {
                    foreach (DataRow odr in odt.Rows)
                    {
                        sErr = sErr + odr["Msg"].ToString() + Environment.NewLine;
                    }
                }
            }
            return sErr;
        }

        public static string Inbound_Partial_Submit(GearsParameter gp)
        {
            // Runs a partial inbound submit and, when that step reports nothing, a putaway step on
            // the same document. Messages from the inbound step end the chain, because the putaway
            // procedures run only in the else branch. Required fields and the Inbound_Validate
            // gate are the same as in Inbound_Submit.
            string sErr = "";
            if (string.IsNullOrEmpty(gp._DocNo)) { sErr = sErr + "Parameter Docno must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(gp._UserId)) { sErr = sErr + "Parameter UserID must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(gp._TransType)) { sErr = sErr + "Parameter Transtype must not be empty!" + Environment.NewLine; }
            if ((gp._Factor == 0)) { sErr = sErr + "Parameter Factor must be 1 or -1 " + Environment.NewLine; }

            if (!string.IsNullOrEmpty(sErr))
            {
                return sErr;
            }

            if (string.IsNullOrEmpty(sErr))
            {
                sErr = Inbound_Validate(gp);
            }

            // Declared outside the branches because the same variable is reused for the putaway
            // statement further down.
            string sSql = "";
            if (string.IsNullOrEmpty(sErr))
            {
                // Arguments are in the same order as for sp_submit_Inbound: DocNo, UserId, quoted
                // Factor, TransType.
                sSql = "EXECUTE sp_partial_submit_Inbound '" + SqlText(gp._DocNo) + "','" + SqlText(gp._UserId) + "','" + gp._Factor + "','" + SqlText(gp._TransType) + "'";
                DataTable odt = GearsLibrary.Gears.RetriveData2(sSql, gp._Connection);
                if (odt.Rows.Count > 1)
                {
                    foreach (DataRow odr in odt.Rows)
                    {
                        sErr = sErr + odr["Msg"].ToString() + Environment.NewLine;
                    }
                }

                else
                {
                    // Reached when the partial inbound submit returned zero or one row, meaning no
                    // messages under the more-than-one-row rule. PutAway_Validate receives the
                    // same gp, so it checks the document with the inbound TransType, not with the
                    // putaway type used below.
                    if (string.IsNullOrEmpty(sErr))
                    {
                        sErr = PutAway_Validate(gp);
                    }

                    if (string.IsNullOrEmpty(sErr))
                    {
                        // The putaway procedure receives the fixed type 'WMSPUT' in place of
                        // gp._TransType. DocNo, UserId and Factor carry over from the inbound
                        // call.
                        sSql = "EXECUTE sp_partial_submit_PutAway '" + SqlText(gp._DocNo) + "','" + SqlText(gp._UserId) + "','" + gp._Factor + "','WMSPUT'";
                        DataTable odt2 = GearsLibrary.Gears.RetriveData2(sSql, gp._Connection);
                        // This step reports messages only when more than two rows come back, so
                        // one or two rows count as success. The inbound step above uses a
                        // threshold of one row.
                        if (odt2.Rows.Count > 2)
                        {
                            foreach (DataRow odr in odt2.Rows)
                            {
                                sErr = sErr + odr["Msg"].ToString() + Environment.NewLine;
                            }
                        }

                    }


                }
            }
            return sErr;
        }


        public static string ItemAdjustment_Validate(GearsParameter gp)
        {
            // Runs sp_validate_WMSItemAdjustment with the same two required fields and the same
            // more-than-one-row rule as Inbound_Validate. ItemAdjustment_Submit and
            // ItemAdjustment_Submit1 both call it first.
            string sErr = "";
            if (string.IsNullOrEmpty(gp._DocNo)) { sErr = sErr + "Parameter DocNumber must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(gp._TransType)) { sErr = sErr + "Parameter Transtype must not be empty! " + Environment.NewLine; }


            if (!string.IsNullOrEmpty(sErr))
            {
                return sErr;
            }

            if (string.IsNullOrEmpty(sErr))
            {
                string sSql = "EXECUTE sp_validate_WMSItemAdjustment '" + SqlText(gp._DocNo) + "','" + SqlText(gp._TransType) + "'";
                DataTable odt = GearsLibrary.Gears.RetriveData2(sSql, gp._Connection);
                if (odt.Rows.Count > 1)
                {
                    foreach (DataRow odr in odt.Rows)
                    {
                        sErr = sErr + odr["Msg"].ToString() + Environment.NewLine;
                    }
                }
            }
            return sErr;
        }

        public static string ItemAdjustment_Submit(GearsParameter gp)
        {
            // Submits an item adjustment in three gates: the four required fields, then
            // ItemAdjustment_Validate, then sp_submit_WMSItemAdjustment with DocNo, UserId, quoted
            // Factor and TransType.
            string sErr = "";
            if (string.IsNullOrEmpty(gp._DocNo)) { sErr = sErr + "Parameter Docno must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(gp._UserId)) { sErr = sErr + "Parameter UserID must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(gp._TransType)) { sErr = sErr + "Parameter Transtype must not be empty!" + Environment.NewLine; }
            if ((gp._Factor == 0)) { sErr = sErr + "Parameter Factor must be 1 or -1 " + Environment.NewLine; }

            if (!string.IsNullOrEmpty(sErr))
            {
                return sErr;
            }

            if (string.IsNullOrEmpty(sErr))
            {
                // Any text from the validator is returned as is, and the submit below does not
                // run.
                sErr = ItemAdjustment_Validate(gp);
            }

            if (string.IsNullOrEmpty(sErr))
            {
                string sSql = "EXECUTE sp_submit_WMSItemAdjustment '" + SqlText(gp._DocNo) + "','" + SqlText(gp._UserId) + "','" + gp._Factor + "','" + SqlText(gp._TransType) + "'";
                DataTable odt = GearsLibrary.Gears.RetriveData2(sSql, gp._Connection);
                if (odt.Rows.Count > 1)
                {
                    foreach (DataRow odr in odt.Rows)
                    {
                        sErr = sErr + odr["Msg"].ToString() + Environment.NewLine;
                    }
                }
            }
            return sErr;
        }

        public static string ItemAdjustment_Submit1(GearsParameter gp)
        {
            // Same as ItemAdjustment_Submit, except the submit query runs through RetriveData3
            // instead of RetriveData2.
            string sErr = "";
            if (string.IsNullOrEmpty(gp._DocNo)) { sErr = sErr + "Parameter Docno must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(gp._UserId)) { sErr = sErr + "Parameter UserID must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(gp._TransType)) { sErr = sErr + "Parameter Transtype must not be empty!" + Environment.NewLine; }
            if ((gp._Factor == 0)) { sErr = sErr + "Parameter Factor must be 1 or -1 " + Environment.NewLine; }

            if (!string.IsNullOrEmpty(sErr))
            {
                return sErr;
            }

            if (string.IsNullOrEmpty(sErr))
            {
                sErr = ItemAdjustment_Validate(gp);
            }

            if (string.IsNullOrEmpty(sErr))
            {
                string sSql = "EXECUTE sp_submit_WMSItemAdjustment '" + SqlText(gp._DocNo) + "','" + SqlText(gp._UserId) + "','" + gp._Factor + "','" + SqlText(gp._TransType) + "'";
                DataTable odt = GearsLibrary.Gears.RetriveData3(sSql, gp._Connection);
                if (odt.Rows.Count > 1)
                {
                    foreach (DataRow odr in odt.Rows)
                    {
                        sErr = sErr + odr["Msg"].ToString() + Environment.NewLine;
                    }
                }
            }
            return sErr;
        }

        public static string TransactionStorage_Validate(GearsParameter gp)
        {
            // Runs sp_validate_TransactionStorage for DocNo and TransType.
            // TransactionStorage_Submit depends on it returning an empty string before it submits.
            string sErr = "";
            if (string.IsNullOrEmpty(gp._DocNo)) { sErr = sErr + "Parameter DocNumber must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(gp._TransType)) { sErr = sErr + "Parameter Transtype must not be empty! " + Environment.NewLine; }


            if (!string.IsNullOrEmpty(sErr))
            {
                return sErr;
            }

            if (string.IsNullOrEmpty(sErr))
            {
                string sSql = "EXECUTE sp_validate_TransactionStorage'" + SqlText(gp._DocNo) + "','" + SqlText(gp._TransType) + "'";
                DataTable odt = GearsLibrary.Gears.RetriveData2(sSql, gp._Connection);
                // Zero or one row counts as a pass here, as in the other validators.
                if (odt.Rows.Count > 1)
                {
                    foreach (DataRow odr in odt.Rows)
                    {
                        sErr = sErr + odr["Msg"].ToString() + Environment.NewLine;
                    }
                }
            }
            return sErr;
        }

        public static string TransactionStorage_Submit(GearsParameter gp)
        {
            // Submits a storage transaction in three gates: the four required fields,
            // TransactionStorage_Validate, then sp_submit_TransactionStorage with DocNo, UserId,
            // quoted Factor and TransType.
            string sErr = "";
            if (string.IsNullOrEmpty(gp._DocNo)) { sErr = sErr + "Parameter Docno must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(gp._UserId)) { sErr = sErr + "Parameter UserID must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(gp._TransType)) { sErr = sErr + "Parameter Transtype must not be empty!" + Environment.NewLine; }
            if ((gp._Factor == 0)) { sErr = sErr + "Parameter Factor must be 1 or -1 " + Environment.NewLine; }

            if (!string.IsNullOrEmpty(sErr))
            {
                return sErr;
            }

            if (string.IsNullOrEmpty(sErr))
            {
                sErr = TransactionStorage_Validate(gp);
            }

            if (string.IsNullOrEmpty(sErr))
            {
                string sSql = "EXECUTE sp_submit_TransactionStorage '" + SqlText(gp._DocNo) + "','" + SqlText(gp._UserId) + "','" + gp._Factor + "','" + SqlText(gp._TransType) + "'";
                DataTable odt = GearsLibrary.Gears.RetriveData2(sSql, gp._Connection);
                if (odt.Rows.Count > 1)
                {
                    foreach (DataRow odr in odt.Rows)
                    {
                        sErr = sErr + odr["Msg"].ToString() + Environment.NewLine;
                    }
                }
            }
            return sErr;
        }



        public static string Billing_Post(GearsParameter gp)
        {
            // Posts GL entries for a billing document through sp_GLentryBilling. Unlike the submit
            // methods, it also requires gp._Table, has no _Validate step, and builds its result
            // from result rows in a different way.
            string sErr = "";
            if (string.IsNullOrEmpty(gp._DocNo)) { sErr = sErr + "Parameter Docno must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(gp._UserId)) { sErr = sErr + "Parameter UserID must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(gp._TransType)) { sErr = sErr + "Parameter Transtype must not be empty!" + Environment.NewLine; }
            if ((gp._Factor == 0)) { sErr = sErr + "Parameter Factor must be 1 or -1 " + Environment.NewLine; }
            // The table name is the fifth required field; an empty one stops the call with the
            // other missing-field messages.
            if (string.IsNullOrEmpty(gp._Table)) { sErr = sErr + "Parameter Table Name must not be empty! " + Environment.NewLine; }

            if (!string.IsNullOrEmpty(sErr))
            {
                return sErr;
            }

            if (string.IsNullOrEmpty(sErr))
            {
                // The argument order differs from the submit methods: DocNo, UserId, Table,
                // TransType, then Factor added without quotes as a bare number. With Factor -1 the
                // text ends ...,'T1',-1.
                string sSql = "EXECUTE sp_GLentryBilling '" + SqlText(gp._DocNo) + "','" + SqlText(gp._UserId) + "','" + SqlText(gp._Table) + "','" + SqlText(gp._TransType) + "'," + gp._Factor + "";
                DataTable odt = GearsLibrary.Gears.RetriveData2(sSql, gp._Connection);
                // Here a single row is enough. Each returned row adds its first column, whatever
                // its name, followed by a line break, so any returned row makes the result
                // non-empty, even one whose first column is empty.
                if (odt.Rows.Count > 0)
                {
                    foreach (DataRow odr in odt.Rows)
                    {
                        sErr = sErr + (string.IsNullOrEmpty(odr[0].ToString()) ? "" : odr[0].ToString()) + Environment.NewLine;
                    }
                }
            }
            return sErr;
        }

        public static string BOS_Post(GearsParameter gp)
        {
            // Same shape as Billing_Post, with the same five required fields, argument order and
            // row handling, but it posts through sp_GLentryBOS.
            string sErr = "";
            if (string.IsNullOrEmpty(gp._DocNo)) { sErr = sErr + "Parameter Docno must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(gp._UserId)) { sErr = sErr + "Parameter UserID must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(gp._TransType)) { sErr = sErr + "Parameter Transtype must not be empty!" + Environment.NewLine; }
            if ((gp._Factor == 0)) { sErr = sErr + "Parameter Factor must be 1 or -1 " + Environment.NewLine; }
            if (string.IsNullOrEmpty(gp._Table)) { sErr = sErr + "Parameter Table Name must not be empty! " + Environment.NewLine; }

            if (!string.IsNullOrEmpty(sErr))
            {
                return sErr;
            }

            if (string.IsNullOrEmpty(sErr))
            {
                // Factor is again appended unquoted after TransType, matching the call in
                // Billing_Post.
                string sSql = "EXECUTE sp_GLentryBOS '" + SqlText(gp._DocNo) + "','" + SqlText(gp._UserId) + "','" + SqlText(gp._Table) + "','" + SqlText(gp._TransType) + "'," + gp._Factor + "";
                DataTable odt = GearsLibrary.Gears.RetriveData2(sSql, gp._Connection);
                if (odt.Rows.Count > 0)
                {
                    foreach (DataRow odr in odt.Rows)
                    {
                        sErr = sErr + (string.IsNullOrEmpty(odr[0].ToString()) ? "" : odr[0].ToString()) + Environment.NewLine;
                    }
                }
            }
            return sErr;
        }

        public static string Outbound_Validate(GearsParameter gp)
        {
            // Runs sp_validate_Outbound for DocNo and TransType, using the same empty-means-pass
            // rule. Outbound_Submit and Outbound_Submit1 both call it first.
            string sErr = "";
            if (string.IsNullOrEmpty(gp._DocNo)) { sErr = sErr + "Parameter DocNumber must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(gp._TransType)) { sErr = sErr + "Parameter Transtype must not be empty! " + Environment.NewLine; }


            if (!string.IsNullOrEmpty(sErr))
            {
                return sErr;
            }

            if (string.IsNullOrEmpty(sErr))
            {
                string sSql = "EXECUTE sp_validate_Outbound '" + SqlText(gp._DocNo) + "','" + SqlText(gp._TransType) + "'";
                DataTable odt = GearsLibrary.Gears.RetriveData2(sSql, gp._Connection);
                if (odt.Rows.Count > 1)
                {
                    foreach (DataRow odr in odt.Rows)
                    {
                        sErr = sErr + odr["Msg"].ToString() + Environment.NewLine;
                    }
                }
            }
            return sErr;
        }


        public static string Outbound_Submit(GearsParameter gp)
        {
            // Submits an outbound document in three gates: the four required fields,
            // Outbound_Validate, then sp_submit_Outbound with DocNo, UserId, quoted Factor and
            // TransType.
            string sErr = "";
            if (string.IsNullOrEmpty(gp._DocNo)) { sErr = sErr + "Parameter Docno must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(gp._UserId)) { sErr = sErr + "Parameter UserID must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(gp._TransType)) { sErr = sErr + "Parameter Transtype must not be empty!" + Environment.NewLine; }
            if ((gp._Factor == 0)) { sErr = sErr + "Parameter Factor must be 1 or -1 " + Environment.NewLine; }

            if (!string.IsNullOrEmpty(sErr))
            {
                return sErr;
            }

            if (string.IsNullOrEmpty(sErr))
            {
                sErr = Outbound_Validate(gp);
            }

            if (string.IsNullOrEmpty(sErr))
            {
                string sSql = "EXECUTE sp_submit_Outbound '" + SqlText(gp._DocNo) + "','" + SqlText(gp._UserId) + "','" + gp._Factor + "','" + SqlText(gp._TransType) + "'";
                DataTable odt = GearsLibrary.Gears.RetriveData2(sSql, gp._Connection);
                if (odt.Rows.Count > 1)
                {
                    foreach (DataRow odr in odt.Rows)
                    {
                        sErr = sErr + odr["Msg"].ToString() + Environment.NewLine;
                    }
                }
            }
            return sErr;
        }

        public static string Outbound_Submit1(GearsParameter gp)
        {
            // Same as Outbound_Submit, except the submit query runs through RetriveData3 instead
            // of RetriveData2.
            string sErr = "";
            if (string.IsNullOrEmpty(gp._DocNo)) { sErr = sErr + "Parameter Docno must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(gp._UserId)) { sErr = sErr + "Parameter UserID must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(gp._TransType)) { sErr = sErr + "Parameter Transtype must not be empty!" + Environment.NewLine; }
            if ((gp._Factor == 0)) { sErr = sErr + "Parameter Factor must be 1 or -1 " + Environment.NewLine; }

            if (!string.IsNullOrEmpty(sErr))
            {
                return sErr;
            }

            if (string.IsNullOrEmpty(sErr))
            {
                sErr = Outbound_Validate(gp);
            }

            if (string.IsNullOrEmpty(sErr))
            {
                string sSql = "EXECUTE sp_submit_Outbound '" + SqlText(gp._DocNo) + "','" + SqlText(gp._UserId) + "','" + gp._Factor + "','" + SqlText(gp._TransType) + "'";
                DataTable odt = GearsLibrary.Gears.RetriveData3(sSql, gp._Connection);
                if (odt.Rows.Count > 1)
                {
                    foreach (DataRow odr in odt.Rows)
                    {
                        sErr = sErr + odr["Msg"].ToString() + Environment.NewLine;
                    }
                }
            }
            return sErr;
        }

        public static string PhysicalCountWMS_Generate(GearsParameter gp)
        {
            // Requires DocNo and UserId but not TransType or Factor, and passes just those two to
            // sp_Generate_PhysicalCount. No validation step runs first.
            string sErr = "";
            if (string.IsNullOrEmpty(gp._DocNo)) { sErr = sErr + "Parameter DocNumber must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(gp._UserId)) { sErr = sErr + "Parameter UserID must not be empty! " + Environment.NewLine; }

            if (!string.IsNullOrEmpty(sErr))
            {
                return sErr;
            }

            if (string.IsNullOrEmpty(sErr))
            {
                string sSql = "EXECUTE sp_Generate_PhysicalCount '" + SqlText(gp._DocNo) + "','" + SqlText(gp._UserId) + "'";
                DataTable odt = GearsLibrary.Gears.RetriveData2(sSql, gp._Connection);
                if (odt.Rows.Count > 1)
                {
                    foreach (DataRow odr in odt.Rows)
                    {
                        sErr = sErr + odr["Msg"].ToString() + Environment.NewLine;
                    }
                }
            }
            return sErr;
        }


        public static string PhysicalCountWMS_Validate(GearsParameter gp)
        {
            // Runs sp_validate_PhysicalCountWMS for DocNo and TransType. PhysicalCountWMS_Submit
            // calls it before submitting.
            string sErr = "";
            if (string.IsNullOrEmpty(gp._DocNo)) { sErr = sErr + "Parameter DocNumber must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(gp._TransType)) { sErr = sErr + "Parameter Transtype must not be empty! " + Environment.NewLine; }


            if (!string.IsNullOrEmpty(sErr))
            {
                return sErr;
            }

            if (string.IsNullOrEmpty(sErr))
            {
                string sSql = "EXECUTE sp_validate_PhysicalCountWMS '" + SqlText(gp._DocNo) + "','" + SqlText(gp._TransType) + "'";
                DataTable odt = GearsLibrary.Gears.RetriveData2(sSql, gp._Connection);
                if (odt.Rows.Count > 1)
                {
                    foreach (DataRow odr in odt.Rows)
                    {
                        sErr = sErr + odr["Msg"].ToString() + Environment.NewLine;
                    }
                }
            }
            return sErr;
        }

        public static string PhysicalCountWMS_Submit(GearsParameter gp)
        {
            // Submits a physical count in three gates: the four required fields,
            // PhysicalCountWMS_Validate, then sp_submit_PhysicalCountWMS with the usual four
            // arguments.
            string sErr = "";
            if (string.IsNullOrEmpty(gp._DocNo)) { sErr = sErr + "Parameter Docno must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(gp._UserId)) { sErr = sErr + "Parameter UserID must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(gp._TransType)) { sErr = sErr + "Parameter Transtype must not be empty!" + Environment.NewLine; }
            if ((gp._Factor == 0)) { sErr = sErr + "Parameter Factor must be 1 or -1 " + Environment.NewLine; }

            if (!string.IsNullOrEmpty(sErr))
            {
                return sErr;
            }

            if (string.IsNullOrEmpty(sErr))
            {
                sErr = PhysicalCountWMS_Validate(gp);
            }

            if (string.IsNullOrEmpty(sErr))
            {
                string sSql = "EXECUTE sp_submit_PhysicalCountWMS '" + SqlText(gp._DocNo) + "','" + SqlText(gp._UserId) + "','" + gp._Factor + "','" + SqlText(gp._TransType) + "'";
                DataTable odt = GearsLibrary.Gears.RetriveData2(sSql, gp._Connection);
                if (odt.Rows.Count > 1)
                {
                    foreach (DataRow odr in odt.Rows)
                    {
                        sErr = sErr + odr["Msg"].ToString() + Environment.NewLine;
                    }
                }
            }
            return sErr;
        }

        public static string StoreBilling_Validate(GearsParameter gp)
        {
            // Runs sp_validate_StoreBilling. Both StoreBilling_Submit and the billing submit after
            // it call this method, so a change here affects two submit paths.
            string sErr = "";
            if (string.IsNullOrEmpty(gp._DocNo)) { sErr = sErr + "Parameter DocNumber must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(gp._TransType)) { sErr = sErr + "Parameter Transtype must not be empty! " + Environment.NewLine; }


            if (!string.IsNullOrEmpty(sErr))
            {
                return sErr;
            }

            if (string.IsNullOrEmpty(sErr))
            {
                string sSql = "EXECUTE sp_validate_StoreBilling '" + SqlText(gp._DocNo) + "','" + SqlText(gp._TransType) + "'";
                DataTable odt = GearsLibrary.Gears.RetriveData2(sSql, gp._Connection);
                if (odt.Rows.Count > 1)
                {
                    foreach (DataRow odr in odt.Rows)
                    {
                        sErr = sErr + odr["Msg"].ToString() + Environment.NewLine;
                    }
                }
            }
            return sErr;
        }

        public static string StoreBilling_Submit(GearsParameter gp)
        {
            // Submits a store billing document in three gates: the four required fields,
            // StoreBilling_Validate, then sp_submit_StoreBilling with DocNo, UserId, quoted Factor
            // and TransType.
            string sErr = "";
            if (string.IsNullOrEmpty(gp._DocNo)) { sErr = sErr + "Parameter Docno must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(gp._UserId)) { sErr = sErr + "Parameter UserID must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(gp._TransType)) { sErr = sErr + "Parameter Transtype must not be empty!" + Environment.NewLine; }
            if ((gp._Factor == 0)) { sErr = sErr + "Parameter Factor must be 1 or -1 " + Environment.NewLine; }

            if (!string.IsNullOrEmpty(sErr))
            {
                return sErr;
            }

            if (string.IsNullOrEmpty(sErr))
            {
                sErr = StoreBilling_Validate(gp);
            }

            if (string.IsNullOrEmpty(sErr))
            {
                string sSql = "EXECUTE sp_submit_StoreBilling '" + SqlText(gp._DocNo) + "','" + SqlText(gp._UserId) + "','" + gp._Factor + "','" + SqlText(gp._TransType) + "'";
                DataTable odt = GearsLibrary.Gears.RetriveData2(sSql, gp._Connection);
                if (odt.Rows.Count > 1)
                {
                    foreach (DataRow odr in odt.Rows)
                    {
                        sErr = sErr + odr["Msg"].ToString() + Environment.NewLine;
                    }
                }
            }
            return sErr;
        }

        public static string BillingMagnolia_Submit(GearsParameter gp)
        {
            // Validates through StoreBilling_Validate instead of a validator of its own, then
            // submits through its own procedure with the same four arguments in the same order.
            string sErr = "";
            if (string.IsNullOrEmpty(gp._DocNo)) { sErr = sErr + "Parameter Docno must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(gp._UserId)) { sErr = sErr + "Parameter UserID must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(gp._TransType)) { sErr = sErr + "Parameter Transtype must not be empty!" + Environment.NewLine; }
            if ((gp._Factor == 0)) { sErr = sErr + "Parameter Factor must be 1 or -1 " + Environment.NewLine; }

            if (!string.IsNullOrEmpty(sErr))
            {
                return sErr;
            }

            if (string.IsNullOrEmpty(sErr))
            {
                // A document that fails store-billing validation cannot be submitted here either.
                sErr = StoreBilling_Validate(gp);
            }

            if (string.IsNullOrEmpty(sErr))
            {
                string sSql = "EXECUTE sp_submit_BillingMagnolia '" + SqlText(gp._DocNo) + "','" + SqlText(gp._UserId) + "','" + gp._Factor + "','" + SqlText(gp._TransType) + "'";
                DataTable odt = GearsLibrary.Gears.RetriveData2(sSql, gp._Connection);
                if (odt.Rows.Count > 1)
                {
                    foreach (DataRow odr in odt.Rows)
                    {
                        sErr = sErr + odr["Msg"].ToString() + Environment.NewLine;
                    }
                }
            }
            return sErr;
        }




        public static string PutAway_Validate(GearsParameter gp)
        {
            // Runs sp_validate_PutAway for DocNo and TransType. PutAway_Submit calls it, and so
            // does the putaway step of Inbound_Partial_Submit.
            string sErr = "";
            if (string.IsNullOrEmpty(gp._DocNo)) { sErr = sErr + "Parameter DocNumber must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(gp._TransType)) { sErr = sErr + "Parameter Transtype must not be empty! " + Environment.NewLine; }


            if (!string.IsNullOrEmpty(sErr))
            {
                return sErr;
            }

            if (string.IsNullOrEmpty(sErr))
            {
                string sSql = "EXECUTE sp_validate_PutAway '" + SqlText(gp._DocNo) + "','" + SqlText(gp._TransType) + "'";
                DataTable odt = GearsLibrary.Gears.RetriveData2(sSql, gp._Connection);
                if (odt.Rows.Count > 1)
                {
                    foreach (DataRow odr in odt.Rows)
                    {
                        sErr = sErr + odr["Msg"].ToString() + Environment.NewLine;
                    }
                }
            }
            return sErr;
        }

        public static string PutAway_Submit(GearsParameter gp)
        {
            // Submits a putaway in four gates: the required fields, PutAway_Validate, a lookup of
            // the document's putaway strategy, and sp_submit_PutAway.
            string sErr = "";
            if (string.IsNullOrEmpty(gp._DocNo)) { sErr = sErr + "Parameter Docno must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(gp._UserId)) { sErr = sErr + "Parameter UserID must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(gp._TransType)) { sErr = sErr + "Parameter Transtype must not be empty!" + Environment.NewLine; }
            if ((gp._Factor == 0)) { sErr = sErr + "Parameter Factor must be 1 or -1 " + Environment.NewLine; }

            if (!string.IsNullOrEmpty(sErr))
            {
                return sErr;
            }

            if (string.IsNullOrEmpty(sErr))
            {
                sErr = PutAway_Validate(gp);
            }

            if (string.IsNullOrEmpty(sErr))
            {
                string sPutAwayStrategy = "";
                // Reads the strategy from wms.Inbound for the same document number, skipping empty
                // and NULL values.
                DataTable odt1 = GearsLibrary.Gears.RetriveData2("select PutAwayStrategy from wms.Inbound where docnumber = '" + SqlText(gp._DocNo) + "' and (PutAwayStrategy != '' and PutAwayStrategy is not null)", gp._Connection);
                // If several rows match, the loop leaves sPutAwayStrategy set to the last one. If
                // none match, the value stays empty.
                foreach (DataRow odr1 in odt1.Rows)
                {
                    sPutAwayStrategy = odr1[0].ToString();

                }

                // With no strategy the procedure is not called. The message begins with a line
                // break instead of ending with one, unlike the other messages.
                if (string.IsNullOrEmpty(sPutAwayStrategy))
                {
                    sErr = Environment.NewLine + "Check if the document had a complete putaway details!";
                }

                else
                {
                    // The strategy is inserted as the second argument, which moves UserId, Factor
                    // and TransType one place to the right compared with the other submit methods.
                    string sSql = "EXECUTE sp_submit_PutAway '" + SqlText(gp._DocNo) + "','" + SqlText(sPutAwayStrategy) + "','" + SqlText(gp._UserId) + "','" + gp._Factor + "','" + SqlText(gp._TransType) + "'";
                    DataTable odt = GearsLibrary.Gears.RetriveData2(sSql, gp._Connection);
                    // As in the putaway step of Inbound_Partial_Submit, messages are read only
                    // when more than two rows come back.
                    if (odt.Rows.Count > 2)
                    {
                        foreach (DataRow odr in odt.Rows)
                        {
                            sErr = sErr + odr["Msg"].ToString() + Environment.NewLine;
                        }
                    }
                }

            }
            return sErr;
        }
        public static string Contract_Validate(GearsParameter gp)
        {
            // Runs sp_validate_Contract for DocNo and TransType. Contract_Submit calls it before
            // submitting.
            string sErr = "";
            if (string.IsNullOrEmpty(gp._DocNo)) { sErr = sErr + "Parameter DocNumber must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(gp._TransType)) { sErr = sErr + "Parameter Transtype must not be empty! " + Environment.NewLine; }


            if (!string.IsNullOrEmpty(sErr))
            {
                return sErr;
            }

            if (string.IsNullOrEmpty(sErr))
            {
                string sSql = "EXECUTE sp_validate_Contract '" + SqlText(gp._DocNo) + "','" + SqlText(gp._TransType) + "'";
                DataTable odt = GearsLibrary.Gears.RetriveData2(sSql, gp._Connection);
                if (odt.Rows.Count > 1)
                {
                    foreach (DataRow odr in odt.Rows)
                    {
                        sErr = sErr + odr["Msg"].ToString() + Environment.NewLine;
                    }
                }
            }
            return sErr;
        }

        public static string Contract_Submit(GearsParameter gp)
        {
            // Submits a contract in three gates: the four required fields, Contract_Validate, then
            // sp_submit_Contract with DocNo, UserId, quoted Factor and TransType.
            string sErr = "";
            if (string.IsNullOrEmpty(gp._DocNo)) { sErr = sErr + "Parameter Docno must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(gp._UserId)) { sErr = sErr + "Parameter UserID must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(gp._TransType)) { sErr = sErr + "Parameter Transtype must not be empty!" + Environment.NewLine; }
            if ((gp._Factor == 0)) { sErr = sErr + "Parameter Factor must be 1 or -1 " + Environment.NewLine; }

            if (!string.IsNullOrEmpty(sErr))
            {
                return sErr;
            }

            if (string.IsNullOrEmpty(sErr))
            {
                sErr = Contract_Validate(gp);
            }

            if (string.IsNullOrEmpty(sErr))
            {
                string sSql = "EXECUTE sp_submit_Contract '" + SqlText(gp._DocNo) + "','" + SqlText(gp._UserId) + "','" + gp._Factor + "','" + SqlText(gp._TransType) + "'";
                DataTable odt = GearsLibrary.Gears.RetriveData2(sSql, gp._Connection);
                if (odt.Rows.Count > 1)
                {
                    foreach (DataRow odr in odt.Rows)
                    {
                        sErr = sErr + odr["Msg"].ToString() + Environment.NewLine;
                    }
                }
            }
            return sErr;
        }


        public static string WMSTransactionNonStorage_Validate(GearsParameter gp)
        {
            // Runs sp_validate_TransactionNonStorage. WMSTransactionNonStorage_Submit calls it
            // first.
            string sErr = "";
            if (string.IsNullOrEmpty(gp._DocNo)) { sErr = sErr + "Parameter DocNumber must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(gp._TransType)) { sErr = sErr + "Parameter Transtype must not be empty! " + Environment.NewLine; }


            if (!string.IsNullOrEmpty(sErr))
            {
                return sErr;
            }

            if (string.IsNullOrEmpty(sErr))
            {
                string sSql = "EXECUTE sp_validate_TransactionNonStorage '" + SqlText(gp._DocNo) + "','" + SqlText(gp._TransType) + "'";
                DataTable odt = GearsLibrary.Gears.RetriveData2(sSql, gp._Connection);
                if (odt.Rows.Count > 1)
                {
                    foreach (DataRow odr in odt.Rows)
                    {
                        sErr = sErr + odr["Msg"].ToString() + Environment.NewLine;
                    }
                }
            }
            return sErr;
        }

        public static string WMSTransactionNonStorage_Submit(GearsParameter gp)
        {
            // Submits a non-storage transaction in three gates: the four required fields,
            // WMSTransactionNonStorage_Validate, then sp_submit_TransactionNonStorage.
            string sErr = "";
            if (string.IsNullOrEmpty(gp._DocNo)) { sErr = sErr + "Parameter Docno must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(gp._UserId)) { sErr = sErr + "Parameter UserID must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(gp._TransType)) { sErr = sErr + "Parameter Transtype must not be empty!" + Environment.NewLine; }
            if ((gp._Factor == 0)) { sErr = sErr + "Parameter Factor must be 1 or -1 " + Environment.NewLine; }

            if (!string.IsNullOrEmpty(sErr))
            {
                return sErr;
            }

            if (string.IsNullOrEmpty(sErr))
            {
                sErr = WMSTransactionNonStorage_Validate(gp);
            }

            if (string.IsNullOrEmpty(sErr))
            {
                string sSql = "EXECUTE sp_submit_TransactionNonStorage '" + SqlText(gp._DocNo) + "','" + SqlText(gp._UserId) + "','" + gp._Factor + "','" + SqlText(gp._TransType) + "'";
                DataTable odt = GearsLibrary.Gears.RetriveData2(sSql, gp._Connection);
                if (odt.Rows.Count > 1)
                {
                    foreach (DataRow odr in odt.Rows)
                    {
                        sErr = sErr + odr["Msg"].ToString() + Environment.NewLine;
                    }
                }
            }
            return sErr;
        }

        public static string PickList_Validate(GearsParameter gp)
        {
            // Runs sp_validate_Picklist for DocNo and TransType. PickList_Submit calls it before
            // submitting.
            string sErr = "";
            if (string.IsNullOrEmpty(gp._DocNo)) { sErr = sErr + "Parameter DocNumber must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(gp._TransType)) { sErr = sErr + "Parameter Transtype must not be empty! " + Environment.NewLine; }


            if (!string.IsNullOrEmpty(sErr))
            {
                return sErr;
            }

            if (string.IsNullOrEmpty(sErr))
            {
                string sSql = "EXECUTE sp_validate_Picklist '" + SqlText(gp._DocNo) + "','" + SqlText(gp._TransType) + "'";
                DataTable odt = GearsLibrary.Gears.RetriveData2(sSql, gp._Connection);
                if (odt.Rows.Count > 1)
                {
                    foreach (DataRow odr in odt.Rows)
                    {
                        sErr = sErr + odr["Msg"].ToString() + Environment.NewLine;
                    }
                }
            }
            return sErr;
        }

        public static string DoSendEmail(GearsParameter gp, string PLdoc)
        {
            // Sends a notification mail about a picklist whose creason is SYSTEM. It returns an
            // empty string both after a successful send and when no mail is needed. The only
            // failure it turns into text is the SMTP setup and send; database lookups throw to the
            // caller.
            string sErr = "";


            // ISNULL turns a NULL reason into an empty string, so the comparison below always has
            // text. Rows[0] is read directly, though, so a picklist number with no matching row
            // throws IndexOutOfRangeException.
            string sSql = "select ISNULL(creason,'') AS creason From wms.Picklist where DocNumber = '" + SqlText(PLdoc) + "' ";
            DataTable odt = GearsLibrary.Gears.RetriveData2(sSql, gp._Connection);
            // Trim and ToUpper make the match ignore case and surrounding spaces, so ' system '
            // also counts.
            string creason = odt.Rows[0][0].ToString().Trim().ToUpper();

            if (creason != "SYSTEM")
            {
                return sErr;
            }

            // Four separate lookups in it.SystemSettings supply, judging by how the values are
            // used below, the login name and password for NetworkCredential, the port, and the
            // SMTP host. Each lookup must return at least one row.
            sSql = "SELECT Value  From it.SystemSettings where Code = 'SYSID' ";
            DataTable odt1 = GearsLibrary.Gears.RetriveData2(sSql, gp._Connection);

            sSql = "SELECT Value  From it.SystemSettings where Code = 'SYSPW' ";
            DataTable odt2 = GearsLibrary.Gears.RetriveData2(sSql, gp._Connection);

            sSql = "SELECT Value  From it.SystemSettings where Code = 'PORT' ";
            DataTable odt3 = GearsLibrary.Gears.RetriveData2(sSql, gp._Connection);

            sSql = "SELECT Value  From it.SystemSettings where Code = 'SMTP' ";
            DataTable odt4 = GearsLibrary.Gears.RetriveData2(sSql, gp._Connection);

            string SysEmail = odt1.Rows[0][0].ToString().Trim();

            string SysPass = odt2.Rows[0][0].ToString().Trim();

            // Convert.ToInt16 limits the port to 32767. A larger or non-numeric value throws
            // OverflowException or FormatException here, before the try block.
            int SysPort = Convert.ToInt16(odt3.Rows[0][0].ToString());

            string SysServer = odt4.Rows[0][0].ToString().Trim();

            // The recipient is fixed in code; the sender address is the account name read from
            // settings.
            string FreshdeskAddress = "support@helpdesk.example";

            // For a PLdoc of PL1, the subject is PL:(PL1) Auto Charge (System Issue) followed by a
            // trailing space.
            string strSubject = "PL:(" + PLdoc + ") Auto Charge (System Issue) ";
            string strBody = "";
            strBody += " Picklist Number : " + PLdoc + "\n\n";
            strBody += "Tag as System Issue";



            // The using declaration disposes the SmtpClient when the try block ends, whether Send
            // succeeds or throws.
            try
            {
                using SmtpClient smtp = new SmtpClient(SysServer, SysPort);
                smtp.Credentials = new NetworkCredential(SysEmail, SysPass);
                smtp.EnableSsl = true;
                // The settings account is both the authenticated user and the From address of the
                // message.
                smtp.Send(SysEmail, FreshdeskAddress, strSubject, strBody);

                return sErr;

            }
            catch (Exception)
            {
                // The exception detail is discarded, so the caller sees only this fixed text
                // naming the recipient.
                sErr = "Error sending Email to " + FreshdeskAddress;
                return sErr;

            }



        }

        public static string PickList_Submit(GearsParameter gp)
        {
            // Submits a picklist in three gates: the four required fields, PickList_Validate, then
            // sp_submit_Picklist with DocNo, UserId, quoted Factor and TransType.
            string sErr = "";
            if (string.IsNullOrEmpty(gp._DocNo)) { sErr = sErr + "Parameter Docno must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(gp._UserId)) { sErr = sErr + "Parameter UserID must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(gp._TransType)) { sErr = sErr + "Parameter Transtype must not be empty!" + Environment.NewLine; }
            if ((gp._Factor == 0)) { sErr = sErr + "Parameter Factor must be 1 or -1 " + Environment.NewLine; }

            if (!string.IsNullOrEmpty(sErr))
            {
                return sErr;
            }

            if (string.IsNullOrEmpty(sErr))
            {
                sErr = PickList_Validate(gp);
            }

            if (string.IsNullOrEmpty(sErr))
            {
                string sSql = "EXECUTE sp_submit_Picklist '" + SqlText(gp._DocNo) + "','" + SqlText(gp._UserId) + "','" + gp._Factor + "','" + SqlText(gp._TransType) + "'";
                DataTable odt = GearsLibrary.Gears.RetriveData2(sSql, gp._Connection);
                if (odt.Rows.Count > 1)
                {
                    foreach (DataRow odr in odt.Rows)
                    {
                        sErr = sErr + odr["Msg"].ToString() + Environment.NewLine;

                    }
                }
            }
            return sErr;
        }

        public static string ICN_Validate(GearsParameter gp)
        {
            // Runs sp_validate_ICN for DocNo and TransType. ICN_Submit calls it before submitting.
            string sErr = "";
            if (string.IsNullOrEmpty(gp._DocNo)) { sErr = sErr + "Parameter DocNumber must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(gp._TransType)) { sErr = sErr + "Parameter Transtype must not be empty! " + Environment.NewLine; }


            if (!string.IsNullOrEmpty(sErr))
            {
                return sErr;
            }

            if (string.IsNullOrEmpty(sErr))
            {
                string sSql = "EXECUTE sp_validate_ICN '" + SqlText(gp._DocNo) + "','" + SqlText(gp._TransType) + "'";
                DataTable odt = GearsLibrary.Gears.RetriveData2(sSql, gp._Connection);
                if (odt.Rows.Count > 1)
                {
                    foreach (DataRow odr in odt.Rows)
                    {
                        sErr = sErr + odr["Msg"].ToString() + Environment.NewLine;
                    }
                }
            }
            return sErr;
        }

        public static string ICN_Submit(GearsParameter gp)
        {
            // Submits in three gates: the four required fields, ICN_Validate, then sp_submit_ICN
            // with the usual four arguments.
            string sErr = "";
            if (string.IsNullOrEmpty(gp._DocNo)) { sErr = sErr + "Parameter Docno must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(gp._UserId)) { sErr = sErr + "Parameter UserID must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(gp._TransType)) { sErr = sErr + "Parameter Transtype must not be empty!" + Environment.NewLine; }
            if ((gp._Factor == 0)) { sErr = sErr + "Parameter Factor must be 1 or -1 " + Environment.NewLine; }

            if (!string.IsNullOrEmpty(sErr))
            {
                return sErr;
            }

            if (string.IsNullOrEmpty(sErr))
            {
                sErr = ICN_Validate(gp);
            }

            if (string.IsNullOrEmpty(sErr))
            {
                string sSql = "EXECUTE sp_submit_ICN '" + SqlText(gp._DocNo) + "','" + SqlText(gp._UserId) + "','" + gp._Factor + "','" + SqlText(gp._TransType) + "'";
                DataTable odt = GearsLibrary.Gears.RetriveData2(sSql, gp._Connection);
                if (odt.Rows.Count > 1)
                {
                    foreach (DataRow odr in odt.Rows)
                    {
                        sErr = sErr + odr["Msg"].ToString() + Environment.NewLine;
                    }
                }
            }
            return sErr;
        }


        public static string OCN_Validate(GearsParameter gp)
        {
            // Runs sp_validate_OCN for DocNo and TransType. OCN_Submit calls it before submitting.
            string sErr = "";
            if (string.IsNullOrEmpty(gp._DocNo)) { sErr = sErr + "Parameter DocNumber must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(gp._TransType)) { sErr = sErr + "Parameter Transtype must not be empty! " + Environment.NewLine; }


            if (!string.IsNullOrEmpty(sErr))
            {
                return sErr;
            }

            if (string.IsNullOrEmpty(sErr))
            {
                string sSql = "EXECUTE sp_validate_OCN '" + SqlText(gp._DocNo) + "','" + SqlText(gp._TransType) + "'";
                DataTable odt = GearsLibrary.Gears.RetriveData2(sSql, gp._Connection);
                if (odt.Rows.Count > 1)
                {
                    foreach (DataRow odr in odt.Rows)
                    {
                        sErr = sErr + odr["Msg"].ToString() + Environment.NewLine;
                    }
                }
            }
            return sErr;
        }

        public static string OCN_Submit(GearsParameter gp)
        {
            // Submits in three gates: the four required fields, OCN_Validate, then sp_submit_OCN
            // with DocNo, UserId, quoted Factor and TransType.
            string sErr = "";
            if (string.IsNullOrEmpty(gp._DocNo)) { sErr = sErr + "Parameter Docno must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(gp._UserId)) { sErr = sErr + "Parameter UserID must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(gp._TransType)) { sErr = sErr + "Parameter Transtype must not be empty!" + Environment.NewLine; }
            if ((gp._Factor == 0)) { sErr = sErr + "Parameter Factor must be 1 or -1 " + Environment.NewLine; }

            if (!string.IsNullOrEmpty(sErr))
            {
                return sErr;
            }

            if (string.IsNullOrEmpty(sErr))
            {
                sErr = OCN_Validate(gp);
            }

            if (string.IsNullOrEmpty(sErr))
            {
                string sSql = "EXECUTE sp_submit_OCN '" + SqlText(gp._DocNo) + "','" + SqlText(gp._UserId) + "','" + gp._Factor + "','" + SqlText(gp._TransType) + "'";
                DataTable odt = GearsLibrary.Gears.RetriveData2(sSql, gp._Connection);
                if (odt.Rows.Count > 1)
                {
                    foreach (DataRow odr in odt.Rows)
                    {
                        sErr = sErr + odr["Msg"].ToString() + Environment.NewLine;
                    }
                }
            }
            return sErr;
        }

        public static string ItemRelocation_Validate(GearsParameter gp)
        {
            // Runs sp_validate_ItemRelocation. ItemRelocation_Submit calls it first.
            string sErr = "";
            if (string.IsNullOrEmpty(gp._DocNo)) { sErr = sErr + "Parameter DocNumber must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(gp._TransType)) { sErr = sErr + "Parameter Transtype must not be empty! " + Environment.NewLine; }


            if (!string.IsNullOrEmpty(sErr))
            {
                return sErr;
            }

            if (string.IsNullOrEmpty(sErr))
            {
                string sSql = "EXECUTE sp_validate_ItemRelocation '" + SqlText(gp._DocNo) + "','" + SqlText(gp._TransType) + "'";
                DataTable odt = GearsLibrary.Gears.RetriveData2(sSql, gp._Connection);
                if (odt.Rows.Count > 1)
                {
                    foreach (DataRow odr in odt.Rows)
                    {
                        sErr = sErr + odr["Msg"].ToString() + Environment.NewLine;
                    }
                }
            }
            return sErr;
        }

        public static string ItemRelocation_Submit(GearsParameter gp)
        {
            // Submits an item relocation in three gates: the four required fields,
            // ItemRelocation_Validate, then sp_submit_ItemRelocation with the usual four
            // arguments.
            string sErr = "";
            if (string.IsNullOrEmpty(gp._DocNo)) { sErr = sErr + "Parameter Docno must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(gp._UserId)) { sErr = sErr + "Parameter UserID must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(gp._TransType)) { sErr = sErr + "Parameter Transtype must not be empty!" + Environment.NewLine; }
            if ((gp._Factor == 0)) { sErr = sErr + "Parameter Factor must be 1 or -1 " + Environment.NewLine; }

            if (!string.IsNullOrEmpty(sErr))
            {
                return sErr;
            }

            if (string.IsNullOrEmpty(sErr))
            {
                sErr = ItemRelocation_Validate(gp);
            }

            if (string.IsNullOrEmpty(sErr))
            {
                string sSql = "EXECUTE sp_submit_ItemRelocation'" + SqlText(gp._DocNo) + "','" + SqlText(gp._UserId) + "','" + gp._Factor + "','" + SqlText(gp._TransType) + "'";
                DataTable odt = GearsLibrary.Gears.RetriveData2(sSql, gp._Connection);
                if (odt.Rows.Count > 1)
                {
                    foreach (DataRow odr in odt.Rows)
                    {
                        sErr = sErr + odr["Msg"].ToString() + Environment.NewLine;
                    }
                }
            }
            return sErr;
        }

        public static string BillingNonStorage_Validate(GearsParameter gp)
        {
            // Runs sp_validate_BillingNonStorage. BillingNonStorage_Submit calls it first.
            string sErr = "";
            if (string.IsNullOrEmpty(gp._DocNo)) { sErr = sErr + "Parameter DocNumber must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(gp._TransType)) { sErr = sErr + "Parameter Transtype must not be empty! " + Environment.NewLine; }


            if (!string.IsNullOrEmpty(sErr))
            {
                return sErr;
            }

            if (string.IsNullOrEmpty(sErr))
            {
                string sSql = "EXECUTE sp_validate_BillingNonStorage '" + SqlText(gp._DocNo) + "','" + SqlText(gp._TransType) + "'";
                DataTable odt = GearsLibrary.Gears.RetriveData2(sSql, gp._Connection);
                if (odt.Rows.Count > 1)
                {
                    foreach (DataRow odr in odt.Rows)
                    {
                        sErr = sErr + odr["Msg"].ToString() + Environment.NewLine;
                    }
                }
            }
            return sErr;
        }

        public static string BillingNonStorage_Submit(GearsParameter gp)
        {
            // Submits non-storage billing in three gates: the four required fields,
            // BillingNonStorage_Validate, then the submit procedure named in the statement below.
            string sErr = "";
            if (string.IsNullOrEmpty(gp._DocNo)) { sErr = sErr + "Parameter Docno must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(gp._UserId)) { sErr = sErr + "Parameter UserID must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(gp._TransType)) { sErr = sErr + "Parameter Transtype must not be empty!" + Environment.NewLine; }
            if ((gp._Factor == 0)) { sErr = sErr + "Parameter Factor must be 1 or -1 " + Environment.NewLine; }

            if (!string.IsNullOrEmpty(sErr))
            {
                return sErr;
            }

            if (string.IsNullOrEmpty(sErr))
            {
                sErr = BillingNonStorage_Validate(gp);
            }

            if (string.IsNullOrEmpty(sErr))
            {
                string sSql = "EXECUTE sp_submit_BillngNonStorage'" + SqlText(gp._DocNo) + "','" + SqlText(gp._UserId) + "','" + gp._Factor + "','" + SqlText(gp._TransType) + "'";
                DataTable odt = GearsLibrary.Gears.RetriveData2(sSql, gp._Connection);
                if (odt.Rows.Count > 1)
                {
                    foreach (DataRow odr in odt.Rows)
                    {
                        sErr = sErr + odr["Msg"].ToString() + Environment.NewLine;
                    }
                }
            }
            return sErr;
        }

        public static string Picklist_GenerateLocation(GearsParameter gp)
        {
            // Looks up the picklist's WarehouseCode and PlantCode, then passes them with DocNo to
            // sp_GeneratePick. Only DocNo is required; UserId, TransType and Factor are not read.
            string sErr = "";
            if (string.IsNullOrEmpty(gp._DocNo)) { sErr = sErr + "Parameter Docno must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(sErr))
            {
                string sSql;
                sSql = "Select WarehouseCode,PlantCode from WMS.Picklist where Docnumber = '" + SqlText(gp._DocNo) + "'";
                // Only the first row is used. A DocNo with no picklist row makes Rows[0] throw
                // IndexOutOfRangeException before the procedure runs.
                DataTable dtt = GearsLibrary.Gears.RetriveData2(sSql, gp._Connection);


                if (string.IsNullOrEmpty(sErr))
                {
                    // Both codes go through SqlText like the document number, since they are
                    // placed inside quoted literals.
                    sSql = "EXECUTE [sp_GeneratePick]'" + SqlText(gp._DocNo) + "','" + SqlText(dtt.Rows[0]["WarehouseCode"].ToString()) + "','" + SqlText(dtt.Rows[0]["PlantCode"].ToString()) + "'";
                    DataTable odt = GearsLibrary.Gears.RetriveData2(sSql, gp._Connection);
                    if (odt.Rows.Count > 1)
                    {
                        foreach (DataRow odr in odt.Rows)
                        {
                            sErr = sErr + odr["Msg"].ToString() + Environment.NewLine;

                        }
                    }
                }
            }
            return sErr;
        }

        public static string Picklist_GenerateDetail(GearsParameter gp)
        {
            // Calls sp_GenerateDetail_Picklist with DocNo as its single argument. Only DocNo is
            // required, and messages follow the more-than-one-row rule.
            string sErr = "";
            if (string.IsNullOrEmpty(gp._DocNo)) { sErr = sErr + "Parameter Docno must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(sErr))
            {
                string sSql;
                if (string.IsNullOrEmpty(sErr))
                {
                    sSql = "EXECUTE [sp_GenerateDetail_Picklist]'" + SqlText(gp._DocNo) + "'";
                    DataTable odt = GearsLibrary.Gears.RetriveData2(sSql, gp._Connection);
                    if (odt.Rows.Count > 1)
                    {
                        foreach (DataRow odr in odt.Rows)
                        {
                            sErr = sErr + odr["Msg"].ToString() + Environment.NewLine;

                        }
                    }
                }
            }
            return sErr;
        }

        public static string ItemAdjustment_GenerateSubsi(GearsParameter gp)
        {
            // Calls sp_Generate_CountSheetSubsiforItemAdjustment with DocNo as its single
            // argument. Other GearsParameter fields are not checked or sent.
            string sErr = "";
            if (string.IsNullOrEmpty(gp._DocNo)) { sErr = sErr + "Parameter Docno must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(sErr))
            {
                string sSql;
                if (string.IsNullOrEmpty(sErr))
                {
                    sSql = "EXECUTE [sp_Generate_CountSheetSubsiforItemAdjustment]'" + SqlText(gp._DocNo) + "'";
                    DataTable odt = GearsLibrary.Gears.RetriveData2(sSql, gp._Connection);
                    if (odt.Rows.Count > 1)
                    {
                        foreach (DataRow odr in odt.Rows)
                        {
                            sErr = sErr + odr["Msg"].ToString() + Environment.NewLine;

                        }
                    }
                }
            }
            return sErr;
        }

        public static string ItemReloc_GenerateSubsi(GearsParameter gp)
        {
            // Calls sp_GenerateItemRelocSubsi with DocNo as its single argument. Only DocNo is
            // required.
            string sErr = "";
            if (string.IsNullOrEmpty(gp._DocNo)) { sErr = sErr + "Parameter Docno must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(sErr))
            {
                string sSql;
                if (string.IsNullOrEmpty(sErr))
                {
                    sSql = "EXECUTE [sp_GenerateItemRelocSubsi]'" + SqlText(gp._DocNo) + "'";
                    DataTable odt = GearsLibrary.Gears.RetriveData2(sSql, gp._Connection);
                    if (odt.Rows.Count > 1)
                    {
                        foreach (DataRow odr in odt.Rows)
                        {
                            sErr = sErr + odr["Msg"].ToString() + Environment.NewLine;

                        }
                    }
                }
            }
            return sErr;
        }

        public static string Inbound_GenerateDetail(GearsParameter gp)
        {
            // Calls sp_GenerateDetail_Inbound with DocNo as its single argument. No validation
            // step runs first.
            string sErr = "";
            if (string.IsNullOrEmpty(gp._DocNo)) { sErr = sErr + "Parameter Docno must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(sErr))
            {
                string sSql;
                if (string.IsNullOrEmpty(sErr))
                {
                    sSql = "EXECUTE [sp_GenerateDetail_Inbound]'" + SqlText(gp._DocNo) + "'";
                    DataTable odt = GearsLibrary.Gears.RetriveData2(sSql, gp._Connection);
                    if (odt.Rows.Count > 1)
                    {
                        foreach (DataRow odr in odt.Rows)
                        {
                            sErr = sErr + odr["Msg"].ToString() + Environment.NewLine;

                        }
                    }
                }
            }
            return sErr;
        }

        public static string Approved(GearsParameter gp)
        {
            // Requires only DocNo. UserId and TransType go through SqlText, so empty or null
            // values are sent as ''. Factor is not checked here, so zero is sent as '0'. Arguments
            // go in the order DocNo, UserId, TransType, Factor.
            string sErr = "";
            if (string.IsNullOrEmpty(gp._DocNo)) { sErr = sErr + "Parameter Docno must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(sErr))
            {
                string sSql;
                if (string.IsNullOrEmpty(sErr))
                {
                    sSql = "EXECUTE [sp_Approved]'" + SqlText(gp._DocNo) + "','" + SqlText(gp._UserId) + "','" + SqlText(gp._TransType) + "','" + gp._Factor + "'";
                    DataTable odt = GearsLibrary.Gears.RetriveData2(sSql, gp._Connection);
                    if (odt.Rows.Count > 1)
                    {
                        foreach (DataRow odr in odt.Rows)
                        {
                            sErr = sErr + odr["Msg"].ToString() + Environment.NewLine;

                        }
                    }
                }
            }
            return sErr;
        }

        public static string ImportExcel(string Docnumber, string TransType, DataTable CP)
        {
            // Sends a caller-supplied DataTable to sp_Import_Excel as the table-valued parameter
            // @tvpConversion, along with the document number and transaction type. It pads the
            // table to 100 columns first. It uses its own SqlConnection from _connectionString
            // rather than gp._Connection.
            string sErr = "";
            string Msg = "";
            //check parameterd must not be null

            if (string.IsNullOrEmpty(Docnumber))
            {
                sErr = sErr + "Parameter Docnumber Code must be supplied!" + Environment.NewLine;

            }
            if (string.IsNullOrEmpty(TransType))
            {
                sErr = sErr + "Parameter TransType Code must be supplied!" + Environment.NewLine;

            }
            // CP itself is not checked for null, so a null table throws NullReferenceException
            // here.
            if (CP.Rows.Count <= 0)
            {
                sErr = sErr + " data table must not be empty!" + Environment.NewLine;
            }

            if (string.IsNullOrEmpty(sErr))
            {
                // With 37 incoming columns, OColsRemain is 63 and the loop adds C38 through C100,
                // giving 100 columns in total. With exactly 100 columns nothing is added. With
                // more than 100, the loop start is above 100, so nothing is added either.
                int oCols = CP.Columns.Count; int OColsRemain = 100 - oCols;
                int Col = oCols + 1;

                if (OColsRemain != 0)
                {
                    for (int i = Col; i <= 100; i++)
                    {
                        // This changes the caller's table. If a column with the same name already
                        // exists, Add throws DuplicateNameException, and because this code runs
                        // before the try, the exception reaches the caller.
                        CP.Columns.Add("C" + Convert.ToString(i), typeof(string));

                        // Every existing row gets an empty string rather than DBNull in each added
                        // column.
                        foreach (DataRow dtrow in CP.Rows)
                        {

                            dtrow["C" + Convert.ToString(i)] = "";
                        }
                    }
                }

                // Opening the connection, running the procedure and loading results all happen
                // inside the try, so failures there come back as message text instead of
                // exceptions.
                try
                {

                    //connect to database and save

                    using (SqlConnection conn = new SqlConnection(ConnectionString()))
                    {
                        conn.Open();


                        SqlCommand cmd = new SqlCommand("sp_Import_Excel", conn);
                        cmd.CommandType = CommandType.StoredProcedure;

                        cmd.Parameters.Add(new SqlParameter("@Docnumber", Docnumber));
                        cmd.Parameters.Add(new SqlParameter("@TransType", TransType));
                        cmd.Parameters.Add(new SqlParameter("@tvpConversion", CP));
                        // Load runs only when HasRows is true. With no rows, oDt stays empty and
                        // no procedure messages are added.
                        SqlDataReader odr = cmd.ExecuteReader();
                        DataTable oDt = new DataTable();
                        if (odr.HasRows == true)
                        {
                            oDt.Load(odr);
                        }
                        // The results are already copied into oDt, so the connection can close
                        // before they are turned into messages.
                        conn.Close();
                        foreach (DataRow odtrow in oDt.Rows)
                        {
                            // Each non-empty first-column value becomes a line that starts with a
                            // newline and the document number, for example a newline followed by
                            // D1: text.
                            if (!string.IsNullOrEmpty(odtrow[0].ToString()))
                            {
                                Msg = Msg + "\n" + Docnumber + ": " + odtrow[0];
                            }
                        }

                        if (!Convert.IsDBNull(Msg) && string.IsNullOrEmpty(Msg))
                        {
                            Msg = "";
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The exception message gets the same document prefix and is added after any
                    // messages gathered before the failure.
                    Msg = Msg + "\n " + Docnumber + ": " + ex.Message;

                }
            }
            // Validation text and procedure messages are joined; when validation failed, Msg is
            // still empty.
            return sErr + Msg;


        }

        public static string Pick_GenerateCountSheetSubsi(GearsParameter gp)
        {
            // Calls sp_Generate_CountSheetSubsi with DocNo as its single argument. Only DocNo is
            // required.
            string sErr = "";
            if (string.IsNullOrEmpty(gp._DocNo)) { sErr = sErr + "Parameter Docno must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(sErr))
            {
                string sSql;
                if (string.IsNullOrEmpty(sErr))
                {
                    sSql = "EXECUTE [sp_Generate_CountSheetSubsi]'" + SqlText(gp._DocNo) + "'";
                    DataTable odt = GearsLibrary.Gears.RetriveData2(sSql, gp._Connection);
                    if (odt.Rows.Count > 1)
                    {
                        foreach (DataRow odr in odt.Rows)
                        {
                            sErr = sErr + odr["Msg"].ToString() + Environment.NewLine;

                        }
                    }
                }
            }
            return sErr;
        }

        public static string ArrivalDate(GearsParameter gp, string DocDate)
        {
            // Requires DocNo and the DocDate argument to be non-empty, then calls sp_ArrivalDate
            // with gp._UserId as its single argument.
            string sErr = "";
            if (string.IsNullOrEmpty(gp._DocNo)) { sErr = sErr + "Parameter Docno must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(DocDate)) { sErr = sErr + "Parameter DocDate must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(sErr))
            {
                string sSql;
                if (string.IsNullOrEmpty(sErr))
                {
                    sSql = "EXECUTE sp_ArrivalDate '" + SqlText(gp._UserId) + "'";
                    DataTable odt = GearsLibrary.Gears.RetriveData2(sSql, gp._Connection);
                    if (odt.Rows.Count > 1)
                    {
                        foreach (DataRow odr in odt.Rows)
                        {
                            sErr = sErr + odr["Msg"].ToString() + Environment.NewLine;

                        }
                    }
                }
            }
            return sErr;
        }

        public static string RoomCascade(GearsParameter gp)
        {
            // Calls sp_Room_Cascade with DocNo. Only DocNo is required, and messages follow the
            // more-than-one-row rule.
            string sErr = "";
            if (string.IsNullOrEmpty(gp._DocNo)) { sErr = sErr + "Parameter Docno must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(sErr))
            {
                string sSql;
                if (string.IsNullOrEmpty(sErr))
                {
                    sSql = "EXECUTE sp_Room_Cascade '" + SqlText(gp._DocNo) + "'";
                    DataTable odt = GearsLibrary.Gears.RetriveData2(sSql, gp._Connection);
                    if (odt.Rows.Count > 1)
                    {
                        foreach (DataRow odr in odt.Rows)
                        {
                            sErr = sErr + odr["Msg"].ToString() + Environment.NewLine;

                        }
                    }
                }
            }
            return sErr;
        }

        public static string WayBill(GearsParameter gp, string Remarks, string Date, string Forwarder)    //8.14 Outbound
        {
            // Requires DocNo and Date. Remarks and Forwarder may be empty or null, in which case
            // they are sent as ''. Arguments go to sp_WayBill_Outbound2 in the order DocNo,
            // Remarks, Date, Forwarder, with Date passed as text for the server to interpret.
            string sErr = "";
            if (string.IsNullOrEmpty(gp._DocNo)) { sErr = sErr + "Parameter Docno must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(Date)) { sErr = sErr + "Parameter Date must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(sErr))
            {
                string sSql;
                if (string.IsNullOrEmpty(sErr))
                {
                    sSql = "EXECUTE sp_WayBill_Outbound2 '" + SqlText(gp._DocNo) + "','" + SqlText(Remarks) + "','" + SqlText(Date) + "','" + SqlText(Forwarder) + "'";
                    DataTable odt = GearsLibrary.Gears.RetriveData2(sSql, gp._Connection);
                    if (odt.Rows.Count > 1)
                    {
                        foreach (DataRow odr in odt.Rows)
                        {
                            sErr = sErr + odr["Msg"].ToString() + Environment.NewLine;

                        }
                    }
                }
            }
            return sErr;
        }

        public static string OpenFunction(string DocNumber, DataTable CP)
        {

            // Uses the same 100-column padding and table-valued call as ImportExcel, against
            // sp_OpenFunction with @DocNumber and @tvpConversion. DocNumber is not checked for
            // empty, and messages are not prefixed with the document number.
            string sErr = "";
            string Msg = "";


            //check parameter must not be null


            if (CP.Rows.Count <= 0)
            {
                sErr = sErr + " data table must not be empty!" + Environment.NewLine;
            }

            if (string.IsNullOrEmpty(sErr))
            {
                // Pads the table to 100 columns the same way ImportExcel does, and changes the
                // caller's table in the same way.
                int oCols = CP.Columns.Count; int OColsRemain = 100 - oCols;
                int Col = oCols + 1;

                if (OColsRemain != 0)
                {
                    for (int i = Col; i <= 100; i++)
                    {
                        CP.Columns.Add("C" + Convert.ToString(i), typeof(string));

                        foreach (DataRow dtrow in CP.Rows)
                        {

                            dtrow["C" + Convert.ToString(i)] = "";
                        }
                    }
                }

                try
                {

                    //connect to database and save

                    using (SqlConnection conn = new SqlConnection(ConnectionString()))
                    {
                        conn.Open();


                        SqlCommand cmd = new SqlCommand("sp_OpenFunction", conn);
                        cmd.CommandType = CommandType.StoredProcedure;

                        // DocNumber is passed as a typed SqlParameter, so it needs no SqlText
                        // escaping.
                        cmd.Parameters.Add(new SqlParameter("@DocNumber", DocNumber));
                        cmd.Parameters.Add(new SqlParameter("@tvpConversion", CP));
                        SqlDataReader odr = cmd.ExecuteReader();
                        DataTable oDt = new DataTable();
                        if (odr.HasRows == true)
                        {
                            oDt.Load(odr);
                        }
                        conn.Close();
                        foreach (DataRow odtrow in oDt.Rows)
                        {
                            if (!string.IsNullOrEmpty(odtrow[0].ToString()))
                            {
                                // Each non-empty first-column value becomes its own line with no
                                // document prefix.
                                Msg = Msg + "\n" + odtrow[0];
                            }
                        }

                        if (!Convert.IsDBNull(Msg) && string.IsNullOrEmpty(Msg))
                        {
                            Msg = "";
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A connection or procedure failure becomes text appended after any messages
                    // already gathered.
                    Msg = Msg + "\n" + ex.Message;

                }
            }
            return sErr + Msg;


        }

        public static string Exclude_Billing(GearsParameter gp)
        {
            // Calls sp_Update_ExcludeInBilling after the four required-field checks, with no
            // validation step. Arguments go in the order DocNo, TransType, UserId, Factor, which
            // differs from the submit methods.
            string sErr = "";
            if (string.IsNullOrEmpty(gp._DocNo)) { sErr = sErr + "Parameter Docno must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(gp._UserId)) { sErr = sErr + "Parameter UserID must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(gp._TransType)) { sErr = sErr + "Parameter Transtype must not be empty!" + Environment.NewLine; }
            if ((gp._Factor == 0)) { sErr = sErr + "Parameter Factor must be 1 or -1 " + Environment.NewLine; }

            if (!string.IsNullOrEmpty(sErr))
            {
                return sErr;
            }



            if (string.IsNullOrEmpty(sErr))
            {
                string sSql = "EXECUTE sp_Update_ExcludeInBilling '" + SqlText(gp._DocNo) + "','" + SqlText(gp._TransType) + "','" + SqlText(gp._UserId) + "','" + gp._Factor + "'";
                DataTable odt = GearsLibrary.Gears.RetriveData2(sSql, gp._Connection);
                if (odt.Rows.Count > 1)
                {
                    foreach (DataRow odr in odt.Rows)
                    {
                        sErr = sErr + odr["Msg"].ToString() + Environment.NewLine;
                    }
                }
            }
            return sErr;
        }

        public static string OpenFunctionVR(string DocNumber, DataTable CP)
        {

            // Same as OpenFunction, with the same padding, parameters and message handling, but it
            // targets sp_OpenFunctionVR.
            string sErr = "";
            string Msg = "";


            //check parameter must not be null


            if (CP.Rows.Count <= 0)
            {
                sErr = sErr + " data table must not be empty!" + Environment.NewLine;
            }

            if (string.IsNullOrEmpty(sErr))
            {
                // Uses the same padding arithmetic as ImportExcel: a table with n columns below
                // 100 gets columns C(n+1) through C100.
                int oCols = CP.Columns.Count; int OColsRemain = 100 - oCols;
                int Col = oCols + 1;

                if (OColsRemain != 0)
                {
                    for (int i = Col; i <= 100; i++)
                    {
                        CP.Columns.Add("C" + Convert.ToString(i), typeof(string));

                        foreach (DataRow dtrow in CP.Rows)
                        {

                            dtrow["C" + Convert.ToString(i)] = "";
                        }
                    }
                }

                try
                {

                    //connect to database and save

                    using (SqlConnection conn = new SqlConnection(ConnectionString()))
                    {
                        conn.Open();


                        SqlCommand cmd = new SqlCommand("sp_OpenFunctionVR", conn);
                        cmd.CommandType = CommandType.StoredProcedure;

                        cmd.Parameters.Add(new SqlParameter("@DocNumber", DocNumber));
                        cmd.Parameters.Add(new SqlParameter("@tvpConversion", CP));
                        SqlDataReader odr = cmd.ExecuteReader();
                        DataTable oDt = new DataTable();
                        if (odr.HasRows == true)
                        {
                            oDt.Load(odr);
                        }
                        conn.Close();
                        foreach (DataRow odtrow in oDt.Rows)
                        {
                            if (!string.IsNullOrEmpty(odtrow[0].ToString()))
                            {
                                Msg = Msg + "\n" + odtrow[0];
                            }
                        }

                        if (!Convert.IsDBNull(Msg) && string.IsNullOrEmpty(Msg))
                        {
                            Msg = "";
                        }
                    }
                }
                catch (Exception ex)
                {
                    Msg = Msg + "\n" + ex.Message;

                }
            }
            return sErr + Msg;


        }


        //add to contain the automatic generation and submission of Picklist

        public static string Auto_picklist(GearsParameter gp)
        {
            // Runs gd_Create_OCN2Picklist with '1' as its third argument. Manual_picklist is
            // identical except that it sends '0', so the procedure's mode depends on which method
            // is called. Only DocNo and UserId are required, and the query runs through
            // RetriveData3.
            string sErr = "";

            if (string.IsNullOrEmpty(gp._DocNo))
            { sErr = sErr + "Parameter Docno must not be empty!" + Environment.NewLine; }

            if (string.IsNullOrEmpty(gp._UserId))
            { sErr = sErr + "Parameter UserID must not be empty!" + Environment.NewLine; }

            if (!string.IsNullOrEmpty(sErr))
            { return sErr; }

            if (string.IsNullOrEmpty(sErr))
            {
                string sSql = "EXECUTE gd_Create_OCN2Picklist '" + SqlText(gp._DocNo) + "','" + SqlText(gp._UserId) + "','1'";

                DataTable odt = GearsLibrary.Gears.RetriveData3(sSql, gp._Connection);

                if (odt.Rows.Count > 1)
                {
                    foreach (DataRow odr in odt.Rows)
                    {
                        sErr = sErr + odr["Msg"].ToString() + Environment.NewLine;
                    }
                }
            }

            return sErr;
        }


        public static string Manual_picklist(GearsParameter gp)
        {
            // Counterpart of Auto_picklist that sends '0' as the third argument to the same
            // procedure, also through RetriveData3.
            string sErr = "";

            if (string.IsNullOrEmpty(gp._DocNo))
            { sErr = sErr + "Parameter Docno must not be empty!" + Environment.NewLine; }

            if (string.IsNullOrEmpty(gp._UserId))
            { sErr = sErr + "Parameter UserID must not be empty!" + Environment.NewLine; }

            if (!string.IsNullOrEmpty(sErr))
            { return sErr; }

            if (string.IsNullOrEmpty(sErr))
            {
                string sSql = "EXECUTE gd_Create_OCN2Picklist '" + SqlText(gp._DocNo) + "','" + SqlText(gp._UserId) + "','0'";
                DataTable odt = GearsLibrary.Gears.RetriveData3(sSql, gp._Connection);

                if (odt.Rows.Count > 1)
                {
                    foreach (DataRow odr in odt.Rows)
                    {
                        sErr = sErr + odr["Msg"].ToString() + Environment.NewLine;
                    }
                }
            }
            return sErr;
        }

        public static string Auxiliary_Submit(GearsParameter gp)
        {
            // Checks the four required fields, then calls sp_submit_Auxiliary directly with no
            // separate validation call. Arguments are DocNo, UserId, quoted Factor and TransType.
            string sErr = "";
            if (string.IsNullOrEmpty(gp._DocNo)) { sErr = sErr + "Parameter Docno must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(gp._UserId)) { sErr = sErr + "Parameter UserID must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(gp._TransType)) { sErr = sErr + "Parameter Transtype must not be empty!" + Environment.NewLine; }
            if ((gp._Factor == 0)) { sErr = sErr + "Parameter Factor must be 1 or -1 " + Environment.NewLine; }

            if (!string.IsNullOrEmpty(sErr))
            {
                return sErr;
            }

            if (string.IsNullOrEmpty(sErr))
            {
                string sSql = "EXECUTE sp_submit_Auxiliary '" + SqlText(gp._DocNo) + "','" + SqlText(gp._UserId) + "','" + gp._Factor + "','" + SqlText(gp._TransType) + "'";
                DataTable odt = GearsLibrary.Gears.RetriveData2(sSql, gp._Connection);
                if (odt.Rows.Count > 1)
                {
                    foreach (DataRow odr in odt.Rows)
                    {
                        sErr = sErr + odr["Msg"].ToString() + Environment.NewLine;
                    }
                }
            }
            return sErr;
        }

        public static string GenerateBillingInfo(GearsParameter gp)
        {
            string sErr = "";
            // _DocNo carries a record ID here, as the message says. The ID and UserId are the only
            // two arguments sent to sp_generate_BillingInfo.
            if (string.IsNullOrEmpty(gp._DocNo)) { sErr = sErr + "Parameter Record ID must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(gp._UserId)) { sErr = sErr + "Parameter UserID must not be empty!" + Environment.NewLine; }

            if (!string.IsNullOrEmpty(sErr))
            {
                return sErr;
            }


            if (string.IsNullOrEmpty(sErr))
            {
                string sSql = "EXECUTE sp_generate_BillingInfo '" + SqlText(gp._DocNo) + "','" + SqlText(gp._UserId) + "'";
                DataTable odt = GearsLibrary.Gears.RetriveData2(sSql, gp._Connection);
                if (odt.Rows.Count > 1)
                {
                    foreach (DataRow odr in odt.Rows)
                    {
                        sErr = sErr + odr["Msg"].ToString() + Environment.NewLine;
                    }
                }
            }
            return sErr;
        }

        public static string Out_GeneratePickData(GearsParameter gp)
        {
            // Calls sp_GeneratePickData with DocNo as its single argument. Only DocNo is required.
            string sErr = "";
            if (string.IsNullOrEmpty(gp._DocNo)) { sErr = sErr + "Parameter Docno must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(sErr))
            {
                string sSql;
                if (string.IsNullOrEmpty(sErr))
                {
                    sSql = "EXECUTE [sp_GeneratePickData]'" + SqlText(gp._DocNo) + "'";
                    DataTable odt = GearsLibrary.Gears.RetriveData2(sSql, gp._Connection);
                    if (odt.Rows.Count > 1)
                    {
                        foreach (DataRow odr in odt.Rows)
                        {
                            sErr = sErr + odr["Msg"].ToString() + Environment.NewLine;

                        }
                    }
                }
            }
            return sErr;
        }

        public static string ImportExcelOIS(string Docnumber, string TransType, DataTable CP)
        {
            // Imports a grid in which the first five columns of each row describe an item and each
            // column from index 5 on holds a quantity, with the column header sent as C6. For each
            // row a new document number is computed, then sp_ImportOIS_Excel runs once for each
            // nonzero quantity cell.
            string sErr = "";
            string Msg = "";

            if (string.IsNullOrEmpty(TransType))
            {
                sErr = sErr + "Parameter TransType Code must be supplied!" + Environment.NewLine;

            }
            if (CP.Rows.Count <= 0)
            {
                sErr = sErr + " data table must not be empty!" + Environment.NewLine;
            }

            if (string.IsNullOrEmpty(sErr))
            {
                // Because quantity columns start at index 5, a table with fewer than six columns
                // sends nothing, although a document number is still computed for each row.
                int oCols = CP.Columns.Count;
                try
                {
                    using (SqlConnection conn = new SqlConnection(ConnectionString()))
                    {
                        foreach (DataRow dr1 in CP.Rows)//rows
                        {

                            conn.Open();
                            // Builds the number from the module's default row: Prefix, then zeros
                            // up to Serieswidth based on the length of the current Seriesnumber,
                            // then Seriesnumber + 1. With Serieswidth 6 and Seriesnumber 41 that
                            // gives 6 - 2 = 4 zeros followed by 42, so the result is the prefix
                            // plus 000042.
                            SqlCommand cmd1 = new SqlCommand("SELECT Prefix + REPLICATE('0', Serieswidth - LEN(Seriesnumber)) + CAST(Seriesnumber + 1 AS VARCHAR) FROM IT.DocNumberSettings where Module = @Module AND ISNULL(IsDefault,0) = 1", conn);
                            cmd1.Parameters.Add(new SqlParameter("@Module", TransType));
                            // If the module has no default row, ExecuteScalar returns null and the
                            // cast gives a null document number.
                            string newDocnumber = (string)cmd1.ExecuteScalar();
                            // The connection is opened and closed around each statement so the
                            // same SqlConnection object can be reused inside the loops.
                            conn.Close();

                            for (int i = 5; i < oCols; i++) // columns
                            {
                                conn.Open();
                                SqlCommand cmd = new SqlCommand("sp_ImportOIS_Excel", conn);
                                cmd.CommandType = CommandType.StoredProcedure;

                                cmd.Parameters.Add(new SqlParameter("@Docnumber", newDocnumber));
                                cmd.Parameters.Add(new SqlParameter("@TransType", TransType));

                                // DBNull counts as 0 and the cell is skipped. Any other value goes
                                // through Convert.ToInt16, so an empty string or non-numeric text
                                // throws FormatException and a value above 32767 throws
                                // OverflowException. Either one ends the whole import at the outer
                                // catch, keeping the messages gathered so far.
                                int qty = Convert.IsDBNull(dr1[i]) ? 0 : Convert.ToInt16(dr1[i]);
                                // A zero quantity sends nothing. The else branch closes the
                                // connection opened at the top of this iteration.
                                if (qty != 0)
                                {
                                    cmd.Parameters.Add(new SqlParameter("@C1", dr1[0].ToString()));
                                    cmd.Parameters.Add(new SqlParameter("@C2", dr1[1].ToString()));
                                    cmd.Parameters.Add(new SqlParameter("@C3", dr1[2].ToString()));
                                    cmd.Parameters.Add(new SqlParameter("@C4", dr1[3].ToString()));
                                    cmd.Parameters.Add(new SqlParameter("@C5", dr1[4].ToString()));
                                    // C6 is the column header, so the header names of the quantity
                                    // columns carry data to the procedure.
                                    cmd.Parameters.Add(new SqlParameter("@C6", CP.Columns[i].ColumnName));
                                    cmd.Parameters.Add(new SqlParameter("@C7", qty));
                                    SqlDataReader odr = cmd.ExecuteReader();
                                    DataTable oDt = new DataTable();
                                    if (odr.HasRows == true)
                                    {
                                        oDt.Load(odr);
                                    }
                                    conn.Close();
                                    foreach (DataRow odtrow in oDt.Rows)
                                    {
                                        if (!string.IsNullOrEmpty(odtrow[0].ToString()))
                                        {
                                            // Messages are prefixed with the generated document
                                            // number rather than the Docnumber argument.
                                            Msg = Msg + "\n" + newDocnumber + ": " + odtrow[0];
                                        }
                                    }

                                    if (!Convert.IsDBNull(Msg) && string.IsNullOrEmpty(Msg))
                                    {
                                        Msg = "";
                                    }
                                }
                                else
                                {
                                    conn.Close();
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // No document prefix is added here. The exception stops processing of the
                    // remaining rows and cells.
                    Msg = Msg + "\n" + ex.Message;
                }
            }
            return sErr + Msg;
        }

        public static string TagBillGenerated_Billing(GearsParameter gp) //for billings
        {
            // Same shape as Exclude_Billing, but it calls sp_Update_TagBillGenerated: four
            // required fields, no validation step, and arguments in the order DocNo, TransType,
            // UserId, Factor.
            string sErr = "";
            if (string.IsNullOrEmpty(gp._DocNo)) { sErr = sErr + "Parameter Docno must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(gp._UserId)) { sErr = sErr + "Parameter UserID must not be empty!" + Environment.NewLine; }
            if (string.IsNullOrEmpty(gp._TransType)) { sErr = sErr + "Parameter Transtype must not be empty!" + Environment.NewLine; }
            if ((gp._Factor == 0)) { sErr = sErr + "Parameter Factor must be 1 or -1 " + Environment.NewLine; }

            if (!string.IsNullOrEmpty(sErr))
            {
                return sErr;
            }

            if (string.IsNullOrEmpty(sErr))
            {
                string sSql = "EXECUTE sp_Update_TagBillGenerated '" + SqlText(gp._DocNo) + "','" + SqlText(gp._TransType) + "','" + SqlText(gp._UserId) + "','" + gp._Factor + "'";
                DataTable odt = GearsLibrary.Gears.RetriveData2(sSql, gp._Connection);
                // Messages follow the same more-than-one-row rule as the submit methods.
                if (odt.Rows.Count > 1)
                {
                    foreach (DataRow odr in odt.Rows)
                    {
                        sErr = sErr + odr["Msg"].ToString() + Environment.NewLine;
                    }
                }
            }
            return sErr;
        }
        #endregion

    }
}
