/*
 * Plain data holder for a permiso's Id and Nombre, sent and read through the API.
 */
namespace CoreModels
{
    public class PermisoModel
    {
        public long Id { get; set; }
        public string Nombre { get; set; }
    }
}
