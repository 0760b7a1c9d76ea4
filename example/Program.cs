/*
 * Runs the client against an API whose base address comes from the first command-line argument. It
 * saves two products, renames one, deletes the other, and lists every product the API holds after
 * each stage.
 */
using CoreApiClient;
using CoreModels;
using System;
using System.Threading.Tasks;

namespace Example
{
    public class Program
    {
        public static async Task Main(string[] args)
        {
            // The base endpoint must end with "/", for example http://127.0.0.1:5000/api/
            var client = new BaseApiClient(new Uri(args[0]));

            // SaveProduct answers with the new id as text, so it is parsed here; a reply that is
            // not a plain number makes long.Parse throw FormatException.
            var pan = long.Parse(await client.SaveProduct(new ProductModel { Nombre = "Pan" }));
            var leche = long.Parse(await client.SaveProduct(new ProductModel { Nombre = "Leche" }));
            await Print(client, "Saved:");

            await client.UpdateProduct(new ProductModel { Id = pan, Nombre = "Pan integral" });
            await client.DeleteProduct(leche);
            await Print(client, "After the update and the delete:");
        }

        private static async Task Print(BaseApiClient client, string title)
        {
            Console.WriteLine(title);
            // The listing shows every product the API returns, including rows saved before this
            // run.
            foreach (var product in await client.GetProducts())
            {
                Console.WriteLine("  {0} {1}", product.Id, product.Nombre);
            }
        }
    }
}
