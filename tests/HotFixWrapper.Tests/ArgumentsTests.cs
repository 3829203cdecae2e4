/*
 * Tests the command-line parser: dash, slash and double-dash prefixes; values after a colon, after
 * an equals sign or as the next word; quoted values; bare flags; case-insensitive lookup; and the
 * first occurrence of a repeated name winning.
 */
using Xunit;

namespace HotFixWrapper.Tests
{
    public class ArgumentsTests
    {
        [Fact]
        public void ReadsEverySwitchFormIgnoringCase()
        {
            // -x=1=2 splits at the first equals sign only, giving 1=2; a switch with no value
            // reads as true and an unknown name as null.
            Arguments args = new Arguments(new[] { "-mode", "s", "/type:uninstall", "--Log=\"a b\"", "-x=1=2", "-v", "-help" });
            Assert.Equal("s", args["MODE"]);
            Assert.Equal("uninstall", args["Type"]);
            Assert.Equal("a b", args["log"]);
            Assert.Equal("1=2", args["x"]);
            Assert.Equal("true", args["v"]);
            Assert.Equal("true", args["help"]);
            Assert.Null(args["?"]);
        }

        [Fact]
        public void KeepsFirstValueOfARepeatedName()
        {
            Arguments args = new Arguments(new[] { "-type", "install", "/TYPE:uninstall", "-mode", "-mode=s", "-a", "1", "-a", "2" });
            Assert.Equal("install", args["type"]);
            Assert.Equal("true", args["mode"]);
            Assert.Equal("1", args["a"]);
        }
    }
}
