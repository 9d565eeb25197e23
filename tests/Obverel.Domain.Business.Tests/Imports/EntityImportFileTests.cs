/*
 * Checks that import templates survive a round trip. The interactor writes a CSV or Excel template
 * for GroupForImport with instruction rows and a reference-data column. The test fills in a data
 * row, wraps the bytes as a FileAttachment and reads them back through GetListFromFile, which
 * picks a file importer from the file name's extension. Hand-written CSV files use the Header
 * constant instead of a template, to show how bad values and missing columns are reported. xUnit
 * builds a new class instance for each test, so the interactor is never shared between tests.
 */
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using NSubstitute;
using Obverel.Domain.Business.Attachments;
using Obverel.Domain.Business.EntityImports;
using Obverel.Domain.Business.EntityImports.Exporting;
using Obverel.Domain.Business.EntityImports.Exporting.Models;
using Obverel.Domain.Business.EntityImports.Importing;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models.Export;
using Obverel.Domain.Models.Group.Import;
using Xunit;

namespace Obverel.Domain.Business.Tests.Imports;

using Encoding = System.Text.Encoding;

/// <summary>
/// Import templates written by the exporters, filled in and read back through the entity import interactor,
/// as the import screens join them (file importer chosen by the file's extension).
/// </summary>
public class EntityImportFileTests
{
    /// <summary>
    /// Columns in the order the importer reports them. Cell indexes in the Excel tests follow this
    /// order, for example 4 is IsAgentOnly, 6 is Sms and 8 is DepartmentId; a full data row has ten
    /// values.
    /// </summary>
    private const string Header = "Id,DisplayName,PrimaryOrganizationId,IsActive,IsAgentOnly,Email,Sms,Phone,DepartmentId,IsRoundRobin";

    /// <summary>
    /// The file importer factory and both exporters are the real ones, and only the
    /// cached-parameters repository is a substitute, so the tests cover the real parsing and
    /// writing.
    /// </summary>
    private readonly EntityImportInteractor _interactor = new(
        new FileImporterFactory(), new ExcelExporter(), new CsvExporter(), Substitute.For<ICachedParametersRepository>());

    /// <summary>
    /// The plain row starts with '=' so the CSV test can check how the exporter escapes text that a
    /// spreadsheet would otherwise run as a formula.
    /// </summary>
    private static readonly InstructionRow[] Instructions = [InstructionRow.Header("Import Template Instructions"), InstructionRow.Plain("=1+1")];

    /// <summary>
    /// Offers "3 - Sales" as the only organization choice; the tests show that a "number - label"
    /// cell is read back as its leading number.
    /// </summary>
    private static readonly ReferenceDataColumn[] Organizations =
        [new(nameof(GroupForImport.PrimaryOrganizationId), ["3 - Sales"], "Primary Organization")];

    /// <summary>
    /// The MemoryStream is built over the byte array, so it starts at position 0 and FileSize
    /// equals the content length.
    /// </summary>
    private static FileAttachment File(string name, byte[] content) => new() { FileName = name, Content = new MemoryStream(content), FileSize = content.Length };

    private async Task<string> CsvTemplate()
    {
        // Success is asserted here so that a failed export stops the test before an empty template
        // is filled in.
        var template = await _interactor.GenerateExportTemplate<GroupForImport>(ExportType.Csv, Instructions, Organizations);
        Assert.True(template.IsSuccess);
        return Encoding.UTF8.GetString(template.Data!);
    }

    [Fact]
    public async Task Csv_template_filled_in_is_read_back_past_its_instructions_and_reference_data()
    {
        // The data row is appended straight after the template text, so this test also depends on
        // the template ending with a line break.
        var csv = await CsvTemplate();
        Assert.Contains("\" =1+1\"", csv); // an instruction cannot start a spreadsheet formula

        // Values in Header order: PrimaryOrganizationId is "3 - Sales", IsActive and the three
        // contact columns are empty, IsAgentOnly is true, DepartmentId is "2 - Support" (which has
        // no reference column) and IsRoundRobin is false.
        var file = File("groups.csv", Encoding.UTF8.GetBytes(csv + "G1,Group One,3 - Sales,,true,,,,2 - Support,false\n"));
        var response = _interactor.GetListFromFile<GroupForImport>(file);

        // Exactly one group comes back, so the instruction and reference-data rows are not read as
        // data.
        var group = Assert.Single(response.Data!);
        Assert.Equal(("G1", "Group One", 3, 2), (group.Id, group.DisplayName, group.PrimaryOrganizationId, group.DepartmentId));
        Assert.True(group.IsActive); // an empty cell keeps the model's default
        Assert.True(group.IsAgentOnly);
    }

