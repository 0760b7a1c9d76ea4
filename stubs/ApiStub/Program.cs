// Stand-in for the web API that CoreApiClient talks to; it is not the real service. It keeps the
// rows of each entity in memory as JSON objects and serves only the routes BaseApiClient calls.
using System.Text.Json.Nodes;

namespace ApiStub
{
    public class Program
    {
        public static void Main(string[] args)
        {
            Build(args).Run();
        }

        public static WebApplication Build(string[] args)
        {
            var app = WebApplication.CreateBuilder(args).Build();
            MapEntity(app, "Producto", "Productos", HttpMethods.Put, "editarProducto");
            MapEntity(app, "Rol", "Roles", HttpMethods.Put, "editarRol");
            MapEntity(app, "Permiso", "Permisos", HttpMethods.Put, "editarPermiso");
            MapEntity(app, "RolPermiso", "RolPermisos", HttpMethods.Put, "editarRolPermiso");
            MapEntity(app, "Usuario", "Usuarios", HttpMethods.Post, "actualizarUsuario");
            return app;
        }

        private static void MapEntity(WebApplication app, string entity, string plural,
            string updateMethod, string updateRoute)
        {
            var rows = new List<JsonObject>();

            app.MapGet($"api/{entity}/obtener{plural}", () =>
            {
                lock (rows)
                {
                    return Results.Json(rows);
                }
            });

            app.MapPost($"api/{entity}/agregar{entity}", (JsonObject row) =>
            {
                lock (rows)
                {
                    long id = rows.Select(IdOf).DefaultIfEmpty(0).Max() + 1;
                    row["Id"] = id;
                    rows.Add(row);
                    return Results.Json(id);
                }
            });

            app.MapMethods($"api/{entity}/{updateRoute}", new[] { updateMethod }, (JsonObject row) =>
            {
                lock (rows)
                {
                    long id = IdOf(row);
                    int index = rows.FindIndex(r => IdOf(r) == id);
                    if (index < 0)
                        return Results.NotFound();

                    rows[index] = row;
                    return Results.Json(id);
                }
            });

            app.MapGet($"api/{entity}/eliminar{entity}/{{id}}", (long id) =>
            {
                lock (rows)
                {
                    return Results.Json(rows.RemoveAll(r => IdOf(r) == id));
                }
            });
        }

        private static long IdOf(JsonObject row)
        {
            return row["Id"]?.GetValue<long>() ?? 0;
        }
    }
}
