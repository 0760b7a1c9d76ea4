/*
 * Row with its own Id plus IdRol and IdPermiso numbers, exchanged with the API.
 */
namespace CoreModels
{
    public class RolPermisoModel
    {
        public long Id { get; set; }
        public long IdRol { get; set; }
        public long IdPermiso { get; set; }
    }
}
