// Stand-in for the Windows-only ACE OLE DB provider (Microsoft.ACE.OLEDB.12.0): namespace
// System.Data.OleDb with only the members the library calls. It reads the workbook named by
// "Data Source=" in the connection string through ExcelDataReader and answers
// "select * from [Sheet$]" with that sheet's rows; the first row holds the column names
// (HDR=Yes, the provider's default) and is not returned as data. Empty cells read as DBNull.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using ExcelDataReader;

namespace System.Data.OleDb
{
    public class OleDbConnection : IDisposable
    {
        private readonly string connectionString;
        private IExcelDataReader workbook;

        static OleDbConnection()
        {
            // ExcelDataReader needs the code pages of old .xls workbooks.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        public OleDbConnection(string connectionString)
        {
            this.connectionString = connectionString;
        }

        public void Open()
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
            string path = (string)builder["Data Source"];
            FileStream stream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            try
            {
                workbook = ExcelReaderFactory.CreateReader(stream);
            }
            catch
            {
                stream.Dispose();
                throw;
            }
        }

        internal List<object[]> ReadSheet(string sheet)
        {
            if (workbook == null)
                throw new InvalidOperationException("ExecuteReader requires an open connection.");
            workbook.Reset();
            do
            {
                if (!string.Equals(workbook.Name, sheet, StringComparison.OrdinalIgnoreCase))
                    continue;
                List<object[]> rows = new List<object[]>();
                bool header = true;
                while (workbook.Read())
                {
                    // Skipped even with HDR=No in the connection string, where the real provider
                    // returns that row as data under columns named F1, F2 and so on.
                    if (header) { header = false; continue; }
                    object[] row = new object[workbook.FieldCount];
                    for (int i = 0; i < row.Length; i++)
                        row[i] = workbook.GetValue(i) ?? DBNull.Value;
                    rows.Add(row);
                }
                return rows;
            } while (workbook.NextResult());
            throw new InvalidOperationException("The Microsoft Access database engine could not find the object '" + sheet + "$'.");
        }

        public void Dispose()
        {
            if (workbook != null) workbook.Dispose();
            workbook = null;
        }
    }

    public class OleDbCommand
    {
        private static readonly Regex SelectAll = new Regex(@"^\s*select\s+\*\s+from\s+\[(.+)\$\]\s*;?\s*$", RegexOptions.IgnoreCase);
        private readonly string commandText;
        private readonly OleDbConnection connection;

        public OleDbCommand(string cmdText, OleDbConnection connection)
        {
            commandText = cmdText;
            this.connection = connection;
        }

        public OleDbDataReader ExecuteReader()
        {
            Match match = SelectAll.Match(commandText ?? "");
            if (!match.Success)
                throw new NotSupportedException("Only \"select * from [Sheet$]\" is supported: " + commandText);
            return new OleDbDataReader(connection.ReadSheet(match.Groups[1].Value));
        }
    }

    public class OleDbDataReader : IDisposable
    {
        private readonly List<object[]> rows;
        private int position = -1;

        internal OleDbDataReader(List<object[]> rows)
        {
            this.rows = rows;
        }

        public bool Read()
        {
            return ++position < rows.Count;
        }

        /// <summary>
        /// Before the first Read or after the last row, this throws ArgumentOutOfRangeException,
        /// where the real OleDbDataReader throws InvalidOperationException.
        /// </summary>
        public object this[int ordinal]
        {
            get { return rows[position][ordinal]; }
        }

        /// <summary>
        /// Does nothing here; the real OleDbDataReader's Dispose closes the reader.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
