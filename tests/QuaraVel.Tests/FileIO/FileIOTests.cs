using System;
using System.Data;
using System.IO;
using ClosedXML.Excel;
using Dapper;
using DocumentFormat.OpenXml.Wordprocessing;
using QuaraVel.Core.Entities;
using QuaraVel.Infrastructure.DataAccess;
using QuaraVel.Infrastructure.FileIO;
using Xunit;

namespace QuaraVel.Tests.FileIO
{
    public class FileIOTests
    {
        [Fact]
        public void CableListTableGoesToExcelCellByCell()
        {
            // Same shape as the cable list (Commands.5.cs): named table, nine string columns.
            var table = new DataTable("Кабельный журнал");
            foreach (var name in new[] { "number", "col1", "col2", "name1", "name2", "length", "col6", "col7", "col8" })
                table.Columns.Add(name, typeof(string));
            table.Rows.Add("1", "P1", "P2", "АВВГ", "3x(1x95)", "12.5", "", "", "");
            table.Rows.Add("2", "P2", "ТП-1", "СИП-2", "", "40", "", "", "");
            var file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xlsx");
            try
            {
                new ExportToExcel().DataTableToExcel(file, table);
                using (var wb = new XLWorkbook(file))
                {
                    var ws = wb.Worksheet(table.TableName);
                    for (int c = 0; c < table.Columns.Count; c++)
                    {
                        Assert.Equal(table.Columns[c].ColumnName, ws.Cell(1, c + 1).GetString());
                        for (int r = 0; r < table.Rows.Count; r++)
                            Assert.Equal((string)table.Rows[r][c], ws.Cell(r + 2, c + 1).GetString());
                    }
                    Assert.Equal(table.Rows.Count + 1, ws.LastRowUsed().RowNumber());
                }
            }
            finally { File.Delete(file); }
        }

        [Fact]
        public void ShippedMainDbExtractsToASQLiteFile()
        {
            var env = new Env();
            Directory.CreateDirectory(env.MainDbFolder);
            try
            {
                var manager = new ZipFileManager(env);
                manager.ExtractDbFile();
                manager.ExtractDbFile(); // every later start-up overwrites the read-only copy
                Assert.True(File.GetAttributes(env.MainDbFilePath).HasFlag(FileAttributes.ReadOnly));
                // Plugin opens it next through MainDbProvider.
                using (var conn = new MainDbProvider(env).NewConnection())
                    Assert.True(conn.ExecuteScalar<long>("SELECT count(*) FROM sqlite_master") > 0);
            }
            finally
            {
                File.SetAttributes(env.MainDbFilePath, FileAttributes.Normal);
                Directory.Delete(env.MainDbFolder, true);
            }
        }

        [Fact]
        public void BoldAndUnderlineGoBeforeTheRunText()
        {
            // ExportToWord adds the text to the template's run first, then styles a heading row.
            var run = new Run(new Text("Опора"));
            run.SetBold();
            run.SetUnderline();
            Assert.Equal("<w:rPr><w:b w:val=\"true\" /><w:u w:val=\"single\" /></w:rPr><w:t>Опора</w:t>",
                run.InnerXml.Replace(" xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\"", ""));
        }

        private class Env : IRuntimeEnvironment
        {
            public string ResourcesFolder { get; } = FindResources();
            public string MainDbFolder { get; } = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            public string MainZipDbFilePath => Path.Combine(ResourcesFolder, "maindatabase");
            public string MainDbFilePath => Path.Combine(MainDbFolder, "maindatabase");
            public string AssemblyVersion => null;
            public string AssemblyCopyright => null;
            public string AssemblyProduct => null;
            public string CadName => null;
            public string ConfigurationFilePath => null;
            public string DefaultUserDbFileName => null;
            public string DefaultUserDbFilePath => null;
            public string DefaultBlocksFileName => null;
            public string DefaultBlocksFilePath => null;
            public string ServerFileName => null;
            public string CrossingFilePath => null;
            public string AutomaticPlacementFilePath => null;

            private static string FindResources()
            {
                var dir = new DirectoryInfo(AppContext.BaseDirectory);
                while (!File.Exists(Path.Combine(dir.FullName, "Resources", "maindatabase"))) dir = dir.Parent;
                return Path.Combine(dir.FullName, "Resources");
            }
        }
    }
}
