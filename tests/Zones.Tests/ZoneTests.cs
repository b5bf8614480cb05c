/*
 * Tests how a ZoneModel reads index values from a PDF through ProcessManager. The tests cover
 * recognising a document, filling each zone's Sample by position, keyword or regex, building
 * composite values, checking index types, and revalidating a split over later pages. Most tests
 * build a small model in code and a PDF from Pdf.Make, whose y coordinates are measured from the
 * top of a 792-point page. One test uses the shipped Facture model and its example file.
 */
using System.Collections.Generic;
using System.Linq;
using PeldaRa;
using PeldaRa.Input;
using PeldaRa.Process;
using Xunit;
using static PeldaRa.GESCOMEnum;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Zones.Tests
{
    /// <summary>Reading the indexes of a document through its model (ZoneModel, ProcessManager).</summary>
    public class ZoneTests
    {
        /// <summary>
        /// First throws when no zone has that Value, so a missing zone fails the test instead of
        /// giving null.
        /// </summary>
        private static string Sample(ZoneModel model, string name) => model.Zones.First(z => z.Value == name).Sample;

        [Fact]
        public void ShippedModelRecognisesTheExampleAndReadsItsIndexes()
        {
            var model = ZoneModel.GetModelByName("Facture");

            Assert.True(model.IsValidDocument(Pdf.Example, 1));
            // Checked both for page 1 and with no page argument.
            Assert.True(model.IsValidDocument(Pdf.Example));
            Assert.Equal("1001", model.VariableValue);
            Assert.Equal(ErrorMessage.None, ProcessManager.GetIndexValues(Pdf.Example, model, false, 1));
            Assert.Equal("DUPONT SA", Sample(model, "Client"));
            Assert.Equal("15-03-2024", Sample(model, "Date"));
            Assert.Equal("1 234,50", Sample(model, "Montant"));
            Assert.Equal("GESCOM", Sample(model, "Societe"));
            // Reference equals the Client and Numero values joined by a dash.
            Assert.Equal("DUPONT SA-1001", Sample(model, "Reference"));

            // The model has one output, the folder output with id 1. Its index list has Montant
            // fourth, typed DECIMAL.
            var output = Assert.Single(ProcessManager.GetProcessedFiles(model, new FileInputEventArgs(Pdf.Example, "Facture.pdf", "1")));
            Assert.Equal(OutputType.WindowsFolder, output.OutputType);
            Assert.Equal("1", output.IdOutput);
            Assert.Equal("Montant", output.Indexes[3].Name);
            Assert.Equal("DECIMAL", output.Indexes[3].Description);

            // A page holding only DEVIS is rejected, whether page 1 or the whole file is checked.
            string devis = Pdf.Make((1, 50, 50, "DEVIS"));
            Assert.False(model.IsValidDocument(devis, 1));
            Assert.False(model.IsValidDocument(devis));
        }

        [Fact]
        public void CompositeTemplateIsKeptWhenAReferencedValueIsMissing()
        {
            var model = new ZoneModel { Name = "T" };
            model.Zones.Add(new ZoneIndex { Value = "Code", ERPCategory = DMSCategory.STATIC, ERPType = DMSType.VARCHAR, Sample = "C1" });
            // Nom has no value, so the Ref template cannot be fully resolved.
            model.Zones.Add(new ZoneIndex { Value = "Nom", ERPCategory = DMSCategory.STATIC, ERPType = DMSType.VARCHAR, Sample = null });
            model.Zones.Add(new ZoneIndex { Value = "Ref", ERPCategory = DMSCategory.Composite, ERPType = DMSType.VARCHAR, ERPComposition = "<<Code>>-<<Nom>>" });

            ProcessManager.GetIndexValues(Pdf.Example, model, false, 1);
            // The composition string is left as written even though <<Nom>> has no value.
            Assert.Equal("<<Code>>-<<Nom>>", model.Zones[2].ERPComposition);
        }

        [Fact]
        public void AddedRegexSearchZoneIsAChange()
        {
            var before = new ZoneIndex { Value = "Lots", Regex = @"\d+,\d{2}" };
            var after = new ZoneIndex { Value = "Lots", Regex = @"\d+,\d{2}", RegexSearchZone = new VisualArea { X = 40, Y = 285, Width = 300, Height = 20 } };

            // Only the regex search zone differs, so Equals reports a difference and sets
            // regexChanged.
            Assert.False(before.Equals(after, out bool regexChanged));
            Assert.True(regexChanged);
        }

        [Fact]
        public void ZoneIsReadByKeywordAndByRegex()
        {
            // The keyword "Ref :" and its value sit 40 points lower than in the model.
            string pdf = Pdf.Make((1, 300, 140, "Ref : A-77"), (1, 50, 300, "Lots 12,50 et 8,25"));
            var model = new ZoneModel { Name = "T" };
            // Proximity search finds Ref : on the page and reads the value beside it, A-77, not
            // whatever sits at the model's fixed zone.
            model.Zones.Add(new ZoneIndex
            {
                Value = "Ref", ERPType = DMSType.VARCHAR, SearchMode = SearchChoice.KeyProximity.ToString(), KeyWord = "Ref :",
                KeyWordZone = new VisualArea { X = 300, Y = 88, Width = 30, Height = 14 }, ZonesCoordinate = { new ZoneCoordinate(325, 85, 100, 20) }
            });
            // IsMultiple keeps every match inside the search zone, here 12,50 and 8,25, joined by
            // the multi-value separator. The text at y 300 falls in the band from 285 to 305.
            model.Zones.Add(new ZoneIndex
            {
                Value = "Lots", ERPType = DMSType.VARCHAR, Regex = @"\d+,\d{2}", IsMultiple = true,
                RegexSearchZone = new VisualArea { X = 40, Y = 285, Width = 300, Height = 20 }
            });

            Assert.Equal(ErrorMessage.None, ProcessManager.GetIndexValues(pdf, model, false, 1));
            Assert.Equal("A-77", Sample(model, "Ref"));
            Assert.Equal("12,50" + GESCOMConst.IdentiferMultiValuesSeparator + "8,25", Sample(model, "Lots"));
        }

        [Fact]
        public void IndexTypesAreCheckedAndDatesRewritten()
        {
            bool valid;
            // INT values are normalised, so 007 becomes 7. 12a is rejected with an empty result
            // and valid set to false.
            Assert.Equal("7", ProcessManager.ValidateIndexType("007", new ZoneIndex { ERPType = DMSType.INT }, GESCOMConst.IdentiferMultiValuesSeparator, out valid));
            Assert.True(valid);
            Assert.Equal("", ProcessManager.ValidateIndexType("12a", new ZoneIndex { ERPType = DMSType.INT }, GESCOMConst.IdentiferMultiValuesSeparator, out valid));
            Assert.False(valid);

            var date = new ZoneIndex { ERPType = DMSType.DATE, DateFormat = "dd/MM/yyyy", Culture = "FR-FR" };
            // Spaces around the parts are ignored, and dates come back as dd-MM-yyyy. 31/02/2024
            // does not exist, so it is rejected.
            Assert.Equal("05-03-2024", ProcessManager.ValidateIndexType(" 05 / 03 / 2024 ", date, "||", out valid));
            Assert.Equal("", ProcessManager.ValidateIndexType("31/02/2024", date, "||", out valid));
            Assert.False(valid);
            // With no day and IsLastDay set, 02/2024 resolves to the month's last day, 29 in the
            // leap year 2024.
            var month = new ZoneIndex { ERPType = DMSType.DATE, DateFormat = "dd/MM/yyyy", Culture = "FR-FR", IsDateWithoutDay = true, IsLastDay = true };
            Assert.Equal("29-02-2024", ProcessManager.ValidateIndexType("02/2024", month, "||", out valid));
        }

        [Fact]
        public void SplitIsRevalidatedOnControlValuesOfTheFollowingPages()
        {
            // Pages 1 and 2 carry the control value X-1, and page 3 carries Y-2.
            string pdf = Pdf.Make((1, 50, 50, "Dossier X-1"), (2, 50, 50, "Dossier X-1 suite"), (3, 50, 50, "Dossier Y-2"));
            var control = new List<Index> { new Index { Name = "Dossier", Sample = "X-1", IsControl = true } };
            var error = ErrorMessage.None;

            // At page 2 the control value still matches. At page 3 the values differ, so the
            // result is false and error is set to NonIdenticalControlIndexValues.
            Assert.True(ProcessManager.RevalidateSplit(pdf, 2, new ZoneModel(), ref error, control));
            Assert.False(ProcessManager.RevalidateSplit(pdf, 3, new ZoneModel(), ref error, control));
            Assert.Equal(ErrorMessage.NonIdenticalControlIndexValues, error);
        }
    }
}
