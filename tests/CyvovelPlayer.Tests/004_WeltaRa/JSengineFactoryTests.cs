using System;
using WeltaRa.Interfaces;
using WeltaRa.Utils;
using Xunit;

namespace CyvovelPlayer.Tests
{
    public class JSengineFactoryTests
    {
        [Fact]
        public void ScriptReadsAndChangesValuesAndFailsAsApplicationException()
        {
            IScriptEngine engine = JSengineFactory.Instance.createScriptEngine();
            engine.SetValue("cyvovelVars_count", 5.0);
            engine.SetValue("cyvovelVars_name", "order");
            engine.SetValue("suffix", new Func<string, string>(s => s + "-1"));

            engine.Execute("cyvovelVars_count = cyvovelVars_count * 2; cyvovelVars_name = suffix(cyvovelVars_name);");

            Assert.Equal("10", engine.GetValue("cyvovelVars_count").ToString());
            Assert.Equal("order-1", engine.GetValue("cyvovelVars_name"));
            Assert.Throws<ApplicationException>(() => engine.Execute("cyvovelVars_count = ;"));
            Assert.Throws<ApplicationException>(() => engine.Execute("undefinedFunction()"));
        }
    }
}
