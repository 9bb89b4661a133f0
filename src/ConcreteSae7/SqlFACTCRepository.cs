/*
 * Writes FACTC rows to a SQL table and reads them back. Save inserts one row built from the
 * entity's properties, and updateAfectacionFromFactura rewrites the ENLAZADO and TIP_DOC_E columns
 * of rows matched by CVE_DOC. getAllEstatus lists rows joined to CLIE and VEND, with an ESTATUS
 * text derived in SQL. Each public method calls a private builder for its SQL text; only table
 * names from FormatTableDatabase.getTableSae are spliced into that text, and every value goes as a
 * named parameter. The two writing methods use the injected connection and return a bool instead
 * of throwing, while the read makes its own connection object.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Model.Abstract;
using Model.Shared;
using Model.Entities;
using Model.Concrete;
using Model.Helpers;

namespace Model.ConcreteSae7
{
    public class SqlFACTCRepository : IFACTCRepository
    {
        /// <summary>
        /// Used by Save and updateAfectacionFromFactura to run their statements; getAllEstatus does
        /// not go through this field.
        /// </summary>
        private ISqlConnectionDB connectionSql;

        /// <summary>
        /// The connection is optional. When it is omitted or passed as null, a new SqlConnectionDB
        /// is created here, so the field is set to a non-null value once construction finishes.
        /// </summary>
        public SqlFACTCRepository(ISqlConnectionDB connectionSql = null)
        {
            if (connectionSql == null)
            {
                connectionSql = new SqlConnectionDB();
            }

            this.connectionSql = connectionSql;
        }

        /// <summary>
        /// Returns true when nonQuery reports at least one affected row. It returns false when the
        /// count is zero or when any exception is thrown while building or running the insert, so
        /// callers cannot tell those two cases apart.
        /// </summary>
        public bool Save(FACTC factc)
        {
            bool response = false;
            try
            {
                // Every @ placeholder in querySave's VALUES list needs a parameter of the same
                // name below. SqlParameter binds by name, so list order is irrelevant, but a
                // missing name makes SQL Server reject the statement and Save returns false.
                string query = this.querySave();
                // Nullable values are bound as DBNull.Value, because an ADO.NET parameter whose
                // Value is null counts as not supplied, while DBNull sends SQL NULL. FECHA_DOC,
                // FECHA_ENT and FECHA_VEN go as short date strings in the current culture,
                // dropping the time of day, whereas FECHAELAB and VERSION_SINC go as typed values.
                // IMP_TOT1, IMP_TOT4, COM_TOT, DES_TOT_PORC and IMPORTE pass through
                // MyHelpers.parseToFloatRound with 2, and the other amounts pass unchanged.
                var parameters = new List<IDataParameter>()
                {
                    new SqlParameter("@TIP_DOC", factc.TIP_DOC),
                    new SqlParameter("@CVE_DOC", factc.CVE_DOC),
                    new SqlParameter("@CVE_CLPV", factc.CVE_CLPV),
                    new SqlParameter("@STATUS", factc.STATUS),
                    new SqlParameter("@CVE_PEDI", factc.CVE_PEDI == null ? (object)DBNull.Value : factc.CVE_PEDI),
                    new SqlParameter("@FECHA_DOC", factc.FECHA_DOC.ToShortDateString()),
                    new SqlParameter("@FECHA_ENT", factc.FECHA_ENT.ToShortDateString()),
                    new SqlParameter("@FECHA_VEN", factc.FECHA_VEN.ToShortDateString()),
                    new SqlParameter("@IMP_TOT1", MyHelpers.parseToFloatRound(factc.IMP_TOT1,2)),
                    new SqlParameter("@IMP_TOT2", factc.IMP_TOT2),
                    new SqlParameter("@IMP_TOT3", factc.IMP_TOT3),
                    new SqlParameter("@IMP_TOT4", MyHelpers.parseToFloatRound(factc.IMP_TOT4,2)),
                    new SqlParameter("@DES_FIN", factc.DES_FIN),
                    new SqlParameter("@COM_TOT" , MyHelpers.parseToFloatRound(factc.COM_TOT,2)),
                    new SqlParameter("@NUM_MONED", factc.NUM_MONED),
                    new SqlParameter("@TIPCAMB" , factc.TIPCAMB),
                    new SqlParameter("@PRIMERPAGO" , factc.PRIMERPAGO),
                    new SqlParameter("@RFC", factc.RFC),
                    new SqlParameter("@AUTORIZA", factc.AUTORIZA),
                    new SqlParameter("@FOLIO", factc.FOLIO),
                    new SqlParameter("@SERIE", factc.SERIE),
                    new SqlParameter("@AUTOANIO", factc.AUTOANIO),
                    new SqlParameter("@ESCFD", factc.ESCFD),
                    new SqlParameter("@NUM_ALMA", factc.NUM_ALMA),
                    new SqlParameter("@ACT_CXC", factc.ACT_CXC),
                    new SqlParameter("@ACT_COI", factc.ACT_COI),
                    new SqlParameter("@CAN_TOT", factc.CAN_TOT),
                    new SqlParameter("@CVE_VEND", factc.CVE_VEND),
                    new SqlParameter("@FECHA_CANCELA", factc.FECHA_CANCELA ?? (object)DBNull.Value),
                    new SqlParameter("@DES_TOT", factc.DES_TOT),
                    new SqlParameter("@CONDICION", factc.CONDICION),
                    new SqlParameter("@NUM_PAGOS", factc.NUM_PAGOS),
                    new SqlParameter("@DAT_ENVIO", factc.DAT_ENVIO),
                    new SqlParameter("@CONTADO", factc.CONTADO),
                    new SqlParameter("@DAT_MOSTR", factc.DAT_MOSTR),
                    new SqlParameter("@CVE_BITA", factc.CVE_BITA),
                    new SqlParameter("@BLOQ", factc.BLOQ),
                    new SqlParameter("@FECHAELAB", factc.FECHAELAB),
                    new SqlParameter("@CTLPOL", factc.CTLPOL),
                    new SqlParameter("@CVE_OBS", factc.CVE_OBS),
                    new SqlParameter("@ENLAZADO", factc.ENLAZADO),
                    new SqlParameter("@TIP_DOC_E", factc.TIP_DOC_E),
                    new SqlParameter("@FORMAENVIO", factc.FORMAENVIO),
                    new SqlParameter("@DES_FIN_PORC", factc.DES_FIN_PORC),
                    new SqlParameter("@DES_TOT_PORC", MyHelpers.parseToFloatRound(factc.DES_TOT_PORC,2)),
                    new SqlParameter("@IMPORTE", MyHelpers.parseToFloatRound(factc.IMPORTE, 2)),
                    new SqlParameter("@COM_TOT_PORC", factc.COM_TOT_PORC),
                    new SqlParameter("@METODODEPAGO", factc.METODODEPAGO),
                    new SqlParameter("@NUMCTAPAGO", factc.NUMCTAPAGO),
                    new SqlParameter("@TIP_DOC_ANT", factc.TIP_DOC_ANT ?? (object)DBNull.Value),
                    new SqlParameter("@DOC_ANT", factc.DOC_ANT ?? (object)DBNull.Value),
                    new SqlParameter("@TIP_DOC_SIG", factc.TIP_DOC_SIG ?? (object)DBNull.Value),
                    new SqlParameter("@DOC_SIG", factc.DOC_SIG ?? (object)DBNull.Value),
                    new SqlParameter("@UUID", factc.UUID ?? (object)DBNull.Value),
                    new SqlParameter("@VERSION_SINC", factc.VERSION_SINC),
                    new SqlParameter("@FORMADEPAGOSAT", factc.FORMADEPAGOSAT ?? (object)DBNull.Value),
                    new SqlParameter("@USO_CFDI", factc.USO_CFDI ?? (object)DBNull.Value),
                };

                int result = this.connectionSql.nonQuery(query, parameters);
                // Any positive count is success: a count of 1 gives true and 0 gives false.
                response = result >= 1;
            }
            catch (Exception e)
            {
                // Formatting the exception with {0} prints its ToString, which includes message
                // and stack trace. The exception is not rethrown, so response keeps its initial
                // false.
                Console.WriteLine("Error: {0}", e);
            }

            return response;
        }

        /// <summary>
        /// Returns the FACTC rows that have a matching CLIE row, in CVE_DOC order, with ESTATUS
        /// filled from the query's CASE expression. All rows are copied into a list before
        /// returning, so nothing depends on the reader once the caller gets the result.
        /// </summary>
        public IEnumerable<FACTC> getAllEstatus()
        {
            string query = queryGetAllEstatus();
            List<FACTC> facturas = new List<FACTC>();
            // A new Model.Shared.SqlConnectionDB is made on every call instead of using
            // connectionSql, so a connection injected through the constructor has no effect on
            // this read.
            var db = new Model.Shared.SqlConnectionDB();
            // The callback maps the reader's current row into a new FACTC and appends it to
            // facturas. Numeric columns are read through MyHelpers.parseToFloat or parseToInt with
            // 0 as the last argument.
            db.query(query, dataReader =>
            {
                var factc = new FACTC();
                // ESTATUS is not a FACTC column but the alias of the CASE expression in
                // queryGetAllEstatus; the database returns NULL for it when no WHEN branch
                // matches.
                factc.ESTATUS = MyHelpers.parseToString(dataReader, "ESTATUS");
                factc.TIP_DOC = MyHelpers.parseToString(dataReader, "TIP_DOC");
                factc.CVE_DOC = MyHelpers.parseToString(dataReader, "CVE_DOC");
                factc.CVE_CLPV = MyHelpers.parseToString(dataReader, "CVE_CLPV");
                factc.STATUS  = MyHelpers.parseToString(dataReader, "STATUS");
                factc.CVE_PEDI = MyHelpers.parseToString(dataReader, "CVE_PEDI");
                factc.FECHA_DOC  = MyHelpers.parseToDate(dataReader, "FECHA_DOC");
                factc.FECHA_ENT = MyHelpers.parseToDate(dataReader, "FECHA_ENT");
                factc.FECHA_VEN = MyHelpers.parseToDate(dataReader, "FECHA_VEN");
                factc.IMP_TOT1 = MyHelpers.parseToFloat(dataReader, "IMP_TOT1", 0);
                factc.IMP_TOT2 = MyHelpers.parseToFloat(dataReader, "IMP_TOT2", 0);
                factc.IMP_TOT3 = MyHelpers.parseToFloat(dataReader, "IMP_TOT3", 0);
                factc.IMP_TOT4 = MyHelpers.parseToFloat(dataReader, "IMP_TOT4", 0);
                factc.DES_FIN = MyHelpers.parseToFloat(dataReader, "DES_FIN", 0);
                factc.COM_TOT = MyHelpers.parseToFloat(dataReader, "COM_TOT", 0);
                factc.NUM_MONED = MyHelpers.parseToInt(dataReader, "NUM_MONED", 0);
                factc.TIPCAMB = MyHelpers.parseToFloat(dataReader, "TIPCAMB", 0);
                factc.PRIMERPAGO = MyHelpers.parseToFloat(dataReader, "PRIMERPAGO", 0);
                factc.RFC = MyHelpers.parseToString(dataReader, "RFC");
                factc.AUTORIZA = MyHelpers.parseToInt(dataReader, "AUTORIZA", 0);
                factc.FOLIO = MyHelpers.parseToInt(dataReader, "FOLIO", 0);
                factc.SERIE = MyHelpers.parseToString(dataReader, "SERIE");
                factc.AUTOANIO = MyHelpers.parseToString(dataReader, "AUTOANIO");
                factc.ESCFD = MyHelpers.parseToString(dataReader, "ESCFD");
                factc.NUM_ALMA = MyHelpers.parseToInt(dataReader, "NUM_ALMA", 0);
                factc.ACT_COI = MyHelpers.parseToString(dataReader, "ACT_COI");
                factc.ACT_CXC = MyHelpers.parseToString(dataReader, "ACT_CXC");
                factc.CAN_TOT = MyHelpers.parseToFloat(dataReader, "CAN_TOT", 0);
                factc.CVE_VEND = MyHelpers.parseToString(dataReader, "CVE_VEND");
                factc.FECHA_CANCELA  = MyHelpers.parseToDate(dataReader, "FECHA_CANCELA");
                factc.DES_TOT = MyHelpers.parseToFloat(dataReader, "DES_TOT", 0);
                factc.CONDICION = MyHelpers.parseToString(dataReader, "CONDICION");
                factc.NUM_PAGOS = MyHelpers.parseToInt(dataReader, "NUM_PAGOS", 0);
                factc.DAT_ENVIO = MyHelpers.parseToInt(dataReader, "DAT_ENVIO", 0);
                factc.CONTADO = MyHelpers.parseToString(dataReader, "CONTADO");
                factc.DAT_MOSTR = MyHelpers.parseToInt(dataReader, "DAT_MOSTR", 0);
                factc.CVE_BITA = MyHelpers.parseToInt(dataReader, "CVE_BITA", 0);
                factc.BLOQ = MyHelpers.parseToString(dataReader, "BLOQ");
                factc.FECHAELAB = MyHelpers.parseToDate(dataReader, "FECHAELAB");
                factc.CTLPOL = MyHelpers.parseToInt(dataReader, "CTLPOL", 0);
                factc.CVE_OBS = MyHelpers.parseToInt(dataReader, "CVE_OBS", 0);
                factc.ENLAZADO = MyHelpers.parseToString(dataReader, "ENLAZADO");
                factc.TIP_DOC_E = MyHelpers.parseToString(dataReader, "TIP_DOC_E");
                factc.FORMAENVIO = MyHelpers.parseToString(dataReader, "FORMAENVIO");
                factc.DES_FIN_PORC = MyHelpers.parseToFloat(dataReader, "DES_FIN_PORC", 0);
                factc.DES_TOT_PORC = MyHelpers.parseToFloat(dataReader, "DES_TOT_PORC", 0);
                factc.IMPORTE = MyHelpers.parseToFloat(dataReader, "IMPORTE", 0);
                factc.COM_TOT_PORC = MyHelpers.parseToFloat(dataReader, "COM_TOT_PORC", 0);
                factc.METODODEPAGO = MyHelpers.parseToString(dataReader, "METODODEPAGO");
                factc.NUMCTAPAGO = MyHelpers.parseToString(dataReader, "NUMCTAPAGO");
                factc.TIP_DOC_ANT = MyHelpers.parseToString(dataReader, "TIP_DOC_ANT");
                factc.DOC_ANT = MyHelpers.parseToString(dataReader, "DOC_ANT");
                factc.TIP_DOC_SIG = MyHelpers.parseToString(dataReader, "TIP_DOC_SIG");
                factc.DOC_SIG = MyHelpers.parseToString(dataReader, "DOC_SIG");
                factc.UUID = MyHelpers.parseToString(dataReader, "UUID");
                factc.VERSION_SINC = MyHelpers.parseToDate(dataReader, "VERSION_SINC");
                factc.FORMADEPAGOSAT = MyHelpers.parseToString(dataReader, "FORMADEPAGOSAT");
                factc.USO_CFDI = MyHelpers.parseToString(dataReader, "USO_CFDI");
                

                facturas.Add(factc);

            });

            // If the query yields no rows the callback never adds anything and an empty list is
            // returned.
            return facturas;
        }

        /// <summary>
        /// Builds the SELECT used by getAllEstatus, with FACTC aliased F, CLIE aliased C and VEND
        /// aliased V; the three table names come from FormatTableDatabase.getTableSae.
        /// </summary>
        private string queryGetAllEstatus()
        {
            string tableWithSchemaFactc = FormatTableDatabase.getTableSae("FACTC");
            string tableWithSchemaClie = FormatTableDatabase.getTableSae("CLIE");
            string tableWithSchemaVend = FormatTableDatabase.getTableSae("VEND");
            

            string query = "";

            query += "SELECT ";
            query += "	 TIP_DOC, ";
            query += "	 CVE_DOC, ";
            query += "   F.CVE_CLPV CVE_CLPV, ";
            query += "   (C.NOMBRE)NOMBRE, ";
            // The CASE takes the first WHEN branch that matches, top to bottom, and has no ELSE,
            // so an unmatched row gets NULL. STATUS 'E' with ENLAZADO 'O' gives 'Emitida', and
            // STATUS 'O', ENLAZADO 'T', TIP_DOC_E 'F' gives 'Facturada'. STATUS 'O', ENLAZADO 'O',
            // TIP_DOC_E 'F' matches no branch and yields NULL.
            query += "	 CASE ";
            query += " WHEN F.STATUS = 'E' AND ENLAZADO = 'O' THEN 'Emitida' ";
            query += " WHEN F.STATUS = 'O' AND ENLAZADO = 'O' AND TIP_DOC_E = 'O' THEN 'Original' ";
            query += " WHEN F.STATUS = 'C' AND ENLAZADO = 'O' THEN 'Cancelada' ";
            // The ENLAZADO and TIP_DOC_E pair tested here and in the next branch is what
            // updateAfectacionFromFactura writes, since it always stores TIP_DOC_E 'F'. With
            // ENLAZADO 'T' and STATUS 'E' or 'O' the row reads 'Facturada'; with ENLAZADO 'P' and
            // STATUS 'E' it reads 'Fac.Parc.'.
            query += " WHEN(F.STATUS = 'E' OR F.STATUS = 'O') AND ENLAZADO = 'T' AND TIP_DOC_E = 'F' THEN 'Facturada' ";
            query += " WHEN F.STATUS = 'E' AND ENLAZADO = 'P' AND TIP_DOC_E = 'F' THEN 'Fac.Parc.' ";
            query += " WHEN F.STATUS = 'C' AND ENLAZADO = 'P' THEN 'Pend.Cancelada'  END ESTATUS, ";
            query += "	 CVE_PEDI, ";
            query += "	 FECHA_DOC, ";
            query += "	 F.FECHA_CANCELA, ";
            query += "	 CAN_TOT, ";
            query += "	 IMP_TOT4, ";
            query += "	 DES_TOT, ";
            query += "	 CONDICION, ";
            query += "	 F.CVE_OBS, ";
            query += "	 IMPORTE, ";
            query += "	 V.NOMBRE ";
            query += "FROM " + tableWithSchemaFactc + " F ";
            // INNER JOIN leaves out invoices whose CVE_CLPV has no matching CLIE.CLAVE.
            query += "INNER JOIN " + tableWithSchemaClie + " C ON C.CLAVE = F.CVE_CLPV ";
            // The LEFT JOIN keeps rows whose CVE_VEND has no VEND match; for them V.NOMBRE comes
            // back NULL.
            query += "LEFT JOIN " + tableWithSchemaVend + " V ON V.CVE_VEND = F.CVE_VEND ";
            // The list in getAllEstatus is filled in reader order, so this ORDER BY is the order
            // callers see.
            query += "ORDER BY CVE_DOC ";

            return query;
        }

        /// <summary>
        /// Sets ENLAZADO from tipoEnlazado and TIP_DOC_E to 'F' on the FACTC rows whose CVE_DOC
        /// equals factc.CVE_DOC; no other property of factc is read, and factc itself is not
        /// changed. The method returns true if at least one row changed. It returns false when no
        /// row matches or when an exception is caught and printed.
        /// </summary>
        public bool updateAfectacionFromFactura(FACTC factc, TipoAfectacionEnlazado tipoEnlazado)
        {
            bool response = false;
            try
            {
                // Casting an enum to char takes its underlying numeric value as a UTF-16 code
                // unit. So ENLAZADO receives a letter only if the TipoAfectacionEnlazado member's
                // value is that letter's code; for example, a value of 84 stores 'T'.
                char tipoEnlazadoChar = (char)tipoEnlazado;

                string query = this.queryUpdateAfectacionFromFactura();
                var parameters = new List<IDataParameter>()
                {
                    new SqlParameter("@ENLAZADO", tipoEnlazadoChar),
                    new SqlParameter("@TIP_DOC_E", "F"),
                    new SqlParameter("@CVE_DOC", factc.CVE_DOC),
                };

                int result = this.connectionSql.nonQuery(query, parameters);
                response = result >= 1;
            }
            catch (Exception e)
            {
                Console.WriteLine("Error: {0}", e);
            }

            return response;
        }

        /// <summary>
        /// Only the table name is formatted into the text; the three values remain placeholders
        /// whose names must match the parameters built in updateAfectacionFromFactura.
        /// </summary>
        private string queryUpdateAfectacionFromFactura()
        {
            string tableWithSchemaFactc = FormatTableDatabase.getTableSae("FACTC");
            string query = "";
            // The WHERE clause filters on CVE_DOC alone, so if several rows share that key all of
            // them are updated and each adds to the affected-row count.
            query += String.Format(@"UPDATE {0} SET ENLAZADO=@ENLAZADO,TIP_DOC_E=@TIP_DOC_E WHERE CVE_DOC=@CVE_DOC", tableWithSchemaFactc);
            return query;
        }

        /// <summary>
        /// INSERT pairs the column list with the VALUES list by position, so both lists must keep
        /// the same order and length. Adding a column means adding it to both lists here and adding
        /// a same-named parameter in Save.
        /// </summary>
        private string querySave()
        {
            string query = "";
            string tableWithSchemaFactc = FormatTableDatabase.getTableSae("FACTC");
            query += String.Format(@"INSERT INTO {0}(TIP_DOC,CVE_DOC,CVE_CLPV,STATUS,CVE_PEDI,FECHA_DOC,FECHA_ENT,FECHA_VEN,IMP_TOT1,IMP_TOT2,IMP_TOT3,IMP_TOT4,DES_FIN,COM_TOT,NUM_MONED,TIPCAMB,PRIMERPAGO,RFC,AUTORIZA,FOLIO,SERIE,AUTOANIO,ESCFD,NUM_ALMA,ACT_CXC,ACT_COI,CAN_TOT,CVE_VEND,FECHA_CANCELA,DES_TOT,CONDICION,NUM_PAGOS,DAT_ENVIO,CONTADO,DAT_MOSTR,CVE_BITA,BLOQ,FECHAELAB,CTLPOL,CVE_OBS,ENLAZADO,TIP_DOC_E,FORMAENVIO,DES_FIN_PORC,DES_TOT_PORC,IMPORTE,COM_TOT_PORC,METODODEPAGO,NUMCTAPAGO,TIP_DOC_ANT,DOC_ANT,TIP_DOC_SIG,DOC_SIG,UUID,VERSION_SINC,FORMADEPAGOSAT,USO_CFDI) ", tableWithSchemaFactc);
            query += @"VALUES(@TIP_DOC,@CVE_DOC,@CVE_CLPV,@STATUS,@CVE_PEDI,@FECHA_DOC,@FECHA_ENT,@FECHA_VEN,@IMP_TOT1,@IMP_TOT2,@IMP_TOT3,@IMP_TOT4,@DES_FIN,@COM_TOT,@NUM_MONED,@TIPCAMB,@PRIMERPAGO,@RFC,@AUTORIZA,@FOLIO,@SERIE,@AUTOANIO,@ESCFD,@NUM_ALMA,@ACT_CXC,@ACT_COI,@CAN_TOT,@CVE_VEND,@FECHA_CANCELA,@DES_TOT,@CONDICION,@NUM_PAGOS,@DAT_ENVIO,@CONTADO,@DAT_MOSTR,@CVE_BITA,@BLOQ,@FECHAELAB,@CTLPOL,@CVE_OBS,@ENLAZADO,@TIP_DOC_E,@FORMAENVIO,@DES_FIN_PORC,@DES_TOT_PORC,@IMPORTE,@COM_TOT_PORC,@METODODEPAGO,@NUMCTAPAGO,@TIP_DOC_ANT,@DOC_ANT,@TIP_DOC_SIG,@DOC_SIG,@UUID,@VERSION_SINC,@FORMADEPAGOSAT,@USO_CFDI)";
            return query;
        }
    }
}
