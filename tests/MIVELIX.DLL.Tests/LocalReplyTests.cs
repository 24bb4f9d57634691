/*
 * Calls the COM service by DispId for replies that come from config.ini or from local checks on
 * the input, such as a missing box barcode or a barcode under ten characters.
 */
using Xunit;

namespace MIVELIX.DLL.Tests
{
    public class LocalReplyTests : Com
    {
        [Fact]
        public void StationSettingsComeFromConfigIni()
        {
            Assert.Equal("08_FR", Com.Call(16));
            Assert.Equal("RES_FR_01", Com.Call(17));
            Assert.Equal("1000", Com.Call(18));
        }

        [Fact]
        public void SetBasketWithoutBoxBarcodeIsNg()
        {
            Assert.Contains("\"result\":\"NG\"", Com.Call(26, "", "CELL000001", 1, 1, "{}", ""));
        }

        [Fact]
        public void SetFRDataWithAShortBarcodeIsNg()
        {
            Assert.Equal("{\"result\":\"NG\",\"message\":\"条码错误\"}", Com.Call(27, "CELL00001", "{}"));
        }
    }
}
