using System;
using System.Linq;
using MIVELIX.DLL.Comm;
using MIVELIX.DLL.DB;
using Xunit;

namespace MIVELIX.DLL.Tests
{
    /// <summary>
    /// The COM service's jobs against the MES stand-in (stubs/mes.sh), each with its own barcodes.
    /// </summary>
    public class ServiceTests : Com
    {
        [Fact]
        public void UserLoginGivesTheOperatorOrNg()
        {
            // DispId 1 returns the operator's name and password for a known code, and an NG reply,
            // not an exception, for an unknown one.
            var reply = Json(Call(1, "OP001"));
            Assert.Equal("OK", (string)reply["result"]);
            Assert.Equal("张三", (string)reply["user_name"]);
            Assert.Equal("pw001", (string)reply["password"]);
            Assert.Equal("NG", (string)Json(Call(1, "OP404"))["result"]);
        }

        [Fact]
        public void GetDataReadsTheSfcThroughAClob()
        {
            // The sfc data come back as a CLOB output, so this reply passes through the stub's
            // OracleClob stream.
            var reply = Json(Call(2, "CELL000000001"));
            Assert.Equal("SO-2401", (string)reply["shop_order"]);
            Assert.Equal("L2400", (string)reply["cell_lot"]);
            Assert.Equal("NG", (string)Json(Call(2, "CELL404"))["result"]);
        }

        [Fact]
        public void TechnologyStandardOfTheConfiguredOrTheGivenOperation()
        {
            // DispId 3 uses the configured operation and DispId 4 the one given. The data array
            // maps onto Standard, whose limits stay strings such as 3.40.
            var standard = Json(Call(3, "TECH-01"))["data"].ToObject<Standard[]>();
            Assert.Equal("PRESSURE", Assert.Single(standard).INSPECTION_ITEM);
            standard = Json(Call(4, "TECH-01", "08_OCV1"))["data"].ToObject<Standard[]>();
            Assert.Equal("3.40", Assert.Single(standard).UPPER_LIMIT);
        }

        [Fact]
        public void TechnologyStandardThrowsTheResourceCheckMessage()
        {
            string configured = Constant.RS_NO;
            Constant.RS_NO = "RES_OFF_01";
            try
            {
                Assert.Equal("resource RES_OFF_01 is unknown or disabled", Assert.Throws<Exception>(() => Call(3, "TECH-01")).Message);
                Assert.Equal("resource RES_OFF_01 is unknown or disabled", Assert.Throws<Exception>(() => Call(4, "TECH-01", "08_OCV1")).Message);
            }
            finally
            {
                Constant.RS_NO = configured;
            }
        }

        [Fact]
        public void GetShopOrderInfo()
        {
            var reply = Json(Call(5, "SO-2401"));
            Assert.Equal("CELL-280AH", (string)reply["item"]);
            Assert.Equal(100, (int)reply["qty"]);
        }

        [Fact]
        public void UploadStatusIsStored()
        {
            // The args column carries the status argument and the configured site, 1000, beside
            // the data kept as given.
            Assert.Equal("OK", (string)Json(Call(6, "RES_FR_01", "2026-12-13 08:00:00", "2", "{\"pallet_no\":\"MO-S-0001\"}"))["result"]);
            var row = LastUpload();
            Assert.Equal("P_API_UploadStatus", row["proc"]);
            Assert.Equal("{\"pallet_no\":\"MO-S-0001\"}", row["data"]);
            var args = Json((string)row["args"]);
            Assert.Equal("2", (string)args["status"]);
            Assert.Equal("1000", (string)args["site"]);
        }

        [Fact]
        public void UploadWarningIsStored()
        {
            Assert.Equal("OK", (string)Json(Call(7, "RES_FR_01", "2026-12-13 08:05:00", "{\"TF\":\"NG-0001\"}"))["result"]);
            var row = LastUpload();
            Assert.Equal("P_API_UploadWarning", row["proc"]);
            Assert.Equal("{\"TF\":\"NG-0001\"}", row["data"]);
            Assert.Equal("08_FR", row["operation"]);
            // An unknown resource answers NG.
            Assert.Equal("NG", (string)Json(Call(7, "RES404", "2026-12-13 08:05:00", "{}"))["result"]);
        }

        [Fact]
        public void UploadParamSendsSfcOrTheGivenBarcode()
        {
            Assert.Equal("OK", (string)Json(Call(8, "RES_FR_01", "2026-12-13 08:10:00", "{\"Weight\":20}"))["result"]);
            // DispId 8 takes no barcode and stores the literal sfc, while DispId 9 stores the
            // barcode it is given.
            Assert.Equal("sfc", LastUpload()["sfc"]);
            Assert.Equal("OK", (string)Json(Call(9, "RES_FR_01", "2026-12-13 08:11:00", "{\"Weight\":21}", "CELL000000003"))["result"]);
            Assert.Equal("CELL000000003", LastUpload()["sfc"]);
            Assert.Equal("{\"Weight\":21}", LastUpload()["data"]);
        }

