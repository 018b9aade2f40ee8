/*
 * Runs each GWarehouseManagement job with a GearsParameter from StandIn.Doc, which defaults to
 * user jdoe, factor 1 and transaction type WMSINB. Sends then checks both the returned string and
 * the exact statements Database.Received recorded during the call, in order. Most Submit calls
 * send their validate procedure first, then the submit procedure with document, user, the factor
 * as quoted text, and the transaction type. Generate calls send a bracketed procedure name
 * followed directly by the quoted document number. An empty result means success; otherwise the
 * result is the answered message rows, each followed by Environment.NewLine, and they depend on
 * the GearsDatabase built on warehouse.json.
 */
using Xunit;
using static GearsWarehouseManagement.Tests.StandIn;
using W = GearsWarehouseManagement.GWarehouseManagement;

namespace GearsWarehouseManagement.Tests
{
    /// <summary>Each job through the stand-in: what it sends, and what it returns.</summary>
    public class JobTests
    {
        [Fact]
        public void Inbound()
        {
            // Validate sends only the validate procedure, with document number and transaction
            // type.
            Sends("", () => W.Inbound_Validate(Doc("IB-0001")), "EXECUTE sp_validate_Inbound 'IB-0001','WMSINB'");
            // Submit validates first. The factor travels as quoted text, so 1 becomes '1'.
            Sends("", () => W.Inbound_Submit(Doc("IB-0001")),
                "EXECUTE sp_validate_Inbound 'IB-0001','WMSINB'", "EXECUTE sp_submit_Inbound 'IB-0001','jdoe','1','WMSINB'");
            // With factor -1 the submit gets '-1'. IB-0003's validation answers a single row,
            // which RuleTests shows is not an error here, so the submit still runs and its two
            // rows are returned.
            Sends("Stock card of ITM-100 is locked." + NL + "Inbound IB-0003 was not submitted." + NL, () => W.Inbound_Submit1(Doc("IB-0003", factor: -1)),
                "EXECUTE sp_validate_Inbound 'IB-0003','WMSINB'", "EXECUTE sp_submit_Inbound 'IB-0003','jdoe','-1','WMSINB'");
            // Only the document number is sent; user, factor and transaction type are not.
            Sends("", () => W.Inbound_GenerateDetail(Doc("IB-0001")), "EXECUTE [sp_GenerateDetail_Inbound]'IB-0001'");
        }

        [Fact]
        public void InboundPartialSubmitGoesOnToPutAway()
        {
            // After the inbound pair, the call goes on to the put-away pair. Put-away validation
            // still gets WMSINB, but the put-away submit is sent with WMSPUT although the
            // parameter says WMSINB.
            Sends("", () => W.Inbound_Partial_Submit(Doc("IB-0001")),
                "EXECUTE sp_validate_Inbound 'IB-0001','WMSINB'", "EXECUTE sp_partial_submit_Inbound 'IB-0001','jdoe','1','WMSINB'",
                "EXECUTE sp_validate_PutAway 'IB-0001','WMSINB'", "EXECUTE sp_partial_submit_PutAway 'IB-0001','jdoe','1','WMSPUT'");
        }

        [Fact]
        public void PutAway()
        {
            Sends("", () => W.PutAway_Validate(Doc("IB-0001", "WMSPUT")), "EXECUTE sp_validate_PutAway 'IB-0001','WMSPUT'");
            // Between validating and submitting, the call reads the inbound's put-away strategy
            // and passes the value found, FIFO here, as the second submit argument. When no
            // strategy is found, RuleTests shows the call stops before the submit.
            Sends("", () => W.PutAway_Submit(Doc("IB-0001", "WMSPUT")),
                "EXECUTE sp_validate_PutAway 'IB-0001','WMSPUT'",
                "select PutAwayStrategy from wms.Inbound where docnumber = 'IB-0001' and (PutAwayStrategy != '' and PutAwayStrategy is not null)",
                "EXECUTE sp_submit_PutAway 'IB-0001','FIFO','jdoe','1','WMSPUT'");
        }

