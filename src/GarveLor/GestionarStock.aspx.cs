/*
 * Backs a stock-management page for CDR records. Page_Load turns away unauthenticated users and
 * any session whose client type or document number is outside a fixed list. The static page
 * methods, called from the browser, apply the same test through Autorizado before reading or
 * writing stock. Read methods fetch CDR and per-country product lists through StockLN and
 * ClienteLN, and RellenarStockPS pulls a location's stock as JSON from a configured endpoint. The
 * two write methods look up the CDR's country once, save one StockCDR per submitted row, then log
 * the action against the session's document number.
 */
using Modelos;
using Negocios;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using System.Web.Compilation;
using System.Web.Hosting;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace GarveLor
{
    public partial class GestionarStock : System.Web.UI.Page
    {

        protected void Page_Load(object sender, EventArgs e)
        {
            // The checks run only on the first GET. Response.Redirect(string) ends the response,
            // so the first failing check wins and later checks never run.
            if (!IsPostBack)
            {
                if (!HttpContext.Current.Request.IsAuthenticated)
                    Response.Redirect("Login.aspx");


                if (Convert.ToString(Session["TipoCliente"]) != "10")
                    Response.Redirect("Index.aspx");

                if (Convert.ToString(Session["TipoCliente"]) == "07")
                    Response.Redirect("Principal.aspx");

                // A session passes only if its document number equals one of the six listed values
                // exactly. A missing session value becomes an empty string through
                // Convert.ToString, so it is redirected too.
                if (Convert.ToString(Session["NumDocCliente"]) != "10000001"
                    && Convert.ToString(Session["NumDocCliente"]) != "10000002"
                    && Convert.ToString(Session["NumDocCliente"]) != "10000003"
                    && Convert.ToString(Session["NumDocCliente"]) != "10000004"
                    && Convert.ToString(Session["NumDocCliente"]) != "10000005"
                    && Convert.ToString(Session["NumDocCliente"]) != "10000006")
                    Response.Redirect("Principal.aspx");
            }
        }

        /// <summary>What Page_Load asks, for the page methods: Page_Load never runs for them.</summary>
        private static bool Autorizado()
        {
            return Acceso.Admite("10", "10000001", "10000002", "10000003", "10000004", "10000005", "10000006");
        }

        private void WriteContent(HttpWebRequest request, string body)
        {
            Encoding encoding = Encoding.UTF8;
            // ContentLength must be the UTF-8 byte count, not the character count, and
            // HttpWebRequest needs it set before GetRequestStream is called.
            request.ContentLength = encoding.GetByteCount(body);
            using (var stream = request.GetRequestStream())
            {
                byte[] bodyBytes = encoding.GetBytes(body);
                stream.Write(bodyBytes, 0, bodyBytes.Length);
                stream.Flush();
            }
        }

        public string ReadContent(HttpWebResponse webResponse)
        {
            using (var stream = webResponse.GetResponseStream())
            {
                // A response without a body stream yields an empty string instead of throwing.
                if (stream == null)
                    return string.Empty;

                StreamReader reader = new StreamReader(stream);
                return reader.ReadToEnd();
            }
        }

        public class WebResponse
        {
            public HttpStatusCode StatusCode { get; set; }
            public string Content { get; set; }
            public string StatusDescription { get; set; }
        }

        [System.Web.Services.WebMethod]
        public static List<ProductosCantidad> RellenarStockPS(string cdrPS)
        {
            if (!Autorizado()) return null;
            var results = new List<ProductosCantidad>();

            // The endpoint comes from the UrlPedidos appSetting. It receives a form POST with
            // a=stock_local and local set to the trimmed cdrPS, so a null cdrPS throws
            // NullReferenceException here.
            string urlPedidos = System.Configuration.ConfigurationManager.AppSettings["UrlPedidos"];

            WebClient cliente = new WebClient();
            NameValueCollection postData = new NameValueCollection();
            postData.Add("a", "stock_local");
            postData.Add("local", cdrPS.Trim());
            byte[] bytes = cliente.UploadValues(urlPedidos, "POST", postData);
            var jsonData = System.Text.Encoding.UTF8.GetString(bytes);

            var json_serializer = new System.Web.Script.Serialization.JavaScriptSerializer();

            // The reply is expected to be a JSON array of two-item arrays. Item 0 becomes IDPPS
            // and item 1 is a quantity string.
            dynamic JSresult = json_serializer.Deserialize<object>(jsonData);
            foreach (var res in JSresult)
            {
                string cantidadTexto = res[1];

                results.Add(new ProductosCantidad
                {
                    cantidad = cantidadTexto.Substring(0, cantidadTexto.Length - 4),
                    IDPPS = res[0]
                });
            }
            return results;
        }

        [System.Web.Services.WebMethod]
        public static List<StockCDR> ListadoCDRCombo()
        {
            if (!Autorizado()) return null;
            List<StockCDR> ListaCDR = StockLN.getInstance().ListarCDR();

            // The query passes every item through unchanged, so ToList returns a new list with the
            // same items.
            var query = from item in ListaCDR
                        select item;

            return query.ToList();
        }

        [System.Web.Services.WebMethod]
        public static List<StockCDR> ListarCDRStock()
        {
            if (!Autorizado()) return null;
            List<StockCDR> ListaProductos = null;
            try
            {
                ListaProductos = StockLN.getInstance().ListarCDRStock();
            }
            catch (Exception ex)
            {
                ListaProductos = null;
            }
            return ListaProductos;
        }

        [System.Web.Services.WebMethod]
        public static List<StockCDR> ListarProductosRegistro(string CDR)
        {
            List<StockCDR> ListaProductosPais = null;
            try
            {
                // The CDR's document number gives its country, and the product list is filtered by
                // that country alone.
                string pais = ClienteLN.getInstance().ObtenerPais_By_Documento(CDR);
                ListaProductosPais = StockLN.getInstance().ListarProductosRegistro(pais);
            }
            catch (Exception ex)
            {
                ListaProductosPais = null;
            }
            return ListaProductosPais;
        }

        [System.Web.Services.WebMethod]
        public static List<StockCDR> ListarProductosxStock(string dniCDR)
        {
            if (!Autorizado()) return null;
            List<StockCDR> ListaProductosPais = null;
            try
            {
                // Unlike ListarProductosRegistro, the stock lookup takes both the document number
                // and the resolved country.
                string paisS = ClienteLN.getInstance().ObtenerPais_By_Documento(dniCDR);
                ListaProductosPais = StockLN.getInstance().ListarProductosxCDR(dniCDR, paisS);
            }
            catch (Exception ex)
            {
                ListaProductosPais = null;
            }
            return ListaProductosPais;
        }

        [System.Web.Services.WebMethod]
        public static bool RegistrarStock(List<StockProductosRegistro> prueba, string CDR)
        {
            if (!Autorizado()) return false;
            StockCDR stock;

            bool reponse;

            // The country is resolved once and stamped on every row, so all rows of one call share
            // it.
            string paisS = ClienteLN.getInstance().ObtenerPais_By_Documento(CDR);

            foreach (var p in prueba)
            {
                stock = new StockCDR
                {
                    DNICDR = CDR,
                    IDProducto = p.codigo,
                    IDPS = p.PS,
                    Imagen = p.imgP,
                    Cantidad = Convert.ToInt32(p.cantidad),
                    IDProductoXPais = p.idProductoPais,
                    ControlStock = p.controlStock,
                    ProdPromo = p.prodPromo,
                    Pais = paisS
                };
                // Each row is saved separately, and reponse is overwritten on every pass, so the
                // method's true result means only that no exception was raised.
                reponse = StockLN.getInstance().RegistroStock(stock);
            }

            string documento = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);

            // The action is logged after all rows, against the trimmed session document number.
            // The timestamp is the server time moved back 2 hours 32 minutes.
            bool result = ClienteLN.getInstance().RegistroModificaciones(documento.Trim(), DateTime.Now.AddHours(-2).AddMinutes(-32), "Registrar Stock", "CDR: " + CDR);

            return true;
        }

        [System.Web.Services.WebMethod]
        public static bool ActualizarStock(List<StockProductosRegistro> prueba, string CDR)
        {
            if (!Autorizado()) return false;
            StockCDR stock;

            bool reponse;
            string paisS = ClienteLN.getInstance().ObtenerPais_By_Documento(CDR);
            foreach (var p in prueba)
            {
                // Rows with a null cantidad are skipped, so only rows that carry a quantity are
                // updated. Image, PS and promotion fields are not sent on update.
                if (p.cantidad != null)
                {
                    stock = new StockCDR
                    {
                        DNICDR = CDR,
                        IDProducto = p.codigo,                        
                        Cantidad = Convert.ToInt32(p.cantidad),
                        IDProductoXPais = p.idProductoPais,
                        ControlStock = p.controlStock,
                        Pais = paisS
                    };
                    
                    reponse = StockLN.getInstance().ActualizarStock(stock);
                }
            }

            string documento = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);

            // The update is logged the same way as a registration, under the label "Actualizar
            // Stock".
            bool result = ClienteLN.getInstance().RegistroModificaciones(documento.Trim(), DateTime.Now.AddHours(-2).AddMinutes(-32), "Actualizar Stock", "CDR: " + CDR);

            return true;
        }
    }
}
