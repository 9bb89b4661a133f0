/*
 * Reads the rows of the PosVsSAE table for one calendar day and maps each row to a PosVsSae
 * entity. The table name comes from FormatTableDatabase.getTableBriletec. getBy asks querySelect
 * for the SQL text, which delegates to consultaSinConsolidar and returns one row per stored
 * record. getBy then runs the query on a SqlConnectionDB that it creates itself on every call.
 */
using Model.Abstract;
using Model.Entities;
using Model.Helpers;
using Model.Shared;
using System;
using System.Collections.Generic;

namespace Model.Concrete
{
    public class SqlPosVsSaeRepository : IPosVsSaeRepository
    {
        /// <summary>
        /// Returns an empty list when no ticket falls on that day. The parameter list is null
        /// because the date bounds are written straight into the SQL text.
        /// </summary>
        public IEnumerable<PosVsSae> getBy(DateTime from)
        {
            List<PosVsSae> registros = new List<PosVsSae>();

            
            string sql = querySelect(from);
            SqlConnectionDB connection = new SqlConnectionDB();
            connection.query(sql, dataReader => {
                PosVsSae registro = new PosVsSae();
                registro.ID = MyHelpers.parseToString(dataReader, "ID");
                registro.IDT = MyHelpers.parseToString(dataReader, "IDT");
                registro.TicketID = MyHelpers.parseToString(dataReader, "TicketID");
                registro.TicketDate = MyHelpers.parseToDate(dataReader, "TicketDate");
                registro.ProductID = MyHelpers.parseToInt(dataReader, "ProductID", 0);
                registro.ProductName = MyHelpers.parseToString(dataReader, "ProductName");
                registro.BarCode = MyHelpers.parseToString(dataReader, "BarCode");
                registro.Price = MyHelpers.parseToFloat(dataReader, "Price", 0.0f);
                registro.DiscountPrice = MyHelpers.parseToFloat(dataReader, "DiscountPrice", 0.0f);
                registro.TaxID = MyHelpers.parseToString(dataReader, "TaxID");
                registro.Unit = MyHelpers.parseToFloat(dataReader, "Unit", 0.0f);
                // The table column is named Exis, while the entity property is Exist.
                registro.Exist = MyHelpers.parseToFloat(dataReader, "Exis", 0.0f);
                registro.ULT_COSTO = MyHelpers.parseToFloat(dataReader, "ULT_COSTO", 0.0f);
                registro.CreateDate = MyHelpers.parseToDate(dataReader, "CreateDate");
                registro.costo_prom = MyHelpers.parseToFloat(dataReader, "costo_prom", 0.0f);
                registro.cveesqimp = MyHelpers.parseToInt(dataReader, "cveesqimp", 0);
                registro.precio1 = MyHelpers.parseToString(dataReader, "precio1");
                registros.Add(registro);
            }, null);

            return registros;
        }

        private string querySelect(DateTime from)
        {
            // Chooses the query that returns one row per stored record, not the grouped totals
            // that consultaConsolidada builds.
            string sql = consultaSinConsolidar(from);
            return sql;
        }

        /// <summary>
        /// Groups the day's rows by product, price, discount, bar code, name and tax, sums Unit and
        /// Exis, and takes MAX of the other columns. For example, two tickets selling 2 and 3 units
        /// of one product at the same price and discount become one row with Unit 5.
        /// </summary>
        private string consultaConsolidada(DateTime from)
        {
            DateTime inicioDeDia =  MyHelpers.addTimeSpan(from, new TimeSpan(0, 0, 0));
            DateTime finalDeDia = MyHelpers.addTimeSpan(from, new TimeSpan(23, 59, 59));
            
            string tablePosVsSae = FormatTableDatabase.getTableBriletec("PosVsSAE");

      
            string sql = "";
            sql += "SELECT MAX(ID)AS ID,MAX(IDT) AS IDT,MAX(TicketID) AS TicketID,MAX(TicketDate) AS TicketDate,";
            sql += "ProductId,ProductName,BarCode,Price,";
            sql += "DiscountPrice,TaxID,SUM(Unit) AS Unit,SUM(Exis) AS Exis,";
            sql += "MAX(ULT_COSTO) AS ULT_COSTO,MAX(CreateDate) AS CreateDate,MAX(costo_prom) AS costo_prom,MAX(cveesqimp) AS cveesqimp,";
            sql += $"MAX(precio1) AS precio1 FROM {tablePosVsSae} WHERE TicketDate >= '{MyHelpers.toFormatSAE(inicioDeDia)}' AND TicketDate <= '{MyHelpers.toFormatSAE(finalDeDia)}' ";
            sql += "GROUP BY ProductID,price,DiscountPrice,BarCode,ProductName,TaxID ORDER by ProductID, price";

            return sql;
        }

        private string consultaSinConsolidar(DateTime from)
        {
            // Both bounds come from the same date through MyHelpers. The WHERE clause compares
            // them inclusively with >= and <=, so the range covers that single day.
            DateTime inicioDeDia = MyHelpers.SetTimeStart(from);
            DateTime finalDeDia = MyHelpers.SetTimeEnd(from);

            string tablePosVsSae = FormatTableDatabase.getTableBriletec("PosVsSAE");


            string sql = "";
            sql += "SELECT ID,IDT,TicketID,TicketDate,";
            sql += "ProductId,ProductName,BarCode,Price,";
            sql += "DiscountPrice,TaxID,Unit,Exis,";
            sql += "ULT_COSTO,CreateDate,costo_prom,cveesqimp,";
            // The dates are rendered by MyHelpers.toFormatSAE and embedded as quoted literals. The
            // filter therefore depends on that format being one that SQL Server can parse as a
            // TicketDate value.
            sql += $"precio1 FROM {tablePosVsSae} WHERE TicketDate >= '{MyHelpers.toFormatSAE(inicioDeDia)}' AND TicketDate <= '{MyHelpers.toFormatSAE(finalDeDia)}' ";

            return sql;
        }

    }
}
