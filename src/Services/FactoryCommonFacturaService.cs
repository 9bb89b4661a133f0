/*
 * Helpers for building invoices. One copies a customer's address and tax data into an InfCli and
 * blanks the fields ClienteSae does not supply. The other saves an optional invoice observation,
 * taking its key from the control row's observation counter.
 */
using Model.Entities;
using System;
using Model.Abstract;

namespace Model.Services
{
    public class FactoryCommonFacturaService
    {


        /// <summary>
        /// datosMostrador becomes CVE_INFO as text; Cruzamientos, Cruzamientos2, Curp, CveZona and
        /// Referdir are always empty.
        /// </summary>
        public static InfCli getInfCli(ClienteSae cliente,int datosMostrador)
        {
            InfCli infCli = new InfCli();
            infCli.CVE_INFO = datosMostrador.ToString();
            infCli.Nombre = cliente.NOMBRE;
            infCli.Calle = cliente.CALLE;
            infCli.NumInt = cliente.NUMINT;
            infCli.NumExt = cliente.NUMEXT;
            infCli.Cruzamientos = "";
            infCli.Cruzamientos2 = "";
            infCli.Colonia = cliente.COLONIA;
            infCli.Pob = cliente.LOCALIDAD;
            infCli.Curp = "";
            infCli.CveZona = "";
            infCli.Referdir = "";
            infCli.Codigo = cliente.CODIGO;
            infCli.Estado = cliente.ESTADO;
            infCli.Pais = cliente.PAIS;
            infCli.Municipio = cliente.MUNICIPIO;
            infCli.Rfc = cliente.RFC;
            return infCli;
        }


        /// <summary>
        /// Returns 0 and writes nothing when there is no observation text. Otherwise it advances
        /// tblControl.UltimaClaveObservacion in memory only, e.g. 41 becomes 42, saved as "42" and
        /// returned, so the caller must persist the control row. A failed save throws, and the
        /// counter is left advanced.
        /// </summary>
        public static int saveObservacion(IOBS_DOCFRepository observacionRepository, Observacion observacion, TblControlFACTF tblControl)
        {
            int claveObservacionActual = 0;
            if (!string.IsNullOrEmpty(observacion?.Content))
            {
                OBS_DOCF facturaObs = new OBS_DOCF { STR_OBS = observacion.Content };

                facturaObs.CVE_OBS = (tblControl.UltimaClaveObservacion += 1).ToString();
                if (observacionRepository.Save(facturaObs))
                {
                    claveObservacionActual = tblControl.UltimaClaveObservacion;
                }
                else
                {
                    string msg = string.Format("Error al guardar observacion. Se intento guardar en OBS_DOCF. {0}", tblControl.UltimaClaveObservacion);
                    throw new Exception(msg);
                }
            }
            return claveObservacionActual;

        }
    }
}
