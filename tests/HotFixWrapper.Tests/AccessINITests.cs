/*
 * Tests the INI reader on text in a StringReader. It covers parsing keys that come before any
 * section, trailing comments and a section given twice, rejecting malformed lines, and a save
 * whose output reads back the same values. Each test builds its own instance through Read, so no
 * state is shared.
 */
using System.IO;
using HotFixWrapper.Exceptions;
using Xunit;

namespace HotFixWrapper.Tests
{
    public class AccessINITests
    {
        /// <summary>
        /// Wraps the text in a StringReader so parsing runs on a string with no file on disk.
        /// </summary>
        private static AccessINI Read(string text)
        {
            return new AccessINI(new StringReader(text));
        }

        [Fact]
        public void ReadsSectionsAndCutsValuesAtComments()
        {
            // The text holds a key before any section, a commented-out key, a blank line, an
            // indented header with a comment, and Application given twice; the later Files=d.dll
            // wins and the second block's More joins the same section.
            AccessINI ini = Read("top = 1\n; note = 2\n\n  [Application] ; files\nFiles = a.dll,b.dll ; copied\n[Regasm]\nFiles=c.dll\n[Application]\nMore=x\nFiles=d.dll\n");
            Assert.Equal("1", ini.GetValue("top"));
            Assert.Equal("d.dll", ini.GetValue("Application", "Files"));
            Assert.Equal("x", ini.GetValue("Application", "More"));
            Assert.Equal("c.dll", ini.GetValue("Regasm", "Files"));
            // A missing value in a known section throws ValueDoesntExistException, while an
            // unknown section throws KeyDoesntExistException, for reads and for SetValue alike.
            Assert.Throws<ValueDoesntExistException>(() => ini.GetValue("note"));
            Assert.Throws<ValueDoesntExistException>(() => ini.GetValue("Regasm", "Version"));
            Assert.Throws<KeyDoesntExistException>(() => ini.GetValue("InstallAssembly", "Version"));
            Assert.Throws<KeyDoesntExistException>(() => ini.SetValue("InstallAssembly", "Version", "1"));
        }

        /// <summary>
        /// Each input breaks one rule: an unclosed header, text after the bracket that is not a
        /// comment, and a key with no equals sign.
        /// </summary>
        [Theory]
        [InlineData("[Application\nFiles=a")]
        [InlineData("[Application] x\nFiles=a")]
        [InlineData("[Application]\nFiles")]
        public void MalformedLineThrows(string text)
        {
            Assert.Throws<InvalidInputException>(() => Read(text));
        }

        [Fact]
        public void SaveWritesWhatIsReadBack()
        {
            AccessINI ini = Read("top=1\n[Application]\nFiles=a.dll\n");
            ini.SetValue("Application", "Files", "b.dll");
            // Regasm is not in the text, so AddKey must come before SetValue, which throws
            // KeyDoesntExistException on an unknown section.
            ini.AddKey("Regasm");
            ini.SetValue("Regasm", "Files", "c.dll");
            StringWriter text = new StringWriter();
            ini.Save(text);

            AccessINI again = Read(text.ToString());
            Assert.Equal("1", again.GetValue("top"));
            Assert.Equal("b.dll", again.GetValue("Application", "Files"));
            Assert.Equal("c.dll", again.GetValue("Regasm", "Files"));
        }
    }
}
