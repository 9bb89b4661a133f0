/*
 * Reads one document and its line items from the tables named by getTableSae("FACTR") and
 * getTableSae("PAR_FACTR") and maps them into an XmlCompra with its XmlCompraPartida list.
 * getCompraBy loads the header through a TOP 1 query and then calls getPartidas with the same key.
 * Both queries left-join the OBS_DOCF table so STR_OBS comes back in the same row. Each read opens
 * its own SqlConnectionDB and passes the key only as the @CLAVE parameter. setClaveProveedor maps
 * four fixed codes to keys from the stored configuration.
 */
using Model.Abstract;
using Model.Entities;
using Model.Helpers;
using Model.Shared;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Model.Concrete
{
    public class SqlXmlCompraRepository : IXmlCompraRepository
    {
        /// <summary>
        /// Returns a new XmlCompra even when no row matches; then only Partidas is filled, and it
        /// is empty if there are no line items either.
        /// </summary>
        public XmlCompra getCompraBy(String clave)
        {
            XmlCompra xmlCompra = new XmlCompra();
            String query = createQuery(clave);
            List<IDataParameter> parameters = new List<IDataParameter>()
            {
                new SqlParameter("@CLAVE", (object)clave ?? DBNull.Value)
            };
            SqlConnectionDB sqlConnectionDb = new SqlConnectionDB();
            // The callback runs once per returned row and TOP 1 allows at most one, so these
            // fields are set at most once.
            sqlConnectionDb.query(query, (IDataReader dataReader) =>
            {
                xmlCompra.RowState = xmlCompra.RowState;
                // Clave takes CVE_CLPV, not the document key; CVE_DOC ends up in SuReferencia.
                xmlCompra.Clave = MyHelpers.parseToString(dataReader, "CVE_CLPV");
                xmlCompra.NumAlma = MyHelpers.parseToString(dataReader, "NUM_ALMA");
                xmlCompra.DescTotal = MyHelpers.parseToFloat(dataReader, "DES_TOT");
                xmlCompra.DescFin = MyHelpers.parseToFloat(dataReader, "DES_FIN");
                xmlCompra.NumeroMoneda = MyHelpers.parseToInt(dataReader, "NUM_MONED");
                // The exchange rate is read as a float so its fractional part is kept.
                xmlCompra.TipoCambio = MyHelpers.parseToFloat(dataReader, "TIPCAMB");
                xmlCompra.Observacion = MyHelpers.parseToString(dataReader, "STR_OBS");
                xmlCompra.Entrega = xmlCompra.Entrega;
                xmlCompra.SuReferencia = MyHelpers.parseToString(dataReader, "CVE_DOC");
                xmlCompra.TotalInd = xmlCompra.TotalInd;
                xmlCompra.Modulo = xmlCompra.Modulo;
            }, parameters);
            // Line items come from a second query run after the header read, using the key passed
            // in rather than anything read back.
            xmlCompra.Partidas = this.getPartidas(clave);
            return xmlCompra;
        }

        /// <summary>
        /// Replaces the codes 123, 130, 150 and 16 with the matching Sucursales values after
        /// leading white space is stripped, since TrimStart with an empty array trims white space.
        /// The checks run in sequence on the already-updated Clave, so a replacement equal to a
        /// later code is replaced again, and a null Clave throws.
        /// </summary>
        private void setClaveProveedor(XmlCompra xmlCompra)
        {
            SqlConfiguracionRepository sqlConfigRepo = new SqlConfiguracionRepository();
            Configuracion configuracion = sqlConfigRepo.getConfiguracion();
            Sucursales sucs = configuracion.Sucursales;
            if (xmlCompra.Clave.TrimStart(new char[0]) == "123")
            {
                xmlCompra.Clave = sucs.Sucursal1;
            }
            if (xmlCompra.Clave.TrimStart(new char[0]) == "130")
            {
                xmlCompra.Clave = sucs.Sucursal2;
            }
            if (xmlCompra.Clave.TrimStart(new char[0]) == "150")
            {
                xmlCompra.Clave = sucs.Sucursal3;
            }
            if (xmlCompra.Clave.TrimStart(new char[0]) == "16")
            {
                xmlCompra.Clave = sucs.Matriz;
            }
        }

        /// <summary>
        /// Builds one XmlCompraPartida per row and numbers them in LinkField as "1", "2" and so on,
        /// in the order the reader returns rows. The query has no ORDER BY, so the database decides
        /// that order.
        /// </summary>
        public List<XmlCompraPartida> getPartidas(String clave)
        {
            List<XmlCompraPartida> partidas = new List<XmlCompraPartida>();
            String query = createQueryPartidas(clave);
            List<IDataParameter> parameters = new List<IDataParameter>()
            {
                new SqlParameter("@CLAVE", (object)clave ?? DBNull.Value)
            };
            int numPar = 1;
            SqlConnectionDB sqlConnectionDb = new SqlConnectionDB();
            sqlConnectionDb.query(query, (IDataReader dataReader) =>
            {
                XmlCompraPartida partida = new XmlCompraPartida();
                partida.RowState = partida.RowState;
                partida.Cantidad = MyHelpers.parseToInt(dataReader, "CANT");
                partida.Clave = MyHelpers.parseToString(dataReader, "CVE_ART");
                partida.CostoSinRedo = MyHelpers.parseToFloat(dataReader, "COST");
                partida.Desc1 = MyHelpers.parseToFloat(dataReader, "DESC1");
                partida.Impu1 = MyHelpers.parseToFloat(dataReader, "IMPU1");
                partida.Impu2 = MyHelpers.parseToFloat(dataReader, "IMPU2");
                partida.Impu3 = MyHelpers.parseToFloat(dataReader, "IMPU3");
                partida.Impu4 = MyHelpers.parseToFloat(dataReader, "IMPU4");
                partida.Precio = MyHelpers.parseToFloat(dataReader, "PREC");
                partida.NumAlma = MyHelpers.parseToInt(dataReader, "NUM_ALM");
                partida.Observacion = MyHelpers.parseToString(dataReader, "STR_OBS");
                partida.RegGpoProd = partida.RegGpoProd;
                partida.Costo = MyHelpers.parseToFloat(dataReader, "COST");
                partida.TipoProd = MyHelpers.parseToString(dataReader, "TIPO_PROD");
                partida.TipoElem = MyHelpers.parseToString(dataReader, "TIPO_ELEM");
                partida.MinDirecto = MyHelpers.parseToFloat(dataReader, "MINDIRECTO");
                partida.TipoCambio = MyHelpers.parseToFloat(dataReader, "TIP_CAM");
                partida.UniVenta = MyHelpers.parseToString(dataReader, "UNI_VENTA");
                partida.Imp1Apla = MyHelpers.parseToFloat(dataReader, "IMP1APLA");
                partida.Imp2Apla = MyHelpers.parseToFloat(dataReader, "IMP2APLA");
                partida.Imp3Apla = MyHelpers.parseToFloat(dataReader, "IMP3APLA");
                partida.Imp4Apla = MyHelpers.parseToFloat(dataReader, "IMP4APLA");
                // PrecioSinRedo receives PREC as a string, while Precio holds the same column as a
                // float.
                partida.PrecioSinRedo = MyHelpers.parseToString(dataReader, "PREC");
                partida.CostoSinRedo = MyHelpers.parseToFloat(dataReader, "COST");
                // The lambda captures numPar, so the count carries across rows: the first row gets
                // "1", and post-increment moves numPar to 2 for the next.
                partida.LinkField = (numPar++).ToString();
                partidas.Add(partida);
            }, parameters);
            return partidas;
        }


        private String createQueryPartidas(String clave)
        {
            String tableFactr = FormatTableDatabase.getTableSae("PAR_FACTR");
            String tableObs = FormatTableDatabase.getTableSae("OBS_DOCF");
            String query = String.Format("");
            query += String.Format("SELECT * FROM {0} ", tableFactr);
            query += String.Format("LEFT JOIN {0} ON LTRIM({1}.CVE_OBS) = LTRIM({2}.CVE_OBS) ", tableObs, tableObs, tableFactr);
            query += "WHERE ltrim(CVE_DOC) = ltrim(@CLAVE)";
            return query;
        }
        /// <summary>
        /// Uses the same join and filter as createQueryPartidas but on the header table, and TOP 1
        /// keeps a key that matches several header rows down to one.
        /// </summary>
        private String createQuery(String clave)
        {
            String tableFactr = FormatTableDatabase.getTableSae("FACTR");
            String tableObs = FormatTableDatabase.getTableSae("OBS_DOCF");
            String query = String.Format("SELECT TOP 1 * FROM {0} ", tableFactr);
            query += String.Format("LEFT JOIN {0} ON LTRIM({1}.CVE_OBS) = LTRIM({2}.CVE_OBS) ", tableObs, tableObs, tableFactr);
            query += "WHERE ltrim(CVE_DOC) = ltrim(@CLAVE)";
            return query;
        }
    }
}
