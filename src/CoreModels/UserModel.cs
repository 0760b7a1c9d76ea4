/*
 * Plain data holder for a user's Id and Nombre, sent and read through the API.
 */
namespace CoreModels
{
    public class UserModel
    {
        public long Id { get; set; }
        public string Nombre { get; set; }
    }
}