        [Fact]
        public void UploadFinishAtTheConfiguredOrTheGivenOperation()
        {
            // DispId 10 stores the configured operation and puts the user into args. DispId 11
            // stores the operation passed as its last argument.
            Assert.Equal("OK", (string)Json(Call(10, "CELL000000004", "RES_FR_01", "2026-12-13 08:20:00", "OP001", "1", "", "{\"v\":1}"))["result"]);
            var row = LastUpload();
            Assert.Equal("CELL000000004", row["sfc"]);
            Assert.Equal("08_FR", row["operation"]);
            Assert.Equal("OP001", (string)Json((string)row["args"])["user"]);
            Assert.Equal("OK", (string)Json(Call(11, "CELL000000005", "RES_FR_01", "2026-12-13 08:21:00", "OP001", "2", "NG-V", "{}", "08_OCV2"))["result"]);
            Assert.Equal("08_OCV2", LastUpload()["operation"]);
            Assert.Equal("NG", (string)Json(Call(10, "CELL404", "RES_FR_01", "2026-12-13 08:22:00", "OP001", "1", "", "{}"))["result"]);
        }

        [Fact]
        public void UploadFinishBatchStopsAtTheFirstNg()
        {
            string batch = "[{\"sfc\":\"CELL000000006\",\"flag\":\"1\",\"ng_code\":\"\",\"data\":\"{}\"},"
                + "{\"sfc\":\"CELL404\",\"flag\":\"1\",\"ng_code\":\"\",\"data\":\"{}\"},"
                + "{\"sfc\":\"CELL000000007\",\"flag\":\"1\",\"ng_code\":\"\",\"data\":\"{}\"}]";
            // The second of three entries is unknown. The reply carries its message and the newest
            // row is the first cell's, so the third was never sent.
            var reply = Json(Call(12, "RES_FR_01", "2026-12-13 08:30:00", "OP001", batch));
            Assert.Equal("barcode CELL404 is unknown", (string)reply["message"]);
            Assert.Equal("CELL000000006", LastUpload()["sfc"]);
            // With a known second barcode all three go through, and the newest row is the last
            // entry's.
            Assert.Equal("OK", (string)Json(Call(12, "RES_FR_01", "2026-12-13 08:31:00", "OP001", batch.Replace("CELL404", "CELL000000008")))["result"]);
            Assert.Equal("CELL000000007", LastUpload()["sfc"]);
        }

        [Fact]
        public void GetBatchInfo()
        {
            Assert.Equal(500, (int)Json(Call(13, "RES_FR_01", "B2401", "SO-2401"))["qty"]);
            // Batch B2401 answers only for its own order; another order gives NG.
            Assert.Equal("NG", (string)Json(Call(13, "RES_FR_01", "B2401", "SO-PACK-01"))["result"]);
        }

        [Fact]
        public void UploadAlarmIsStored()
        {
            // DispId 14 takes barcode, resource, data, user and time in that order, and the time
            // ends up as date in args.
            Assert.Equal("OK", (string)Json(Call(14, "CELL000000009", "RES_FR_01", "{\"alarm\":\"A12\"}", "OP001", "2026-12-13 08:40:00"))["result"]);
            var row = LastUpload();
            Assert.Equal("P_API_UploadData_AS", row["proc"]);
            Assert.Equal("CELL000000009", row["sfc"]);
            Assert.Equal("{\"alarm\":\"A12\"}", row["data"]);
            Assert.Equal("2026-12-13 08:40:00", (string)Json((string)row["args"])["date"]);
        }

        [Fact]
        public void OcvKValueFromTheLastOcvUpload()
        {
            // This cell has no OCV upload yet, so the K value answers NG. After the upload through
            // DispId 28 the same call gives 0.0005.
            Assert.Equal("NG", (string)Json(Call(15, "CELL000000010", "常温", "3.30", "100", "A"))["result"]);
            Assert.Equal("OK", (string)Json(Call(28, "CELL000000010", 1, "{\"voltage\":3.35}"))["result"]);
            Assert.Equal(0.0005m, (decimal)Json(Call(15, "CELL000000010", "常温", "3.30", "100", "A"))["k_value"]);
        }

        [Fact]
        public void GetWorkOrderRules()
        {
            Assert.Equal(3, (int)Json(Call(19, "SO-2401"))["rules"]["max_ng"]);
            Assert.Equal("NG", (string)Json(Call(19, "SO-404"))["result"]);
        }

        [Fact]
        public void GetCellLevel()
        {
            Assert.Equal("B", (string)Json(Call(20, "CELL000000002"))["cell_level"]);
        }

        [Fact]
        public void GetCellLotsBetweenTwoLots()
        {
            // Of three comma-separated barcodes, only the two whose lots fall between L2400 and
            // L2401 come back, in the order checked.
            var lots = Json(Call(21, "CELL000000001,CELL000000006,CELL000000016", "L2400", "L2401"))["data"];
            Assert.Equal(new[] { "CELL000000001", "CELL000000006" }, lots.Select(l => (string)l["sfc"]));
        }

