/*
 * Carries one Fecha value, which is DateTime.MinValue until a caller sets it.
 */
using System;

namespace Model.Entities
{
    public class RegistroHistorialRemisiones
    {
        public DateTime Fecha { get; set; }
    }
}
