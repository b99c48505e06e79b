/*
 * Validates the session cart, takes stock, registers the purchase and obtains a cash payment code
 * for it. RealizarCompraConsumoPE checks stock per line, then mandatory products, the PP00704
 * rule, the promotion and the minimum, and only then acts on the stock result. It computes
 * commissions, takes stock, fills and registers a Compra, and, when CantidadTicket_DPE reports one
 * ticket, requests a token and a payment code and stores them. AddDelivery builds the delivery
 * line appended to a copy of the cart. PaqueteActualP and PaquetePosteriorP derive the current and
 * next package names from the purchase type and the package stored for the partner's document.
 */
using Modelos;
using static Modelos.Cliente;
using static Modelos.Cliente.CDR;
using static Modelos.Compra;
using static Modelos.ProductoV2;
using Negocios;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace MelroNia
{
    public partial class DetalleDeCompra : System.Web.UI.Page
    {
        /// <summary>
        /// Returns Mensaje "OK" with the payment code URL on success, or an error text. The first
        /// failing check decides the message, and the stock failure message names the store, not
        /// the products.
        /// </summary>
        [WebMethod]
        public static RetornarDatosCarrito RealizarCompraConsumoPE(string cTienda, string txTienda, string cComprobante, string txComprobante, string cTitularRUC, string idTCompra, string txTCompra, string cTipoPago, string txRUCCOM, string txDirRUC)
        {
            RetornarDatosCarrito info = null;

            List<ProductoCarrito> carritoGuardado = new List<ProductoCarrito>();
            List<ProductoCarrito> carritoPromocionAutomatica = new List<ProductoCarrito>();
            carritoGuardado = (List<ProductoCarrito>)(HttpContext.Current.Session["CarritoProducto"]);
            carritoPromocionAutomatica = (List<ProductoCarrito>)(HttpContext.Current.Session["CarritoProductoPaquete2"]);
            String packSocio = Convert.ToString(HttpContext.Current.Session["PacketeSocio"]);
            // minimo[0] is read without a count check, so the package's list must have at least
            // one row.
            List<MinimoCompra> minimo = CompraNegocios.getInstance().MontoMinimoCompra(packSocio);
            string idCliente = Convert.ToString(HttpContext.Current.Session["IdCliente"]);
            List<PromoUnica_Paquete> ListaObligatorios = ProductoLN.getInstance().Lista_Productos_Obligatorios(idTCompra);
            IEnumerable<string> prodObligatorios = ListaObligatorios.Select(s => s.IdProductoXPais);

            // The time is two hours behind the server clock and is reused for the payment, stock
            // and deposit dates, the expiry base and the period lookup.
            DateTime FechaLimite = System.DateTime.Now.AddHours(-2);
            Modelos.Compra Obj_Compra = new Modelos.Compra();
            ResponseStock objResponse = new ResponseStock();
            objResponse.Productos = new List<string>();

            AgregarCarrito objValidacion = null;
            String stockExistente = "";
            String codPerushopProducto = "";
            String msg1 = "";
            //Inicio se comprueba si hay stock para todos los productos
            foreach (var item in carritoGuardado)
            {
                // Each line sets the shared flag: Stock ends true only when no line failed, since
                // a success sets it from Productos.Count == 0. stockExistente and
                // codPerushopProducto keep the values of the last line checked, including
                // successful ones.
                codPerushopProducto = item.IdProdPeruShop;

                if (codPerushopProducto == "110038")
                {
                    codPerushopProducto = "2069";
                    objValidacion = VerificarSiHayStock2(codPerushopProducto, item.Cantidad, item.Codigo);
                    stockExistente = objValidacion.CantidadExistente;
                    if (objValidacion.Estado)
                    {
                        codPerushopProducto = "108683";

                        int mediaCantidad = item.Cantidad * 2;
                        objValidacion = VerificarSiHayStock2(codPerushopProducto, item.Cantidad, item.Codigo);
                        stockExistente = objValidacion.CantidadExistente;

                        if (objValidacion.Estado)
                        {
                            objResponse.Stock = objResponse.Productos.Count == 0;
                        }
                        else
                        {
                            objResponse.Stock = false;
                            objResponse.Establecimiento = txTienda;
                            objResponse.Productos.Add(item.NombreProducto);
                        }
                    }
                    else
                    {
                        objResponse.Stock = false;
                        objResponse.Establecimiento = txTienda;
                        objResponse.Productos.Add(item.NombreProducto);
                    }
                }
                else
                {
                    objValidacion = VerificarSiHayStock2(codPerushopProducto, item.Cantidad, item.Codigo);
                    stockExistente = objValidacion.CantidadExistente;
                    if (objValidacion.Estado)
                    {
                        objResponse.Stock = objResponse.Productos.Count == 0;
                    }
                    else
                    {
                        objResponse.Stock = false;
                        objResponse.Establecimiento = txTienda;
                        objResponse.Productos.Add(item.NombreProducto);
                    }
                }
            }



            // Lines of CarritoProductoPaquete2 whose Codigo is a mandatory IdProductoXPais must
            // number the same as the mandatory list. On a mismatch, the first mandatory product
            // absent from the cart is named.
            if (carritoPromocionAutomatica.Where(x => prodObligatorios.Contains(x.Codigo)).Count() != prodObligatorios.Count())
            {
                var lstCarrito = carritoPromocionAutomatica.Select(x => x.Codigo).ToList();
                var noCarrito = ListaObligatorios.Where(x => !lstCarrito.Contains(x.IdProductoXPais)).ToList();
                var nombre = noCarrito.Select(x => x.NombreProducto).First().ToString();
                info = new RetornarDatosCarrito
                {
                    Mensaje = "El producto " + nombre + " es obligatorio para las compras de tipo " + txTCompra + ". Porfavor agregue dicho producto al carrito."
                };
                return info;
            }
            else if (CompraNegocios.getInstance().MontoComprasPeriodo(idCliente) + carritoGuardado.Where(x => x.Codigo != "PP00704").Sum(x => x.SubTotalNeto) < 150.00)
            {
                // The sum of period purchases and the cart without PP00704 lines is computed for
                // every cart, but only a cart holding a PP00704 line is refused below 150.
                // Example: 120 paid plus 20 in the cart is 140, which is refused only when PP00704
                // is present.
                if (carritoGuardado.Count(x => x.Codigo.Contains("PP00704")) > 0)
                {
                    info = new RetornarDatosCarrito
                    {
                        Mensaje = "Para adquirir el Seguro de Salud y Vida SN, debe alcanzar el mínimo de S/. 150.0 en compras pagadas más lo incluido en el carrito (sin considerar el valor del seguro)."
                    };
                    return info;
                }
            }

            #region Verificar Promociones

            if (!ValidarPromocion())
            {
                info = new RetornarDatosCarrito
                {
                    Mensaje = "Ocurrió un error con el paquete seleccionado, porfavor vuelva a realizar la compra"
                };
                LimpiarSession();
                return info;
            }
            #endregion

            // The purchase is refused when both point totals are below puntaje, or when the amount
            // to pay is below monto. Example: with puntaje 100, points 90 and promotional 90 are
            // refused even if the amount is enough.
            if (Convert.ToDouble(HttpContext.Current.Session["SubTotalPuntos"]) < minimo[0].puntaje && Convert.ToDouble(HttpContext.Current.Session["SubTotalPuntosPromocion"]) < minimo[0].puntaje || Convert.ToDouble(HttpContext.Current.Session["MontoAPagar"]) < minimo[0].monto)
            {

                info = new RetornarDatosCarrito
                {
                    Mensaje = "La compra debe tener un monto mínimo de S/." + minimo[0].monto + " y " + minimo[0].puntaje + " puntos"
                };
                LimpiarSession();
                return info;
            }

            if (packSocio == "29" && msg1 != "")
            {
                info = new RetornarDatosCarrito()
                {
                    Mensaje = msg1
                };
                LimpiarSession();
                return info;
            }

            // A stock failure returns before any stock is taken or any purchase is saved, and
            // leaves the session as it is.
            if (!objResponse.Stock)
            {
                string stringError = "";
                foreach (var item in objResponse.Productos)
                {
                    stringError = stringError + "<br />" + item;
                }
                string tiendaNoAbastecida = objResponse.Establecimiento;
                // Looked up for the last code checked in the loop, which may differ from the line
                // that failed.
                string HorasRestantes_Var = HorasRestantes(codPerushopProducto);

                if (HorasRestantes_Var == "0")
                {
                    if (Convert.ToDouble(stockExistente) < 0)
                    {
                        stockExistente = "0";
                    }

                    info = new RetornarDatosCarrito
                    {
                        Mensaje = "Stock insuficiente en el Establecimiento " + tiendaNoAbastecida + ". Actualmente contamos con " + stockExistente
                    };

                    return info;
                }
                else
                {
                    info = new RetornarDatosCarrito
                    {
                        Mensaje = "Stock insuficiente en el Establecimiento " + tiendaNoAbastecida
                    };

                    return info;
                }
            }
            else
            {
                Data_For_Delivery_Calculation data = new Data_For_Delivery_Calculation();
                //Verificar si es deliveryCovina
                if (cTienda == "DeliveryCovina")
                {
                    data = ClienteLN.getInstance().DataForDelivery(idCliente);
                    // Weight is taken over the cart before the delivery line is appended.
                    data.peso = carritoGuardado.Sum(x => x.Peso * x.Cantidad);

                    // Added to a copy, so the session cart gets no delivery line that a retry would add again.
                    carritoGuardado = new List<ProductoCarrito>(carritoGuardado) { AddDelivery(data) };
                }

                #region "Suma Total"

                double subTotalNeto = 0;
                double montoComisionCI = 0;
                double montoComisionDescuento = 0;
                double puntosGratis = 0;
                double descuentoCI = 0;
                var tipoCliente = Convert.ToString(HttpContext.Current.Session["TipoCliente"]);
                // Counted after the delivery line is appended and before lines with
                // cantidadPeruShop 0 are removed.
                int cantTotal = carritoGuardado.Sum(x => x.Cantidad);
                string RUC = "";
                string numeroDoc_Socio = (string)HttpContext.Current.Session["NumDocCliente"];
                List<ClientePreRegistro> lisPre = ClienteLN.getInstance().ListarClientesPreRegistro(numeroDoc_Socio);

                // With no delivery this is the session list, so this removal and the montoSend
                // values set below change the session cart too. Removing zero quantities keeps the
                // montoSend division off zero.
                carritoGuardado.RemoveAll(x => x.cantidadPeruShop == 0);

                descuentoCI = Convert.ToDouble(HttpContext.Current.Session["descuentoCI"]);
                subTotalNeto = carritoGuardado.Sum(x => x.SubTotalNeto);
                foreach (var item in carritoGuardado)
                {
                    if (tipoCliente == "11")
                    {
                        if (item.Linea == "02")
                        {
                            montoComisionCI += ((item.SubTotalNeto) / 2);
                        }
                        if (item.Linea == "07" || item.Linea == "09")
                        {
                            montoComisionCI += ((item.SubTotalNeto) * 0.25);
                        }
                        if (item.Linea == "10")
                        {
                            montoComisionCI += ((item.SubTotalNeto) * 0.15);
                        }
                    }
                    else
                    {
                        if (item.Linea == "02")
                        {
                            montoComisionCI += ((item.SubTotalNeto));
                        }
                        if (item.Linea == "07" || item.Linea == "09")
                        {
                            montoComisionCI += ((item.SubTotalNeto) / 2);
                        }
                        if (item.Linea == "10")
                        {
                            montoComisionCI += ((item.SubTotalNeto) * 0.15);
                        }
                    }
                    item.montoSend = (item.SubTotalNeto / item.cantidadPeruShop);
                    // Stock is taken before registering, and the failure branches below give it
                    // back with DevolverStock.
                    DescontarStockProducto(cTienda, item.IdProdPeruShop, item.cantidadPeruShop, item.Codigo);
                }



                if (tipoCliente == "03")
                {
                    // Example: montoComisionCI 100 and descuentoCI 0.1 give 100 / 0.95 * 0.05,
                    // about 5.26.
                    montoComisionDescuento = (montoComisionCI / (1 - (descuentoCI / 2))) * (descuentoCI / 2);
                }

                if ((idTCompra == "23") | (idTCompra == "24") | (idTCompra == "25") | (idTCompra == "26") | (idTCompra == "27"))
                {
                    // Purchase types 23 to 27 each add 500 promotional points. This list includes
                    // 24, which the canje flow does not.
                    puntosGratis += 500;
                }

                #endregion
                #region "Comprobante, Ruc y Paquetes"

                //Inicio se determina el Ruc
                if (cComprobante == "2" && cTitularRUC == "1")
                {
                    // Comprobante 2 with titular 1 takes the session RUC and titular 2 the typed
                    // one. Any other combination leaves RUC empty.
                    RUC = Convert.ToString(HttpContext.Current.Session["RUCSocio"]);
                }
                else if (cComprobante == "2" && cTitularRUC == "2")
                {
                    RUC = txRUCCOM;
                }


                string PacketeActual = PaqueteActualP(idTCompra, txTCompra, numeroDoc_Socio);
                string PacketeProxima = PaquetePosteriorP(idTCompra, txTCompra, numeroDoc_Socio);

                #endregion
                #region "Vencimiento de comprobante"

                //Expiración del PE
                List<LimiteDias> minutosLimit = FechasLimiteLN.getInstance().ListaLimite(3);
                List<LimiteDias> horasLimit = FechasLimiteLN.getInstance().ListaLimite(6);
                Horas_Limite_YW HorasLimiteYW = CdrLN.getInstance().GetHorasLimiteYW(cTienda);
                // When GetHorasLimiteYW does not answer OK, both values fall back: the registered
                // expiry uses list 6 and the payment code expiry uses list 3. Both read numeroDias
                // and add it as hours.
                int HorasLimiteDespacho = HorasLimiteYW.Msg == "OK" ? HorasLimiteYW.Horas : horasLimit[0].numeroDias;
                int tiempoLimite = HorasLimiteYW.Msg == "OK" ? HorasLimiteYW.Horas : minutosLimit[0].numeroDias;

                #endregion

                // Session["SubTotal"] is unboxed directly, so it must hold a double.
                double montoTotal = (double)HttpContext.Current.Session["SubTotal"];


          
                #region "Registro en la BD"


                Obj_Compra.DireccionRUC = txDirRUC;

                //Inicio parámetros necesarios para la compra
                Obj_Compra.IdopPeruShop = "";
                Obj_Compra.CodCliente = idCliente;
                Obj_Compra.Cantidad = cantTotal;
                Obj_Compra.MontoTotal = montoTotal;
                Obj_Compra.PuntosTotal = Convert.ToDouble(HttpContext.Current.Session["SubTotalPuntos"]);
                Obj_Compra.Corazones = Convert.ToDouble(HttpContext.Current.Session["SubTotalCorazones"]);
                Obj_Compra.PuntosTotalPromo = Convert.ToDouble(HttpContext.Current.Session["SubTotalPuntosPromocion"]) + puntosGratis;
                Obj_Compra.MontoAPagar = subTotalNeto;
                Obj_Compra.FechaPago = FechaLimite;
                Obj_Compra.FechaStock = FechaLimite;
                Obj_Compra.FechaExpiracionRecaudo = FechaLimite.AddHours(HorasLimiteDespacho);
                // Estado is always 1 in this flow, whatever the payment type.
                Obj_Compra.Estado = 1;
                Obj_Compra.TipoPago = cTipoPago;
                Obj_Compra.idTipoCompra = idTCompra;
                Obj_Compra.TipoCompra = txTCompra;
                Obj_Compra.DepositoTotal = 0;
                Obj_Compra.DepositoFraccionado = 0;
                Obj_Compra.FechaDeposito = FechaLimite;
                Obj_Compra.Despacho = cTienda;
                Obj_Compra.montoComision = montoComisionCI;
                Obj_Compra.IdPromo = "";
                Obj_Compra.cantPromo = 0;
                Obj_Compra.cantRegalo = 0;
                Obj_Compra.puntosGastados = 0;
                Obj_Compra.montoComisionCI = montoComisionDescuento;

                //Inicio parámetros para PagoEfectivo y Comprobante
                Obj_Compra.IdPago = "00000000";
                Obj_Compra.Transaction_Date = "";
                Obj_Compra.Merchant = "";
                Obj_Compra.Id_Unico = "";
                Obj_Compra.Transaction_ID = "";
                Obj_Compra.CardS = "";
                Obj_Compra.Aauthorization_Code = "";
                Obj_Compra.AMOUNT = "";
                Obj_Compra.CURRENCY = "";
                Obj_Compra.BRAND = "";
                Obj_Compra.STATUSS = "";
                Obj_Compra.ACTION_DESCRIPTION = "";
                Obj_Compra.NotaDelivery = "";
                Obj_Compra.Comprobante = txComprobante;
                Obj_Compra.Ruc = RUC;
                Obj_Compra.PaqueteSocio = PacketeActual;
                Obj_Compra.PaquetePosterior = PacketeProxima;

                Obj_Compra.IDP = PeriodoLN.getInstance().ObtenerIdperiodoRango_Fecha(FechaLimite);

                // The result is the ticket id, and null or empty is handled below as not saved.
                var IdDocumentoPE = CompraNegocios.getInstance().RegistrarCompraAndDetalle(Obj_Compra, carritoGuardado);
                //Fin parámetros para PagoEfectivo y Comprobante

                #endregion


                if (IdDocumentoPE != "" && IdDocumentoPE != null)
                {
                    // The payment code is requested only when CantidadTicket_DPE returns 1 for
                    // this ticket and client. Any other count gives back the stock and reports an
                    // error.
                    var idt = CompraNegocios.getInstance().CantidadTicket_DPE(IdDocumentoPE, idCliente);
                    if (idt == 1)
                    {
                        DateTime FechaActual = DateTime.Now;
                        // The time is converted to the Windows zone SA Pacific Standard Time, and
                        // FindSystemTimeZoneById throws if that zone is not on the host.
                        DateTime FHA = TimeZoneInfo.ConvertTime(FechaActual, TimeZoneInfo.FindSystemTimeZoneById("SA Pacific Standard Time"));
                        DateTime fechaExpiracion = FHA.AddHours(tiempoLimite);
                        // Any -03:00 offset in the formatted text is rewritten as -05:00, and
                        // other offsets are sent as they are.
                        string dateCreacion = Convert.ToString((FHA.ToString("yyyy-MM-ddTHH:mm:sszzz"))).Replace("-03:00", "-05:00");
                        string dateExpiracion = Convert.ToString((fechaExpiracion.ToString("yyyy-MM-ddTHH:mm:sszzz"))).Replace("-03:00", "-05:00");
                        string Nombres = Convert.ToString(HttpContext.Current.Session["Nombres"]).Trim();
                        string Apellidos = Convert.ToString(HttpContext.Current.Session["Apellidos_Full"]).Trim();
                        string Correo = Convert.ToString(HttpContext.Current.Session["Correo"]).Trim();
                        // The amount is rounded to two decimals before conversion, so 123.456
                        // becomes 123.46.
                        decimal Pe_MontoTotal = TextoDecimal(Convert.ToString(Math.Round(subTotalNeto, 2)));

                        object token = CompraNegocios.getInstance().getTokenPE("<PAYMENT_SERVICE_ACCESS_KEY>", "<PAYMENT_SERVICE_ID>", "<PAYMENT_SERVICE_SECRET_KEY>", dateCreacion);

                        // The ticket id serves as the transaction code, and the expiry is the text
                        // computed above from tiempoLimite.
                        Modelos.Authenticate.Data oData = new Modelos.Authenticate.Data
                        {
                            currency = "PEN",
                            amount = Pe_MontoTotal,
                            transactionCode = IdDocumentoPE,
                            adminEmail = "pagos@tienda.example",
                            dateExpiry = dateExpiracion,
                            paymentConcept = "Compra " + txTCompra,
                            additionalData = "Datos adicionales",
                            userEmail = Correo,
                            userId = idCliente,
                            userName = Nombres,
                            userLastName = Apellidos,
                            userUbigeo = "",
                            userCountry = "PERU",
                            userDocumentType = "DNI",
                            userDocumentNumber = numeroDoc_Socio,
                            userCodeCountry = "+51",
                            serviceID = 0
                        };

                        Modelos.TokenPE.GetObjects peObj = CompraNegocios.getInstance().GetCIP(oData, Convert.ToString(token));

                        // A null or empty error means the code was issued, so its data are stored
                        // and the URL is returned with OK.
                        if (peObj.error == null || peObj.error == "")
                        {
                            CompraNegocios.getInstance().RegistroDatosPagoEfectivo(new DatosPagoEfectivo
                            {
                                Ticket = IdDocumentoPE,
                                IdCliente = idCliente,
                                FechaCreacion = FHA,
                                FechaExpiracion = fechaExpiracion,
                                CIP = Convert.ToString(peObj.cip),
                                Monto = subTotalNeto,
                                CodeStatus = peObj.code
                            });

                            info = new RetornarDatosCarrito
                            {
                                Mensaje = "OK",
                                URL = peObj.cipURL
                            };
                            LimpiarSession();
                            return info;
                        }

                        ClienteLN clienteLN = ClienteLN.getInstance();
                        string numDocCliente = HttpContext.Current.Session["NumDocCliente"].ToString();
                        DateTime fechaRegistro = DateTime.Now.AddHours(-2);
                        // A failed code request is recorded against the ticket with a time 2 hours
                        // 32 minutes behind the server clock, and then the session is cleared.
                        bool registroModificacion = clienteLN.RegistroModificaciones(numDocCliente, fechaRegistro.AddMinutes(-32), "Error Sistema", IdDocumentoPE);

                        info = new RetornarDatosCarrito
                        {
                            Mensaje = "Ocurrió un error inesperado, porfavor vuelva a realizar la compra"
                        };
                        LimpiarSession();
                        return info;
                    }
                    else
                    {
                        // No purchase of the partner was saved: the units taken above go back to the stock.
                        DevolverStock(cTienda, carritoGuardado);
                        info = new RetornarDatosCarrito
                        {
                            Mensaje = "Ocurrió un error inesperado, porfavor vuelva a dar click en Comprar"
                        };
                        return info;
                    }
                }
                else
                {
                    // The purchase was not saved: the units taken above go back to the stock.
                    DevolverStock(cTienda, carritoGuardado);
                    info = new RetornarDatosCarrito
                    {
                        Mensaje = "Ocurrió un error inesperado, porfavor actualice la página y vuelva a dar click en Comprar"
                    };
                    return info;
                }


            }



        }




        /// <summary>
        /// Builds the one-unit delivery line appended to the cart. Every price field, including
        /// SubTotalNeto and montoSend, equals the price from GetPriceDeliveryVD, and all points are
        /// 0. cantidadPeruShop 1 keeps the line through the zero-quantity removal, so it is
        /// charged, counted and passed to DescontarStockProducto like a product.
        /// </summary>
        private static ProductoCarrito AddDelivery(Data_For_Delivery_Calculation dataDelivery)
        {
            double priceDelivery = CompraNegocios.getInstance().GetPriceDeliveryVD(dataDelivery);

            ProductoCarrito deliveryProduct = new ProductoCarrito
            {
                Codigo = "PP00192",
                CodigoValidar = "P0180",
                IdProdPeruShop = "110468",
                NombreProducto = "DELIVERY EXCLUSIVO - IQUITOS",
                PrecioUnitario = priceDelivery,
                Foto = "270X270-Delivery.jpg",
                Corazones = 0,
                Puntos = 0,
                PuntosPromocion = 0,
                Cantidad = 1,
                cantidadPeruShop = 1,
                SubTotal = priceDelivery,
                Linea = "03",
                precioStr = priceDelivery.ToString(),
                SubTotalNeto = priceDelivery,
                montoSend = priceDelivery,
                SubTotalCorazones = 0,
                SubTotalPuntos = 0,
                SubTotalPuntosPromocion = 0,
                idPaquete = "0",
            };

            return deliveryProduct;
        }

        /// <summary>
        /// Next package name. A stored package containing "Promocional" is cut before its last "
        /// Promocional", so "Basico Promocional" gives "Basico". Otherwise, purchase types 01 to
        /// 05, 23 and 29 take the purchase text after its first 12 characters, and the types listed
        /// below get a fixed name. Any other type takes the stored package after its first 12
        /// characters, and Substring throws if that text is shorter than 12.
        /// </summary>
        public static string PaquetePosteriorP(string ID_TC, string TC, string dni)
        {
            string PaqueteTotal = "";
            //Inicio seccion de LOGICA PAQUETES
            //Obtenemos el paquete pedido por el socio
            string paqueteSocio = ClienteLN.getInstance().ObtenerPaqueteSocio(dni);

            if (paqueteSocio.Contains("Promocional"))
            {
                string searchString = " Promocional";
                int lastIndex = paqueteSocio.LastIndexOf(searchString);
                PaqueteTotal = paqueteSocio.Substring(0, lastIndex);
            }
            else
            {
                PaqueteTotal = (ID_TC == "01" || ID_TC == "02" || ID_TC == "03" || ID_TC == "04" ||
                                        ID_TC == "05" || ID_TC == "23" || ID_TC == "29") ? TC.Substring(12, (TC.Length) - 12) : ID_TC == "08" ? "Profesional"
                                        : ID_TC == "09" ? "Empresarial" : ID_TC == "10" ? "Millonario" : ID_TC == "11" ? "Empresarial" : ID_TC == "12" ? "Millonario"
                                        : ID_TC == "13" ? "Millonario" : ID_TC == "24" ? "Imperial" : ID_TC == "25" ? "Imperial" : ID_TC == "26" ? "Imperial"
                                        : ID_TC == "27" ? "Imperial" : ID_TC == "31" ? "Millonario" : ID_TC == "32" ? "Imperial" : ID_TC == "33" ? "Networker"
                                        : ID_TC == "41" ? "Paquete 20%" : ID_TC == "42" ? "Paquete 25%" : ID_TC == "43" ? "Paquete 30%" : paqueteSocio.Substring(12, (paqueteSocio.Length) - 12);
            }

            //Fin seccion de LOGICA PAQUETES
            return PaqueteTotal;
        }
        /// <summary>
        /// Current package name: purchase types 01 to 05, 23, 29 and 41 to 43 take the purchase
        /// text after its first 12 characters, whatever the stored package is. Otherwise a stored
        /// promotional package loses its last " Promocional", and any other stored package loses
        /// its first 12 characters. Example: a 20-character purchase text keeps its last 8
        /// characters.
        /// </summary>
        public static string PaqueteActualP(string ID_TC, string TC, string dni)
        {
            //Paquetes para cambiar paquete
            string PaqueteTotal = "";
            string paqueteSocio = ClienteLN.getInstance().ObtenerPaqueteSocio(dni);

            if (ID_TC == "01" || ID_TC == "02" || ID_TC == "03" || ID_TC == "04" || ID_TC == "05" || ID_TC == "23" || ID_TC == "29" || ID_TC == "41" || ID_TC == "42" || ID_TC == "43")
            {

                PaqueteTotal = TC.Substring(12, (TC.Length) - 12);
            }
            else if (paqueteSocio.Contains("Promocional"))
            {
                string searchString = " Promocional";
                int lastIndex = paqueteSocio.LastIndexOf(searchString);
                PaqueteTotal = paqueteSocio.Substring(0, lastIndex);
            }
            else
            {
                PaqueteTotal = paqueteSocio.Substring(12, (paqueteSocio.Length) - 12);
            }


            return PaqueteTotal;
        }
    }
}
