using System;
using WeltaRa.Text;
using Xunit;

namespace CyvovelPlayer.Tests
{
    public class SapDateFormatTests
    {
        [Fact]
        public void ConvertsBetweenSapDateFormats()
        {
            SapDateFormat german = SapDateFormatUtils.GetFormatByTraceKey("1");
            SapDateFormat us = SapDateFormatUtils.GetFormatByName("MM/DD/YYYY");
            SapDateFormat japanese = SapDateFormatUtils.GetFormatByTraceKey("7");

            Assert.Equal("12/31/2020", german.ConvertDateStringToTargetFormat(us, "31.12.2020"));
            Assert.Equal("R02.12.31", german.ConvertDateStringToTargetFormat(japanese, "31.12.2020"));
            Assert.Equal(new DateTime(1989, 1, 7), japanese.ConvertStringToDate("S64.01.07"));
            // Text that is no date of the source format is kept as it is.
            Assert.Equal("&DATE&", german.ConvertDateStringToTargetFormat(us, "&DATE&"));
            Assert.Same(us, SapDateFormatUtils.FindFormat("12/31/2020"));
            Assert.Null(SapDateFormatUtils.FindFormat("31/12/2020"));
        }
    }
}
