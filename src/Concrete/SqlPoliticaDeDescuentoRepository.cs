/*
 * Finds sales margins from the discount policies in Politicas_de_Descuento and turns a price into
 * one that includes the margin. getMargen chooses a path from the sale type's Clave. Some types
 * only check whether active 'Siempre' policies exist, some go straight to the generic query, and
 * any other type first looks for a policy by seller, then by product line or client among counter
 * policies. When that path yields no margin, one query filtered on sale type, active status and
 * Vigencia gives the result. All reads go through one ISqlConnectionDB and map rows with
 * readPolitica or by parsing single columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Model.Entities;
using Model.Abstract;
using Model.Helpers;
using Model.Shared;
using System.Data;
using System.Data.SqlClient;

namespace Model.Concrete
{
    public class SqlPoliticaDeDescuentoRepository : IPoliticaDeDescuentoRepository
    {
        private ISqlConnectionDB connectionDb;

        public SqlPoliticaDeDescuentoRepository(ISqlConnectionDB connectionDb = null)
        {
            if (connectionDb == null) connectionDb = new SqlConnectionDB();
            this.connectionDb = connectionDb;
        }

        /// <summary>
        /// Applies the margin as a share of the final price: precio / (1 - margen/100). For
        /// example, precio 80 with margen 20 gives 80 / 0.8 = 100. When no margin is found, the
        /// price is returned unchanged.
        /// </summary>
        public float getPrecioConMargen(TipoVenta tipoVenta, float precio, string claveVend, string lineaProducto, string cliente)
        {
            float precioConMargen = 0;
            float? margen = getMargen(tipoVenta, claveVend, lineaProducto, cliente);
            if (margen == null)
            {
                precioConMargen = precio;
            }
            else
            {
                precioConMargen = precio / (1 - (margen.Value / 100));
            }
            return precioConMargen;
        }

        public float? getMargen(TipoVenta tipoVenta, string claveVend, string lineaProducto, string cliente)
        {
            float? margen = null;
            // Defaults to true, so types 6 and 7, and other types whose specific lookup finds
            // nothing, query only 'Siempre' policies.
            bool contieneSiempre = true;
            string tipoVentaDescripcion = tipoVenta.Descripcion;
            // Types 1 and 3 use fixed descriptions in place of tipoVenta.Descripcion. Every later
            // query matches policies on this text.
            if (tipoVenta.Clave == 1) tipoVentaDescripcion = "Garantias";
            if (tipoVenta.Clave == 3) tipoVentaDescripcion = "Uso interno";

            switch (tipoVenta.Clave)
            {
                case 1: //garantias
                case 2:
                case 3://Uso interno
                case 4:
                    {
                        // For types 1 to 4 no specific policy is searched. The flag only decides
                        // whether the final query reads the 'Siempre' policies (when at least one
                        // active one exists) or the non-'Siempre' ones.
                        contieneSiempre = containsSiempre(tipoVentaDescripcion);
                    } break;
                // Types 6 and 7 skip every specific lookup and go straight to the 'Siempre' query
                // below.
                case 6:
                case 7:
                    break;
                default: {
                        margen = getMargenByVendLinProdOrClie(claveVend, tipoVentaDescripcion, lineaProducto, cliente);
                    } break;
            }
            // Reached when no specific policy gave a margin. If several rows match, the callback
            // keeps the margin of the last one read, and no rows leaves margen null.
            if (margen == null)
            {
                var query = queryGetMargen(contieneSiempre);
                var parameters = new List<IDataParameter>();
                parameters.Add(new SqlParameter("TipoVenta", tipoVentaDescripcion));

                connectionDb.query(query, (dataReader) =>
                {
                    margen = dataReader.parseToFloat("Margen");
                }, parameters);
            }
            return margen;
        }

        /// <summary>
        /// A seller policy wins outright. Otherwise the counter policies (Mostrador/Taller plus the
        /// given sale type) are tried in this order: non-'Siempre' by product line, non-'Siempre'
        /// by client, 'Siempre' by product line, 'Siempre' by client, then the first 'Siempre'
        /// policy with any filter. The first match in list order gives the margin, and the result
        /// is null when none applies.
        /// </summary>
        private float? getMargenByVendLinProdOrClie(string claveVend, string tipoVentaDescripcion, string lineaProducto, string cliente)
        {
            float? margen = null;
            var politicaVend = getPoliticasByVend(claveVend);
            if (politicaVend != null) margen = politicaVend.Margen;
            else
            {
                var politicasMostrador = getPoliticasByMostrador(tipoVentaDescripcion);
                margen = politicasMostrador.Where(p => !p.Vigencia.Equals("Siempre") && p.Tipo_filtro.Equals("Linea de producto") && p.Filtro.Equals(lineaProducto)).FirstOrDefault()?.Margen;
                if (margen == null) margen = politicasMostrador.Where(p => !p.Vigencia.Equals("Siempre") && p.Tipo_filtro.Equals("Cliente") && p.Filtro.Equals(cliente)).FirstOrDefault()?.Margen;
                if (margen == null) margen = politicasMostrador.Where(p =>p.Vigencia.Equals("Siempre") && p.Tipo_filtro.Equals("Linea de producto") && p.Filtro.Equals(lineaProducto)).FirstOrDefault()?.Margen;
                if (margen == null) margen = politicasMostrador.Where(p => p.Vigencia.Equals("Siempre") && p.Tipo_filtro.Equals("Cliente") && p.Filtro.Equals(cliente)).FirstOrDefault()?.Margen;
                if (margen == null) margen = politicasMostrador.Where(p => p.Vigencia.Equals("Siempre")).FirstOrDefault()?.Margen;
            }
            return margen;
        }

        private string queryGetMargen(bool containsSiempre)
        {
            var query = "";
            query += "SELECT Margen FROM Politicas_de_Descuento WHERE Tipo_venta=@TipoVenta AND Estatus=1 ";
            // The flag switches between the permanent ('Siempre') policies and all others for the
            // same sale type.
            query += containsSiempre ? " AND Vigencia='Siempre'" : " AND Vigencia!='Siempre'";
            return query;
        }

        /// <summary>
        /// True when the count of active 'Siempre' policies for the sale type is above zero. It is
        /// also false if the query returns no row.
        /// </summary>
        private bool containsSiempre(string tipoVenta)
        {
            bool contains = false;
            var query = queryCount();
            var parameters = new List<IDataParameter>();
            parameters.Add(new SqlParameter("@TipoVenta", tipoVenta));
            connectionDb.query(query, (dataReader) =>
            {
                var count = dataReader.parseToInt("Count");
                contains = count > 0;
            }, parameters);
            return contains;
        }

        public string queryCount()
        {
            var tabla = FormatTableDatabase.getTableErp("Politicas_de_Descuento");
            // The table name is inserted with string.Format, while the sale type stays a bound
            // parameter.
            const string query = "SELECT COUNT(*) AS 'Count' FROM " + @"{0}" + " WHERE Tipo_venta=@TipoVenta AND Estatus=1 AND Vigencia='Siempre'";
            return string.Format(query,tabla);
        }

        /// <summary>
        /// Looks for an active policy whose filter type is 'Vendedor' and whose filter equals the
        /// seller key. Null means no such policy exists; with several, the last row read is kept.
        /// </summary>
        private PoliticaDeDescuento getPoliticasByVend(string claveVend)
        {
            var query = queryByVend();
            PoliticaDeDescuento politica = null;
            var parameters = new List<IDataParameter>();
            parameters.Add(new SqlParameter("@VEND", claveVend));
            connectionDb.query(query, (dataReader) =>
            {
                politica = new PoliticaDeDescuento();
                readPolitica(dataReader, politica);
            }, parameters);
            return politica;
        }

        /// <summary>
        /// Returns the active policies for the given sale type and for 'Mostrador/Taller', which
        /// getMargenByVendLinProdOrClie then filters in memory. The list is empty when none exist.
        /// </summary>
        private List<PoliticaDeDescuento> getPoliticasByMostrador(string tipoVenta)
        {
            var query = queryByMostrador();
            var politicas = new List<PoliticaDeDescuento>();
            var parameters = new List<IDataParameter>();
            parameters.Add(new SqlParameter("@TipoVenta", tipoVenta));
            connectionDb.query(query, (dataReader) =>
            {
                var politica = new PoliticaDeDescuento();
                readPolitica(dataReader, politica);
                politicas.Add(politica);
            }, parameters);
            return politicas;
        }
        
        private void readPolitica(IDataReader dataReader, PoliticaDeDescuento politica)
        {
            // Maps the policy columns by name. Estatus is read as a bool, matching the Estatus=1
            // filters used in the queries.
            politica.Folio = dataReader.parseToInt("Folio");
            politica.Fecha = dataReader.parseToDate("Fecha");
            politica.Ingresa = dataReader.parseToString("Ingresa");
            politica.Autoriza = dataReader.parseToString("Autoriza");
            politica.Vigencia = dataReader.parseToString("Vigencia");
            politica.Vigencia2 = dataReader.parseToString("Vigencia2");
            politica.Filtro = dataReader.parseToString("Filtro");
            politica.Estatus = dataReader.parseToBool("Estatus");
            politica.Tipo_venta = dataReader.parseToString("Tipo_venta");
            // The margin is read as a float, so fractional percentages stored in the table are
            // kept here.
            politica.Margen = dataReader.parseToFloat("Margen");
            politica.Tipo_filtro = dataReader.parseToString("Tipo_filtro");
        }

        private string queryByVend()
        {
            var tabla = FormatTableDatabase.getTableErp("Politicas_de_Descuento");
            var query = "";
            query += string.Format("SELECT*FROM {0} WHERE Estatus=1 AND Tipo_Filtro='Vendedor' AND Filtro=@VEND", tabla);
            return query;
        }

        private string queryByMostrador()
        {
            var tabla = FormatTableDatabase.getTableErp("Politicas_de_Descuento");
            var query = "";
            query += "select Vigencia, filtro, Margen, Tipo_filtro from Politicas_de_Descuento where (Tipo_venta = 'Mostrador/Taller' OR Tipo_venta = @TipoVenta ) AND Estatus = 1";
            return query;
        }
    }
}
