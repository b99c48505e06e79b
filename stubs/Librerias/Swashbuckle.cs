// Stand-in for Swashbuckle.Core (not served here): only the members SwaggerConfig calls.
// It keeps the options it is given and serves no documentation pages.
using System.Web.Http;

namespace Swashbuckle.Application
{
    public class SwaggerDocsConfig
    {
        public string Version { get; private set; }
        public string Title { get; private set; }
        public bool Pretty { get; private set; }
        public string XmlCommentsPath { get; private set; }

        public void SingleApiVersion(string version, string title)
        {
            Version = version;
            Title = title;
        }

        public void PrettyPrint()
        {
            Pretty = true;
        }

        public void IncludeXmlComments(string path)
        {
            XmlCommentsPath = path;
        }
    }

    public class SwaggerUiConfig
    {
    }

    public class SwaggerEnabledConfiguration
    {
        public SwaggerEnabledConfiguration(SwaggerDocsConfig docs)
        {
            Docs = docs;
        }

        public SwaggerDocsConfig Docs { get; }

        public void EnableSwaggerUi(System.Action<SwaggerUiConfig> configure)
        {
            configure(new SwaggerUiConfig());
        }
    }

    public static class HttpConfigurationExtensions
    {
        /// <summary>
        /// Swashbuckle adds its documentation routes to config; this stub leaves config untouched
        /// and only runs configure on a fresh options object.
        /// </summary>
        public static SwaggerEnabledConfiguration EnableSwagger(this HttpConfiguration config, System.Action<SwaggerDocsConfig> configure)
        {
            var docs = new SwaggerDocsConfig();
            configure(docs);
            return new SwaggerEnabledConfiguration(docs);
        }
    }
}
