using System.Collections.Generic;
using PlayerLogic;
using TelraVan.Player.PlayableScript;
using WeltaRa.ExpressionResolver.Cyvovel;
using Xunit;

namespace CyvovelPlayer.Tests
{
    public class VariablesResolverTests
    {
        private readonly PlayParameters parameters = new PlayParameters();
        private readonly VariablesResolver resolver;

        public VariablesResolverTests()
        {
            parameters.AddParameter("name", "Smith");
            parameters.AddParameter("count", "4");
            resolver = new VariablesResolver(parameters, new CyvovelExpressionsResolver());
        }

        [Fact]
        public void ResolvesParametersAndExpressionsIntoFinalValues()
        {
            var instruction = new PlayableScriptBaseInstruction
            {
                Variables = new List<PlayableScriptVariable>
                {
                    new PlayableScriptVariable { Name = "input", Value = "Mr <name>" },
                    new PlayableScriptVariable { Name = "total", Value = "<count> * 2 + 1", IsExpression = true },
                    // A text parameter is quoted inside an expression.
                    new PlayableScriptVariable { Name = "greeting", Value = "'Hello ' + <name>", IsExpression = true },
                }
            };

            EvaluationResult result = resolver.Resolve(instruction);

            Assert.Equal(ExpressionResultStatus.PASSED, result.Status);
            Assert.Equal("Mr Smith", instruction.Variables[0].FinalValue);
            Assert.Equal("9", instruction.Variables[1].FinalValue);
            Assert.Equal("Hello Smith", instruction.Variables[2].FinalValue);
            Assert.Equal("Hello Smith", instruction.ActualValue);
            Assert.Equal("Type Mr Smith, 9 times", new VariablesStringFormatter().FormatWithFinalValue("Type {input}, {total} times", instruction.Variables));
        }
    }
}
