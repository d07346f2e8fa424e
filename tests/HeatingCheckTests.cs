/*
 * Feeds the heating-check plugin hand-built field lists and checks the "Heizungscheck." fields it
 * adds. Score sets the thread culture only for the call and restores it in finally, because the
 * plugin scores only under German culture, as OtherLanguagesGetNoScores shows. The plugin writes
 * its results into the same FieldList it was given, so Score returns that list.
 */
using System.Globalization;
using System.Threading;
using BrateVan;
using NUnit.Framework;
using SydaTia;

namespace Tests
{
    // The 009 HeatingCheck plugin as the heating-check report loads it: ReportPluginManager.GetDataFromPlugin(3010, fields).
    [TestFixture]
    public class HeatingCheckTests
    {
        /// <summary>
        /// nameValues holds field names and values in turn, e.g. ("Abgasverlust", "14") adds one
        /// field.
        /// </summary>
        private static FieldList Score(string culture, params string[] nameValues)
        {
            CultureInfo saved = Thread.CurrentThread.CurrentCulture;
            // The scores depend on the culture, so it is switched before the plugin runs.
            Thread.CurrentThread.CurrentCulture = new CultureInfo(culture);
            try
            {
                FieldList fields = new FieldList();
                for (int i = 0; i < nameValues.Length; i += 2)
                    fields.AddField(nameValues[i], nameValues[i + 1]);
                // Results are added to fields in place; the call's return value is not used.
                new ReportPluginManager().GetDataFromPlugin(3010, fields);
                return fields;
            }
            finally { Thread.CurrentThread.CurrentCulture = saved; }
        }

        [Test]
        public void FlueGasLossIsCappedAt15AndRecommendsAction()
        {
            // A flue-gas loss of 14 is reported as 15, the cap, and gives 20 points for the heat
            // generator with BrennwertNein set.
            FieldList fields = Score("de-DE", "Abgasverlust", "14", "BrennwertNein", "1");
            Assert.That(fields.GetField("Heizungscheck.Abgasverlust"), Is.EqualTo("15"));
            Assert.That(fields.GetField("Heizungscheck.PunkteWaermeerzeuger"), Is.EqualTo("20"));
            Assert.That(fields.GetField("Heizungscheck.Empfehlung"), Is.Not.Empty);
        }

        [Test]
        public void SmallLossGivesRoundedPointsAndSumsTheGroups()
        {
            // A loss of 3 stays 3. With RohrDaemmungOhne set the distribution group scores 20, and
            // the total is expected to be 23.
            FieldList fields = Score("de-DE", "Abgasverlust", "3", "RohrDaemmungOhne", "1");
            Assert.That(fields.GetField("Heizungscheck.Abgasverlust"), Is.EqualTo("3"));
            Assert.That(fields.GetField("Heizungscheck.PunkteWaermeverteilung"), Is.EqualTo("20"));
            Assert.That(fields.GetField("Heizungscheck.PunkteSumme"), Is.EqualTo("23"));
        }

        [Test]
        public void UnknownInsulationStandardGivesNoOversizingPoints()
        {
            // There is no insulation-standard field, so oversizing earns 0 points even with output
            // and floor area given.
            FieldList fields = Score("de-DE", "Nennwärmeleistung", "20", "Nutzflaeche", "150");
            Assert.That(fields.GetField("Heizungscheck.Kesselueberdimensionierung"), Is.EqualTo("0"));
        }

        [Test]
        public void OtherLanguagesGetNoScores()
        {
            // Under en-US no score fields are added at all.
            FieldList fields = Score("en-US", "Abgasverlust", "14");
            Assert.That(fields.IsAvailable("Heizungscheck.PunkteSumme"), Is.False);
        }

        [Test]
        public void UnknownMeasureTypeLeavesFieldsAlone()
        {
            FieldList fields = new FieldList();
            fields.AddField("Abgasverlust", "14");
            // Measure type 920 is not the heating check, so the plugin adds nothing and the list
            // keeps its single field.
            new ReportPluginManager().GetDataFromPlugin(920, fields);
            Assert.That(fields.Count, Is.EqualTo(1));
        }
    }
}
