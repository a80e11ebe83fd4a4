using System;
using System.IO;
using Xunit;

namespace Peldevio.Tests
{
    public class GuardianTests
    {
        [Fact]
        public void UnknownServiceIsRejected()
        {
            var output = new StringWriter();
            Console.SetOut(output);
            Assert.Equal(-1, Peldevio.Guardian.Program.Main(new[] { "-service", "bogus" }));
            Assert.Contains("Unrecognized service execution requested.", output.ToString());
        }
    }
}
