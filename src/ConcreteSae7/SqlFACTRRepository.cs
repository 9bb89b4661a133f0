/*
 * Reads and writes rows of the FACTR table, whose name comes from FormatTableDatabase.getTableSae,
 * and maps them to and from FACTR entities. Each public method takes its SQL text from a private
 * query builder, binds its values as SqlParameter objects and runs the command through an
 * ISqlConnectionDB. Inserts and updates use nonQuery; reads use query with a callback that runs
 * once per row. Read rows pass through readRemision, which copies columns by name into a new
 * FACTR. The insert and update methods report success as at least one affected row, and all of
 * them except cancel log any exception to the console and return false instead.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Model.Abstract;
using Model.Entities;
using Model.Helpers;
using Model.Shared;
using Model.Concrete;

namespace Model.ConcreteSae7 {
    public class SqlFACTRRepository : IFACTRRepository {

        /// <summary>
        /// Connection used by the update, insert, status and cancel methods. getBy and
        /// getAllEstatus build their own SqlConnectionDB and do not use this field.
        /// </summary>
        ISqlConnectionDB connectionSql;

        /// <summary>
        /// A null or omitted argument is replaced by a new SqlConnectionDB, so the field is never
        /// null once construction finishes.
        /// </summary>
        public SqlFACTRRepository(ISqlConnectionDB connectionSql = null) {
            if(connectionSql == null) {
                connectionSql = new SqlConnectionDB();
            }
            this.connectionSql = connectionSql;
        }

        /// <summary>
        /// Marks the document with CVE_DOC equal to factc.CVE_DOC as linked to an invoice: ENLAZADO
        /// gets the char value of tipoEnlazado and TIP_DOC_E is fixed to "F". Returns false if no
        /// row matched or if the update threw.
        /// </summary>
        public bool updateAfectacionFromFactura(FACTR factc,TipoAfectacionEnlazado tipoEnlazado) {
            bool success = false;
            try {
                // Casting the enum to char sends its underlying value as a single character, which
                // is what the ENLAZADO column is compared against elsewhere in this class.
                char valueAfectacion = (char)tipoEnlazado;
                string query = queryUpdateAfectacionFromFactura();
                List<IDataParameter> parameters = new List<IDataParameter>();
                parameters.Add(new SqlParameter("@ENLAZADO",valueAfectacion));
                parameters.Add(new SqlParameter("@TIP_DOC_E","F"));
                parameters.Add(new SqlParameter("@CVE_DOC",factc.CVE_DOC));
                int rowAffected = connectionSql.nonQuery(query,parameters);
                success = rowAffected >= 1;
            } catch(Exception e) {
                Console.WriteLine("Error: {0}",e);
            }
            return success;
        }

        /// <summary>
        /// Sets only ENLAZADO and leaves TIP_DOC_E unchanged, so a later TIP_DOC_E check still sees
        /// the previous target type. Unlike updateAfectacionFromFactura, the caller passes the
        /// ENLAZADO value as a raw string.
        /// </summary>
        public bool updateAfectacionFromCancelacionFactura(FACTR factR,string enlazado) {
            bool success = false;
            try {
                
                string query = queryUpdateAfectacionFromCancelacionFactura();
                List<IDataParameter> parameters = new List<IDataParameter>();
                parameters.Add(new SqlParameter("@ENLAZADO",enlazado));
                // The key is trimmed on both sides here, and the query strips leading spaces from
                // the stored column with LTRIM. A stored key with leading padding therefore still
                // matches, which the other methods in this class, which compare CVE_DOC as given,
                // do not allow for.
                parameters.Add(new SqlParameter("@CVE_DOC",factR.CVE_DOC.Trim()));
                int rowAffected = connectionSql.nonQuery(query,parameters);
                success = rowAffected >= 1;
            } catch(Exception e) {
                Console.WriteLine("Error: {0}",e);
            }
            return success;
        }


        /// <summary>
        /// Returns every row whose FECHAELAB lies in the inclusive range [start, end]. An empty
        /// range or no matches gives an empty list, never null.
        /// </summary>
        public IEnumerable<FACTR> getBy(DateTime start,DateTime end) {
            string query = queryGetBy();
            List<FACTR> remisiones = new List<FACTR>();
            SqlConnectionDB conn = new SqlConnectionDB();
            List<IDataParameter> parameters = new List<IDataParameter>();
            // The bounds go through the MyHelpers time setters before formatting, so the caller's
            // time of day is not used as the bound as passed.
            start = MyHelpers.SetTimeStart(start);
            end = MyHelpers.SetTimeEnd(end);
            // Dates are bound as strings in the format produced by toFormatSAE, not as DateTime
            // values, so the database converts the text when it compares it with FECHAELAB.
            parameters.Add(new SqlParameter("@START",MyHelpers.toFormatSAE(start)));
            parameters.Add(new SqlParameter("@END",MyHelpers.toFormatSAE(end)));
            conn.query(query,(dataReader) => {
                FACTR remision = new FACTR();
                this.readRemision(remision,dataReader);
                remisiones.Add(remision);
            },parameters);
            return remisiones;
        }

        /// <summary>
        /// Lists the documents that have a matching client, together with a computed ESTATUS label.
        /// Rows come back ordered by CVE_DOC.
        /// </summary>
        public IEnumerable<FACTR> getAllEstatus() {
            string query = queryGetAllEstatus();
            List<FACTR> remisiones = new List<FACTR>();
            SqlConnectionDB conn = new SqlConnectionDB();
            conn.query(query,(dataReader)=> {
                FACTR remision = new FACTR();
                this.readRemision(remision,dataReader);
                remisiones.Add(remision);
            });
            return remisiones;
        }

        /// <summary>
        /// Copies one row into remision by column name, using the MyHelpers parser that matches
        /// each property's type. A column renamed or removed in a query must also change here.
        /// </summary>
        private void readRemision(FACTR remision,IDataReader dataReader) {
            remision.ESTATUS = MyHelpers.parseToString(dataReader,"ESTATUS");
            remision.TIP_DOC = MyHelpers.parseToString(dataReader,"TIP_DOC");
            remision.CVE_DOC = MyHelpers.parseToString(dataReader,"CVE_DOC");
            remision.CVE_CLPV = MyHelpers.parseToString(dataReader,"CVE_CLPV");
            remision.STATUS = MyHelpers.parseToString(dataReader,"STATUS");
            remision.DAT_MOSTR = MyHelpers.parseToInt(dataReader,"DAT_MOSTR");
            remision.CVE_VEND = MyHelpers.parseToString(dataReader,"CVE_VEND");
            remision.CVE_PEDI = MyHelpers.parseToString(dataReader,"CVE_PEDI");
            remision.FECHA_DOC = MyHelpers.parseToDate(dataReader,"FECHA_DOC");
            remision.FECHA_ENT = MyHelpers.parseToDate(dataReader,"FECHA_ENT");
            remision.FECHA_VEN = MyHelpers.parseToDate(dataReader,"FECHA_VEN");
            remision.FECHA_CANCELA = MyHelpers.parseToDate(dataReader,"FECHA_CANCELA");
            remision.CAN_TOT = MyHelpers.parseToFloat(dataReader,"CAN_TOT");
            remision.IMP_TOT1 = MyHelpers.parseToFloat(dataReader,"IMP_TOT1");
            remision.IMP_TOT2 = MyHelpers.parseToFloat(dataReader,"IMP_TOT2");
            remision.IMP_TOT3 = MyHelpers.parseToFloat(dataReader,"IMP_TOT3");
            remision.IMP_TOT4 = MyHelpers.parseToFloat(dataReader,"IMP_TOT4");
            remision.DES_TOT = MyHelpers.parseToFloat(dataReader,"DES_TOT");
            remision.DES_FIN = MyHelpers.parseToFloat(dataReader,"DES_FIN");
            remision.COM_TOT = MyHelpers.parseToFloat(dataReader,"COM_TOT");
            remision.CONDICION = MyHelpers.parseToString(dataReader,"CONDICION");
            remision.CVE_OBS = MyHelpers.parseToInt(dataReader,"CVE_OBS");
            remision.NUM_ALMA = MyHelpers.parseToInt(dataReader,"NUM_ALMA");
            remision.ACT_CXC = MyHelpers.parseToString(dataReader,"ACT_CXC");
            remision.ACT_COI = MyHelpers.parseToString(dataReader,"ACT_COI");
            remision.ENLAZADO = MyHelpers.parseToString(dataReader,"ENLAZADO");
            remision.TIP_DOC_E = MyHelpers.parseToString(dataReader,"TIP_DOC_E");
            remision.NUM_MONED = MyHelpers.parseToInt(dataReader,"NUM_MONED");
            remision.TIPCAMB = MyHelpers.parseToFloat(dataReader,"TIPCAMB");
            remision.NUM_PAGOS = MyHelpers.parseToInt(dataReader,"NUM_PAGOS");
            remision.FECHAELAB = MyHelpers.parseToDate(dataReader,"FECHAELAB");
            remision.PRIMERPAGO = MyHelpers.parseToFloat(dataReader,"PRIMERPAGO");
            remision.RFC = MyHelpers.parseToString(dataReader,"RFC");
            remision.CTLPOL = MyHelpers.parseToInt(dataReader,"CTLPOL");
            remision.ESCFD = MyHelpers.parseToString(dataReader,"ESCFD");
            remision.AUTORIZA = MyHelpers.parseToInt(dataReader,"AUTORIZA");
            remision.SERIE = MyHelpers.parseToString(dataReader,"SERIE");
            remision.FOLIO = MyHelpers.parseToInt(dataReader,"FOLIO");
            remision.AUTOANIO = MyHelpers.parseToString(dataReader,"AUTOANIO");
            remision.DAT_ENVIO = MyHelpers.parseToInt(dataReader,"DAT_ENVIO");
            remision.CONTADO = MyHelpers.parseToString(dataReader,"CONTADO");
            remision.CVE_BITA = MyHelpers.parseToInt(dataReader,"CVE_BITA");
            remision.BLOQ = MyHelpers.parseToString(dataReader,"BLOQ");
            remision.FORMAENVIO = MyHelpers.parseToString(dataReader,"FORMAENVIO");
            remision.DES_FIN_PORC = MyHelpers.parseToFloat(dataReader,"DES_FIN_PORC");
            remision.DES_TOT_PORC = MyHelpers.parseToFloat(dataReader,"DES_TOT_PORC");
            remision.IMPORTE = MyHelpers.parseToFloat(dataReader,"IMPORTE");
            remision.COM_TOT_PORC = MyHelpers.parseToFloat(dataReader,"COM_TOT_PORC");
            remision.METODODEPAGO = MyHelpers.parseToString(dataReader,"METODODEPAGO");
            remision.NUMCTAPAGO = MyHelpers.parseToString(dataReader,"NUMCTAPAGO");
            remision.TIP_DOC_ANT = MyHelpers.parseToString(dataReader,"TIP_DOC_ANT");
            remision.DOC_ANT = MyHelpers.parseToString(dataReader,"DOC_ANT");
            remision.TIP_DOC_SIG = MyHelpers.parseToString(dataReader,"TIP_DOC_SIG");
            remision.DOC_SIG = MyHelpers.parseToString(dataReader,"DOC_SIG");
            remision.UUID = MyHelpers.parseToString(dataReader,"UUID");
            remision.VERSION_SINC = MyHelpers.parseToDate(dataReader,"VERSION_SINC");
            remision.FORMADEPAGOSAT = MyHelpers.parseToString(dataReader,"FORMADEPAGOSAT");
            remision.USO_CFDI = MyHelpers.parseToString(dataReader,"USO_CFDI");
        }

        /// <summary>
        /// Inserts fact as a new row, binding a value for every column named in querySave. Each
        /// parameter name must match a placeholder in that query's VALUES list.
        /// </summary>
        public bool save(FACTR fact) {
            bool success = false;
            try {
                string query = this.querySave();
                List<IDataParameter> parameters = new List<IDataParameter>();
                parameters.Add(new SqlParameter("@TIP_DOC",fact.TIP_DOC));
                parameters.Add(new SqlParameter("@CVE_DOC",fact.CVE_DOC));
                parameters.Add(new SqlParameter("@CVE_CLPV",fact.CVE_CLPV));
                parameters.Add(new SqlParameter("@STATUS",fact.STATUS));
                parameters.Add(new SqlParameter("@DAT_MOSTR",fact.DAT_MOSTR));
                parameters.Add(new SqlParameter("@CVE_VEND",fact.CVE_VEND));
                // A SqlParameter whose Value is a plain null counts as not supplied and makes the
                // command fail. The ?? (object)DBNull.Value pattern used here and on the other
                // nullable fields sends SQL NULL instead.
                parameters.Add(new SqlParameter("@CVE_PEDI",fact.CVE_PEDI??(object)DBNull.Value));
                // The three dates are sent as ToShortDateString text, which follows the current
                // culture. The server then has to parse that text, while FECHAELAB and
                // VERSION_SINC are bound as their own values.
                parameters.Add(new SqlParameter("@FECHA_DOC",fact.FECHA_DOC.ToShortDateString()));
                parameters.Add(new SqlParameter("@FECHA_ENT",fact.FECHA_ENT.ToShortDateString()));
                parameters.Add(new SqlParameter("@FECHA_VEN",fact.FECHA_VEN.ToShortDateString()));
                parameters.Add(new SqlParameter("@FECHA_CANCELA",fact.FECHA_CANCELA??(object)DBNull.Value));
                // Only CAN_TOT, IMP_TOT1, IMP_TOT4, COM_TOT and IMPORTE pass through
                // parseToFloatRound with 2. The other amounts and percentages are bound unchanged.
                parameters.Add(new SqlParameter("@CAN_TOT",MyHelpers.parseToFloatRound(fact.CAN_TOT,2)));
                parameters.Add(new SqlParameter("@IMP_TOT1",MyHelpers.parseToFloatRound(fact.IMP_TOT1,2)));
                parameters.Add(new SqlParameter("@IMP_TOT2",fact.IMP_TOT2));
                parameters.Add(new SqlParameter("@IMP_TOT3",fact.IMP_TOT3));
                parameters.Add(new SqlParameter("@IMP_TOT4",MyHelpers.parseToFloatRound(fact.IMP_TOT4,2)));
                parameters.Add(new SqlParameter("@DES_TOT",fact.DES_TOT));
                parameters.Add(new SqlParameter("@DES_FIN",fact.DES_FIN));
                parameters.Add(new SqlParameter("@COM_TOT",MyHelpers.parseToFloatRound(fact.COM_TOT,2)));
                parameters.Add(new SqlParameter("@CONDICION",fact.CONDICION));
                parameters.Add(new SqlParameter("@CVE_OBS",fact.CVE_OBS));
                parameters.Add(new SqlParameter("@NUM_ALMA",fact.NUM_ALMA));
                parameters.Add(new SqlParameter("@ACT_CXC",fact.ACT_CXC));
                parameters.Add(new SqlParameter("@ACT_COI",fact.ACT_COI));
                parameters.Add(new SqlParameter("@ENLAZADO",fact.ENLAZADO));
                parameters.Add(new SqlParameter("@TIP_DOC_E",fact.TIP_DOC_E));
                parameters.Add(new SqlParameter("@NUM_MONED",fact.NUM_MONED));
                parameters.Add(new SqlParameter("@TIPCAMB",fact.TIPCAMB));
                parameters.Add(new SqlParameter("@NUM_PAGOS",fact.NUM_PAGOS));
                parameters.Add(new SqlParameter("@FECHAELAB",fact.FECHAELAB));
                parameters.Add(new SqlParameter("@PRIMERPAGO",fact.PRIMERPAGO));
                parameters.Add(new SqlParameter("@RFC",fact.RFC));
                parameters.Add(new SqlParameter("@CTLPOL",fact.CTLPOL));
                parameters.Add(new SqlParameter("@ESCFD",fact.ESCFD));
                parameters.Add(new SqlParameter("@AUTORIZA",fact.AUTORIZA));
                parameters.Add(new SqlParameter("@SERIE",fact.SERIE));
                parameters.Add(new SqlParameter("@FOLIO",fact.FOLIO));
                parameters.Add(new SqlParameter("@AUTOANIO",fact.AUTOANIO));
                parameters.Add(new SqlParameter("@DAT_ENVIO",fact.DAT_ENVIO));
                parameters.Add(new SqlParameter("@CONTADO",fact.CONTADO));
                parameters.Add(new SqlParameter("@CVE_BITA",fact.CVE_BITA));
                parameters.Add(new SqlParameter("@BLOQ",fact.BLOQ));
                parameters.Add(new SqlParameter("@FORMAENVIO",fact.FORMAENVIO));
                parameters.Add(new SqlParameter("@DES_FIN_PORC",fact.DES_FIN_PORC));
                parameters.Add(new SqlParameter("@DES_TOT_PORC",fact.DES_TOT_PORC));
                parameters.Add(new SqlParameter("@IMPORTE",MyHelpers.parseToFloatRound(fact.IMPORTE,2)));
                parameters.Add(new SqlParameter("@COM_TOT_PORC",fact.COM_TOT_PORC));
                parameters.Add(new SqlParameter("@METODODEPAGO",fact.METODODEPAGO));
                parameters.Add(new SqlParameter("@NUMCTAPAGO",fact.NUMCTAPAGO));
                parameters.Add(new SqlParameter("@TIP_DOC_ANT",fact.TIP_DOC_ANT??(object)DBNull.Value));
                parameters.Add(new SqlParameter("@DOC_ANT",fact.DOC_ANT??(object)DBNull.Value));
                parameters.Add(new SqlParameter("@TIP_DOC_SIG",fact.TIP_DOC_SIG??(object)DBNull.Value));
                parameters.Add(new SqlParameter("@DOC_SIG",fact.DOC_SIG??(object)DBNull.Value));
                parameters.Add(new SqlParameter("@UUID",fact.UUID??(object)DBNull.Value));
                parameters.Add(new SqlParameter("@VERSION_SINC",fact.VERSION_SINC));
                parameters.Add(new SqlParameter("@FORMADEPAGOSAT",fact.FORMADEPAGOSAT??(object)DBNull.Value));
                parameters.Add(new SqlParameter("@USO_CFDI",fact.USO_CFDI??(object)DBNull.Value));
                int rowAffected = connectionSql.nonQuery(query,parameters);
                success = rowAffected >= 1;
            } catch(Exception e) {
                Console.WriteLine("Error: {0}",e);
            }
            return success;
        }

        /// <summary>
        /// Reports whether the document counts as cancelled: STATUS equal to "C" or ENLAZADO equal
        /// to "T". If no row has that key, the flag stays false.
        /// </summary>
        public bool documentHasStatusCancel(string cveDoc) {
            bool statusCancel = false;
            try {
                string query = queryStatusDocument();
                List<IDataParameter> parameters = new List<IDataParameter>();
                parameters.Add(new SqlParameter("@CVE_DOC",cveDoc));
                // The callback runs once per returned row, and any matching row sets the flag to
                // true. No later row resets it.
                connectionSql.query(query,(dataReader)=> {
                    string status = MyHelpers.parseToString(dataReader,"STATUS");
                    string stateLine = MyHelpers.parseToString(dataReader,"ENLAZADO");
                    // The comparisons are exact and untrimmed, so a value such as "c" or "C " does
                    // not count as cancelled.
                    if(status.Equals("C") || stateLine.Equals("T")) {
                        statusCancel = true;
                    }
                    
                },parameters);
            } catch(Exception e) {
                // A failed query is treated the same as a document that is not cancelled.
                statusCancel = false;
                Console.WriteLine(String.Format("Error: {0}",e));
            }
            return statusCancel;
        }

        /// <summary>
        /// Sets STATUS to "C" and FECHA_CANCELA to the short-date text of dateServer for the given
        /// key. Returns true if at least one row changed.
        /// </summary>
        public bool cancel(string cveDoc,DateTime dateServer) {
            bool success = false;
            string query = queryCancel();
            List<IDataParameter> parameters = new List<IDataParameter>();
            parameters.Add(new SqlParameter("@CVE_DOC",cveDoc));
            parameters.Add(new SqlParameter("@STATUS","C"));
            parameters.Add(new SqlParameter("@FECHA_CANCELA",dateServer.ToShortDateString()));
            // This call has no try/catch, so database errors reach the caller. The other write
            // methods in this class return false instead.
            int rowAffected = connectionSql.nonQuery(query,parameters);
            success = rowAffected >= 1;
            return success;
        }

        /// <summary>
        /// The table name is put into the SQL text because it cannot be bound as a parameter. All
        /// values go through parameters.
        /// </summary>
        private string queryCancel() {
            string query = "";
            string tableFactr = FormatTableDatabase.getTableSae("FACTR");
            query += String.Format("UPDATE {0} SET STATUS=@STATUS,FECHA_CANCELA=@FECHA_CANCELA " +
                "WHERE CVE_DOC=@CVE_DOC",tableFactr);
            return query;
        }

        private string queryGetBy() {
            string tableFactr = FormatTableDatabase.getTableSae("FACTR");
            string query =
                String.Format("SELECT * FROM {0} WHERE FECHAELAB >= @START AND "+
                "FECHAELAB <= @END ",tableFactr);
            return query;
        }

        /// <summary>
        /// Joins FACTR (F) to clients (C) and salespeople (V) and reads only a subset of the FACTR
        /// columns. readRemision still looks up all of its columns by name on these rows.
        /// </summary>
        private string queryGetAllEstatus() {
            string tableFactr = FormatTableDatabase.getTableSae("FACTR");
            string tableClie = FormatTableDatabase.getTableSae("CLIE");
            string tableVend = FormatTableDatabase.getTableSae("VEND");
            string query = "";
            // The CASE maps STATUS, ENLAZADO and TIP_DOC_E to a label. For example, STATUS 'E',
            // ENLAZADO 'T' and TIP_DOC_E 'F' gives 'Facturada'. Because the CASE has no ELSE
            // branch, any combination not listed gives a NULL ESTATUS.
            query += "SELECT TIP_DOC,CVE_DOC,F.CVE_CLPV AS CVE_CLPV,F.CVE_VEND AS CVE_VEND,(C.NOMBRE) AS NOMBRE,"+
            "CASE " +
            "WHEN F.STATUS='E' AND ENLAZADO='O' THEN 'Emitida' "+
            "WHEN F.STATUS='O' AND ENLAZADO='O' AND TIP_DOC_E='O' " +
            "THEN 'Original' "+
            "WHEN F.STATUS = 'C' AND ENLAZADO = 'O' "+
            "THEN 'Cancelada' " +
            "WHEN(F.STATUS = 'E' OR F.STATUS = 'O') AND ENLAZADO = 'T' AND TIP_DOC_E = 'F' "+
            "THEN 'Facturada'    "+
            "WHEN F.STATUS = 'E' AND ENLAZADO = 'P' AND TIP_DOC_E = 'F' "+
            "THEN 'Fac.Parc.' " +
            "WHEN F.STATUS = 'C' AND ENLAZADO = 'P' "+
            "THEN 'Pend.Cancelada' "+
            " END ESTATUS," +
            "CVE_PEDI,FECHA_DOC,F.FECHA_CANCELA,CAN_TOT,IMP_TOT4,DES_TOT,CONDICION,F.CVE_OBS,IMPORTE,V.NOMBRE ";
            query += String.Format("FROM {0} F ",tableFactr);
            // The INNER JOIN drops documents whose CVE_CLPV has no client row, while the LEFT JOIN
            // keeps documents with no salesperson match and leaves the V columns NULL.
            query += String.Format("INNER JOIN {0} C ON C.CLAVE = F.CVE_CLPV ",tableClie);
            query += String.Format("LEFT JOIN {0} V ON V.CVE_VEND = F.CVE_VEND ",tableVend);
            query += "ORDER BY CVE_DOC";
            return query;
        }

        /// <summary>
        /// The column list and the VALUES list are matched by position. A column added to one list
        /// must be added at the same position in the other and bound in save.
        /// </summary>
        private string querySave() {
            string tableFact = FormatTableDatabase.getTableSae("FACTR");
            string query = "";
            query += String.Format("INSERT INTO {0}(TIP_DOC,CVE_DOC,CVE_CLPV,STATUS,DAT_MOSTR,CVE_VEND,CVE_PEDI,FECHA_DOC,FECHA_ENT,"+
                "FECHA_VEN,FECHA_CANCELA,CAN_TOT,IMP_TOT1,IMP_TOT2,IMP_TOT3,IMP_TOT4,DES_TOT,DES_FIN,COM_TOT,CONDICION,CVE_OBS,"+
                "NUM_ALMA,ACT_CXC,ACT_COI,ENLAZADO,TIP_DOC_E,NUM_MONED,TIPCAMB,NUM_PAGOS,FECHAELAB,PRIMERPAGO,RFC,CTLPOL,ESCFD,"+
                "AUTORIZA,SERIE,FOLIO,AUTOANIO,DAT_ENVIO,CONTADO,CVE_BITA,BLOQ,FORMAENVIO,DES_FIN_PORC,DES_TOT_PORC,IMPORTE,"+
                "COM_TOT_PORC,METODODEPAGO,NUMCTAPAGO,TIP_DOC_ANT,DOC_ANT,TIP_DOC_SIG,DOC_SIG,UUID,VERSION_SINC,FORMADEPAGOSAT,USO_CFDI)",tableFact);
            query += "VALUES(@TIP_DOC,@CVE_DOC,@CVE_CLPV,@STATUS,@DAT_MOSTR,@CVE_VEND,@CVE_PEDI,@FECHA_DOC,@FECHA_ENT,@FECHA_VEN,@FECHA_CANCELA,@CAN_TOT,"+
                "@IMP_TOT1,@IMP_TOT2,@IMP_TOT3,@IMP_TOT4,@DES_TOT,@DES_FIN,@COM_TOT,@CONDICION,@CVE_OBS,@NUM_ALMA,@ACT_CXC,@ACT_COI,@ENLAZADO,"+
                "@TIP_DOC_E,@NUM_MONED,@TIPCAMB,@NUM_PAGOS,@FECHAELAB,@PRIMERPAGO,@RFC,@CTLPOL,@ESCFD,@AUTORIZA,@SERIE,@FOLIO,@AUTOANIO,@DAT_ENVIO,@CONTADO,"+
                "@CVE_BITA,@BLOQ,@FORMAENVIO,@DES_FIN_PORC,@DES_TOT_PORC,@IMPORTE,@COM_TOT_PORC,@METODODEPAGO,@NUMCTAPAGO,@TIP_DOC_ANT,@DOC_ANT,@TIP_DOC_SIG,@DOC_SIG,"+
                "@UUID,@VERSION_SINC,@FORMADEPAGOSAT,@USO_CFDI)" ;
            return query;
        }

        /// <summary>
        /// Used by updateAfectacionFromFactura. It matches CVE_DOC exactly, with no trimming on the
        /// column side.
        /// </summary>
        private string queryUpdateAfectacionFromFactura() {
            string tableFactr = FormatTableDatabase.getTableSae("FACTR");
            string query = "";
            query += String.Format("UPDATE {0} SET ENLAZADO=@ENLAZADO,TIP_DOC_E=@TIP_DOC_E WHERE CVE_DOC=@CVE_DOC",tableFactr);
            return query;
        }

        /// <summary>
        /// Returns only the two columns that documentHasStatusCancel inspects.
        /// </summary>
        private string queryStatusDocument() {
            string query = "";
            string tableFactr = FormatTableDatabase.getTableSae("FACTR");
            query += String.Format("SELECT STATUS,ENLAZADO FROM {0} WHERE CVE_DOC = @CVE_DOC",tableFactr);
            return query;
        }

        /// <summary>
        /// LTRIM on the column lets keys stored with leading spaces match the trimmed parameter.
        /// Applying a function to the column can stop an index on CVE_DOC from being used for the
        /// lookup.
        /// </summary>
        private string queryUpdateAfectacionFromCancelacionFactura() {
            string tableFactr = FormatTableDatabase.getTableSae("FACTR");
            string query = "";
            query += String.Format("UPDATE {0} SET ENLAZADO=@ENLAZADO WHERE LTRIM(CVE_DOC)=@CVE_DOC",tableFactr);
            return query;
        }

    }
}
