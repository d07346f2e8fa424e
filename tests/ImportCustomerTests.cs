/*
 * Tests the customer import's private text-file helpers through reflection. Call invokes a
 * non-public instance method by name. Delimiter writes a two-line temporary file, puts its path
 * into the private m_textBoxFile and asks DetectTextDelimiter for the delimiter, which comes back
 * as an int. The char literals in the assertions compare as their character codes, with 9 for tab.
 */
using System.Collections;
using System.IO;
using System.Reflection;
using System.Text;
using NUnit.Framework;
using Obbera.Modul.Customer;
using Obbera.UI.Controls;

namespace Tests
{
    // Rules of the customer import's text-file reader (018 ImportCustomer): delimiter detection and field splitting.
    [TestFixture]
    public class ImportCustomerTests
    {
        private static object Call(ImportCustomer import, string method, params object[] args)
        {
            // If the method name does not match, GetMethod returns null and Invoke throws
            // NullReferenceException.
            return typeof(ImportCustomer).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(import, args);
        }

        private static int Delimiter(string firstLine)
        {
            string file = Path.GetTempFileName();
            // The first line is the header under test; "x" adds a data line after it.
            File.WriteAllText(file, firstLine + "\r\nx\r\n");
            ImportCustomer import = new ImportCustomer();
            // The private file box gets the same path as the argument before detection runs.
            typeof(ImportCustomer).GetField("m_textBoxFile", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(import, new TTextBox { Text = file });
            return (int)Call(import, "DetectTextDelimiter", file);
        }

        [Test]
        public void DelimiterIsTheMostFrequentOfCommaSemicolonTab()
        {
            // One comma against two semicolons gives ';'.
            Assert.That(Delimiter("Name;Street;City"), Is.EqualTo(';'));
            // Two commas against one semicolon give ','.
            Assert.That(Delimiter("Name,Street;City,Zip"), Is.EqualTo(','));
            Assert.That(Delimiter("Name\tStreet\tCity"), Is.EqualTo(9));
            // A line with no delimiter falls back to tab (9).
            Assert.That(Delimiter("Name"), Is.EqualTo(9));
        }

        [Test]
        public void SemicolonBeatsMoreFrequentTabs()
        {
            // One semicolon wins over two tabs.
            Assert.That(Delimiter("a\tb\tc;d"), Is.EqualTo(';'));
        }

        [Test]
        public void CommaDoesNotBeatMoreFrequentTabs()
        {
            // One comma loses to two tabs, so the comma inside the name does not split it.
            Assert.That(Delimiter("Miller, John\tStreet 1\tBerlin"), Is.EqualTo(9));
        }

        [Test]
        public void LinesSplitIntoQuotedAndEmptyFieldsAndBlankLineEnds()
        {
            // The quoted field keeps its comma, ";;" gives an empty field, and the blank second
            // line ends reading.
            StreamReader reader = new StreamReader(new MemoryStream(Encoding.ASCII.GetBytes("\"Miller, John\";Street 1;;Berlin\r\n\r\nLast;Row\r\n")));
            ImportCustomer import = new ImportCustomer();
            ArrayList first = (ArrayList)Call(import, "GetNextLine", reader, (int)';');
            Assert.That(first, Is.EqualTo(new[] { "Miller, John", "Street 1", "", "Berlin" }));
            // The blank line comes back as an empty list, so "Last;Row" is never reached.
            Assert.That((ArrayList)Call(import, "GetNextLine", reader, (int)';'), Is.Empty);
        }
    }
}
