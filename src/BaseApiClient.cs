/*
 * Wraps one HttpClient to call a JSON REST service for products, roles, permissions,
 * role-permission links and users. Each public method builds a URL from BaseEndpoint plus a fixed
 * relative path. It then hands the URL to one of the private GetAsync, PostAsync or PutAsync
 * helpers, which first make sure the Accept header asks for JSON. Non-success status codes surface
 * as exceptions from EnsureSuccessStatusCode. List queries come back deserialized, while saves,
 * updates and most deletes return the raw response text.
 */
using CoreModels;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace CoreApiClient
{
    public class BaseApiClient
    {
        /// <summary>
        /// Created in the constructor and reused for every request by this instance, so the Accept
        /// header added by addHeaders persists across calls.
        /// </summary>
        private readonly HttpClient _httpClient;
        /// <summary>
        /// CreateRequestUri reads this on each call, so reassigning it redirects later requests; it
        /// needs a trailing slash because relative paths are appended without one.
        /// </summary>
        public Uri BaseEndpoint { get; set; }

        /// <summary>
        /// Rejects a null base with ArgumentNullException before the HttpClient is created.
        /// </summary>
        public BaseApiClient(Uri baseEndpoint)
        {
            if (baseEndpoint == null)
                throw new ArgumentNullException(nameof(baseEndpoint));

            BaseEndpoint = baseEndpoint;

            _httpClient = new HttpClient();
        }

        /// <summary>
        /// ResponseHeadersRead lets the await finish once headers arrive; the whole body is then
        /// read into a string and parsed by Json.NET with default settings into T.
        /// </summary>
        private async Task<T> GetAsync<T>(Uri requestUrl)
        {

            addHeaders();

            using var response =
                await _httpClient.GetAsync(requestUrl, HttpCompletionOption.ResponseHeadersRead);

            // Throws HttpRequestException for any non-2xx status, so an error body never reaches
            // the deserializer.
            response.EnsureSuccessStatusCode();

            var data = await response.Content.ReadAsStringAsync();

            return JsonConvert.DeserializeObject<T>(data);
        }

        /// <summary>
        /// Same request flow as the generic overload but returns the body text unparsed; the delete
        /// methods for products, roles, permissions and role-permissions use it.
        /// </summary>
        private async Task<string> GetAsync(Uri requestUrl)
        {
            addHeaders();

            using var response =
                await _httpClient.GetAsync(requestUrl, HttpCompletionOption.ResponseHeadersRead);

            response.EnsureSuccessStatusCode();

            return await response.Content.ReadAsStringAsync();
        }

        /// <summary>
        /// A null content sends the POST with no body; otherwise the value goes out as UTF-8 JSON
        /// built by CreateHttpContent. The reply body is returned as text, not parsed.
        /// </summary>
        private async Task<string> PostAsync<T>(Uri requestUrl, T content)
        {
            addHeaders();

            var response = content != null
                ? await _httpClient.PostAsync(requestUrl.ToString(), CreateHttpContent(content))
                : await _httpClient.PostAsync(requestUrl.ToString(), null);


            response.EnsureSuccessStatusCode();

            return await response.Content.ReadAsStringAsync();
        }

       
        /// <summary>
        /// Mirrors PostAsync with the PUT verb, including the bodiless request when content is
        /// null; the product, role, permission and role-permission updates go through here.
        /// </summary>
        private async Task<string> PutAsync<T>(Uri requestUrl, T content)
        {
            addHeaders();


            var response = content != null
                ? await _httpClient.PutAsync(requestUrl.ToString(), CreateHttpContent(content))
                : await _httpClient.PutAsync(requestUrl.ToString(), null);


            response.EnsureSuccessStatusCode();

            return await response.Content.ReadAsStringAsync();
        }

        private HttpContent CreateHttpContent<T>(T content)
        {
            // Only outgoing bodies use the Microsoft date format, which writes a DateTime as a
            // \/Date(milliseconds since the Unix epoch)\/ string; responses are parsed with
            // Json.NET defaults.
            var json = JsonConvert.SerializeObject(content, MicrosoftDateFormatSettings);
            return new StringContent(json, Encoding.UTF8, "application/json");
        }

        /// <summary>
        /// Builds a fresh settings object on every access, so one serialization cannot alter the
        /// settings used by another.
        /// </summary>
        private static JsonSerializerSettings MicrosoftDateFormatSettings
        {
            get
            {
                return new JsonSerializerSettings
                {
                    DateFormatHandling = DateFormatHandling.MicrosoftDateFormat
                };
            }
        }

        private void addHeaders()
        {
            // Every answer is read as JSON, so the shared HttpClient asks for JSON; it is set once.
            if (_httpClient.DefaultRequestHeaders.Accept.Count == 0)
                _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        }

        private Uri CreateRequestUri(string relativePath)
        {
            
           
            // Plain concatenation with no separator: a base of .../api/ plus
            // Producto/obtenerProductos gives .../api/Producto/obtenerProductos, while a base
            // without the trailing slash would run the two segments together.
            return new Uri(string.Format("{0}{1}", BaseEndpoint, relativePath));
        }

        #region Actions for Products Manage (Ejemplo de Apis)

        public async Task<List<ProductModel>> GetProducts()
        {
            var requestUrl = CreateRequestUri("Producto/obtenerProductos");
            // Deserializes the JSON array reply into a list of ProductModel; GetRoles,
            // GetPermisos, GetRolPermiso and GetUsers follow the same pattern for their own model
            // types.
            return await GetAsync<List<ProductModel>>(requestUrl);
        }

        public async Task<string> SaveProduct(ProductModel model)
        {
            var requestUrl = CreateRequestUri($"Producto/agregarProducto");
            return await PostAsync<ProductModel>(requestUrl, model);
        }

        public async Task<string> UpdateProduct(ProductModel model)
        {
            var requestUrl = CreateRequestUri($"Producto/editarProducto");
            return await PutAsync(requestUrl, model);
        }

        public async Task<string> DeleteProduct(long id)
        {
            // The id is written into the path and the call goes out as a GET through the
            // non-generic GetAsync, so the reply text is returned unparsed.
            var requestUrl = CreateRequestUri($"Producto/eliminarProducto/{id}");
            return await GetAsync(requestUrl);
        }

        #endregion

        #region Roles Manage

        public async Task<List<RolModel>> GetRoles()
        {
            var requestUrl = CreateRequestUri("Rol/obtenerRoles");
            return await GetAsync<List<RolModel>>(requestUrl);
        }

        public async Task<string> SaveRol(RolModel model)
        {
            var requestUrl = CreateRequestUri($"Rol/agregarRol");
            return await PostAsync<RolModel>(requestUrl, model);
        }

        public async Task<string> UpdateRol(RolModel model)
        {
            var requestUrl = CreateRequestUri($"Rol/editarRol");
            return await PutAsync(requestUrl, model);
        }

        public async Task<string> DeleteRol(long id)
        {
            var requestUrl = CreateRequestUri($"Rol/eliminarRol/{id}");
            return await GetAsync(requestUrl);
        }

        #endregion

        #region Permisos Manage

        public async Task<List<PermisoModel>> GetPermisos()
        {
            var requestUrl = CreateRequestUri("Permiso/obtenerPermisos");
            return await GetAsync<List<PermisoModel>>(requestUrl);
        }

        public async Task<string> SavePermiso(PermisoModel model)
        {
            var requestUrl = CreateRequestUri($"Permiso/agregarPermiso");
            return await PostAsync<PermisoModel>(requestUrl, model);
        }

        public async Task<string> UpdatePermiso(PermisoModel model)
        {
            var requestUrl = CreateRequestUri($"Permiso/editarPermiso");
            return await PutAsync(requestUrl, model);
        }

        public async Task<string> DeletePermiso(long id)
        {
            var requestUrl = CreateRequestUri($"Permiso/eliminarPermiso/{id}");
            return await GetAsync(requestUrl);
        }

        #endregion

        #region  RolPermiso Manage 

        public async Task<List<RolPermisoModel>> GetRolPermiso()
        {
            var requestUrl = CreateRequestUri("RolPermiso/obtenerRolPermisos");
            return await GetAsync<List<RolPermisoModel>>(requestUrl);
        }

        public async Task<string> SaveRolPermiso(RolPermisoModel model)
        {
            var requestUrl = CreateRequestUri($"RolPermiso/agregarRolPermiso");
            return await PostAsync<RolPermisoModel>(requestUrl, model);
        }

        public async Task<string> UpdateRolPermiso(RolPermisoModel model)
        {
            var requestUrl = CreateRequestUri($"RolPermiso/editarRolPermiso");
            return await PutAsync(requestUrl, model);
        }

        public async Task<string> DeleteRolPermiso(long id)
        {
            var requestUrl = CreateRequestUri($"RolPermiso/eliminarRolPermiso/{id}");
            return await GetAsync(requestUrl);
        }

        #endregion

        #region Users Manage

        public async Task<List<UserModel>> GetUsers()
        {
            var requestUrl = CreateRequestUri("Usuario/obtenerUsuarios");
            return await GetAsync<List<UserModel>>(requestUrl);
        }

        public async Task<string> SaveUser(UserModel model)
        {
            var requestUrl = CreateRequestUri($"Usuario/agregarUsuario");
            return await PostAsync<UserModel>(requestUrl, model);
        }

        public async Task<string> UpdateUser(UserModel model)
        {
            var requestUrl = CreateRequestUri($"Usuario/actualizarUsuario");
            // Unlike the other update methods, this sends a POST to actualizarUsuario rather than
            // a PUT, and returns the reply text.
            return await PostAsync<UserModel>(requestUrl, model);
        }

        public async Task<int> DeleteUser(long id)
        {
            var requestUrl = CreateRequestUri($"Usuario/eliminarUsuario/{id}");
            // The response body must parse as a JSON integer, because it is deserialized to int
            // rather than returned as text; a non-2xx status throws before parsing.
            return await GetAsync<int>(requestUrl);
        }


        #endregion

    }
}