        [Fact]
        public void Outbound()
        {
            Sends("", () => W.Outbound_Validate(Doc("OB-0001", "WMSOUT")), "EXECUTE sp_validate_Outbound 'OB-0001','WMSOUT'");
            Sends("", () => W.Outbound_Submit(Doc("OB-0001", "WMSOUT")),
                "EXECUTE sp_validate_Outbound 'OB-0001','WMSOUT'", "EXECUTE sp_submit_Outbound 'OB-0001','jdoe','1','WMSOUT'");
            // Outbound_Submit1 sends the same two statements as Outbound_Submit. The submit for
            // OB-0003 answers two rows, and both are returned.
            Sends("Stock of ITM-100 is short by 5." + NL + "Outbound OB-0003 was not submitted." + NL, () => W.Outbound_Submit1(Doc("OB-0003", "WMSOUT")),
                "EXECUTE sp_validate_Outbound 'OB-0003','WMSOUT'", "EXECUTE sp_submit_Outbound 'OB-0003','jdoe','1','WMSOUT'");
            // Pick data is generated from the document number alone.
            Sends("", () => W.Out_GeneratePickData(Doc("OB-0001")), "EXECUTE [sp_GeneratePickData]'OB-0001'");
        }

        [Fact]
        public void WayBill()
        {
            // There is no validate step. Remarks, date and the last value follow the document
            // number as quoted text, with the date sent exactly as given.
            Sends("Outbound OB-0002 is not yet submitted." + NL + "No waybill was made." + NL, () => W.WayBill(Doc("OB-0002"), "Fragile", "2026-12-10", "LBC"),
                "EXECUTE sp_WayBill_Outbound2 'OB-0002','Fragile','2026-12-10','LBC'");
        }

        [Fact]
        public void Picklist()
        {
            Sends("", () => W.PickList_Validate(Doc("PL-0001", "WMSPL")), "EXECUTE sp_validate_Picklist 'PL-0001','WMSPL'");
            Sends("", () => W.PickList_Submit(Doc("PL-0001", "WMSPL")),
                "EXECUTE sp_validate_Picklist 'PL-0001','WMSPL'", "EXECUTE sp_submit_Picklist 'PL-0001','jdoe','1','WMSPL'");
            // The call first reads the picklist's warehouse and plant codes, then passes them
            // after the document number. The two rows the procedure answers are returned.
            Sends("No stock of ITM-300 in WH-CEB." + NL + "Picklist PL-0002 was generated in part." + NL, () => W.Picklist_GenerateLocation(Doc("PL-0002")),
                "Select WarehouseCode,PlantCode from WMS.Picklist where Docnumber = 'PL-0002'", "EXECUTE [sp_GeneratePick]'PL-0002','WH-CEB','PLANT-2'");
            Sends("", () => W.Picklist_GenerateDetail(Doc("PL-0001")), "EXECUTE [sp_GenerateDetail_Picklist]'PL-0001'");
            // Only the document number goes to the count-sheet procedure.
            Sends("", () => W.Pick_GenerateCountSheetSubsi(Doc("PL-0001")), "EXECUTE [sp_Generate_CountSheetSubsi]'PL-0001'");
        }

        [Fact]
        public void AutoAndManualPicklist()
        {
            // Auto and manual picklist call the same procedure with document and user, then a
            // flag: '1' here for auto and '0' below for manual. No transaction type or validation
            // is involved.
            Sends("", () => W.Auto_picklist(Doc("OCN-0001")), "EXECUTE gd_Create_OCN2Picklist 'OCN-0001','jdoe','1'");
            Sends("OCN-0002 has no open lines." + NL + "No picklist was created." + NL, () => W.Manual_picklist(Doc("OCN-0002")),
                "EXECUTE gd_Create_OCN2Picklist 'OCN-0002','jdoe','0'");
        }

