/*
 * Recomputes running average costs on inventory movements and writes the resulting UPDATE
 * statements to the console instead of executing them. Each routine first collects the affected
 * article keys. For each article it then finds an anchor movement and reads the later movements in
 * NUM_MOV order. It walks them while carrying the current averages, appending SQL text to
 * query_update. Rows come back through SqlConnectionDB.query callbacks that assign captured
 * locals, so a value read by a TOP 1 query keeps its initial value when no row is returned. Table
 * names come from FormatTableDatabase, and article keys pass through escaparSql before being
 * placed in the SQL.
 */
using Model.Concrete;
using Model.Entities;
using Model.Helpers;
using Model.Shared;
using System;
using System.Collections.Generic;
using System.Data;

namespace Model.Correcciones
{
    public class CorreccionKardex
    {
        /// <summary>
        /// The anchor for each article is its first purchase movement in the window. The new
        /// average from that movement seeds a walk over all later movements, which recomputes the
        /// average at concept 1 or 7 entries and copies it onto TIPO_DOC R and concept 58 entries.
        /// </summary>
        public void corregirKardexCompras()
        {
            string par_compc = FormatTableDatabase.getTableSae("PAR_COMPC");
            string compc_compc = FormatTableDatabase.getTableSae("COMPC");
            string minveSae = FormatTableDatabase.getTableSae("MINVE");
            string inveSae = FormatTableDatabase.getTableSae("INVE");
            string inveErp = FormatTableDatabase.getTableErp("INVEERP");

            string s = "";
            // Because the WHERE tests c.FECHAELAB, purchase lines with no matching header are
            // excluded despite the LEFT JOIN, since YEAR of NULL compares as unknown. GROUP BY
            // yields each article key once.
            s += string.Format("SELECT p.CVE_ART FROM {0} p ", par_compc);
            s += string.Format("LEFT JOIN {0} c ", compc_compc);
            s += "ON p.CVE_DOC = c.CVE_DOC ";
            // The window starts in September 2018 and includes every later year in full.
            s += "WHERE p.DESCU>0 AND (YEAR(c.FECHAELAB) > 2018 OR (YEAR(c.FECHAELAB) = 2018 AND MONTH(c.FECHAELAB) >= 09)) GROUP BY p.CVE_ART ";
            SqlConnectionDB conexion = new SqlConnectionDB();
            List<string> articulosAfectados = new List<string>();

            conexion.query(s, delegate (IDataReader dataReader)
            {
                string cve_art = MyHelpers.parseToString(dataReader, "CVE_ART");
                articulosAfectados.Add(cve_art);

            });
            int pTotal = articulosAfectados.Count;
            int pActual = 1;
            foreach (var prod in articulosAfectados)
            {
                try
                {
                    Console.WriteLine(string.Format("--{0} de {1}", pActual++, pTotal));
                    // The anchor is the lowest NUM_MOV of type 'c' in the window. With no such
                    // row, num_mov stays -1 and the article produces no output.
                    s = string.Format("SELECT TOP 1 * FROM {0} WHERE CVE_ART='{1}' AND (YEAR(FECHAELAB) > 2018 OR (YEAR(FECHAELAB)=2018 AND MONTH(FECHAELAB) >=09)) AND TIPO_DOC='c' ORDER BY NUM_MOV ASC", minveSae, escaparSql(prod));
                    int num_mov = -1;
                    float costoPromedioIni = 0;
                    float costoPromedioFin = 0;
                    float costoPromedioGral = 0;


                    float nuevoCostoPromedio = 0;
                    float anteriorCostoPromedio = 0;
                    conexion.query(s, delegate (IDataReader dataReader)
                    {
                        num_mov = MyHelpers.parseToInt(dataReader, "NUM_MOV");
                        costoPromedioIni = MyHelpers.parseToFloat(dataReader, "COSTO_PROM_INI");
                        costoPromedioFin = MyHelpers.parseToFloat(dataReader, "COSTO_PROM_FIN");
                        costoPromedioGral = MyHelpers.parseToFloat(dataReader, "COSTO_PROM_GRAL");
                    });
                    if (num_mov != -1)
                    {
                        s = "SELECT top 1 EXISTENCIA as Existencia, M.CANT as Cant,COSTO as Costo,";
                        // This is the weighted average after the movement: the stock before it at
                        // the old average, plus the received units at their cost, over the stock
                        // after it. With EXISTENCIA 10, CANT 4, COSTO_PROM_INI 9 and COSTO 12 it
                        // gives ((6 × 9) + (4 × 12)) / 10 = 10.2. AnteriorCostoPromedio uses the
                        // purchase line's COST in place of the movement's COSTO.
                        s += "((((EXISTENCIA - M.CANT) * COSTO_PROM_INI) + (M.CANT * M.COSTO)) / EXISTENCIA) AS NuevoCostoPromedio,";
                        s += "((((EXISTENCIA - M.CANT) * COSTO_PROM_INI) + (M.CANT * P.COST)) / EXISTENCIA) AS AnteriorCostoPromedio,";
                        s += string.Format("COSTO_PROM_INI, COSTO_PROM_FIN FROM {0} M ", minveSae);
                        s += string.Format("LEFT JOIN {0} P ON M.NUM_MOV = P.NUM_MOV ", par_compc);
                        s += string.Format("WHERE M.NUM_MOV = {0}", num_mov);
                        Console.WriteLine("--" + s);
                        conexion.query(s, delegate (IDataReader dataReader)
                        {
                            float existencia = MyHelpers.parseToFloat(dataReader, "Existencia");
                            float cant = MyHelpers.parseToFloat(dataReader, "Cant");
                            float costo = MyHelpers.parseToFloat(dataReader, "Costo");

                            nuevoCostoPromedio = MyHelpers.parseToFloat(dataReader, "NuevoCostoPromedio");
                            anteriorCostoPromedio = MyHelpers.parseToFloat(dataReader, "AnteriorCostoPromedio");

                        });
                    }

                    if (num_mov > 0)
                    {
                        // Reads every later movement of the article, from all warehouses, since no
                        // ALMACEN condition applies.
                        s = string.Format("SELECT * FROM {0} WHERE CVE_ART='{1}' AND NUM_MOV>{2} ORDER BY NUM_MOV", minveSae, escaparSql(prod), num_mov);
                        Console.WriteLine("--" + s);
                        List<KardexSae7> kardexPorProducto = new List<KardexSae7>();
                        conexion.query(s, delegate (IDataReader dataReader)
                        {
                            KardexSae7 partida = new KardexSae7();
                            partida.NUM_MOV = MyHelpers.parseToInt(dataReader, "NUM_MOV");
                            partida.COSTO_PROM_INI = MyHelpers.parseToFloat(dataReader, "COSTO_PROM_INI");
                            partida.COSTO_PROM_FIN = MyHelpers.parseToFloat(dataReader, "COSTO_PROM_FIN");
                            partida.COSTO_PROM_GRAL = MyHelpers.parseToFloat(dataReader, "COSTO_PROM_GRAL");
                            partida.TIPO_DOC = MyHelpers.parseToString(dataReader, "TIPO_DOC");
                            partida.CVE_CPTO = MyHelpers.parseToInt(dataReader, "CVE_CPTO");

                            partida.EXISTENCIA = MyHelpers.parseToFloat(dataReader, "EXISTENCIA");
                            partida.CANT = MyHelpers.parseToFloat(dataReader, "CANT");
                            partida.COSTO = MyHelpers.parseToFloat(dataReader, "COSTO");

                            kardexPorProducto.Add(partida);
                        });
                        string query_update = "";

                        KardexSae7 kardexPartidaParent = null;
                        foreach (var partida in kardexPorProducto)
                        {
                            kardexPartidaParent = partida;
                            // Each concept 1 or 7 movement starts from the average the previous
                            // one produced, passed into the SQL as a literal. If the anchor yields
                            // 10.2, the next such movement is recomputed with COSTO_PROM_INI 10.2.
                            // The literal is formatted with the current culture, so the text
                            // assumes a period as decimal separator.
                            if (partida.CVE_CPTO == 1 || partida.CVE_CPTO == 7)
                            {
                                costoPromedioIni = nuevoCostoPromedio;
                                s = "SELECT top 1 EXISTENCIA as Existencia, M.CANT as Cant,COSTO as Costo,";
                                s += string.Format("((((EXISTENCIA - M.CANT) * {0}) + (M.CANT * M.COSTO)) / EXISTENCIA) AS NuevoCostoPromedio,", costoPromedioIni);
                                s += string.Format("((((EXISTENCIA - M.CANT) * {0}) + (M.CANT * P.COST)) / EXISTENCIA) AS AnteriorCostoPromedio,", costoPromedioIni);
                                s += string.Format("COSTO_PROM_INI, COSTO_PROM_FIN FROM {0} M ", minveSae);
                                s += string.Format("LEFT JOIN {0} P ON M.NUM_MOV = P.NUM_MOV ", par_compc);
                                s += string.Format("WHERE M.NUM_MOV = {0}", partida.NUM_MOV);
                                conexion.query(s, delegate (IDataReader dataReader)
                                {

                                    float existencia = MyHelpers.parseToFloat(dataReader, "Existencia");
                                    float cant = MyHelpers.parseToFloat(dataReader, "Cant");
                                    float costo = MyHelpers.parseToFloat(dataReader, "Costo");

                                    nuevoCostoPromedio = MyHelpers.parseToFloat(dataReader, "NuevoCostoPromedio");
                                    anteriorCostoPromedio = MyHelpers.parseToFloat(dataReader, "AnteriorCostoPromedio");
                                    Console.WriteLine(string.Format("--Cantidad Actual: {0}. Cantidad Partida {1}. Costo Con Descuento: {2}", existencia, cant, costo));

                                });
                                // INI and GRAL both get the carried starting average, and FIN gets
                                // the recomputed one.
                                query_update += string.Format("UPDATE {0} SET COSTO_PROM_INI={1},COSTO_PROM_FIN={2},COSTO_PROM_GRAL={3} WHERE NUM_MOV={4};\n",
                                    minveSae, costoPromedioIni, nuevoCostoPromedio, costoPromedioIni, partida.NUM_MOV);
                                query_update += string.Format("--costo Recalculado: {0}.costoPromedioIni:{1}.costoPromedioFin:{2}.costoPromedioGral{3}\n",
                                    partida.NUM_MOV, costoPromedioIni, nuevoCostoPromedio, costoPromedioGral);
                            }
                            else
                            {
                                // TIPO_DOC R and concept 58 movements take the running average in
                                // all three fields without changing it. All other movements
                                // produce no statement and leave the running values alone.
                                if (partida.TIPO_DOC.Equals("R") || partida.CVE_CPTO == 58)
                                {
                                    query_update += string.Format("UPDATE {0} SET COSTO_PROM_INI={1},COSTO_PROM_FIN={2},COSTO_PROM_GRAL={3} WHERE NUM_MOV={4};\n",
                                    minveSae, nuevoCostoPromedio, nuevoCostoPromedio, nuevoCostoPromedio, partida.NUM_MOV);
                                }
                            }

                        }
                        if (kardexPorProducto.Count != 0)
                        {

                            // Runs only when later movements exist. Both article masters, SAE INVE
                            // and ERP INVEERP, get the last running average as COSTO_PROM.
                            // ULT_COSTO takes costoPromedioGral as read from the anchor, since the
                            // walk never changes it.
                            query_update += string.Format("UPDATE {0} SET COSTO_PROM={1}, ULT_COSTO={2} WHERE CVE_ART='{3}';\n",
                                inveSae, nuevoCostoPromedio, costoPromedioGral, escaparSql(prod));
                            query_update += string.Format("UPDATE {0} SET COSTO_PROM={1}, ULT_COSTO={2} WHERE CVE_ART='{3}';\n",
                                inveErp, nuevoCostoPromedio, costoPromedioGral, escaparSql(prod));
                        }

                        Console.WriteLine(query_update);
                        Console.WriteLine("----------------------------");
                    }
                }
                catch (Exception e)
                {
                    // Any exception for this article, including one from a query, skips the rest
                    // of its work and drops its partly built text. The key is printed so the
                    // article can be checked.
                    Console.WriteLine("--Revisar Producto. "+prod);
                }
            }
        }

