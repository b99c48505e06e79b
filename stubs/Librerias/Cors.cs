// Stand-in for Microsoft.AspNet.WebApi.Cors (not served here): only the members WebApiConfig calls.
// EnableCors adds a message handler that writes the policy's Access-Control-Allow-* headers.
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace System.Web.Http.Cors
{
    public class EnableCorsAttribute : Attribute
    {
        public EnableCorsAttribute(string origins, string headers, string methods)
        {
            Origins = origins;
            Headers = headers;
            Methods = methods;
        }

        public string Origins { get; }
        public string Headers { get; }
        public string Methods { get; }
    }

    public class CorsMessageHandler : DelegatingHandler
    {
        private readonly EnableCorsAttribute policy;

        public CorsMessageHandler(EnableCorsAttribute policy)
        {
            this.policy = policy;
        }

        /// <summary>
        /// This stub copies the policy strings into the headers for every request with an Origin;
        /// Web API's handler checks that origin against the policy and answers with the matching
        /// origin or *.
        /// </summary>
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var response = request.Method == HttpMethod.Options && request.Headers.Contains("Origin")
                ? request.CreateResponse(Net.HttpStatusCode.OK)
                : await base.SendAsync(request, cancellationToken);
            if (request.Headers.Contains("Origin"))
            {
                response.Headers.TryAddWithoutValidation("Access-Control-Allow-Origin", policy.Origins);
                response.Headers.TryAddWithoutValidation("Access-Control-Allow-Headers", policy.Headers);
                response.Headers.TryAddWithoutValidation("Access-Control-Allow-Methods", policy.Methods);
            }
            return response;
        }
    }
}

namespace System.Web.Http
{
    public static class CorsHttpConfigurationExtensions
    {
        public static void EnableCors(this HttpConfiguration config, Cors.EnableCorsAttribute policy)
        {
            config.MessageHandlers.Add(new Cors.CorsMessageHandler(policy));
        }
    }
}
