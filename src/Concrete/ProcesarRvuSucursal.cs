/*
 * Consolidates a branch's RVU records into one row per product code, then appends a total row.
 * procesar groups Registros by Codigo and seeds each row from the group's first record with
 * copyFirst. It then computes four net costs, net sales and net quantity. Each figure is the sum
 * over matching records minus the sum over returns. Records count as matching when their concept
 * is the configured one or "56". Returns are concepts "4" or "2". Both must also carry the
 * configured CLAVE_CLPV. Registros must be assigned before procesar is called.
 */
using Model.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Model.Concrete
{
    public class ProcesarRvuSucursal
    {
        /// <summary>
        /// Supplies the concept codes and client/provider keys for the four cost categories: sales
        /// (CostoVtaTM/CostoVtaClpv), Md, Ci and Falt.
        /// </summary>
        private ConfiguracionRVU configuracionRvu;
        public List<RegistroRVU> Registros { get; set; }

        public ProcesarRvuSucursal(ConfiguracionRVU configuracionRvu)
        {
            this.configuracionRvu = configuracionRvu;
        }

        public List<RegistroRVUConsolidado_Sucursal> procesar()
        {
            // GroupBy keeps the order in which each code first appears in Registros, so the output
            // rows follow that order.
            List<RegistroRVUConsolidado_Sucursal> resultado =
                (from r in Registros
                 group r by r.Codigo into g
                 select copyFirst(g)
                ).ToList();
            foreach(var item in resultado)
            {
                // Each sum rescans the whole Registros list for the item's code. CVE_CPTO is
                // compared as a string and CLAVE_CLPV is trimmed before matching the configured
                // key.
                var sumaCostoCantidad_Sucursal = (
                    from r in Registros
                    where r.Codigo.Equals(item.Codigo) && (r.CVE_CPTO.ToString().Equals(configuracionRvu.CostoVtaTM) || r.CVE_CPTO.ToString().Equals("56")) && r.CLAVE_CLPV.Trim().Equals(configuracionRvu.CostoVtaClpv)
                    select r.Cant * r.Costo           
                ).Sum();
                var sumaPrecioCantidad_Sucursal = (
                    from r in Registros
                    where r.Codigo.Equals(item.Codigo) && (r.CVE_CPTO.ToString().Equals(configuracionRvu.CostoVtaTM) || r.CVE_CPTO.ToString().Equals("56")) && r.CLAVE_CLPV.Trim().Equals(configuracionRvu.CostoVtaClpv)
                    select r.Cant * r.Precio
                ).Sum();
                var sumaCantidad_Sucursal = (
                    from r in Registros
                    where r.Codigo.Equals(item.Codigo) && (r.CVE_CPTO.ToString().Equals(configuracionRvu.CostoVtaTM) || r.CVE_CPTO.ToString().Equals("56")) && r.CLAVE_CLPV.Trim().Equals(configuracionRvu.CostoVtaClpv)
                    select r.Cant
                ).Sum();
                // Return lines use fixed concepts "4" and "2" with the same client/provider key,
                // and are subtracted below. Example: a sale line with Cant 10, Costo 5, Precio 8
                // and a return line with Cant 2, Costo 5, Precio 8 give SUC_Cto_Vta 50 − 10 = 40,
                // SUC_Vta_Neta 80 − 16 = 64 and SUC_Cant 10 − 2 = 8.
                var sumaCantidadNegativos_Sucursal = (
                    from r in Registros
                    where r.Codigo.Equals(item.Codigo) && (r.CVE_CPTO.ToString().Equals("4") || r.CVE_CPTO.ToString().Equals("2")) && r.CLAVE_CLPV.Trim().Equals(configuracionRvu.CostoVtaClpv)
                    select r.Cant * r.Costo
                ).Sum();

                var sumaPrecioCantidadNEgativos_Sucursal = (
                    from r in Registros
                    where r.Codigo.Equals(item.Codigo) && (r.CVE_CPTO.ToString().Equals("4") || r.CVE_CPTO.ToString().Equals("2")) && r.CLAVE_CLPV.Trim().Equals(configuracionRvu.CostoVtaClpv)
                    select r.Cant * r.Precio
                ).Sum();
                var sumaCantidadNegativosSucursal = (
                    from r in Registros
                    where r.Codigo.Equals(item.Codigo) && (r.CVE_CPTO.ToString().Equals("4") || r.CVE_CPTO.ToString().Equals("2")) && r.CLAVE_CLPV.Trim().Equals(configuracionRvu.CostoVtaClpv)
                    select r.Cant
                ).Sum();
                item.SUC_Cto_Vta = sumaCostoCantidad_Sucursal - sumaCantidadNegativos_Sucursal;
                item.SUC_Vta_Neta = sumaPrecioCantidad_Sucursal - sumaPrecioCantidadNEgativos_Sucursal;
                item.SUC_Cant = sumaCantidad_Sucursal - sumaCantidadNegativosSucursal;

                // The Md, Ci and Falt costs follow the same positive-minus-returns pattern. They
                // only net Cant × Costo and use their own concept code and client/provider key.
                var sumaCostMod_Sucursal = (
                    from r in Registros
                    where r.Codigo.Equals(item.Codigo) && (r.CVE_CPTO.ToString().Equals(configuracionRvu.CostoMdTM) || r.CVE_CPTO.ToString().Equals("56")) && r.CLAVE_CLPV.Trim().Equals(configuracionRvu.CostoMdClpv)
                    select r.Cant * r.Costo
                ).Sum();

                var sumaCostMod_SucursalNegativos = (
                    from r in Registros
                    where r.Codigo.Equals(item.Codigo) && (r.CVE_CPTO.ToString().Equals("4") || r.CVE_CPTO.ToString().Equals("2")) && r.CLAVE_CLPV.Trim().Equals(configuracionRvu.CostoMdClpv)
                    select r.Cant * r.Costo
                ).Sum();
                item.SUC_Cto_Md = sumaCostMod_Sucursal - sumaCostMod_SucursalNegativos;


                var sumaCostoInt_Sucursal = (
                    from r in Registros
                    where r.Codigo.Equals(item.Codigo) && (r.CVE_CPTO.ToString().Equals(configuracionRvu.CostoCiTM) || r.CVE_CPTO.ToString().Equals("56")) && r.CLAVE_CLPV.Trim().Equals(configuracionRvu.CostoCiClpv)
                    select r.Cant * r.Costo
                ).Sum();
                
                var sumaCostoIntNegativos_Sucursal = (
                    from r in Registros
                    where r.Codigo.Equals(item.Codigo) && (r.CVE_CPTO.ToString().Equals("4") || r.CVE_CPTO.ToString().Equals("2")) && r.CLAVE_CLPV.Trim().Equals(configuracionRvu.CostoCiClpv)
                    select r.Cant * r.Costo
                ).Sum();
                item.SUC_Cto_Ci = sumaCostoInt_Sucursal - sumaCostoIntNegativos_Sucursal;


                var sumaCostoFlete_Sucursal = (
                    from r in Registros
                    where r.Codigo.Equals(item.Codigo) && (r.CVE_CPTO.ToString().Equals(configuracionRvu.CostoFaltTM) || r.CVE_CPTO.ToString().Equals("56")) && r.CLAVE_CLPV.Trim().Equals(configuracionRvu.CostoFaltClpv)
                    select r.Cant * r.Costo
                ).Sum();

                var sumaCostoFleteNegativos_Sucural = (
                   from r in Registros
                   where r.Codigo.Equals(item.Codigo) && (r.CVE_CPTO.ToString().Equals("4") || r.CVE_CPTO.ToString().Equals("2")) && r.CLAVE_CLPV.Trim().Equals(configuracionRvu.CostoFaltClpv)
                   select r.Cant * r.Costo
               ).Sum();
                item.SUC_Cto_Falt = sumaCostoFlete_Sucursal - sumaCostoFleteNegativos_Sucural;
            }
            // The total row is appended last; it holds the sums of the six figures (SUC_Cto_Vta, SUC_Cto_Md,
            // SUC_Cto_Ci, SUC_Cto_Falt, SUC_Vta_Neta, SUC_Cant) and nothing else.
            RegistroRVUConsolidado_Sucursal registroTotal = getRegistroTotal(resultado);
            resultado.Add(registroTotal);
            return resultado;
        }

        /// <summary>
        /// Sums only the per-product rows passed in. For an empty list every total is 0, so
        /// procesar still returns one row.
        /// </summary>
        RegistroRVUConsolidado_Sucursal getRegistroTotal(List<RegistroRVUConsolidado_Sucursal> registros)
        {
            var registroTotal = new RegistroRVUConsolidado_Sucursal();
            registroTotal.SUC_Cto_Vta = registros.Sum(r => r.SUC_Cto_Vta);
            registroTotal.SUC_Cto_Md = registros.Sum(r => r.SUC_Cto_Md);
            registroTotal.SUC_Cto_Ci = registros.Sum(r => r.SUC_Cto_Ci);
            registroTotal.SUC_Cto_Falt = registros.Sum(r => r.SUC_Cto_Falt);
            registroTotal.SUC_Vta_Neta = registros.Sum(r => r.SUC_Vta_Neta);
            registroTotal.SUC_Cant = registros.Sum(r => r.SUC_Cant);
            return registroTotal;
        }
        /// <summary>
        /// A group produced by GroupBy always has at least one element, so registro is that code's
        /// first record in list order. Its descriptive fields stand for the whole group.
        /// CostoUltimo falls back to 0 when the record has no value.
        /// </summary>
        private RegistroRVUConsolidado_Sucursal copyFirst(IGrouping<string, RegistroRVU> g)
        {
            var consolidado = new RegistroRVUConsolidado_Sucursal();
            var registro = g.FirstOrDefault();
            consolidado.Codigo = g.Key;
            consolidado.Descripcion = registro?.Descripcion;
            consolidado.Linea = registro?.Linea;
            consolidado.Familia = registro?.Familia;
            consolidado.Proveedor = registro?.Proveedor;
            consolidado.CostoUltimo = registro?.CostoUltimo ?? 0;
            return consolidado;
        }
    }
}