        [Fact]
        public void ItemAdjustment()
        {
            Sends("", () => W.ItemAdjustment_Validate(Doc("IA-0001", "WMSIA")), "EXECUTE sp_validate_WMSItemAdjustment 'IA-0001','WMSIA'");
            // The adjustment submit follows the usual validate-then-submit order.
            Sends("", () => W.ItemAdjustment_Submit(Doc("IA-0001", "WMSIA")),
                "EXECUTE sp_validate_WMSItemAdjustment 'IA-0001','WMSIA'", "EXECUTE sp_submit_WMSItemAdjustment 'IA-0001','jdoe','1','WMSIA'");
            // Submit1 with factor -1 differs from Submit only in sending '-1'.
            Sends("", () => W.ItemAdjustment_Submit1(Doc("IA-0001", "WMSIA", -1)),
                "EXECUTE sp_validate_WMSItemAdjustment 'IA-0001','WMSIA'", "EXECUTE sp_submit_WMSItemAdjustment 'IA-0001','jdoe','-1','WMSIA'");
            // Only the document number is sent.
            Sends("", () => W.ItemAdjustment_GenerateSubsi(Doc("IA-0001")), "EXECUTE [sp_Generate_CountSheetSubsiforItemAdjustment]'IA-0001'");
        }

        [Fact]
        public void ItemRelocation()
        {
            Sends("", () => W.ItemRelocation_Validate(Doc("IR-0001", "WMSIR")), "EXECUTE sp_validate_ItemRelocation 'IR-0001','WMSIR'");
            // The expected submit text has no space before the first quote. Sends compares exact
            // text, so a change of spacing fails this test.
            Sends("", () => W.ItemRelocation_Submit(Doc("IR-0001", "WMSIR")),
                "EXECUTE sp_validate_ItemRelocation 'IR-0001','WMSIR'", "EXECUTE sp_submit_ItemRelocation'IR-0001','jdoe','1','WMSIR'");
            Sends("", () => W.ItemReloc_GenerateSubsi(Doc("IR-0001")), "EXECUTE [sp_GenerateItemRelocSubsi]'IR-0001'");
        }

        [Fact]
        public void PhysicalCount()
        {
            // Generating a physical count sends document and user, with no transaction type.
            Sends("", () => W.PhysicalCountWMS_Generate(Doc("PC-0001")), "EXECUTE sp_Generate_PhysicalCount 'PC-0001','jdoe'");
            Sends("", () => W.PhysicalCountWMS_Validate(Doc("PC-0001", "WMSPC")), "EXECUTE sp_validate_PhysicalCountWMS 'PC-0001','WMSPC'");
            // Submit validates first, as elsewhere.
            Sends("", () => W.PhysicalCountWMS_Submit(Doc("PC-0001", "WMSPC")),
                "EXECUTE sp_validate_PhysicalCountWMS 'PC-0001','WMSPC'", "EXECUTE sp_submit_PhysicalCountWMS 'PC-0001','jdoe','1','WMSPC'");
        }

        [Fact]
        public void TransactionStorage()
        {
            // Here it is the validate statement that has no space before the quote.
            Sends("", () => W.TransactionStorage_Submit(Doc("TS-0001", "WMSTS")),
                "EXECUTE sp_validate_TransactionStorage'TS-0001','WMSTS'", "EXECUTE sp_submit_TransactionStorage 'TS-0001','jdoe','1','WMSTS'");
        }

        [Fact]
        public void TransactionNonStorage()
        {
            // Non-storage transactions follow the validate-then-submit order.
            Sends("", () => W.WMSTransactionNonStorage_Submit(Doc("NS-0001", "WMSNS")),
                "EXECUTE sp_validate_TransactionNonStorage 'NS-0001','WMSNS'", "EXECUTE sp_submit_TransactionNonStorage 'NS-0001','jdoe','1','WMSNS'");
        }

        [Fact]
        public void IcnAndOcn()
        {
            // ICN and OCN each pair their own validate and submit procedures.
            Sends("", () => W.ICN_Submit(Doc("ICN-0001", "WMSICN")),
                "EXECUTE sp_validate_ICN 'ICN-0001','WMSICN'", "EXECUTE sp_submit_ICN 'ICN-0001','jdoe','1','WMSICN'");
            Sends("", () => W.OCN_Submit(Doc("OCN-0001", "WMSOCN")),
                "EXECUTE sp_validate_OCN 'OCN-0001','WMSOCN'", "EXECUTE sp_submit_OCN 'OCN-0001','jdoe','1','WMSOCN'");
        }

