/*
 * Checks the JSON mappers for judgement requests and hidden-band toggles. It then checks the
 * workbook repositories, which keep rules and toggle state as custom XML parts in the active
 * workbook alongside workbook names. Sheet tests build on the shared AddIn App and NewSheet
 * helpers. They count stored parts by namespace, so rules and toggles are tallied separately.
 */
using System;
using System.Linq;
using Microsoft.Office.Interop.Excel;
using Newtonsoft.Json;
using QuariDor.Domain.Judgement;
using QuariDor.Domain.Judgement.CutoffEntry;
using QuariDor.Domain.Judgement.Request;
using QuariDor.Dtos.Dtos.Excel;
using QuariDor.Dtos.Mappers.Excel;
using QuariDor.Dtos.Mappers.Json;
using QuariDor.Repositories.Persistence;
using QuariDor.Repositories.Persistence.Ribbon;
using QuariDor.Utils;
using Xunit;
using static QuariDor.Tests.AddIn;

namespace QuariDor.Tests
{
    /// <summary>
    /// How rules and toggles are written into the workbook and read back.
    /// </summary>
    public class StorageRuleTests
    {
        private const string RulesNamespace = "urn:quaridor:v1";
        private const string TogglesNamespace = "urn:quaridor:hiddenbands:v1";

        [Fact]
        public void BothRequestKindsSurviveAJsonRoundTrip()
        {
            var measured = Measured(JudgementKind.Cost, 1.5, 2.5, 3.5);
            // The weak entry's text has mixed case and stray spaces, so the round trip must
            // normalise it into separate values.
            var fixedRange = new FixedRangeJudgementRequest { WeakCutoffEntry = new FixedRangeCutoffEntry("A, b ", 7) };

            var measuredBack = Assert.IsType<MeasuredJudgementRequest>(
                JudgementRequestJsonMapper.DeserializeJudgementRequest(JudgementRequestJsonMapper.SerializeJudgementRequest(measured)));
            var fixedBack = Assert.IsType<FixedRangeJudgementRequest>(
                JudgementRequestJsonMapper.DeserializeJudgementRequest(JudgementRequestJsonMapper.SerializeJudgementRequest(fixedRange)));

            Assert.Equal(JudgementKind.Cost, measuredBack.JudgementKind);
            Assert.Equal(new[] { 1.5, 2.5, 3.5 }, new[] { measuredBack.GreatCutoffEntry.CutoffValue, measuredBack.GoodCutoffEntry.CutoffValue, measuredBack.WeakCutoffEntry.CutoffValue });
            Assert.Equal(ColorConstants.DEFAULT_COLOR_POOR, measuredBack.PoorCutoffEntry.Color);
            // "A, b " comes back as the two values "a" and "b", split on the comma, trimmed and
            // lower-cased.
            Assert.Equal(new[] { "a", "b" }, fixedBack.WeakCutoffEntry.Values);
            Assert.Equal(7u, fixedBack.WeakCutoffEntry.Color);
            // Entries that were never set stay null after the round trip and are not filled with
            // defaults.
            Assert.Null(fixedBack.GreatCutoffEntry);
        }

        [Fact]
        public void TheJsonMapperRefusesMissingInput()
        {
            Assert.Throws<ArgumentNullException>(() => JudgementRequestJsonMapper.SerializeJudgementRequest(null));
            Assert.Throws<ArgumentException>(() => JudgementRequestJsonMapper.DeserializeJudgementRequest(" "));
            // The literal JSON null parses into no object at all, which the mapper reports as
            // InvalidOperationException and not as a JSON error.
            Assert.Throws<InvalidOperationException>(() => JudgementRequestJsonMapper.DeserializeJudgementRequest("null"));
            // ThrowsAny accepts any JsonException subtype, because an unknown requestType
            // discriminator may surface as a derived exception.
            Assert.ThrowsAny<JsonException>(() => JudgementRequestJsonMapper.DeserializeJudgementRequest("{\"requestType\":\"Unknown\"}"));
        }

