/*
 * Plain data holder for a product's Id and Nombre, sent and read through the API.
 */
namespace CoreModels
{
    public class ProductModel
    {
        public long Id { get; set; }
        public string Nombre { get; set; }
    }
}