        [Fact]
        public void Contract()
        {
            // Contract follows the same two-step pattern.
            Sends("", () => W.Contract_Submit(Doc("CT-0001", "WMSCT")),
                "EXECUTE sp_validate_Contract 'CT-0001','WMSCT'", "EXECUTE sp_submit_Contract 'CT-0001','jdoe','1','WMSCT'");
        }

        [Fact]
        public void StoreBilling()
        {
            Sends("", () => W.StoreBilling_Submit(Doc("SB-0001", "WMSSB")),
                "EXECUTE sp_validate_StoreBilling 'SB-0001','WMSSB'", "EXECUTE sp_submit_StoreBilling 'SB-0001','jdoe','1','WMSSB'");
            // BillingMagnolia validates through the store-billing procedure, then submits with its
            // own.
            Sends("", () => W.BillingMagnolia_Submit(Doc("SB-0002", "WMSSB")),
                "EXECUTE sp_validate_StoreBilling 'SB-0002','WMSSB'", "EXECUTE sp_submit_BillingMagnolia 'SB-0002','jdoe','1','WMSSB'");
        }

        [Fact]
        public void BillingNonStorage()
        {
            // The expected submit text is pinned character for character, including the missing
            // space before the quote.
            Sends("", () => W.BillingNonStorage_Submit(Doc("BN-0001", "WMSBN")),
                "EXECUTE sp_validate_BillingNonStorage 'BN-0001','WMSBN'", "EXECUTE sp_submit_BillngNonStorage'BN-0001','jdoe','1','WMSBN'");
        }

        [Fact]
        public void GlPosting()
        {
            // GL posting has no validate step. It sends the table third and the factor last as an
            // unquoted number, here -1; ParameterTests shows an empty table is refused.
            Sends("", () => W.Billing_Post(Doc("BL-0001", "WMSBIL", -1, "wms.Billing")), "EXECUTE sp_GLentryBilling 'BL-0001','jdoe','wms.Billing','WMSBIL',-1");
            // The same shape with factor 1 for BOS.
            Sends("", () => W.BOS_Post(Doc("BOS-0001", "WMSBOS", 1, "wms.BOS")), "EXECUTE sp_GLentryBOS 'BOS-0001','jdoe','wms.BOS','WMSBOS',1");
        }

        [Fact]
        public void BillingTags()
        {
            // These billing tags send the transaction type before the user, and the factor quoted
            // last.
            Sends("", () => W.Exclude_Billing(Doc("BL-0001", "WMSBIL")), "EXECUTE sp_Update_ExcludeInBilling 'BL-0001','WMSBIL','jdoe','1'");
            // Factor -1 arrives as '-1'.
            Sends("", () => W.TagBillGenerated_Billing(Doc("BL-0001", "WMSBIL", -1)), "EXECUTE sp_Update_TagBillGenerated 'BL-0001','WMSBIL','jdoe','-1'");
            // DocNo is used as the billing record id, here 77, quoted and followed by the user.
            Sends("", () => W.GenerateBillingInfo(Doc("77")), "EXECUTE sp_generate_BillingInfo '77','jdoe'");
        }

        [Fact]
        public void Auxiliary()
        {
            // Auxiliary submit sends no validate statement.
            Sends("", () => W.Auxiliary_Submit(Doc("AX-0001", "WMSAUX")), "EXECUTE sp_submit_Auxiliary 'AX-0001','jdoe','1','WMSAUX'");
        }

        [Fact]
        public void Approved()
        {
            // The argument order is document, user, transaction type, then the quoted factor.
            Sends("", () => W.Approved(Doc("CT-0001", "WMSCT")), "EXECUTE [sp_Approved]'CT-0001','jdoe','WMSCT','1'");
        }

        [Fact]
        public void ArrivalDateAndRoomCascade()
        {
            // Only the user is sent, not the document or the date. The two rows the procedure
            // answers are returned.
            Sends("User jdoe may not change the arrival date." + NL + "Ask the warehouse supervisor." + NL, () => W.ArrivalDate(Doc("IB-0001"), "2026-12-10"),
                "EXECUTE sp_ArrivalDate 'jdoe'");
            // Room cascade sends just the DocNo.
            Sends("", () => W.RoomCascade(Doc("RM-01")), "EXECUTE sp_Room_Cascade 'RM-01'");
        }
    }
}
