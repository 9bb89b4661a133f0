/*
 * Writes minimal .xlsx workbooks to the temp folder and reads them back through the three Excel
 * repositories. The tests check how each repository maps columns to fields, what a non-numeric
 * price or cost becomes, and that a missing file yields no rows. This class is not in the "db"
 * collection and needs no database. xUnit makes a new instance per test, so Dispose deletes each
 * test's workbooks when that test ends.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security;
using Model.Concrete;
using Xunit;

namespace Model.Tests
{
    public class ExcelTests : IDisposable
    {
        /// <summary>
        /// Paths created by Workbook, deleted in Dispose.
        /// </summary>
        private readonly List<string> files = new List<string>();

        public void Dispose()
        {
            // File.Delete does not throw if a file is already gone.
            foreach (string file in files) File.Delete(file);
        }

        /// <summary>Writes a one-sheet .xlsx (the four parts it needs, zipped): numbers as numeric cells, the rest as text.</summary>
        private string Workbook(string sheet, params object[][] rows)
        {
            string path = Path.Combine(Path.GetTempPath(), "excel-tests-" + Guid.NewGuid().ToString("N") + ".xlsx");
            files.Add(path);
            // Only double and int become numeric cells, written with the invariant culture so 12.5
            // stays "12.5" under es-MX. Any other value becomes an inline string, XML-escaped, so
            // a float would be stored as text.
            string data = string.Concat(rows.Select(r => "<row>" + string.Concat(r.Select(v => v is double || v is int
                ? "<c><v>" + Convert.ToString(v, CultureInfo.InvariantCulture) + "</v></c>"
                : "<c t=\"inlineStr\"><is><t>" + SecurityElement.Escape(Convert.ToString(v)) + "</t></is></c>")) + "</row>"));
            const string rel = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
            // Each part is zipped under the exact entry name its relationships point to; the sheet
            // name is inserted into workbook.xml without escaping.
            var parts = new Dictionary<string, string>
            {
                ["[Content_Types].xml"] = "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/><Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/><Override PartName=\"/xl/worksheets/sheet1.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/></Types>",
                ["_rels/.rels"] = "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"" + rel + "/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>",
                ["xl/workbook.xml"] = "<workbook xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" xmlns:r=\"" + rel + "\"><sheets><sheet name=\"" + sheet + "\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>",
                ["xl/_rels/workbook.xml.rels"] = "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"" + rel + "/worksheet\" Target=\"worksheets/sheet1.xml\"/></Relationships>",
                ["xl/worksheets/sheet1.xml"] = "<worksheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"><sheetData>" + data + "</sheetData></worksheet>",
            };
            // Each entry's writer is disposed before the next entry opens, which flushes it into
            // the archive.
            using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create))
                foreach (var part in parts)
                    using (var writer = new StreamWriter(zip.CreateEntry(part.Key).Open())) writer.Write(part.Value);
            return path;
        }

        [Fact]
        public void WholesalerPriceListIsRead()
        {
            // The first row is a header. "n/a" is a non-numeric price, expected to read as 0.
            string path = Workbook("Hoja1",
                new object[] { "Clave", "Precio" },
                new object[] { "XL-001", 12.5 },
                new object[] { "XL-002", "n/a" });
            // The id passed to getProductosBy is stamped on every row, and the header row is not
            // returned.
            var productos = new ExcelMayoristaProductoRepository { PathFile = path }.getProductosBy(7).ToList();
            Assert.Equal(new[] { "XL-001", "XL-002" }, productos.Select(p => p.CVE_ART));
            Assert.Equal(new[] { 12.5f, 0f }, productos.Select(p => p.PRECIO));
            Assert.All(productos, p => Assert.Equal(7, p.MayoristaId));
            // Description has no column in this layout, so it comes back as an empty string.
            Assert.All(productos, p => Assert.Equal("", p.DESCR));
        }

        [Fact]
        public void SupplierPriceListIsRead()
        {
            // Expected column order: key, list price, six discounts, unit, supplier key.
            string path = Workbook("Hoja1",
                new object[] { "Clave", "PrecioLista", "D1", "D2", "D3", "D4", "D5", "D6", "Unidades", "ClvPrv" },
                new object[] { "XL-101", 100, 5, 4, 3, 2, 1, 0.5, "PZA", "P01" },
                new object[] { "XL-102", "caro", 5, 0, 0, 0, 0, 0, "CJA", "P02" });
            var productos = new ExcelMayoristaProveedorProductoRepository { PathFile = path }.getProductosBy(1).ToList();
            Assert.Equal(2, productos.Count);
            var first = productos[0];
            Assert.Equal("XL-101", first.CveArt);
            Assert.Equal(100f, first.PrecioLista);
            Assert.Equal(new[] { 5f, 4f, 3f, 2f, 1f, 0.5f }, new[] { first.Descuento1, first.Descuento2, first.Descuento3, first.Descuento4, first.Descuento5, first.Descuento6 });
            Assert.Equal("PZA", first.UnidadesEstandar);
            Assert.Equal("P01", first.CLVPRV);
            // A text list price reads as 0, while the rest of the row, such as CLVPRV, is still
            // read.
            Assert.Equal(0f, productos[1].PrecioLista);
            Assert.Equal("P02", productos[1].CLVPRV);
        }

        [Fact]
        public void PurchaseOrderLinesAreRead()
        {
            // Quantity comes first; the cost is in column 7 and the note in column 8.
            string path = Workbook("Hoja1",
                new object[] { "Cantidad", "Clave", "D1", "D2", "D3", "D4", "Costo", "Observacion" },
                new object[] { 3, "XL-201", 10, 0, 0, 0, 20.25, "urgente" },
                new object[] { 2, "XL-202", 0, 0, 0, 0, "???", "" });
            var lineas = new ExcelProductoOrdenCompraRepository { PathFile = path }.getProductos().ToList();
            Assert.Equal(new[] { 3f, 2f }, lineas.Select(l => l.Cantidad));
            Assert.Equal(new[] { "XL-201", "XL-202" }, lineas.Select(l => l.Clave));
            Assert.Equal(10f, lineas[0].Descuento1);
            // "???" as a cost reads as 0.
            Assert.Equal(new[] { 20.25f, 0f }, lineas.Select(l => l.CostoPorUnidad));
            // The note is an object whose Content holds the cell text, empty for an empty cell.
            Assert.Equal("urgente", lineas[0].Observacion.Content);
            Assert.Equal("", lineas[1].Observacion.Content);
        }

        /// <summary>
        /// No file is created here, so nothing is added to the list Dispose walks.
        /// </summary>
        [Fact]
        public void UnreadableWorkbookGivesNoRows()
        {
            // A missing file: the error is only printed.
            Assert.Empty(new ExcelMayoristaProveedorProductoRepository { PathFile = Path.Combine(Path.GetTempPath(), "no-such-book.xlsx") }.getProductosBy(1));
        }
    }
}