        [Fact]
        public void PcbTestResultIsTheBoardsLastFinish()
        {
            // DispId 22 answers with the flag and NG code of the board's newest finish upload,
            // made here through DispId 10.
            Call(10, "PCB0000000001", "RES_FR_01", "2026-12-13 08:50:00", "OP001", "2", "NG-OPEN", "{\"r\":0.5}");
            var reply = Json(Call(22, "PCB0000000001"));
            Assert.Equal("2", (string)reply["flag"]);
            Assert.Equal("NG-OPEN", (string)reply["ng_code"]);
        }

        [Fact]
        public void SetCellBindXlbWithTheConfiguredOrTheGivenResource()
        {
            // DispId 23 binds each comma-separated cell with the configured resource and
            // operation, while DispId 24 takes both as its last two arguments.
            Assert.Equal("OK", (string)Json(Call(23, "CELL000000011,CELL000000012", "XLB0001", "PPID0001", "SO-2401", 1, "2026-12-13 09:00:00", "OP001", "A"))["result"]);
            Assert.Equal("OK", (string)Json(Call(24, "CELL000000013", "XLB0002", "PPID0002", "SO-2401", 1, "2026-12-13 09:01:00", "OP001", "A", "RES_PACK_01", "PACK_XLBHJ"))["result"]);
            // The newest three rows come newest first, so cell 13 leads, followed by 12 and 11.
            var rows = DBHelper.GetInstance().ExecuteQuery("SELECT cell, xlb_barcode, resource_id, operation FROM mes_bind ORDER BY id DESC LIMIT 3").Rows;
            Assert.Equal(new object[] { "CELL000000013", "XLB0002", "RES_PACK_01", "PACK_XLBHJ" }, rows[0].ItemArray);
            Assert.Equal(new object[] { "CELL000000012", "XLB0001", "RES_FR_01", "08_FR" }, rows[1].ItemArray);
            Assert.Equal(new object[] { "CELL000000011", "XLB0001", "RES_FR_01", "08_FR" }, rows[2].ItemArray);
        }

        [Fact]
        public void SetBasketFillsAndEmptiesWhatGetBasketReads()
        {
            Assert.Equal("OK", (string)Json(Call(26, "BOX0001", "CELL000000014", 0, 1, "{}", ""))["result"]);
            Assert.Equal("OK", (string)Json(Call(26, "BOX0001", "CELL000000015", 0, 1, "{}", ""))["result"]);
            Assert.Equal(new[] { "CELL000000014", "CELL000000015" }, Json(Call(25, "BOX0001"))["data"].ToObject<string[]>());
            // An empty cell barcode with 0 in place of the earlier 1 empties the box, after which
            // GetBasket answers NG.
            Assert.Equal("OK", (string)Json(Call(26, "BOX0001", "", 0, 0, "{}", ""))["result"]);
            Assert.Equal("NG", (string)Json(Call(25, "BOX0001"))["result"]);
        }

        [Fact]
        public void SetFRDataIsStored()
        {
            Assert.Equal("OK", (string)Json(Call(27, "CELL000000016", "{\"burst\":0.9}"))["result"]);
            var row = LastUpload();
            Assert.Equal("P_API_FR_UPLOAD", row["proc"]);
            Assert.Equal("CELL000000016", row["sfc"]);
            Assert.Equal("{\"burst\":0.9}", row["data"]);
        }

        [Fact]
        public void SetOcvDataIsStored()
        {
            Assert.Equal("OK", (string)Json(Call(28, "CELL000000017", 2, "{\"voltage\":3.31}"))["result"]);
            var row = LastUpload();
            Assert.Equal("P_API_OCV_UPLOAD", row["proc"]);
            Assert.Equal("CELL000000017", row["sfc"]);
            // The OCV type argument is stored as the number type in args.
            Assert.Equal(2, (int)Json((string)row["args"])["type"]);
        }

        [Fact]
        public void GetPackCountsTheFinishesOfItsOrder()
        {
            var reply = Json(Call(29, "PACK000000001"));
            Assert.Equal(10, (int)reply["schedule_quantity"]);
            // Earlier runs may already have finished this pack, so the check is relative: one more
            // finish upload raises the count by exactly one.
            int finished = (int)reply["completion_quantity"];
            Call(10, "PACK000000001", "RES_FR_01", "2026-12-13 09:10:00", "OP001", "1", "", "{}");
            Assert.Equal(finished + 1, (int)Json(Call(29, "PACK000000001"))["completion_quantity"]);
        }

        [Fact]
        public void GetPackTechnologiesListsTheOrdersOperations()
        {
            var reply = Json(Call(30, "SO-2401"));
            // The order's operations come back in the order shown, 08_FR before 08_OCV1.
            Assert.Equal(new[] { "08_FR", "08_OCV1" }, reply["data"].Select(s => (string)s["operation"]));
        }
    }
}
