/*
 * Reads and writes rows of the PAR_FACTR table through an ISqlConnectionDB, and builds each SQL
 * string in a private query method that gets the table name from FormatTableDatabase.getTableSae.
 * The read methods pass a lambda to connectionSql.query that fills local variables or a list from
 * the data reader. getBy maps every column through readPartida, while getSumPXSAndCANT and getPXS
 * read only PXS and CANT. The write methods call nonQuery and report success as a bool, catching
 * exceptions and writing them to the console. The read methods catch nothing, so database errors
 * reach their callers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Model.Abstract;
using Model.Shared;
using Model.Entities;
using Model.Helpers;
using Model.Concrete;

namespace Model.ConcreteSae7
{
    public class SqlPAR_FACTRRepository : IPAR_FACTRRepository
    {
        /// <summary>
        /// Every method sends its SQL through this one object, so the connection chosen in the
        /// constructor is the one all queries use.
        /// </summary>
        private ISqlConnectionDB connectionSql;

        /// <summary>
        /// When no connection is passed, a default SqlConnectionDB is created, so the parameterless
        /// form works and any other ISqlConnectionDB can be injected instead.
        /// </summary>
        public SqlPAR_FACTRRepository(ISqlConnectionDB connectionSql = null)
        {
            if (connectionSql == null) { connectionSql = new SqlConnectionDB(); }
            this.connectionSql = connectionSql;
        }


        /// <summary>
        /// Returns one PAR_FACTR that carries only the totals of PXS and CANT over all lines of the
        /// document; every other field keeps its default. If the reader callback never runs, the
        /// result stays null. Example: two lines with PXS 3 and 5 and CANT 10 and 20 give PXS 8 and
        /// CANT 30.
        /// </summary>
        public PAR_FACTR getSumPXSAndCANT(string claveDocumento)
        {
            string q = querySearchSumPXRAndCANT();
            PAR_FACTR partida = null;

            var parameters = new List<IDataParameter>();
            // Trim throws on a null key, so claveDocumento must be set. The trimmed value is
            // compared with LTRIM(CVE_DOC), and SQL Server's = comparison ignores trailing spaces,
            // so padding on either side still matches.
            parameters.Add(new SqlParameter("@CVE_DOC", claveDocumento.Trim()));

            connectionSql.query(q, (dataReader) =>
            {
                partida = new PAR_FACTR();
                partida.PXS = MyHelpers.parseToFloat(dataReader, "PXS", 0.0f);
                partida.CANT = MyHelpers.parseToFloat(dataReader, "CANT", 0.0f);
            }, parameters);

            return partida;
        }


        /// <summary>
        /// Gets PXS for one line, picked by document, article and line number. If no row comes
        /// back, the method returns 0, which a caller cannot tell apart from a stored zero.
        /// </summary>
        public float getPXS(string claveDocumento, string claveArticulo, int numPartida)
        {
            string q = querySearchPXS();
            float pxr = 0.0f;

            var parameters = new List<IDataParameter>();
            parameters.Add(new SqlParameter("@CVE_DOC", claveDocumento.Trim()));
            // Unlike the document key, the article key is sent as given and compared exactly by
            // the query.
            parameters.Add(new SqlParameter("@CVE_ART", claveArticulo));
            parameters.Add(new SqlParameter("@NUM_PAR", numPartida));

            connectionSql.query(q, (dataReader) =>
            {
                pxr = MyHelpers.parseToFloat(dataReader, "PXS", 0.0f);
            }, parameters);

            return pxr;
        }


        /// <summary>
        /// Changes only the PXS column of the matching rows. Returns true when at least one row
        /// changed, and false both when no row matched and when an exception was caught.
        /// </summary>
        public bool updatePXS(PAR_FACTR partida)
        {
            bool todoOk = false;
            try
            {
                string q = queryUpdatePXS();

                var parameters = new List<IDataParameter>();
                // Here the document key is compared exactly, without LTRIM, so it must carry any
                // leading spaces the stored key has, unlike the keys passed to the read methods.
                parameters.Add(new SqlParameter("@CVE_DOC", partida.CVE_DOC));
                parameters.Add(new SqlParameter("@CVE_ART", partida.CVE_ART));
                parameters.Add(new SqlParameter("@NUM_PAR", partida.NUM_PAR));
                parameters.Add(new SqlParameter("@PXS", partida.PXS));

                int n = connectionSql.nonQuery(q, parameters);
                todoOk = n >= 1;
            }
            catch (Exception ex)
            {
                // The error goes only to the console; the false result is the caller's only
                // signal.
                Console.WriteLine("Error: {0}", ex);
            }

            return todoOk;
        }

        /// <summary>
        /// Reads through the injected connection, like the other methods. Returns an empty list when
        /// nothing matches.
        /// </summary>
        public IEnumerable<PAR_FACTR> getBy(string claveDocumento)
        {
            var partidas = new List<PAR_FACTR>();
            string q = queryGetBy();

            var parameters = new List<IDataParameter>();
            parameters.Add(new SqlParameter("@CVE_DOC", claveDocumento.Trim()));

            connectionSql.query(q, (dataReader) =>
            {
                // A fresh object each time the callback runs keeps later rows from overwriting
                // earlier ones in the list.
                var partida = new PAR_FACTR();
                readPartida(partida, dataReader);

                partidas.Add(partida);
            }, parameters);

            return partidas;
        }

        /// <summary>
        /// Copies each PAR_FACTR column of the current reader row into partida by column name, so
        /// the column order of SELECT * does not matter. Numeric fields fall back to 0 or 0.0f as
        /// given in each call.
        /// </summary>
        private void readPartida(PAR_FACTR partida, IDataReader dataReader)
        {
            partida.CVE_DOC = MyHelpers.parseToString(dataReader, "CVE_DOC");
            partida.NUM_PAR = MyHelpers.parseToInt(dataReader, "NUM_PAR", 0);
            partida.CVE_ART = MyHelpers.parseToString(dataReader, "CVE_ART");
            partida.CANT = MyHelpers.parseToFloat(dataReader, "CANT", 0.0f);
            partida.PXS = MyHelpers.parseToFloat(dataReader, "PXS", 0.0f);
            partida.PREC = MyHelpers.parseToFloat(dataReader, "PREC", 0.0f);
            partida.COST = MyHelpers.parseToFloat(dataReader, "COST", 0.0f);
            partida.IMPU1 = MyHelpers.parseToFloat(dataReader, "IMPU1", 0.0f);
            partida.IMPU2 = MyHelpers.parseToFloat(dataReader, "IMPU2", 0.0f);
            partida.IMPU3 = MyHelpers.parseToFloat(dataReader, "IMPU3", 0.0f);
            partida.IMPU4 = MyHelpers.parseToFloat(dataReader, "IMPU4", 0.0f);
            partida.IMP1APLA = MyHelpers.parseToInt(dataReader, "IMP1APLA", 0);
            partida.IMP2APLA = MyHelpers.parseToInt(dataReader, "IMP2APLA", 0);
            partida.IMP3APLA = MyHelpers.parseToInt(dataReader, "IMP3APLA", 0);
            partida.IMP4APLA = MyHelpers.parseToInt(dataReader, "IMP4APLA", 0);
            partida.TOTIMP1 = MyHelpers.parseToFloat(dataReader, "TOTIMP1", 0.0f);
            partida.TOTIMP2 = MyHelpers.parseToFloat(dataReader, "TOTIMP2", 0.0f);
            partida.TOTIMP3 = MyHelpers.parseToFloat(dataReader, "TOTIMP3", 0.0f);
            partida.TOTIMP4 = MyHelpers.parseToFloat(dataReader, "TOTIMP4", 0.0f);
            partida.DESC1 = MyHelpers.parseToFloat(dataReader, "DESC1", 0.0f);
            partida.DESC2 = MyHelpers.parseToFloat(dataReader, "DESC2", 0.0f);
            partida.DESC3 = MyHelpers.parseToFloat(dataReader, "DESC3", 0.0f);
            partida.COMI = MyHelpers.parseToFloat(dataReader, "COMI", 0.0f);
            partida.APAR = MyHelpers.parseToFloat(dataReader, "APAR", 0.0f);
            partida.ACT_INV = MyHelpers.parseToString(dataReader, "ACT_INV");
            partida.NUM_ALM = MyHelpers.parseToInt(dataReader, "NUM_ALM", 0);
            partida.POLIT_APLI = MyHelpers.parseToString(dataReader, "POLIT_APLI");
            partida.TIP_CAM = MyHelpers.parseToFloat(dataReader, "TIP_CAM", 0.0f);
            partida.UNI_VENTA = MyHelpers.parseToString(dataReader, "UNI_VENTA");
            partida.TIPO_PROD = MyHelpers.parseToString(dataReader, "TIPO_PROD");
            partida.CVE_OBS = MyHelpers.parseToInt(dataReader, "CVE_OBS", 0);
            partida.REG_SERIE = MyHelpers.parseToInt(dataReader, "REG_SERIE", 0);
            partida.E_LTPD = MyHelpers.parseToInt(dataReader, "E_LTPD", 0);
            partida.TIPO_ELEM = MyHelpers.parseToString(dataReader, "TIPO_ELEM");
            partida.NUM_MOV = MyHelpers.parseToInt(dataReader, "NUM_MOV", 0);
            partida.TOT_PARTIDA = MyHelpers.parseToFloat(dataReader, "TOT_PARTIDA", 0.0f);
            partida.IMPRIMIR = MyHelpers.parseToString(dataReader, "IMPRIMIR");
            partida.MAN_IEPS = MyHelpers.parseToString(dataReader, "MAN_IEPS");
            partida.APL_MAN_IMP = MyHelpers.parseToInt(dataReader, "APL_MAN_IMP", 0);
            partida.CUOTA_IEPS = MyHelpers.parseToFloat(dataReader, "CUOTA_IEPS", 0.0f);
            partida.APL_MAN_IEPS = MyHelpers.parseToString(dataReader, "APL_MAN_IEPS");
            partida.MTO_PORC = MyHelpers.parseToFloat(dataReader, "MTO_PORC", 0.0f);
            partida.MTO_CUOTA = MyHelpers.parseToFloat(dataReader, "MTO_CUOTA", 0.0f);
            partida.CVE_ESQ = MyHelpers.parseToInt(dataReader, "CVE_ESQ", 0);
            partida.DESCR_ART = MyHelpers.parseToString(dataReader, "DESCR_ART");
            partida.UUID = MyHelpers.parseToString(dataReader, "UUID");
            partida.VERSION_SINC = MyHelpers.parseToDate(dataReader, "VERSION_SINC");
        }

        /// <summary>
        /// Inserts a full row built from every PAR_FACTR field. Returns true when the insert
        /// affected at least one row, and false when it failed and the error was written to the
        /// console.
        /// </summary>
        public bool save(PAR_FACTR partida)
        {
            bool todoOk = false;
            try
            {
                string q = querySave();

                var parameters = new List<IDataParameter>();
                parameters.Add(new SqlParameter("@CVE_DOC", partida.CVE_DOC));
                parameters.Add(new SqlParameter("@NUM_PAR", partida.NUM_PAR));
                parameters.Add(new SqlParameter("@CVE_ART", partida.CVE_ART));
                parameters.Add(new SqlParameter("@CANT", partida.CANT));
                parameters.Add(new SqlParameter("@PXS", partida.PXS));
                parameters.Add(new SqlParameter("@PREC", partida.PREC));
                parameters.Add(new SqlParameter("@COST", partida.COST));
                parameters.Add(new SqlParameter("@IMPU1", partida.IMPU1));
                parameters.Add(new SqlParameter("@IMPU2", partida.IMPU2));
                parameters.Add(new SqlParameter("@IMPU3", partida.IMPU3));
                parameters.Add(new SqlParameter("@IMPU4", partida.IMPU4));
                parameters.Add(new SqlParameter("@IMP1APLA", partida.IMP1APLA));
                parameters.Add(new SqlParameter("@IMP2APLA", partida.IMP2APLA));
                parameters.Add(new SqlParameter("@IMP3APLA", partida.IMP3APLA));
                parameters.Add(new SqlParameter("@IMP4APLA", partida.IMP4APLA));
                parameters.Add(new SqlParameter("@TOTIMP1", partida.TOTIMP1));
                parameters.Add(new SqlParameter("@TOTIMP2", partida.TOTIMP2));
                parameters.Add(new SqlParameter("@TOTIMP3", partida.TOTIMP3));
                parameters.Add(new SqlParameter("@TOTIMP4", partida.TOTIMP4));
                parameters.Add(new SqlParameter("@DESC1", partida.DESC1));
                parameters.Add(new SqlParameter("@DESC2", partida.DESC2));
                parameters.Add(new SqlParameter("@DESC3", partida.DESC3));
                parameters.Add(new SqlParameter("@COMI", partida.COMI));
                parameters.Add(new SqlParameter("@APAR", partida.APAR));
                parameters.Add(new SqlParameter("@ACT_INV", partida.ACT_INV));
                parameters.Add(new SqlParameter("@NUM_ALM", partida.NUM_ALM));
                parameters.Add(new SqlParameter("@POLIT_APLI", partida.POLIT_APLI));
                parameters.Add(new SqlParameter("@TIP_CAM", partida.TIP_CAM));
                parameters.Add(new SqlParameter("@UNI_VENTA", partida.UNI_VENTA));
                parameters.Add(new SqlParameter("@TIPO_PROD", partida.TIPO_PROD));
                parameters.Add(new SqlParameter("@CVE_OBS", partida.CVE_OBS));
                parameters.Add(new SqlParameter("@REG_SERIE", partida.REG_SERIE));
                parameters.Add(new SqlParameter("@E_LTPD", partida.E_LTPD));
                parameters.Add(new SqlParameter("@TIPO_ELEM", partida.TIPO_ELEM));
                parameters.Add(new SqlParameter("@NUM_MOV", partida.NUM_MOV));
                parameters.Add(new SqlParameter("@TOT_PARTIDA", partida.TOT_PARTIDA));
                parameters.Add(new SqlParameter("@IMPRIMIR", partida.IMPRIMIR));
                parameters.Add(new SqlParameter("@MAN_IEPS", partida.MAN_IEPS));
                parameters.Add(new SqlParameter("@APL_MAN_IMP", partida.APL_MAN_IMP));
                parameters.Add(new SqlParameter("@CUOTA_IEPS", partida.CUOTA_IEPS));
                // DBNull.Value is sent in place of a null string, because a SqlParameter whose
                // Value is null counts as not supplied and the INSERT would fail. This is done for
                // APL_MAN_IEPS, DESCR_ART and UUID.
                parameters.Add(new SqlParameter("@APL_MAN_IEPS", partida.APL_MAN_IEPS ?? (object)DBNull.Value));
                parameters.Add(new SqlParameter("@MTO_PORC", partida.MTO_PORC));
                parameters.Add(new SqlParameter("@MTO_CUOTA", partida.MTO_CUOTA));
                parameters.Add(new SqlParameter("@CVE_ESQ", partida.CVE_ESQ));
                parameters.Add(new SqlParameter("@DESCR_ART", partida.DESCR_ART ?? (object)DBNull.Value ));
                parameters.Add(new SqlParameter("@UUID", partida.UUID ?? (object)DBNull.Value ));
                parameters.Add(new SqlParameter("@VERSION_SINC", partida.VERSION_SINC));

                int n = connectionSql.nonQuery(q, parameters);
                todoOk = n >= 1;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: {0}", ex);
            }

            return todoOk;
        }

        /// <summary>
        /// The column list and the VALUES list are in the same order and must stay so. Adding a
        /// column means adding it to both lists, to the parameters in save and to readPartida.
        /// </summary>
        private string querySave()
        {

            string table = FormatTableDatabase.getTableSae("PAR_FACTR");
            string q = "";
            q += string.Format("INSERT INTO {0}", table);
            q += "(CVE_DOC,NUM_PAR,CVE_ART,CANT,PXS,PREC,COST,IMPU1,IMPU2,IMPU3,IMPU4,IMP1APLA,IMP2APLA,IMP3APLA,IMP4APLA,TOTIMP1,TOTIMP2,TOTIMP3,TOTIMP4,DESC1,DESC2,DESC3,COMI,APAR,ACT_INV,NUM_ALM,POLIT_APLI,TIP_CAM,UNI_VENTA,TIPO_PROD,CVE_OBS,REG_SERIE,E_LTPD,TIPO_ELEM,NUM_MOV,TOT_PARTIDA,IMPRIMIR,MAN_IEPS,APL_MAN_IMP,CUOTA_IEPS,APL_MAN_IEPS,MTO_PORC,MTO_CUOTA,CVE_ESQ,DESCR_ART,UUID,VERSION_SINC)";
            q += "VALUES(@CVE_DOC,@NUM_PAR,@CVE_ART,@CANT,@PXS,@PREC,@COST,@IMPU1,@IMPU2,@IMPU3,@IMPU4,@IMP1APLA,@IMP2APLA,@IMP3APLA,@IMP4APLA,@TOTIMP1,@TOTIMP2,@TOTIMP3,@TOTIMP4,@DESC1,@DESC2,@DESC3,@COMI,@APAR,@ACT_INV,@NUM_ALM,@POLIT_APLI,@TIP_CAM,@UNI_VENTA,@TIPO_PROD,@CVE_OBS,@REG_SERIE,@E_LTPD,@TIPO_ELEM,@NUM_MOV,@TOT_PARTIDA,@IMPRIMIR,@MAN_IEPS,@APL_MAN_IMP,@CUOTA_IEPS,@APL_MAN_IEPS,@MTO_PORC,@MTO_CUOTA,@CVE_ESQ,@DESCR_ART,@UUID,@VERSION_SINC)";

            return q;
        }

        private string queryGetBy()
        {
            string table = FormatTableDatabase.getTableSae("PAR_FACTR");
            string q = "";
            q += string.Format("SELECT * FROM {0}", table);
            // LTRIM strips leading spaces from the stored key so it matches the trimmed argument;
            // SELECT * supplies every column that readPartida reads.
            q += " WHERE LTRIM(CVE_DOC)=@CVE_DOC";
            return q;
        }

        private string queryUpdatePXS()
        {
            string table = FormatTableDatabase.getTableSae("PAR_FACTR");
            string q = string.Format("UPDATE {0} SET PXS=@PXS WHERE CVE_DOC=@CVE_DOC AND CVE_ART=@CVE_ART AND NUM_PAR=@NUM_PAR", table);
            return q;
        }

        private string querySearchPXS()
        {
            string table = FormatTableDatabase.getTableSae("PAR_FACTR");
            string q = "";
            // TOP 1 has no ORDER BY, so if several rows share document, article and line number,
            // which row's PXS is returned is not defined.
            q += string.Format("SELECT TOP 1 PXS FROM {0} ", table);
            q += "WHERE LTRIM(CVE_DOC) = @CVE_DOC AND CVE_ART = @CVE_ART AND NUM_PAR = @NUM_PAR";
            return q;
        }

        private string querySearchSumPXRAndCANT()
        {
            string table = FormatTableDatabase.getTableSae("PAR_FACTR");
            string q = "";
            // An aggregate without GROUP BY yields one row even when no line matches; the sums are
            // then NULL, and parseToFloat's handling of that decides the values returned.
            q += string.Format("SELECT SUM(PXS) AS PXS,sum(CANT) AS CANT FROM {0} ", table);
            q += "WHERE LTRIM(CVE_DOC) = @CVE_DOC";
            return q;
        }


    }
}
