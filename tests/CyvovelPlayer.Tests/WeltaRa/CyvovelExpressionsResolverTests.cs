using System;
using System.Collections.Generic;
using System.Globalization;
using WeltaRa.ExpressionResolver;
using WeltaRa.ExpressionResolver.Cyvovel;
using Xunit;

namespace CyvovelPlayer.Tests
{
    public class CyvovelExpressionsResolverTests
    {
        [Fact]
        public void ResolvesArithmeticAndDateParameters()
        {
            CyvovelExpressionsResolver resolver = new CyvovelExpressionsResolver();
            Assert.Equal(14, Convert.ToInt32(resolver.Resolve("2 * (3 + 4)")));

            // A date parameter is replaced by its text in the current culture, as PlayParameters does.
            string date = new DateTime(2020, 12, 31).ToString(CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern);
            resolver.DateParameters = new List<string> { date };
            Assert.Equal(new DateTime(2021, 1, 1), resolver.Resolve("AddDays(" + date + ", 1)"));
        }

        [Fact]
        public void UserErrorsComeAsInnerArgumentException()
        {
            CyvovelExpressionsResolver resolver = new CyvovelExpressionsResolver();

            EvaluationException malformed = Assert.Throws<EvaluationException>(() => resolver.Resolve("1 +* 2"));
            Assert.IsType<ArgumentException>(malformed.InnerException);

            EvaluationException notADate = Assert.Throws<EvaluationException>(() => resolver.Resolve("AddDays('tomorrow', 1)"));
            Assert.Contains("'tomorrow' is not a date", notADate.InnerException.Message);
        }
    }
}
