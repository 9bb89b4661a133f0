/*
 * Fills a remision XML template with one purchase document and writes the result to a file the
 * caller names. Build loads the template named by Filename and stamps CHANGE_LOG attributes on the
 * first two PARAMS elements, sized to the number of line items. It then appends a ROWDATA element
 * holding one header ROW, with a dtfield element inside that ROW carrying one ROWdtfield per line
 * item. Values come from XmlCompra and XmlCompraPartida as attribute strings. CVE_CLPV comes from
 * configuration, which SqlConfiguracionRepository reads again on every build.
 */
using Model.Abstract;
using Model.Entities;
using System;
using System.Collections.Generic;
using System.Xml;

namespace Model.Concrete
{
    public class XmlBaseRemision : IBuildXmlCompra
    {
        /// <summary>
        /// Template path. The constructor sets it from AppConfig.PathXmlRemision, and Build reads
        /// it only when loading, so a caller may replace it first.
        /// </summary>
        public string Filename { get; set; }        

        public XmlBaseRemision()
        {
            Filename = AppConfig.PathXmlRemision;
        }

        /// <summary>
        /// If any step throws, this logs the exception to the console and returns false. Failures
        /// include a missing template, a null value or a failed save. Save is the last step, so an
        /// earlier failure leaves fullName untouched.
        /// </summary>
        public bool Build(XmlCompra compra, string fullName)
        {
            bool res = true;
            try
            {
                XmlDocument root = new XmlDocument();
                // With no resolver, loading does not fetch external DTDs or entities that the
                // template references.
                root.XmlResolver = null;
                root.Load(Filename);

                setChangeLogHeader(compra, root);
                setChangeLogRows(compra, root);

                XmlNode nodeRowData = root.CreateNode(XmlNodeType.Element, "ROWDATA", null);
                XmlNode nodeRow = root.CreateNode(XmlNodeType.Element, "ROW", null);
                setNodeRow(nodeRow, compra);
                nodeRowData.AppendChild(nodeRow);

                XmlNode nodeRowField = root.CreateNode(XmlNodeType.Element, "dtfield", null);
                setNodeRowPartidas(root, nodeRowField, compra.Partidas);
                nodeRow.AppendChild(nodeRowField);               

                root.DocumentElement.AppendChild(nodeRowData);

                string f = fullName;
                root.Save(f);
            }
            catch (Exception ex)
            {
                res = false;
                Console.WriteLine("Error: {0}", ex);
            }
            return res;
        }       

        /// <summary>
        /// Builds one "&lt;n&gt; 0 4" triple per line item, numbered from 1. Two items give "1 0 4
        /// 2 0 4", and an empty list gives an empty attribute.
        /// </summary>
        private void setChangeLogHeader(XmlCompra compra, XmlDocument root)
        {
            string changelog = "";
            int i = 1;
            foreach (var p in compra.Partidas)
			{
                changelog += string.Format("{0} 0 4 ", i);
                i++;
			}

            changelog = changelog.TrimEnd();

            try
            {
                // Targets the first PARAMS element in document order. If the template has none,
                // the exception is only logged and Build continues without this attribute.
                XmlNode nodeHeaderChangeLog = root.GetElementsByTagName("PARAMS")[0];
                ((XmlElement)nodeHeaderChangeLog).SetAttribute("CHANGE_LOG", changelog);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error al cargar nodo: {0}", ex);         
            }
        }

        /// <summary>
        /// Starts with a fixed "1 0 4" and adds " 1 1 64" per line item. Two items give "1 0 4 1 1
        /// 64 1 1 64", and no items leave "1 0 4".
        /// </summary>
        private void setChangeLogRows(XmlCompra compra, XmlDocument root)
        {
            string changelog = "1 0 4";

            foreach (var p in compra.Partidas)
            {
                changelog += " 1 1 64";
            }

            changelog = changelog.TrimEnd();

            try
            {

                // Targets the second PARAMS element, so the template must contain at least two.
                // Otherwise the failure is only logged.
                XmlNode nodeRowChangeLog = root.GetElementsByTagName("PARAMS")[1];
                ((XmlElement)nodeRowChangeLog).SetAttribute("CHANGE_LOG", changelog);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error al cargar nodo: {0}", ex);
            }
        }