        [Fact]
        public void HiddenBandsJsonDropsTheZeroBandDuplicatesAndUnknownNames()
        {
            string json = HiddenBandsWorksheetStateJsonMapper.Serialize("Sheet1", new[] { Band.None, Band.Poor, Band.Poor, Band.Great });

            // None and the second Poor are dropped, while the remaining bands keep their
            // first-seen order: Poor, then Great.
            Assert.Equal("{\"WorksheetName\":\"Sheet1\",\"HiddenBands\":[\"Poor\",\"Great\"]}", json);
            // Names are matched case-insensitively, and Bogus and None are dropped. The result is
            // sorted because the order of deserialized bands is not part of the rule.
            Assert.Equal(new[] { Band.Poor, Band.Great },
                HiddenBandsWorksheetStateJsonMapper.DeserializeBands("{\"HiddenBands\":[\"poor\",\"Bogus\",\"None\",\"GREAT\"]}").OrderBy(band => band).ToArray());
            Assert.Empty(HiddenBandsWorksheetStateJsonMapper.DeserializeBands(" "));
            // A blank string and an object without HiddenBands both yield an empty set and not an
            // exception.
            Assert.Empty(HiddenBandsWorksheetStateJsonMapper.DeserializeBands("{}"));
        }

        [Fact]
        public void StoringTwiceOnAColumnKeepsOneRuleAndItIsFoundByColumnOnItsSheetOnly()
        {
            var sheet = NewSheet(new object[] { "A", "B" });
            var other = App.ActiveWorkbook.Worksheets.Add();
            var workbook = App.ActiveWorkbook;
            var repository = new PersistenceRepository();
            var mapper = new ExcelDtoMapper();

            // The first two stores share column 2 of the same sheet, with rows 2 and 5. The second
            // replaces the first, and the third lands on the other sheet.
            repository.StoreJudgementIntoExcel(workbook, mapper.MapTo(Measured(JudgementKind.Performance, 3, 2, 1), sheet.Name, 2, 2));
            repository.StoreJudgementIntoExcel(workbook, mapper.MapTo(Measured(JudgementKind.Cost, 1, 2, 3), sheet.Name, 2, 5));
            repository.StoreJudgementIntoExcel(workbook, mapper.MapTo(Measured(JudgementKind.Cost, 1, 2, 3), other.Name, 1, 2));

            var rule = Assert.Single(repository.GetAllForWorksheet(workbook, sheet));
            Assert.Equal((2, 5), (rule.ColumnIndex, rule.RowIndex));
            Assert.Equal(JudgementKind.Cost, ((MeasuredJudgementRequest)JudgementRequestJsonMapper.DeserializeJudgementRequest(rule.JudgementRequestJson)).JudgementKind);
            // Two parts remain, one per sheet, which shows the replaced rule left no part behind.
            Assert.Equal(2, workbook.CustomXMLParts.SelectByNamespace(RulesNamespace).Count);
            Assert.Equal(rule.Guid, repository.GetAtColumn(workbook, sheet, 2).Guid);
            Assert.Null(repository.GetAtColumn(workbook, sheet, 1));
            Assert.Equal(1, repository.GetAtColumn(workbook, other, 1).ColumnIndex);
            // Columns are 1-based, so 0 is rejected outright and does not simply find nothing.
            Assert.Throws<ArgumentOutOfRangeException>(() => repository.GetAtColumn(workbook, sheet, 0));

            repository.DeleteAtColumn(workbook, sheet, 2);
            Assert.Empty(repository.GetAllForWorksheet(workbook, sheet));
            // Deleting on one sheet leaves the other sheet's rule in place.
            Assert.Single(repository.GetAll(workbook));
        }

