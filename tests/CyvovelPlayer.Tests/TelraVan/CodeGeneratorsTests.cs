using System.Collections.Generic;
using System.Linq;
using TelraVan.Utils;
using Xunit;

namespace CyvovelPlayer.Tests
{
    /// <summary>
    /// The source the model and convert generators write for a class whose properties are named
    /// after types, nullable, arrays and dictionaries.
    /// </summary>
    public class CodeGeneratorsTests
    {
        public class Order
        {
            public string StringValue { get; set; }
            public int? Quantity { get; set; }
            public string[] Tags { get; set; }
            public Dictionary<string, int> Prices { get; set; }
        }

        [Fact]
        public void GeneratedModelAndConvertMethodKeepNamesAndWriteTypesAsSource()
        {
            string model = new ClassToModelGenerator().Generate(typeof(Order)).Single();
            Assert.Contains("public string StringValue", model);
            Assert.Contains("public int? Quantity", model);
            Assert.Contains("public string[] Tags", model);
            Assert.Contains("public Dictionary<string, int> Prices", model);

            string convert = new ConvertClassToClassGenerator("Model").Generate(typeof(Order), typeof(Order));
            Assert.Contains("Tags = order.Tags,", convert);
            Assert.Contains("Prices = order.Prices,", convert);
            Assert.DoesNotContain("`", convert + model);
        }
    }
}