        /// <summary>
        /// Writes the header attributes. RowState is fixed at "4" and ESQUEMA at "0" whatever
        /// compra.Esquema holds, and SU_REFER is trimmed. Numbers use ToString with the current
        /// culture. A null property reached by ToString or Trim throws here, and Build's catch
        /// handles it.
        /// </summary>
        private void setNodeRow(XmlNode nodeRow, XmlCompra compra)
        {
            Configuracion config = getConfig();
            ((XmlElement)nodeRow).SetAttribute("RowState", "4");
            ((XmlElement)nodeRow).SetAttribute("CVE_CLPV", config.Sucursales.Matriz);
            ((XmlElement)nodeRow).SetAttribute("NUM_ALM", compra.NumAlma);
            compra.Esquema = compra.Esquema;
            ((XmlElement)nodeRow).SetAttribute("ESQUEMA", "0");
            ((XmlElement)nodeRow).SetAttribute("DES_TOT", compra.DescTotal.ToString());
            ((XmlElement)nodeRow).SetAttribute("DES_FIN", compra.DescFin.ToString());
            ((XmlElement)nodeRow).SetAttribute("NUM_MONED", compra.NumeroMoneda.ToString());
            ((XmlElement)nodeRow).SetAttribute("TIPCAMB", compra.TipoCambio.ToString());
            ((XmlElement)nodeRow).SetAttribute("STR_OBS", compra.Observacion.ToString());
            ((XmlElement)nodeRow).SetAttribute("ENTREGA", compra.Entrega.ToString());
            ((XmlElement)nodeRow).SetAttribute("SU_REFER", compra.SuReferencia.Trim().ToString());
            ((XmlElement)nodeRow).SetAttribute("TOT_IND", compra.TotalInd.ToString());
            ((XmlElement)nodeRow).SetAttribute("MODULO", compra.Modulo.ToString());
        }

        /// <summary>
        /// Appends one ROWdtfield per item in list order. An empty list leaves dtfield with no
        /// children.
        /// </summary>
        private void setNodeRowPartidas(XmlDocument root, XmlNode nodeRow, List<XmlCompraPartida> partidas)
        {
            foreach (var p in partidas)
            {
                XmlNode row = root.CreateNode(XmlNodeType.Element, "ROWdtfield", null);
                setNodeRowPartida(row, p);
                nodeRow.AppendChild(row);
            }
        }

        /// <summary>
        /// Copies item values as attributes. IMPU1 to IMPU4 and IMP1APLA to IMP4APLA are always
        /// written as "0" instead of taken from the item, and RowState comes from the item rather
        /// than a fixed value.
        /// </summary>
        private void setNodeRowPartida(XmlNode nodeRow, XmlCompraPartida partida)
        {
            ((XmlElement)nodeRow).SetAttribute("RowState", partida.RowState.ToString());
            ((XmlElement)nodeRow).SetAttribute("CANT", partida.Cantidad.ToString());
            ((XmlElement)nodeRow).SetAttribute("CVE_ART", partida.Clave.ToString());
            ((XmlElement)nodeRow).SetAttribute("DESC1", partida.Desc1.ToString());
            ((XmlElement)nodeRow).SetAttribute("IMPU1", "0");
            ((XmlElement)nodeRow).SetAttribute("IMPU2", "0");
            ((XmlElement)nodeRow).SetAttribute("IMPU3", "0");
            ((XmlElement)nodeRow).SetAttribute("IMPU4", "0");
            ((XmlElement)nodeRow).SetAttribute("PREC", partida.Precio.ToString());
            ((XmlElement)nodeRow).SetAttribute("NUM_ALM", partida.NumAlma.ToString());
            ((XmlElement)nodeRow).SetAttribute("STR_OBS", partida.Observacion.ToString());
            ((XmlElement)nodeRow).SetAttribute("REG_GPOPROD", partida.RegGpoProd.ToString());
            ((XmlElement)nodeRow).SetAttribute("COSTO", partida.Costo.ToString());
            ((XmlElement)nodeRow).SetAttribute("TIPO_PROD", partida.TipoProd.ToString());
            ((XmlElement)nodeRow).SetAttribute("TIPO_ELEM", partida.TipoElem.ToString());
            ((XmlElement)nodeRow).SetAttribute("MINDIRECTO", partida.MinDirecto.ToString());
            ((XmlElement)nodeRow).SetAttribute("TIP_CAM", partida.TipoCambio.ToString());
            ((XmlElement)nodeRow).SetAttribute("FACT_CONV", partida.FactConv.ToString());
            ((XmlElement)nodeRow).SetAttribute("UNI_VENTA", partida.UniVenta.ToString());
            ((XmlElement)nodeRow).SetAttribute("IMP1APLA", "0");
            ((XmlElement)nodeRow).SetAttribute("IMP2APLA", "0");
            ((XmlElement)nodeRow).SetAttribute("IMP3APLA", "0");
            ((XmlElement)nodeRow).SetAttribute("IMP4APLA", "0");
            ((XmlElement)nodeRow).SetAttribute("PREC_SINREDO", partida.PrecioSinRedo.ToString());
            ((XmlElement)nodeRow).SetAttribute("COST_SINREDO", partida.CostoSinRedo.ToString());
            ((XmlElement)nodeRow).SetAttribute("LINK_FIELD", partida.LinkField.ToString());
        }

        /// <summary>
        /// Creates a new SqlConfiguracionRepository on each call. setNodeRow dereferences
        /// Sucursales on the result, so a null configuration makes the build fail.
        /// </summary>
        public Configuracion getConfig()
        {
            SqlConfiguracionRepository repository = new SqlConfiguracionRepository();
            Configuracion config = repository.getConfiguracion();
            return config;
        }
    }
}
