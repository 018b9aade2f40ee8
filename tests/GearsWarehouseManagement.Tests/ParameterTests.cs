/*
 * Checks that GWarehouseManagement answers missing or out-of-range GearsParameter fields with
 * messages before opening any connection. Every parameter uses Closed, so reaching the database
 * would throw instead of returning the expected text.
 */
using System;
using GearsWarehouseManagement;
using Xunit;
using GearsParameter = GearsLibrary.Gears.GearsParameter;

namespace GearsWarehouseManagement.Tests
{
    public class ParameterTests
    {
        // Nothing listens here: a call that reached the database would throw.
        const string Closed = "Data Source=127.0.0.1,1;Connect Timeout=1;Encrypt=False";
        static readonly string NL = Environment.NewLine;

        [Fact]
        public void EmptyParametersAreAnsweredBeforeTheDatabase()
        {
            // An empty GearsParameter leaves factor 0, which breaks the 1-or--1 rule. Each failure
            // adds one line ending in NL, and some lines have a space before it.
            var empty = new GearsParameter { _Connection = Closed };
            Assert.Equal("Parameter Docno must not be empty!" + NL + "Parameter UserID must not be empty!" + NL
                + "Parameter Transtype must not be empty!" + NL + "Parameter Factor must be 1 or -1 " + NL,
                GWarehouseManagement.Inbound_Submit(empty));
            // Validate names the field DocNumber and does not check user or factor.
            Assert.Equal("Parameter DocNumber must not be empty!" + NL + "Parameter Transtype must not be empty! " + NL,
                GWarehouseManagement.Inbound_Validate(empty));
            // Billing_Post also requires a table name; here every other field is set, so only that
            // message appears.
            Assert.Equal("Parameter Table Name must not be empty! " + NL,
                GWarehouseManagement.Billing_Post(new GearsParameter { _DocNo = "D", _UserId = "U", _TransType = "T", _Factor = 1, _Connection = Closed }));

            var doc = new GearsParameter { _DocNo = "OB-1", _Connection = Closed };
            // WayBill refuses an empty date string, and ArrivalDate refuses a null one.
            Assert.Equal("Parameter Date must not be empty!" + NL, GWarehouseManagement.WayBill(doc, "r", "", "f"));
            Assert.Equal("Parameter DocDate must not be empty!" + NL, GWarehouseManagement.ArrivalDate(doc, null));
            Assert.Equal("Parameter Record ID must not be empty!" + NL,
                GWarehouseManagement.GenerateBillingInfo(new GearsParameter { _UserId = "U", _Connection = Closed }));
            // Auto_picklist requires a user, and doc sets only a DocNo.
            Assert.Equal("Parameter UserID must not be empty!" + NL, GWarehouseManagement.Auto_picklist(doc));
        }
    }
}
