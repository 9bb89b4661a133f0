namespace Model.Entities
{
    /// <summary>
    /// A department with its movements for the RVU period, grouped in one Minve.
    /// </summary>
    public class RvuDepartamento : Departamento
    {
        public Minve Minve { get; set; }
    }
}