        [Fact]
        public void CleaningRemovesOrphanedNamesAndPartsAndKeepsLiveSheetScopedAndForeignNames()
        {
            var sheet = NewSheet(new object[] { "A", "B", "C" });
            var workbook = App.ActiveWorkbook;
            var repository = new PersistenceRepository();
            var live = new ExcelDtoMapper().MapTo(Measured(JudgementKind.Performance, 3, 2, 1), sheet.Name, 1, 2);
            var orphan = new ExcelDtoMapper().MapTo(Measured(JudgementKind.Performance, 3, 2, 1), sheet.Name, 2, 2);
            var scoped = new ExcelDtoMapper().MapTo(Measured(JudgementKind.Performance, 3, 2, 1), sheet.Name, 3, 2);
            repository.StoreJudgementIntoExcel(workbook, live);
            repository.StoreJudgementIntoExcel(workbook, orphan);
            repository.StoreJudgementIntoExcel(workbook, scoped);
            // One of the names just created is removed so that the column 3 rule can be given a
            // sheet-scoped name instead.
            workbook.Names.Item(workbook.Names.Count).Delete();
            // The cleaner is expected to accept this sheet-scoped, differently cased name, built
            // from the key's text after its first seven characters, as the live name for the
            // column 3 rule.
            string scopedName = sheet.Name + "!jbands_" + scoped.NameKey.Substring(7);
            workbook.Names.Add(scopedName, sheet.Columns[3]);
            // The orphan's name is re-pointed at #REF!, so its rule counts as orphaned and both
            // the name and the part should go.
            workbook.Names.Add(orphan.NameKey, "=#REF!");
            workbook.Names.Add("Totals", "=#REF!");
            workbook.Names.Add("Sheet1!JBands_JudgementRequest_0123", "=#REF!");
            // This rules-namespace part has no matching name, so it should be removed. Together
            // with the orphan, that leaves the two parts counted below.
            workbook.CustomXMLParts.Add("<QuariDor xmlns=\"urn:quaridor:v1\" Guid=\"feed\" RowIndex=\"2\"><Payload></Payload></QuariDor>");

            repository.CleanOrphanedColumns(workbook);

            // Totals is broken but not the add-in's, so it stays, while the broken Sheet1-scoped
            // name with the add-in's prefix is removed.
            Assert.Equal(new[] { live.NameKey, "Totals", scopedName }.OrderBy(n => n),
                Enumerable.Range(1, workbook.Names.Count).Select(i => workbook.Names.Item(i).Name).OrderBy(n => n));
            Assert.Equal(2, workbook.CustomXMLParts.SelectByNamespace(RulesNamespace).Count);
            // GetAll returns the surviving rules in the order they were stored.
            Assert.Equal(new[] { live.Guid, scoped.Guid }, repository.GetAll(workbook).Select(rule => rule.Guid));
        }

        [Fact]
        public void ToggleStateKeepsOnePartPerSheet()
        {
            var sheet = NewSheet(new object[] { "A" });
            var other = App.ActiveWorkbook.Worksheets.Add();
            var workbook = App.ActiveWorkbook;
            var repository = new RibbonPersistenceRepository();

            repository.StoreHiddenBandsStateForWorksheet(workbook, new HiddenBandsWorksheetStateExcelDto(sheet.Name, "first"));
            // The upper-cased sheet name replaces the first entry, so sheet names are matched
            // without regard to case.
            repository.StoreHiddenBandsStateForWorksheet(workbook, new HiddenBandsWorksheetStateExcelDto(sheet.Name.ToUpperInvariant(), "second"));
            repository.StoreHiddenBandsStateForWorksheet(workbook, new HiddenBandsWorksheetStateExcelDto(other.Name, "other"));
            // A blank sheet name stores nothing, which is why only two toggle parts are counted.
            repository.StoreHiddenBandsStateForWorksheet(workbook, new HiddenBandsWorksheetStateExcelDto(" ", "blank"));

            Assert.Equal(2, workbook.CustomXMLParts.SelectByNamespace(TogglesNamespace).Count);
            Assert.Equal("second", repository.GetHiddenBandsStateForWorksheet(workbook, sheet).HiddenBandsStateJson);

            repository.DeleteHiddenBandsStateForWorksheet(workbook, sheet.Name);
            Assert.Null(repository.GetHiddenBandsStateForWorksheet(workbook, sheet));
            // Deleting by name clears just that sheet's state.
            Assert.Equal("other", repository.GetHiddenBandsStateForWorksheet(workbook, other).HiddenBandsStateJson);
        }
    }
}
