/*
 * Page-side helpers for the purchase-detail page, and all of them read shared state from the
 * ASP.NET session. HorasRestantes builds a countdown message for stock set aside under a payment
 * code, and TextoDecimal parses comma-decimal numbers. ObtenerRUC_Perfil is exposed as a page web
 * method and returns session totals. ValidarPromocion checks that every package in the cart has
 * all its products present. RegistrarAfiliacion validates and stores a new partner, then enrolls
 * them in every listed period, and any enrollment failure becomes an Estado=false result that
 * carries the id created so far.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Script.Serialization;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Dynamic;
using System.Globalization;
using static Modelos.ProductoV2;
using Modelos;
using Newtonsoft.Json;
using System.Web.Http;

using static MelroNia.MetodosComunes;
namespace MelroNia
{
    public partial class DetalleDeCompra : System.Web.UI.Page
    {
        /// <summary>
        /// Public cart lists start empty rather than null, so page code can iterate or bind them
        /// before anything fills them.
        /// </summary>
        public List<ProductoCarrito> productosCarrito = new List<ProductoCarrito>();
        public List<ProductoCarrito> productosCarritoPaquete = new List<ProductoCarrito>();
        public List<Modelos.ArchivosPDF.ImagenesBanners> ListaBanners = new List<Modelos.ArchivosPDF.ImagenesBanners>();
        

        #region "Métodos estáticos"
        /// <summary>
        /// Returns "0" when nothing is reserved or the hold has expired; otherwise it returns a
        /// message with the reserved total and the hours and minutes left before the held units are
        /// released.
        /// </summary>
        static string HorasRestantes(string IDPPS)
        { 
            string tContador="";

            int idLimite = 0;
            string tipoPP = "";
            // Session["TipoPago"] must already be set, or ToString throws; payment code "04"
            // selects limit entry 2 and every other code selects entry 1.
            tipoPP = HttpContext.Current.Session["TipoPago"].ToString();
            if (tipoPP == "04") { idLimite = 2; } else { idLimite = 1; }
            List<Modelos.HoraCantidad> ListaStock_Horas;
            ListaStock_Horas = Negocios.CompraNegocios.getInstance().ObtenerHoraCompraStock(IDPPS);
            List<Modelos.LimiteDias> objListaLimiteDias = Negocios.FechasLimiteLN.getInstance().ListaLimite(idLimite);
            // Only the first limit row is used, and its numeroDias value is added as hours below,
            // not as days.
            int cantidadDiasHoras = objListaLimiteDias[0].numeroDias;

            // A fecha of "0" from the business layer marks that there is no reserved stock for
            // this IDPPS.
            if (ListaStock_Horas[0].fecha != "0")
            {
                string totalStockSeparado = Negocios.CompraNegocios.getInstance().cantidadTotalStock(IDPPS);
                var fechaStockSeparado = Convert.ToDateTime(ListaStock_Horas[0].fecha);
                var horaPasarStockDisponible = fechaStockSeparado.AddHours(cantidadDiasHoras);
                // The current time is shifted back two hours before the comparison. For example,
                // with stock reserved at 10:00 and a limit of 48, release falls at 10:00 two days
                // later, and an adjusted time of 09:30 that day leaves 30 minutes.
                var horaActual = System.DateTime.Now.AddHours(-2);
                var diferencia = horaPasarStockDisponible - horaActual;
                if (diferencia.TotalMinutes < 0)
                {
                    tContador = "0";
                }
                else
                {
                    // The cast to int truncates TotalHours, and Minutes is only the 0–59
                    // component, so 49.5 hours displays as "49h. y 30 m.".
                    tContador = "Stock total separado (" + totalStockSeparado + " unds). En caso de no finalizarse la compra, en " + Convert.ToString((int)diferencia.TotalHours) + "h. y " + Convert.ToString(diferencia.Minutes) + " m. se podrán habilitar " + ListaStock_Horas[0].cantidad + " unds";
                }
            }
            else
            { 
                tContador = "0";
            }

            return tContador;
        }

        /// <summary>
        /// Parses with comma as decimal separator and dot as group separator, so "1.234,56" becomes
        /// 1234.56; a malformed string throws FormatException.
        /// </summary>
        static decimal TextoDecimal(string numero)
        {
            var customCulture = (CultureInfo)System.Globalization.CultureInfo.InvariantCulture.Clone();
            customCulture.NumberFormat.NumberDecimalSeparator = ",";
            customCulture.NumberFormat.NumberGroupSeparator = ".";
            return decimal.Parse(numero, customCulture);
        }

        /// <summary>
        /// Callable from client script; missing MontoAPagar, SubTotalPuntos or PreRegistro convert
        /// to 0, but a missing RUCSocio makes ToString throw.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static Modelos.ProductoV2.RetornarDatosInicio ObtenerRUC_Perfil()
        {
            return new RetornarDatosInicio
            {
                RUC = HttpContext.Current.Session["RUCSocio"].ToString(),
                montoTotalPagar = Math.Round(Convert.ToDouble(HttpContext.Current.Session["MontoAPagar"]), 2),
                puntosTotal = Math.Round(Convert.ToDouble(HttpContext.Current.Session["SubTotalPuntos"]), 2),
                PreRegistro = Convert.ToInt32(HttpContext.Current.Session["PreRegistro"])
            };
        }

        /// <summary>
        /// Returns true when the cart has no package entries, or when every package has each of its
        /// products matched by at least one cart item; it returns false as soon as one package is
        /// incomplete.
        /// </summary>
        private static bool ValidarPromocion()
        {
            bool retornar = false;
            bool total_retornar = false;
            int num_fila = 0;
            // Obtener los ID de catalogo en los productos
            List<string> ids_catalogo = new List<string>();
            // Both session lists must exist; the package list is enumerated directly, and a null
            // list throws.
            List<ProductoCarrito> listaProductosCarrito = (List<ProductoCarrito>)HttpContext.Current.Session["CarritoProducto"];
            List<ProductoCarrito> carritolistaProductosPaquete = (List<ProductoCarrito>)HttpContext.Current.Session["CarritoProductoPaquete2"];
            foreach (var item in carritolistaProductosPaquete)
            {
                // An idPaquete of "0" marks an item that does not belong to a package, so it is
                // skipped.
                if (item.idPaquete != "0")
                {
                    ids_catalogo.Add(item.idPaquete);
                }
            }
            if (ids_catalogo.Count() == 0)
            {
                retornar = true;
            }
            else
            {
                // The loop stops at the first package found incomplete, so packages after it are
                // never queried.
                while (num_fila < ids_catalogo.Count() && total_retornar == false)
                {
                    int cantIds = 0;

                    List<PaqueteNatura> ListaPaqueteByCatalogoId = Negocios.PaqueteLN.getInstance().ListaPaqueteByCodigoPeru(ids_catalogo[num_fila]);

                    foreach (var prodPaq in ListaPaqueteByCatalogoId)
                    {
                        // The match is by substring: a cart item counts if its CodigoValidar
                        // contains the trimmed product id. If a package lists three products and
                        // the cart covers two, cantIds ends at 2 and the check fails.
                        if (listaProductosCarrito.Count(prom => prom.CodigoValidar.Contains(prodPaq.idProductoGeneral.Trim())) > 0)
                        {
                            cantIds++;
                        }
                    }

                    if (cantIds != ListaPaqueteByCatalogoId.Count())
                    {
                        total_retornar = true;
                    }

                    num_fila++;
                }
                retornar = (total_retornar == true ? false : true);
            }
            return retornar;
        }

        /// <summary>
        /// Checks run in this order: duplicate document, future birth date, then under-age. Each
        /// returns early with Estado=false before anything is written.
        /// </summary>
        private static Modelos.Cliente.RetornarDatosAfiliacion RegistrarAfiliacion(string txDocumento, string txFechaNac, string txCDRPreferido, string txCDRPremio, string txUsuario, string txClave, string txNombre, string txApellidoPat, string txApellidoMat, string txSexo, string txTDoc, string txCorreo, string txTelefono, string txCelular, string cPais, string cDepartamento, string cProvincia, string cDistrito, string txDireccion, string txReferencia, string txDetraccion, string txRUC, string txBanco, string txNumCuenta, string txInterbancaria, string cTCliente, string txUpline, string cTCompra)
        {
            Modelos.Cliente.RetornarDatosAfiliacion respuesta = null;

            // The birth date is parsed at midnight, so on the eighteenth birthday AddYears(18)
            // falls before Now and the age check passes.
            DateTime fechaNac = Convert.ToDateTime(txFechaNac, CultureInfo.InvariantCulture);
            int cantidadDocumentos = Negocios.ClienteLN.getInstance().ValidarCantidadDocumento(txDocumento.Trim());
            string patrocinador = (string)HttpContext.Current.Session["NumDocCliente"];
            string idSocio = "";
            if (cantidadDocumentos > 0)
            {
                respuesta = new Modelos.Cliente.RetornarDatosAfiliacion
                {
                    Mensaje = "El DNI ya existe",
                    Estado = false
                };
                return respuesta;
            }
            else if(fechaNac > DateTime.Now)
            {
                respuesta = new Modelos.Cliente.RetornarDatosAfiliacion
                {
                    Mensaje = "Tiene que escoger una fecha no mayor a la actual",
                    Estado = false
                };
                return respuesta;
            }
            else if(fechaNac.AddYears(18) >= DateTime.Now)
            {
                respuesta = new Modelos.Cliente.RetornarDatosAfiliacion
                {
                    Mensaje = "Tiene que ser mayor de edad",
                    Estado = false
                };
                return respuesta;
            }
            // Procedemos a registrar al cliente en la base de datos
            var StockCDR_lista = Negocios.StockLN.getInstance().ListarCDRStock();
            List<Modelos.Cliente> listaEstableShop = new List<Modelos.Cliente>();
            listaEstableShop = Negocios.ClienteLN.getInstance().ListaEstable();

            string nrodocResponsableTiendaElegido;
            // FirstOrDefault gives null when no stock center matches txCDRPremio, and that null is
            // stored in CDRPremio.
            string nrodocResponsableTiendaPRemio = StockCDR_lista.Where(c => c.CDRPS.Trim() == txCDRPremio.Trim()).Select(c => c.DNICDR.Trim()).FirstOrDefault();

            // "0", an empty string and "SELECCIONE" all mean no preferred store was chosen, and
            // tipoEstablecimiento becomes an empty string.
            if ((txCDRPreferido == "0") | (txCDRPreferido == "") | (txCDRPreferido == "SELECCIONE"))
            { 
                nrodocResponsableTiendaElegido = "";
            }
            else
            {
                nrodocResponsableTiendaElegido = StockCDR_lista.Where(c => c.CDRPS.Trim() == txCDRPreferido.Trim()).Select(c => c.DNICDR.Trim()).FirstOrDefault();
            }

            Modelos.Cliente objCliente = new Modelos.Cliente();
            objCliente.usuario = txUsuario.Trim();
            objCliente.clave = txClave.Trim();
            objCliente.nombre = txNombre.ToUpper().Trim();
            objCliente.apellidoPat = txApellidoPat.ToUpper().Trim();
            objCliente.apellidoMat = txApellidoMat.ToUpper().Trim();
            objCliente.apodo = "";
            objCliente.fechaNac = Convert.ToDateTime(txFechaNac, CultureInfo.InvariantCulture).ToString("dd/MM/yyyy");
            objCliente.sexo = txSexo;
            objCliente.tipoDoc = txTDoc;
            objCliente.numeroDoc = txDocumento.Trim();
            objCliente.correo = txCorreo.Trim();
            objCliente.telefono = txTelefono;
            objCliente.celular = txCelular.Trim();
            objCliente.pais = cPais;
            objCliente.departamento = cDepartamento;
            objCliente.provincia = cProvincia;
            objCliente.ditrito = cDistrito;
            objCliente.direccion = txDireccion.ToUpper().Trim();
            objCliente.referencia = txReferencia.ToUpper().Trim();
            objCliente.nroCtaDetraccion = txDetraccion.Trim();
            objCliente.ruc = txRUC.Trim();
            objCliente.nombreBanco = txBanco.ToUpper().Trim();
            objCliente.nroCtaDeposito = txNumCuenta.Trim();
            objCliente.nroCtaInterbancaria = txInterbancaria.Trim();
            objCliente.tipoCliente = cTCliente;
            objCliente.IdPeruShop = "";
            objCliente.CodigoPostal = "";
            objCliente.PreRegistro = 0;
            objCliente.patrocinador = patrocinador;
            objCliente.upline = txUpline;
            objCliente.tipoEstablecimiento = nrodocResponsableTiendaElegido;
            objCliente.CDRPremio = nrodocResponsableTiendaPRemio;
            // The sponsor becomes the commission factor only when no upline was given and the
            // client type is "03" or "05"; in every other case the upline is used, even when it is
            // empty.
            objCliente.factorComision = txUpline == "" && (cTCliente == "03" || cTCliente == "05") ? patrocinador : txUpline;
            objCliente.imagen = "";
            // The registration date is the current time shifted back 2 hours and 32 minutes,
            // keeping only the day.
            objCliente.FechaRegistro = DateTime.Now.AddHours(-2).AddMinutes(-32).ToString("dd/MM/yyyy");
            objCliente.paisTienda = "01";

            try
            {
                Modelos.Descuento objDescuento = new Modelos.Descuento();
                objDescuento.IdPackete = cTCompra;
                objDescuento.FechaObtencionPackete = Convert.ToString(DateTime.Now);
                // idSocio is assigned before the period enrollments, so a later failure still
                // reports the created id; if this call itself throws, idSocio stays empty.
                idSocio = Negocios.ClienteLN.getInstance().RegistrarAfiliacion(objCliente, objDescuento);
                List<Modelos.Periodo> lista_periodos = Negocios.PeriodoLN.getInstance().ListarIdPeriodo();
                List<Modelos.Periodo> lista_periodos_comision = Negocios.PeriodoLN.getInstance().ListarIdPeriodoComision();

                // The client is enrolled in every period returned, and the first enrollment that
                // returns false throws into the catch below.
                foreach (Modelos.Periodo periodito in lista_periodos)
                {
                    bool registrado = Negocios.PeriodoLN.getInstance().RegistroClientePeriodoMultiple(objCliente.numeroDoc, objCliente.factorComision, periodito.idPeriodo, objCliente.tipoCliente, objCliente.patrocinador);
                    if (!registrado) throw new InvalidOperationException("Periodo " + periodito.idPeriodo);
                }

                // Each commission period needs three registrations, and all three run before the
                // combined check, so a failure is reported only after every call for that period.
                foreach (Modelos.Periodo periodoc in lista_periodos_comision)
                {
                    bool registradoComision = Negocios.PeriodoLN.getInstance().RegistroClientePeriodoMultipleComision(objCliente.numeroDoc, objCliente.factorComision, patrocinador, periodoc.idPeriodoComision, objCliente.tipoCliente);
                    bool registradoComisionEEUU = Negocios.PeriodoLN.getInstance().RegistroCLientePeriodoMultipleComision_EEUU(objCliente.numeroDoc, objCliente.factorComision, patrocinador, periodoc.idPeriodoComision, objCliente.tipoCliente);
                    bool registradoRetencion = Negocios.PeriodoLN.getInstance().RegistroSocioRetencionXPeriodo(objCliente.numeroDoc, periodoc.idPeriodoComision);
                    if (!(registradoComision && registradoComisionEEUU && registradoRetencion)) throw new InvalidOperationException("Periodo de comisión " + periodoc.idPeriodoComision);
                }

                respuesta = new Modelos.Cliente.RetornarDatosAfiliacion
                {
                    Estado = true,
                    IdCliente = idSocio
                };

                return respuesta;
            }
            catch (Exception)
            {
                // The caller deletes the partner whose registration did not complete (IdCliente).
                respuesta = new Modelos.Cliente.RetornarDatosAfiliacion
                {
                    Mensaje = "Ocurrió un error en el registro del socio, porfavor vuelva a dar click en comprar",
                    Estado = false,
                    IdCliente = idSocio
                };

                return respuesta;
            }
        }
        #endregion
    }
}
