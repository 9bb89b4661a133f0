/*
 * Per-branch consolidated row: the stored inputs are cost components, net sales, quantity sold,
 * stock and the shortage cost before the physical inventory, and every other SUC_ figure is
 * derived from them on read. The costs sum into SUC_Cto_Total, which drives profit and margins;
 * quantity and net sales give a unit value that converts shortage amounts into pieces. Only the
 * margins, SUC_Util_Neta and SUC_Rotacion guard against zero; the other ratios use float division,
 * which yields infinity or NaN instead of throwing when the divisor is zero.
 */
using System;

namespace Model.Entities
{
    public class RegistroRVUConsolidado_Sucursal
    {
        public string Codigo { get; set; }
        public string Descripcion { get; set; }
        public string DD { get; set; }
        public string Linea { get; set; }
        public string Lin { get; set; }
        public string Familia { get; set; }
        public string Proveedor { get; set; }

        public float CostoUltimo { get; set; }

        public float SUC_Cto_Vta { get; set; }
        public float SUC_Cto_Md { get; set; }
        public float SUC_Cto_Ci { get; set; }
        public float SUC_Cto_Falt { get; set; }

        public float SUC_Cto_Total
        {
            get
            {
                // Example: 60 + 5 + 3 + 2 = 70; with SUC_Vta_Neta 100, SUC_Util_Op is 30 and
                // SUC_Mg_Op is 30.
                return SUC_Cto_Vta + SUC_Cto_Md + SUC_Cto_Ci + SUC_Cto_Falt;
            }
        }

        public float SUC_Vta_Neta { get; set; }

        public float SUC_Util_Op
        {
            get
            {
                return (SUC_Vta_Neta - SUC_Cto_Total);
            }
        }

        public float SUC_Mg_Op
        {
            get
            {
                if (SUC_Vta_Neta == 0)
                {
                    return 0.0f;
                }
                else
                {
                    return (SUC_Util_Op / SUC_Vta_Neta * 100);
                }
            }
        }

        public float SUC_Util_Neta
        {
            get
            {
                // Same as SUC_Util_Op, except that a zero total cost returns 0 instead of the full
                // net sales.
                if (SUC_Cto_Total == 0)
                {
                    return 0.0f;
                }
                else
                {
                    return SUC_Vta_Neta - SUC_Cto_Total;
                }
            }
        }

        public float SUC_Mg_Neto
        {
            get
            {
                if (SUC_Vta_Neta == 0)
                {
                    return 0.0f;
                }
                else
                {
                    float SUC_Mg_Neto = (SUC_Util_Neta / SUC_Vta_Neta) * 100;
                    return SUC_Mg_Neto;
                }
            }
        }

        public float SUC_Cant { get; set; }
        public float SUC_Existencia { get; set; }

        public float SUC_Rotacion
        {
			get
			{
				float SUC_Rotacion = 0;
				try{
	                // Stock divided by quantity sold, and 0 when either is 0. Example: 50 in stock
	                // and 10 sold give 5.
	                if (SUC_Existencia == 0 || SUC_Cant == 0)
	                {
	                    SUC_Rotacion = 0;
	                }
					else
					{
						SUC_Rotacion = (SUC_Existencia / SUC_Cant);
					}
				}
				catch(Exception ex)
				{
					Console.WriteLine(string.Format("Ex: {0}", ex));
				}
				return SUC_Rotacion;
			}
		}
		
        public float SUC_Cto_Unitario
        {
            get
            {
                // Net sales per unit sold, since SUC_Vta_Rvu_Periodo is SUC_Vta_Neta. Example:
                // 1000 over 100 gives 10.
                return SUC_Vta_Rvu_Periodo / SUC_Cant;
            }
        }

        public float SUC_Vta_Rvu_Periodo
        {
            get
            {
                return SUC_Vta_Neta;
            }
        }

        public float SUC_Cto_Falt_AntesInventario { get; set; }

        public float SUC_DifImporte2doConteo
        {
            get
            {
                float SUC_DifImporte2doConteo = SUC_Cto_Falt_DespuesInventario - SUC_Cto_Falt_AntesInventario;
                return SUC_DifImporte2doConteo;
            }
        }

        public float SUC_Cto_Falt_DespuesInventario
        {
            get
            {
                // The post-inventory shortage is the stored SUC_Cto_Falt, so only the
                // pre-inventory value is a separate input.
                return SUC_Cto_Falt;
            }
        }

        public float CtoFaltante_Entre_VtaPeriodo
        {
            get
            {
                return SUC_Cto_Falt_DespuesInventario / SUC_Vta_Neta;
            }
        }

        public float CtoFaltEntreCtoInventarioGral
        {
            get
            {
                return SUC_Cto_Falt_AntesInventario / SUC_Cto_Falt_DespuesInventario;
            }
        }

        public float SUC_Pzas_Vendidas
        {
            get
            {
                return SUC_Cant;
            }
        }

        public float SUC_Pzas_MermadasPrevioInventarioGral
        {
            get
            {
                // Shortage amounts become pieces when divided by the unit value. Continuing the
                // example: 50 before and 30 after give 5 and 3 pieces, 8 in total, 0.08 per piece
                // sold, and 3 / 8 = 0.375 for the last ratio.
                return SUC_Cto_Falt_AntesInventario / SUC_Cto_Unitario;
            }
        }

        public float SUC_Pzas_MermadasInventarioFisico
        {
            get
            {
                return SUC_Cto_Falt_DespuesInventario / SUC_Cto_Unitario;
            }
        }

        public float SUC_MermasTotalesPeriodo
        {
            get
            {
                return SUC_Pzas_MermadasPrevioInventarioGral + SUC_Pzas_MermadasInventarioFisico;
            }
        }

        public float SUC_MermasPeriodoEntreVtaPeriodo
        {
            get
            {
                return SUC_MermasTotalesPeriodo / SUC_Pzas_Vendidas;
            }
        }

        public float SUC_MermasRegRotativo_VS_MermaInventarioGral
        {
            get
            {
                return SUC_Pzas_MermadasInventarioFisico / SUC_MermasTotalesPeriodo;
            }
        }
    }
}
