using System.Linq;
using Xunit;
using static GearsWarehouseManagement.Tests.StandIn;
using W = GearsWarehouseManagement.GWarehouseManagement;

namespace GearsWarehouseManagement.Tests
{
    /// <summary>The rules the jobs rest on: when Msg rows are an error, and where a job stops.</summary>
    public class RuleTests
    {
        [Fact]
        public void ValidationMessagesAreReturnedAndNothingIsSubmitted()
        {
            // Validation messages end the job: the submit statement is never sent.
            Sends("Line 1: item ITM-100 has no quantity." + NL + "Line 2: location A-01-01 is not in warehouse WH-MNL." + NL,
                () => W.Inbound_Submit(Doc("IB-0002")), "EXECUTE sp_validate_Inbound 'IB-0002','WMSINB'");
        }

        [Fact]
        public void HowManyMsgRowsMakeAnError()
        {
            // one row is no error for the calls that test for more than one
            Assert.Equal("", W.Inbound_Validate(Doc("IB-0003")));
            // but is one for the GL postings
            Assert.Equal("Account 1100 is not set up for billing." + NL, W.Billing_Post(Doc("BL-0002", "WMSBIL", 1, "wms.Billing")));
            Assert.Equal("Account 4100 is not set up for BOS." + NL, W.BOS_Post(Doc("BOS-0002", "WMSBOS", 1, "wms.BOS")));
            // and the put-away submits take two rows as done, three as an error
            Assert.Equal("Location A-01-01 is full." + NL + "Location A-01-02 is full." + NL + "Put-away of IB-0004 was not posted." + NL,
                W.PutAway_Submit(Doc("IB-0004", "WMSPUT")));
        }

        [Fact]
        public void PartialSubmitStopsBeforePutAwayWhenTheInboundAnswersMessages()
        {
            // The inbound's messages are returned and no put-away statement follows.
            Sends("Item ITM-200 exceeds the received quantity." + NL + "Inbound IB-0006 was not submitted." + NL, () => W.Inbound_Partial_Submit(Doc("IB-0006")),
                "EXECUTE sp_validate_Inbound 'IB-0006','WMSINB'", "EXECUTE sp_partial_submit_Inbound 'IB-0006','jdoe','1','WMSINB'");
        }

        [Fact]
        public void PutAwayWithoutStrategyIsNotSubmitted()
        {
            // When no strategy row comes back, the submit is skipped and this message, led by NL,
            // is returned.
            Sends(NL + "Check if the document had a complete putaway details!", () => W.PutAway_Submit(Doc("IB-0005", "WMSPUT")),
                "EXECUTE sp_validate_PutAway 'IB-0005','WMSPUT'",
                "select PutAwayStrategy from wms.Inbound where docnumber = 'IB-0005' and (PutAwayStrategy != '' and PutAwayStrategy is not null)");
        }

        [Fact]
        public void QuotesReachTheDatabaseAsTheSameValues()
        {
            Assert.Equal("", W.Picklist_GenerateLocation(Doc("PL-'04")));
            var call = Database.Received.Last();
            // The text doubles each quote, while the arguments keep the original values.
            Assert.Equal("EXECUTE [sp_GeneratePick]'PL-''04','WH-DVO','PLANT-''3'", call.Text);
            Assert.Equal(new object[] { "PL-'04", "WH-DVO", "PLANT-'3" }, call.Arguments);
        }
    }
}
