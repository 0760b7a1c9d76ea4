/*
 * Plain data holder for a rol's Id and Nombre, sent and read through the API.
 */
namespace CoreModels
{
    public class RolModel
    {
        public long Id { get; set; }
        public string Nombre { get; set; }
    }
}
