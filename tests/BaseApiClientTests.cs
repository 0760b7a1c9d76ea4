using CoreApiClient;
using CoreModels;
using Microsoft.AspNetCore.Builder;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;

namespace CoreApiClient.Tests
{
    /// <summary>
    /// Starts the stand-in API once on a free loopback port for all the tests of a class.
    /// </summary>
    public class ApiStubFixture : IAsyncLifetime
    {
        /// <summary>
        /// Built and started in InitializeAsync; DisposeAsync stops the server, and its rows are
        /// lost with it.
        /// </summary>
        private WebApplication _app;
        /// <summary>
        /// Null until xUnit has awaited InitializeAsync, which it does before building the test
        /// class that receives this fixture.
        /// </summary>
        public Uri BaseEndpoint { get; private set; }

        public async Task InitializeAsync()
        {
            // Port 0 lets the operating system pick a free port, so parallel runs do not collide.
            // Raising the log level keeps request logging out of the test output.
            _app = ApiStub.Program.Build(new[] { "--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default=Warning" });
            await _app.StartAsync();
            // Urls holds the address actually bound once the server has started, so the real port
            // is read here rather than the 0 that was requested.
            BaseEndpoint = new Uri(_app.Urls.First() + "/api/");
        }

        public async Task DisposeAsync()
        {
            await _app.DisposeAsync();
        }
    }

    /// <summary>
    /// xUnit builds a new instance, and so a new BaseApiClient, for each test, while the fixture
    /// and its stored rows live for the whole class.
    /// </summary>
    public class BaseApiClientTests : IClassFixture<ApiStubFixture>
    {
        private readonly BaseApiClient _client;

        public BaseApiClientTests(ApiStubFixture stub)
        {
            _client = new BaseApiClient(stub.BaseEndpoint);
        }

        [Fact]
        public async Task Products()
        {
            // Ids are taken from the save replies rather than assumed, so the test does not depend
            // on which numbers the stub hands out.
            var first = long.Parse(await _client.SaveProduct(new ProductModel { Nombre = "Pan" }));
            var second = long.Parse(await _client.SaveProduct(new ProductModel { Nombre = "Leche" }));
            // Expects exactly these two rows in save order, which holds only while no other test
            // in this class writes products.
            Assert.Equal(new[] { (first, "Pan"), (second, "Leche") }, (await _client.GetProducts()).Select(p => (p.Id, p.Nombre)));

            await _client.UpdateProduct(new ProductModel { Id = first, Nombre = "Queso" });
            Assert.Equal("Queso", (await _client.GetProducts()).Single(p => p.Id == first).Nombre);

            // The reply is the count of rows removed, sent back as the text "1".
            Assert.Equal("1", await _client.DeleteProduct(second));
            Assert.Equal(new[] { first }, (await _client.GetProducts()).Select(p => p.Id));
        }

        [Fact]
        public async Task Roles()
        {
            var first = long.Parse(await _client.SaveRol(new RolModel { Nombre = "Admin" }));
            var second = long.Parse(await _client.SaveRol(new RolModel { Nombre = "Lector" }));
            Assert.Equal(new[] { (first, "Admin"), (second, "Lector") }, (await _client.GetRoles()).Select(r => (r.Id, r.Nombre)));

            await _client.UpdateRol(new RolModel { Id = first, Nombre = "Editor" });
            Assert.Equal("Editor", (await _client.GetRoles()).Single(r => r.Id == first).Nombre);

            Assert.Equal("1", await _client.DeleteRol(second));
            Assert.Equal(new[] { first }, (await _client.GetRoles()).Select(r => r.Id));
        }

        [Fact]
        public async Task Permisos()
        {
            var first = long.Parse(await _client.SavePermiso(new PermisoModel { Nombre = "Leer" }));
            var second = long.Parse(await _client.SavePermiso(new PermisoModel { Nombre = "Borrar" }));
            Assert.Equal(new[] { (first, "Leer"), (second, "Borrar") }, (await _client.GetPermisos()).Select(p => (p.Id, p.Nombre)));

            await _client.UpdatePermiso(new PermisoModel { Id = first, Nombre = "Escribir" });
            Assert.Equal("Escribir", (await _client.GetPermisos()).Single(p => p.Id == first).Nombre);

            Assert.Equal("1", await _client.DeletePermiso(second));
            Assert.Equal(new[] { first }, (await _client.GetPermisos()).Select(p => p.Id));
        }

        [Fact]
        public async Task RolPermisos()
        {
            var first = long.Parse(await _client.SaveRolPermiso(new RolPermisoModel { IdRol = 1, IdPermiso = 2 }));
            var second = long.Parse(await _client.SaveRolPermiso(new RolPermisoModel { IdRol = 3, IdPermiso = 4 }));
            // IdRol and IdPermiso are arbitrary numbers; the stub does not check them against
            // stored roles or permissions.
            Assert.Equal(new[] { (first, 1L, 2L), (second, 3L, 4L) }, (await _client.GetRolPermiso()).Select(l => (l.Id, l.IdRol, l.IdPermiso)));

            await _client.UpdateRolPermiso(new RolPermisoModel { Id = first, IdRol = 1, IdPermiso = 5 });
            Assert.Equal(5, (await _client.GetRolPermiso()).Single(l => l.Id == first).IdPermiso);

            Assert.Equal("1", await _client.DeleteRolPermiso(second));
            Assert.Equal(new[] { first }, (await _client.GetRolPermiso()).Select(l => l.Id));
        }

        [Fact]
        public async Task Users()
        {
            var first = long.Parse(await _client.SaveUser(new UserModel { Nombre = "Ana" }));
            var second = long.Parse(await _client.SaveUser(new UserModel { Nombre = "Luis" }));
            Assert.Equal(new[] { (first, "Ana"), (second, "Luis") }, (await _client.GetUsers()).Select(u => (u.Id, u.Nombre)));

            await _client.UpdateUser(new UserModel { Id = first, Nombre = "Eva" });
            Assert.Equal("Eva", (await _client.GetUsers()).Single(u => u.Id == first).Nombre);

            // Unlike the other Delete methods, whose result is compared with the text "1",
            // DeleteUser's result is compared with the number 1.
            Assert.Equal(1, await _client.DeleteUser(second));
            Assert.Equal(new[] { first }, (await _client.GetUsers()).Select(u => u.Id));
        }

        [Fact]
        public async Task ErrorsThrow()
        {
            // No role with id 999 exists, so the stub answers 404 and the client is expected to
            // raise HttpRequestException. This holds only while the Roles test creates fewer than
            // 999 roles.
            await Assert.ThrowsAsync<HttpRequestException>(() => _client.UpdateRol(new RolModel { Id = 999, Nombre = "Nadie" }));
            // Assert.Throws is synchronous, so the constructor itself must reject a null endpoint
            // before any request is made.
            Assert.Throws<ArgumentNullException>(() => new BaseApiClient(null));
        }
    }
}
