/*
 * Loads every line item of one purchase document from the PAR_COMPC table and returns the items as
 * CompraPartida objects. getPartidas binds the document key as @CVE_DOC and runs the SELECT * from
 * querySelect on a new SqlConnectionDB. It copies each named column into the matching property
 * through MyHelpers.parseToString, so numeric-looking columns such as CANT, PREC and TOT_PARTIDA
 * reach the caller as strings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Model.Shared;
using Model.Abstract;
using Model.Entities;
using Model.Helpers;

namespace Model.Concrete {
    public class SqlCompraPartidaRepository : ICompraPartidaRepository {
        /// <summary>
        /// Returns an empty list when the key matches no rows. A null key is bound as DBNull, and
        /// under default ANSI_NULLS CVE_DOC = NULL matches no row, so that case is empty too.
        /// </summary>
        public IEnumerable<CompraPartida> getPartidas(String clave) {
            List<CompraPartida> partidas = new List<CompraPartida>();
            var query = querySelect();
            var parameters = new List<IDataParameter>();
            parameters.Add(new SqlParameter("@CVE_DOC", clave ?? (Object) DBNull.Value));

            // Each call opens its own SqlConnectionDB; the class holds no connection of its own
            // and takes none in a constructor.
            SqlConnectionDB sql = new SqlConnectionDB();
            sql.query(query, (dataReader) => {
                var partida = new CompraPartida();
                // The query is SELECT *, so every column name read below must exist in PAR_COMPC's
                // result set; renaming a column there affects this mapping.
                partida.CVE_DOC = MyHelpers.parseToString(dataReader, "CVE_DOC");
                partida.NUM_PAR = MyHelpers.parseToString(dataReader, "NUM_PAR");
                partida.CVE_ART = MyHelpers.parseToString(dataReader, "CVE_ART");
                partida.CANT = MyHelpers.parseToString(dataReader, "CANT");
                partida.PXR = MyHelpers.parseToString(dataReader, "PXR");
                partida.PREC = MyHelpers.parseToString(dataReader, "PREC");
                partida.COST = MyHelpers.parseToString(dataReader, "COST");
                partida.IMPU1 = MyHelpers.parseToString(dataReader, "IMPU1");
                partida.IMPU2 = MyHelpers.parseToString(dataReader, "IMPU2");
                partida.IMPU3 = MyHelpers.parseToString(dataReader, "IMPU3");
                partida.IMPU4 = MyHelpers.parseToString(dataReader, "IMPU4");
                partida.IMP1APLA = MyHelpers.parseToString(dataReader, "IMP1APLA");
                partida.IMP2APLA = MyHelpers.parseToString(dataReader, "IMP2APLA");
                partida.IMP3APLA = MyHelpers.parseToString(dataReader, "IMP3APLA");
                partida.IMP4APLA = MyHelpers.parseToString(dataReader, "IMP4APLA");
                partida.TOTIMP1 = MyHelpers.parseToString(dataReader, "TOTIMP1");
                partida.TOTIMP2 = MyHelpers.parseToString(dataReader, "TOTIMP2");
                partida.TOTIMP3 = MyHelpers.parseToString(dataReader, "TOTIMP3");
                partida.TOTIMP4 = MyHelpers.parseToString(dataReader, "TOTIMP4");
                partida.DESCU = MyHelpers.parseToString(dataReader, "DESCU");
                partida.ACT_INV = MyHelpers.parseToString(dataReader, "ACT_INV");
                partida.TIP_CAM = MyHelpers.parseToString(dataReader, "TIP_CAM");
                partida.UNI_VENTA = MyHelpers.parseToString(dataReader, "UNI_VENTA");
                partida.TIPO_ELEM = MyHelpers.parseToString(dataReader, "TIPO_ELEM");
                partida.TIPO_PROD = MyHelpers.parseToString(dataReader, "TIPO_PROD");
                partida.CVE_OBS = MyHelpers.parseToString(dataReader, "CVE_OBS");
                partida.REG_SERIE = MyHelpers.parseToString(dataReader, "REG_SERIE");
                partida.E_LTPD = MyHelpers.parseToString(dataReader, "E_LTPD");
                partida.FACTCONV = MyHelpers.parseToString(dataReader, "FACTCONV");
                partida.COST_DEV = MyHelpers.parseToString(dataReader, "COST_DEV");
                partida.NUM_ALM = MyHelpers.parseToString(dataReader, "NUM_ALM");
                partida.MINDIRECTO = MyHelpers.parseToString(dataReader, "MINDIRECTO");
                partida.NUM_MOV = MyHelpers.parseToString(dataReader, "NUM_MOV");
                partida.TOT_PARTIDA = MyHelpers.parseToString(dataReader, "TOT_PARTIDA");
                partida.MAN_IEPS = MyHelpers.parseToString(dataReader, "MAN_IEPS");
                partida.APL_MAN_IMP = MyHelpers.parseToString(dataReader, "APL_MAN_IMP");
                partida.CUOTA_IEPS = MyHelpers.parseToString(dataReader, "CUOTA_IEPS");
                partida.APL_MAN_IEPS = MyHelpers.parseToString(dataReader, "APL_MAN_IEPS");
                partida.MTO_PORC = MyHelpers.parseToString(dataReader, "MTO_PORC");
                partida.MTO_CUOTA = MyHelpers.parseToString(dataReader, "MTO_CUOTA");
                partida.CVE_ESQ = MyHelpers.parseToString(dataReader, "CVE_ESQ");
                partida.DESCR_ART = MyHelpers.parseToString(dataReader, "DESCR_ART");
                partidas.Add(partida);
            }, parameters);
            return partidas;
        }

        private String querySelect() {
            var tableName = FormatTableDatabase.getTableSae("PAR_COMPC");
            // The table name is placed into the SQL text, while the key stays a parameter; the
            // match is exact, with no trimming on either side.
            var query = $"SELECT * FROM {tableName} WHERE CVE_DOC=@CVE_DOC";
            return query;
        }
    }
}