        /// <summary>
        /// Articles come from the ERP transfer lines, and the anchor is the latest 'M' movement in
        /// warehouse 26. Later movements are then walked: R rows with zero cost take the running
        /// costs, and 'c' or 'M' rows reset those costs.
        /// </summary>
        public void corregirKardexTraspasos()
        {
            string traspasosErp = FormatTableDatabase.getTableErp("TraspasosPartidas");
            string minveSae = FormatTableDatabase.getTableSae("MINVE");
            string inveSae = FormatTableDatabase.getTableSae("INVE");

            string s = string.Format("SELECT Producto FROM {0} GROUP BY Producto", traspasosErp);
            SqlConnectionDB conexion = new SqlConnectionDB();
            List<string> articulosAfectados = new List<string>();

            conexion.query(s, delegate (IDataReader dataReader)
            {
                string cve_art = MyHelpers.parseToString(dataReader, "Producto");
                articulosAfectados.Add(cve_art);

            });

            int pTotal = articulosAfectados.Count;
            int pActual = 1;
            foreach (var prod in articulosAfectados)
            {
                // ORDER BY NUM_MOV DESC picks the most recent matching movement, whereas the
                // purchase routine takes the earliest.
                s = string.Format("SELECT TOP 1 *  FROM {0} WHERE CVE_ART='{1}' AND ALMACEN = 26 AND TIPO_DOC='M' ORDER BY NUM_MOV DESC", minveSae, escaparSql(prod));
                Console.WriteLine(string.Format("{0} de {1}", pActual++, pTotal));
                int num_mov = -1;
                float costoPromedioIni = 0;
                float costoPromedioFin = 0;
                float costoPromedioGral = 0;

                conexion.query(s, delegate (IDataReader dataReader)
                {
                    num_mov = MyHelpers.parseToInt(dataReader, "NUM_MOV");
                    costoPromedioIni = MyHelpers.parseToFloat(dataReader, "COSTO_PROM_INI");
                    costoPromedioFin = MyHelpers.parseToFloat(dataReader, "COSTO_PROM_FIN");
                    costoPromedioGral = MyHelpers.parseToFloat(dataReader, "COSTO_PROM_GRAL");
                });

                // All three costs are also zero when no anchor row exists. In that case the first
                // transfer line by Id supplies the starting cost, and with no transfer line
                // either, the costs stay 0.
                if (costoPromedioIni == 0 && costoPromedioFin == 0 && costoPromedioGral == 0)
                {
                    float costoTraspaso = 0; int idPartida = 0;
                    s = string.Format("SELECT TOP 1 CostoPorUnidad,ID FROM {0} WHERE Producto='{1}' ORDER BY Id ASC", traspasosErp, escaparSql(prod));
                    conexion.query(s, delegate (IDataReader dataReader)
                    {
                        idPartida = MyHelpers.parseToInt(dataReader, "Id");
                        costoTraspaso = MyHelpers.parseToFloat(dataReader, "CostoPorUnidad");
                    });
                    costoPromedioIni = costoTraspaso;
                    costoPromedioFin = costoTraspaso;
                    costoPromedioGral = costoTraspaso;
                    Console.WriteLine(string.Format("--Costo de traspaso: {0}. IdPartida: {1}", costoTraspaso, idPartida));
                }

                if (num_mov > 0)
                {
                    s = string.Format("SELECT * FROM {0} WHERE CVE_ART='{1}' AND NUM_MOV>{2} ORDER BY NUM_MOV", minveSae, escaparSql(prod), num_mov);
                    List<KardexSae7> kardexPorProducto = new List<KardexSae7>();
                    conexion.query(s, delegate (IDataReader dataReader)
                    {
                        KardexSae7 partida = new KardexSae7();
                        partida.NUM_MOV = MyHelpers.parseToInt(dataReader, "NUM_MOV");
                        partida.COSTO_PROM_INI = MyHelpers.parseToFloat(dataReader, "COSTO_PROM_INI");
                        partida.COSTO_PROM_FIN = MyHelpers.parseToFloat(dataReader, "COSTO_PROM_FIN");
                        partida.COSTO_PROM_GRAL = MyHelpers.parseToFloat(dataReader, "COSTO_PROM_GRAL");
                        partida.TIPO_DOC = MyHelpers.parseToString(dataReader, "TIPO_DOC");
                        partida.EXISTENCIA = MyHelpers.parseToFloat(dataReader, "EXISTENCIA");
                        partida.CANT = MyHelpers.parseToFloat(dataReader, "CANT");
                        partida.COSTO = MyHelpers.parseToFloat(dataReader, "COSTO");
                        kardexPorProducto.Add(partida);
                    });
                    string query_update = "";
                    KardexSae7 kardexPartidaParent = null;
                    // Tracks whether any movement received an UPDATE; the master-row update
                    // depends on it.
                    bool existeCambios = false;
                    foreach (var partida in kardexPorProducto)
                    {
                        kardexPartidaParent = partida;
                        // An R row is rewritten only when its cost is 0, taking the running GRAL
                        // as its COSTO.
                        if (partida.TIPO_DOC.Equals("R"))
                        {
                            if (partida.COSTO == 0)
                            {
                                partida.COSTO = costoPromedioGral;
                                partida.COSTO_PROM_INI = costoPromedioIni;
                                partida.COSTO_PROM_FIN = costoPromedioFin;
                                partida.COSTO_PROM_GRAL = costoPromedioGral;

                                query_update += string.Format("UPDATE {0} SET COSTO={1}, COSTO_PROM_INI={2},COSTO_PROM_FIN={3},COSTO_PROM_GRAL={4} WHERE NUM_MOV={5};\n",
                                minveSae, costoPromedioGral, costoPromedioIni, costoPromedioFin, costoPromedioGral, partida.NUM_MOV);
                                existeCambios = true;
                            }
                        }
                        else
                        {
                            if (partida.TIPO_DOC.Equals("c") || partida.TIPO_DOC.Equals("M"))
                            {
                                if (partida.TIPO_DOC.Equals("M"))
                                {
                                    Console.WriteLine("HERE");
                                }
                                // A 'c' or 'M' row resets INI and GRAL to its own COSTO, so later
                                // zero-cost R rows take that cost.
                                costoPromedioIni = partida.COSTO;
                                // This is float division, so an EXISTENCIA of 0 yields infinity or
                                // NaN instead of an exception, and that value is written into the
                                // UPDATE text.
                                costoPromedioFin = (kardexPartidaParent.EXISTENCIA * kardexPartidaParent.COSTO + partida.CANT * partida.COSTO) / partida.EXISTENCIA;
                                costoPromedioGral = partida.COSTO;
                                query_update += string.Format("UPDATE {0} SET COSTO={1}, COSTO_PROM_INI={2},COSTO_PROM_FIN={3},COSTO_PROM_GRAL={4} WHERE NUM_MOV={5};\n",
                                minveSae, costoPromedioGral, costoPromedioIni, costoPromedioFin, costoPromedioGral, partida.NUM_MOV);
                                query_update += string.Format("--Recalculado: {0}.costoPromedioIni:{1}.costoPromedioFin:{2}.costoPromedioGral{3}\n",
                                    partida.NUM_MOV, costoPromedioIni, costoPromedioFin, costoPromedioGral);
                                existeCambios = true;
                            }
                        }
                    }
                    if (existeCambios)
                    {
                        // The master row gets the last FIN as COSTO_PROM and the last GRAL as
                        // ULT_COSTO. Unlike the purchase routine, INVEERP is not updated here.
                        query_update += string.Format("UPDATE {0} SET COSTO_PROM={1}, ULT_COSTO={2} WHERE CVE_ART='{3}'",
                                   inveSae, costoPromedioFin, costoPromedioGral, escaparSql(prod));
                    }
                    Console.WriteLine(query_update);
                    Console.WriteLine("**********************");
                }
            }
        }

        private static string escaparSql(string valor)
        {
            // Doubles single quotes, so a key such as O'RING stays inside its quoted literal as
            // 'O''RING'. A null key returns null, which string.Format writes as empty text.
            return valor == null ? null : valor.Replace("'", "''");
        }
    }
}
