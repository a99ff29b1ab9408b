/*
 * Tests the command-line reader and the code parser with fixed inputs and compares each result
 * with the expected value.
 */
using de.BrileTia.Core;
using de.BrileTia.Infoman.DBA;
using Xunit;

namespace QuariRia.Tests.Core
{
    public class CommandLineAndCodeTests
    {
        [Fact]
        public void CommandLineArgument_ReadsTheArgumentsAsAppDoes()
        {
            var args = new[] { @"C:\LS\QuariRia.exe", "hidden", "install=IM32UPD", "--version=2.1" };

            // The name is matched without regard to case, leading dashes are ignored, and the
            // value is converted to the type of the default.
            Assert.Equal("IM32UPD", CommandLineArgument.GetValue<string>(args, "INSTALL", null));
            Assert.Equal(2.1m, CommandLineArgument.GetValue(args, "version", 0m));
            // "hidden" has no "=value", so the default is returned, as it is for a missing name or
            // null args.
            Assert.Equal("none", CommandLineArgument.GetValue(args, "hidden", "none"));
            Assert.Equal("none", CommandLineArgument.GetValue(args, "missing", "none"));
            Assert.Null(CommandLineArgument.GetValue<string>(null, "install", null));
        }

        [Fact]
        public void CodeEingabe_ReadsIdentsAndChecksEanDigits()
        {
            var numeric = CodeEingabe.GetIdentFromString("1234", false);
            Assert.Equal(CodeType.Normalident, numeric.Type);
            Assert.Equal(1234, numeric.Ident);

            var code39 = CodeEingabe.GetIdentFromString("ba", false);
            Assert.Equal(CodeType.Code39, code39.Type);
            Assert.Equal(26, code39.Ident);

            var unknown = CodeEingabe.GetIdentFromString("12-AB", false);
            Assert.Equal(CodeType.Unknown, unknown.Type);
            Assert.False(unknown.IdentFound);

            Assert.Null(CodeEingabe.GetIdentFromString("  ", false));

            // Changing only the last digit of a valid 13-digit EAN makes it invalid. So do 12
            // digits or a letter among the digits.
            Assert.True(CodeEingabe.IsEANGueltig("4006381333931"));
            Assert.False(CodeEingabe.IsEANGueltig("4006381333932"));
            Assert.False(CodeEingabe.IsEANGueltig("400638133393"));
            Assert.False(CodeEingabe.IsEANGueltig("40063813339x1"));
            Assert.False(CodeEingabe.TryGetFromNormalIdent("123456789", out _));
        }

    }
}