    [Fact]
    public void Csv_value_that_is_not_a_number_is_reported_with_its_column()
    {
        // "Sales" has no leading number, so it cannot fill the integer column; exactly one message
        // names both the value and its column.
        var file = File("groups.csv", Encoding.UTF8.GetBytes($"{Header}\nG1,Group One,Sales,true,false,,,,,false\n"));

        var response = _interactor.GetListFromFile<GroupForImport>(file);

        var error = Assert.Single(response.Information);
        Assert.Contains("`Sales` in the `PrimaryOrganizationId` column", error.Description);
    }

    [Fact]
    public void Csv_without_a_column_names_the_missing_header()
    {
        // With ",Sms" removed, nine headers meet nine values, so the only fault is the missing
        // header.
        var file = File("groups.csv", Encoding.UTF8.GetBytes($"{Header.Replace(",Sms", "")}\nG1,Group One,3,true,false,,,,false\n"));

        var response = _interactor.GetListFromFile<GroupForImport>(file);

        Assert.False(response.IsSuccess);
        Assert.EndsWith("were not found: Sms.", Assert.Single(response.Information).Description);
    }

    private async Task<XSSFWorkbook> ExcelTemplate()
    {
        var template = await _interactor.GenerateExportTemplate<GroupForImport>(ExportType.Excel2007, Instructions, Organizations);
        // Unlike the CSV helper, this one does not check IsSuccess before it opens the bytes as an
        // .xlsx workbook.
        return new XSSFWorkbook(new MemoryStream(template.Data!));
    }

    private static byte[] Save(IWorkbook workbook)
    {
        using var stream = new MemoryStream();
        // Produces the bytes that an upload of the edited workbook would carry.
        workbook.Write(stream, true);
        return stream.ToArray();
    }

    [Fact]
    public async Task Excel_template_filled_in_is_read_back_from_its_data_sheet()
    {
        var workbook = await ExcelTemplate();
        // Row 0 of the data sheet holds the headers, so data starts at row 1; cells that are never
        // created stay blank.
        var row = workbook.GetSheet("ExportedData").CreateRow(1);
        row.CreateCell(0).SetCellValue("G1");
        row.CreateCell(1).SetCellValue("Group One");
        row.CreateCell(2).SetCellValue("3 - Sales");
        row.CreateCell(4).SetCellValue(true);
        // DepartmentId is a numeric cell, while PrimaryOrganizationId is the text "3 - Sales"; the
        // assert below shows that both become integers.
        row.CreateCell(8).SetCellValue(2);

        var response = _interactor.GetListFromFile<GroupForImport>(File("groups.xlsx", Save(workbook)));

        var group = Assert.Single(response.Data!);
        Assert.Equal(("G1", "Group One", 3, 2, true), (group.Id, group.DisplayName, group.PrimaryOrganizationId, group.DepartmentId, group.IsAgentOnly));
    }

    [Fact]
    public async Task Excel_yes_no_column_typed_as_text_is_read_back()
    {
        var workbook = await ExcelTemplate();
        var row = workbook.GetSheet("ExportedData").CreateRow(1);
        row.CreateCell(0).SetCellValue("G1");
        row.CreateCell(1).SetCellValue("Group One");
        // IsAgentOnly gets the text "true" instead of a boolean cell and is still read as true.
        row.CreateCell(4).SetCellValue("true");

        var response = _interactor.GetListFromFile<GroupForImport>(File("groups.xlsx", Save(workbook)));

        Assert.True(Assert.Single(response.Data!).IsAgentOnly);
    }

    [Fact]
    public async Task Excel_sheet_without_a_column_names_the_missing_header()
    {
        var workbook = await ExcelTemplate();
        var header = workbook.GetSheet("ExportedData").GetRow(0);
        header.RemoveCell(header.GetCell(6)); // Sms
        // One data row that holds only the Id; the single message expected is still about the
        // missing Sms header, not about the blank cells.
        workbook.GetSheet("ExportedData").CreateRow(1).CreateCell(0).SetCellValue("G1");

        var response = _interactor.GetListFromFile<GroupForImport>(File("groups.xlsx", Save(workbook)));

        Assert.EndsWith("were not found: Sms.", Assert.Single(response.Information).Description);
    }

    [Fact]
    public void File_whose_content_is_not_what_its_extension_says_is_refused()
    {
        // The content is CSV text, but the .xlsx name selects the Excel importer; the read fails
        // and only a generic message is returned, with IsSuccess false.
        var response = _interactor.GetListFromFile<GroupForImport>(File("groups.xlsx", Encoding.UTF8.GetBytes($"{Header}\n")));

        Assert.False(response.IsSuccess);
        Assert.Equal("An error occurred while importing data from the file.", Assert.Single(response.Information).Description);
    }
}
