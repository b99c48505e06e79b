/*
 * Validates the session cart for a purchase and, when every check passes, takes stock, records the
 * purchase with its lines and, for one payment type, asks for a payment URL.
 * RealizarCompraConsumoCanje reads the carts and totals from the session and runs its checks in
 * order: stock per line, mandatory products, the PP00704 rule, the promotion and the minimum. It
 * then computes commissions, takes stock, fills a Compra and registers it. CompletedPayTupay
 * handles payment type "10" after a successful registration. The promotion, minimum, success and
 * payment paths call LimpiarSession. The mandatory-product, PP00704, stock and not-saved paths
 * return without clearing the session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services;
using Modelos;
using System.Web.Http;
using GarveLor.Context;

namespace MelroNia
{
    public partial class DetalleDeCompra : System.Web.UI.Page
    {
        /// <summary>
        /// Returns a RetornarDatosCarrito whose Mensaje is "OK" on success or a user-facing error
        /// text. The checks run in a fixed order and the first one that fails decides the message,
        /// so a cart without stock still gets the mandatory-product message if that check fails
        /// first.
        /// </summary>
        [WebMethod]
        public static Modelos.ProductoV2.RetornarDatosCarrito RealizarCompraConsumoCanje(string cTienda, string txTienda, string cComprobante, string txComprobante, string cTitularRUC, string idTCompra, string txTCompra, string cTipoPago, string txRUCCOM, string txDirRUC)
        {
            Compra Compra = new Compra();
            ResponseStock respuesta = new ResponseStock();
            // Minimo[0] is read later without a count check, so the list for the session's package
            // must have at least one row.
            List<Compra.MinimoCompra> Minimo = Negocios.CompraNegocios.getInstance().MontoMinimoCompra(Convert.ToString(HttpContext.Current.Session["PacketeSocio"]));
            List<ProductoV2.PromoUnica_Paquete> Lista_Productos_Obligatorios = Negocios.ProductoLN.getInstance().Lista_Productos_Obligatorios(idTCompra);
            // This is a lazy projection of the mandatory codes, enumerated again by each Contains
            // and Count below.
            var prodObligatorios = Lista_Productos_Obligatorios.Select(s => s.IdProductoXPais);
            respuesta.Productos = new List<string>();
            ProductoV2.AgregarCarrito resultado = null;
            string cantidadExiste = "";

            string CodigoP = "";

            // The time is taken two hours behind the server clock. The same instant feeds the
            // payment, stock and deposit dates, the expiry base and the period lookup, so they all
            // agree.
            DateTime FechaCompra = DateTime.Now.AddHours(-2);

            List<ProductoCarrito> CarritoProducto = null;
            List<ProductoCarrito> CarritoProductoPaquete2 = null;
            // Both session carts are cast directly and enumerated below, so they must be set
            // before this call.
            CarritoProducto = (List<ProductoCarrito>)HttpContext.Current.Session["CarritoProducto"];
            CarritoProductoPaquete2 = (List<ProductoCarrito>)HttpContext.Current.Session["CarritoProductoPaquete2"];

            //enero 2019
            string TipoCliente = Convert.ToString(HttpContext.Current.Session["TipoCliente"]);
            string IdCliente = Convert.ToString(HttpContext.Current.Session["IdCliente"]);//version 1.15.3
            foreach (ProductoCarrito producto in CarritoProducto)
            {
                CodigoP = producto.IdProdPeruShop;

                if (CodigoP == "110038") // promocion unica
                {
                    CodigoP = "2069"; // paquete 5

                    resultado = VerificarSiHayStock2(CodigoP, producto.Cantidad, producto.Codigo);
                    cantidadExiste = resultado.CantidadExistente;

                    if (resultado.Estado)
                    {
                        // si hay stock del paquete 5
                        CodigoP = "108683"; // paquete 2

                        resultado = VerificarSiHayStock2(CodigoP, producto.Cantidad, producto.Codigo);
                        // If the second item also has stock, cantidadExiste becomes "0"; otherwise
                        // it holds the second item's available count.
                        cantidadExiste = resultado.Estado ? "0" : resultado.CantidadExistente;

                        if (resultado.Estado)
                        {
                            respuesta.Stock = respuesta.Productos.Count == 0;
                        }
                        else
                        {
                            respuesta.Stock = false;
                            respuesta.Establecimiento = txTienda;
                            respuesta.Productos.Add(producto.NombreProducto);
                        }
                    }
                    else
                    {
                        respuesta.Stock = false;
                        respuesta.Establecimiento = txTienda;
                        respuesta.Productos.Add(producto.NombreProducto);
                    }
                }
                else
                {
                    resultado = VerificarSiHayStock2(CodigoP, producto.Cantidad, producto.Codigo);
                    cantidadExiste = resultado.CantidadExistente;
                    if (resultado.Estado)
                    {
                        respuesta.Stock = respuesta.Productos.Count == 0;
                    }
                    else
                    {
                        respuesta.Stock = false;
                        respuesta.Establecimiento = txTienda;
                        respuesta.Productos.Add(producto.NombreProducto);
                    }
                }
            }

            // Counts lines of CarritoProductoPaquete2 whose Codigo is a mandatory IdProductoXPais
            // and compares that with the number of mandatory products. Example: with two mandatory
            // products and one in the cart, 1 != 2, so the first mandatory product absent from the
            // cart is named in the message.
            if (CarritoProductoPaquete2.Where(x => prodObligatorios.Contains(x.Codigo)).Count() != prodObligatorios.Count())
            {
                var lstCarrito = CarritoProductoPaquete2.Select(x => x.Codigo).ToList();
                var totalProdObli = Lista_Productos_Obligatorios.Where(x => !lstCarrito.Contains(x.IdProductoXPais)).ToList();
                var prodOb = totalProdObli.Select(x => x.NombreProducto).First().ToString();
                Modelos.ProductoV2.RetornarDatosCarrito retorna;

                retorna = new Modelos.ProductoV2.RetornarDatosCarrito();
                retorna.Mensaje = "El producto " + prodOb + " es obligatorio para las compras de tipo " + txTCompra + ". Porfavor agregue dicho producto al carrito.";

                return retorna;
            }

            //***********************  PHY  ******************************************//
            if (CarritoProducto.Where(x => x.Codigo.Contains("PP00704")).Count() > 0)// valida la cantidad de items recibidos (Solo Pyh)
            {
                // The client's MontoComprasPeriodo plus the SubTotalNeto of every line except
                // PP00704 must reach 150. Example: 100 already paid plus 40 in other lines gives
                // 140, so the purchase is refused.
                if ((Negocios.CompraNegocios.getInstance().MontoComprasPeriodo(IdCliente) + CarritoProducto.Where(x => x.Codigo != "PP00704").Sum(x => x.SubTotalNeto)) < 150)
                {

                    return new Modelos.ProductoV2.RetornarDatosCarrito()
                    {
                        Mensaje = "Para adquirir el Seguro de Salud y Vida SN, debe alcanzar el mínimo de S/. 150.0 en compras pagadas más lo incluido en el carrito (sin considerar el valor del seguro)."
                    };
                }
            }

            //***********************************************************************//

            if (!ValidarPromocion())
            {
                LimpiarSession();

                return new Modelos.ProductoV2.RetornarDatosCarrito()
                {
                    Mensaje = "Ocurrió un error con el paquete seleccionado, porfavor vuelva a realizar la compra"
                };
            }

            // && binds tighter than ||, so the purchase is refused when both point totals are
            // below puntaje, or when MontoAPagar is below monto. Example: puntaje 100, points 80
            // and promotional 120 pass, but monto 60 with MontoAPagar 50 fails.
            if (Convert.ToDouble(HttpContext.Current.Session["SubTotalPuntos"]) < Minimo[0].puntaje && Convert.ToDouble(HttpContext.Current.Session["SubTotalPuntosPromocion"]) < Minimo[0].puntaje || Convert.ToDouble(HttpContext.Current.Session["MontoAPagar"]) < Minimo[0].monto)
            {
                LimpiarSession();

                return new Modelos.ProductoV2.RetornarDatosCarrito()
                {
                    Mensaje = "La compra debe tener un monto mínimo de S/." + Minimo[0].monto + " y " + Minimo[0].puntaje + " puntos"
                };
            }

            if (respuesta.Stock)
            {
                Modelos.Cliente.Data_For_Delivery_Calculation _Data = new Modelos.Cliente.Data_For_Delivery_Calculation();

                if (cTienda == "DeliveryCovina")//si es delivery se EJECUTA mas abajo el calcuko del delivery y se envia en de aqui en medio de los productos de solloco
                {
                    // The delivery data for the client are kept in _Data, whose direccion is
                    // stored as the delivery address after a successful registration.
                    _Data = Negocios.ClienteLN.getInstance().DataForDelivery(IdCliente);
                    // Weight is Peso times Cantidad summed over the cart before the delivery line
                    // is appended.
                    _Data.peso = CarritoProducto.Sum(x => x.Peso * x.Cantidad);
                    // Added to a copy, so the session cart gets no delivery line that a retry would add again.
                    CarritoProducto = new List<ProductoCarrito>(CarritoProducto) { AddDelivery(_Data) };
                }

                double MontoAPagar = 0;
                double MontoComision = 0;
                double MontoComisionCDR = 0;
                double Miscelaneo = 0;
                double Descuento_CI = 0;

                // Counted after the delivery line is appended and before lines with
                // cantidadPeruShop 0 are removed, so the Cantidad of both is included.
                int Unidades = CarritoProducto.Sum(x => x.Cantidad);

                string cNumDoc = (string)HttpContext.Current.Session["NumDocCliente"];
                List<Modelos.Cliente.ClientePreRegistro> xLstClientesPreRegistro = Negocios.ClienteLN.getInstance().ListarClientesPreRegistro(cNumDoc);


                // Without delivery this list is the session cart itself, so this removal and the
                // montoSend values set below also change the session list. Dropping zero
                // quantities keeps the montoSend division from dividing by zero.
                CarritoProducto.RemoveAll(x => x.cantidadPeruShop == 0);

                Descuento_CI = Convert.ToDouble(HttpContext.Current.Session["descuentoCI"]);//version 1.15.5

                // The amount to pay is the sum of the remaining lines, so it includes any delivery
                // price.
                MontoAPagar = CarritoProducto.Sum(x => x.SubTotalNeto);

                #region EntriadaProducto                

                // The commission share depends on the product Linea, and lines with other codes
                // add nothing. Example: a Linea 07 line of 100 adds 25 for TipoCliente 11 and 50
                // for any other type, while Linea 10 adds 15 for both.
                foreach (ProductoCarrito dtsProducto in CarritoProducto)
                {
                    // validacion aplicada para los clientes de productor y preProductor (Solo pasa en el carrito de compras)
                    if (TipoCliente == "11")//UNICAMENTE SI ES CASO DE COMPRA DE PREREGISTRO SE PASA POR AQUI 
                    {
                        if (dtsProducto.Linea == "02")
                        {
                            MontoComision += (dtsProducto.SubTotalNeto) / 2;//aqui siempre pasan los cientes de preRegistro, si hay oferta o no, se multiplica 50%
                        }

                        if (dtsProducto.Linea == "07" || dtsProducto.Linea == "09")
                        {
                            MontoComision += (dtsProducto.SubTotalNeto * 0.25);
                        }

                        if (dtsProducto.Linea == "10")//paquete JABS BEBIDAS COMPLETAS
                        {
                            MontoComision += (dtsProducto.SubTotalNeto * 0.15);
                        }

                        if (dtsProducto.Linea == "11")//PAQUETE ORGANIC NUTRIŤION
                        {
                            MontoComision += dtsProducto.SubTotalNeto;
                        }
                        if (dtsProducto.Linea == "12")
                        {
                            MontoComision += dtsProducto.SubTotalNeto / 2;
                        }
                    }
                    else
                    {
                        if (dtsProducto.Linea == "02")
                        {
                            MontoComision += dtsProducto.SubTotalNeto;//no es de preRegistro por ende no pasa por el if y se descuenta el total
                        }
                        if (dtsProducto.Linea == "07" || dtsProducto.Linea == "09")
                        {
                            MontoComision += (dtsProducto.SubTotalNeto / 2);
                        }

                        if (dtsProducto.Linea == "10")
                        {
                            MontoComision += (dtsProducto.SubTotalNeto * 0.15);
                        }

                        if (dtsProducto.Linea == "11")//PAQUETE ORGANIC NUTRIŤION
                        {
                            MontoComision += dtsProducto.SubTotalNeto;
                        }
                        if (dtsProducto.Linea == "12")
                        {
                            MontoComision += dtsProducto.SubTotalNeto / 2;
                        }
                    }


                    // This is the unit price sent for the line: SubTotalNeto 90 over
                    // cantidadPeruShop 3 gives 30.
                    dtsProducto.montoSend = dtsProducto.SubTotalNeto / dtsProducto.cantidadPeruShop;


                    // Stock is taken here, before the purchase is registered. If registration
                    // returns null, DevolverStock gives back these same lines.
                    DescontarStockProducto(cTienda, dtsProducto.IdProdPeruShop, dtsProducto.cantidadPeruShop, dtsProducto.Codigo);
                }

                #region MisCelaneo Tipo Doc 2

                if (TipoCliente == "03")
                {
                    // This applies only to TipoCliente 03. Example: MontoComision 200 and
                    // Descuento_CI 0.2 give half the discount as 0.1, and 200 / 0.9 * 0.1 is about
                    // 22.22, stored as montoComisionCI.
                    MontoComisionCDR = (MontoComision / (1 - Descuento_CI / 2) * (Descuento_CI / 2));
                }

                #endregion

                #region ClasificacionPreRegistro

                /*
                    //LINEA						
                    INTEGRATED CORE	           02
                    FIT SHAKES	               07
                    BAJAS EN CALORIAS Y DIETAS 09
                    BEBIDAS HIDRATANTES	       10
                    ORGANIC NUTRITION	       11
                    PROMOCIONES	               12
                */
                #endregion

                #region MisCelaneos

                if (idTCompra == "23" | idTCompra == "25" | idTCompra == "26" | idTCompra == "27")
                {
                    // These purchase types add 500 to PuntosTotalPromo. The non-short-circuit |
                    // gives the same result as || on these booleans.
                    Miscelaneo += 500;
                }
                #endregion

                string txRUCSocio = "";
                // The RUC is set only for comprobante 2: titular 1 takes the partner RUC from the
                // session and titular 2 the one the user typed. Any other combination leaves it
                // empty.
                if (cComprobante == "2" && cTitularRUC == "1") txRUCSocio = Convert.ToString(HttpContext.Current.Session["RUCSocio"]);
                if (cComprobante == "2" && cTitularRUC == "2") txRUCSocio = txRUCCOM;

                #endregion

                // Both package names depend on the purchase type and on the package stored for the
                // document number.
                string Paquete = PaqueteActualP(idTCompra, txTCompra, cNumDoc);
                string PaqueteP = PaquetePosteriorP(idTCompra, txTCompra, cNumDoc);

                // Session["SubTotal"] is unboxed directly, so it must hold a double; null or
                // another type throws.
                double SubTotal = (double)HttpContext.Current.Session["SubTotal"];

                //version 2.3 sep 2018
                List<Modelos.LimiteDias> lst = Negocios.FechasLimiteLN.getInstance().ListaLimite(6);
                List<Modelos.LimiteDias> lstD = Negocios.FechasLimiteLN.getInstance().ListaLimite(9);

                Modelos.Cliente.CDR.Horas_Limite_YW HorasLimite_Reservar = Negocios.CdrLN.getInstance().GetHorasLimiteYW(cTienda);
                // The expiry uses the store's own hours when GetHorasLimiteYW answers OK.
                // Otherwise it takes the first row of list 9 for payment type 10, or of list 6 for
                // any other type.
                int horas = HorasLimite_Reservar.Msg == "OK" ? HorasLimite_Reservar.Horas : cTipoPago == "10" ? lstD[0].numeroDias : lst[0].numeroDias;

                // Together with the Estado assignment below, this makes Estado 1 for payment types
                // 01, 09 and 10 and 2 for every other type.
                int TipoPedido = (cTipoPago == "09" || cTipoPago == "10") ? 1 : 2;

                Compra.DireccionRUC = txDirRUC;
                Compra.IdopPeruShop = "";
                Compra.CodCliente = IdCliente;//version 1.15.3
                Compra.Cantidad = Unidades;
                Compra.MontoTotal = SubTotal;//version 1.15.5
                Compra.PuntosTotal = Convert.ToDouble(HttpContext.Current.Session["SubTotalPuntos"]);
                Compra.Corazones = Convert.ToDouble(HttpContext.Current.Session["SubTotalCorazones"]);
                Compra.PuntosTotalPromo = Convert.ToDouble(HttpContext.Current.Session["SubTotalPuntosPromocion"]) + Miscelaneo;
                Compra.MontoAPagar = MontoAPagar;//version 1.15.5
                Compra.FechaPago = FechaCompra; //version 1.15.8
                Compra.FechaStock = FechaCompra; //version 1.15.8
                // Example: FechaCompra at 10:00 with 48 hours gives an expiry two days later at
                // 10:00.
                Compra.FechaExpiracionRecaudo = FechaCompra.AddHours(horas);
                Compra.Estado = cTipoPago != "01" ? TipoPedido : 1; //version 1.15.8
                Compra.TipoPago = cTipoPago;
                Compra.idTipoCompra = idTCompra;
                Compra.TipoCompra = txTCompra;
                Compra.DepositoTotal = 0;
                Compra.DepositoFraccionado = 0;
                Compra.FechaDeposito = FechaCompra;
                Compra.Despacho = cTienda;
                Compra.montoComision = MontoComision;
                Compra.IdPromo = "";
                Compra.cantPromo = 0;
                Compra.cantRegalo = 0;
                Compra.puntosGastados = 0;
                Compra.montoComisionCI = MontoComisionCDR;
                Compra.IdPago = "00000000";
                Compra.Transaction_Date = "";
                Compra.Merchant = "";
                Compra.Id_Unico = "";
                Compra.Transaction_ID = "";
                Compra.CardS = "";
                Compra.Aauthorization_Code = "";
                Compra.AMOUNT = "";
                Compra.CURRENCY = "";
                Compra.BRAND = "";
                Compra.STATUSS = "";
                Compra.ACTION_DESCRIPTION = "";
                Compra.NotaDelivery = "";
                Compra.Comprobante = txComprobante;
                Compra.Ruc = txRUCSocio;//version 1.15.3
                Compra.PaqueteSocio = Paquete;
                Compra.PaquetePosterior = PaqueteP;
                // The period is looked up for the same shifted FechaCompra used for the dates
                // above.
                Compra.IDP = Negocios.PeriodoLN.getInstance().ObtenerIdperiodoRango_Fecha(FechaCompra);

                // The result is the ticket id, and a null result is handled below as not saved.
                string CompraHecha = Negocios.CompraNegocios.getInstance().RegistrarCompraAndDetalle(Compra, CarritoProducto);


                // Payment type 10 returns here with the provider answer, so the delivery address
                // and DataDelivery steps below run only for other payment types.
                if (cTipoPago == "10" && CompraHecha != null)
                {
                    return CompletedPayTupay(MontoAPagar, cNumDoc, CompraHecha, IdCliente, horas);
                }

                if (CompraHecha == null)
                {
                    // The purchase was not saved: the units taken above go back to the stock.
                    DevolverStock(cTienda, CarritoProducto);
                    return new Modelos.ProductoV2.RetornarDatosCarrito()
                    {
                        Mensaje = "Ocurrió un error inesperado, porfavor actualice la página y vuelva a dar click en Comprar"
                    };
                }
                else
                {
                    if (cTienda == "DeliveryCovina")
                    {
                        // The address comes from the delivery data loaded before the delivery line
                        // was appended, and the second argument is passed empty.
                        Modelos.Compra.DirectionDelivery directionDelivery = new Modelos.Compra.DirectionDelivery(CompraHecha, "", _Data.direccion);
                        Negocios.CompraNegocios.getInstance().RegistroDireccionDelivery(directionDelivery);
                    }

                    Modelos.DataDelivery _DataDelivery = (Modelos.DataDelivery)HttpContext.Current.Session["DataDelivery"];
                    // The session DataDelivery is stored with the new ticket only when it names a
                    // recipient.
                    if (!string.IsNullOrEmpty(_DataDelivery.Nombres_ApellidosDestinatario))
                    {
                        _DataDelivery.Ticket = CompraHecha;
                        Negocios.CompraNegocios.getInstance().SaveDataDeliveryTicket(_DataDelivery);
                    }

                    LimpiarSession();

                    return new Modelos.ProductoV2.RetornarDatosCarrito()
                    {
                        Mensaje = "OK"
                    };
                }
            }
            else
            {
                string establecimiento = respuesta.Establecimiento;
                // CodigoP is the last line checked, after any 110038 remapping, and is not
                // necessarily the line that failed.
                string horasRestante = HorasRestantes(CodigoP);

                if (horasRestante == "0")
                {
                    if (Convert.ToDouble(cantidadExiste) < 0)
                    {
                        cantidadExiste = "0";
                    }

                    return new Modelos.ProductoV2.RetornarDatosCarrito()
                    {
                        Mensaje = "Stock insuficiente en el Establecimiento " + establecimiento + ". Actualmente contamos con " + cantidadExiste
                    };
                }
                else
                {
                    return new Modelos.ProductoV2.RetornarDatosCarrito()
                    {
                        Mensaje = "Stock insuficiente en el Establecimiento " + establecimiento
                    };
                }
            }
        }

        /// <summary>
        /// Asks the payment service for a deposit URL for the saved ticket. The amount is rounded
        /// to two decimals, and Expiration is given in minutes, so horasAdd 48 gives "2880". A
        /// non-empty answer other than 101, 102 or 103 is taken as the URL and returned with OK.
        /// Answers 102 and 103 give a data error message, while 101 or an empty answer gives an
        /// unexpected-error message. The session is cleared in every case.
        /// </summary>
        private static Modelos.ProductoV2.RetornarDatosCarrito CompletedPayTupay(double monto, string documento, string ticket, string idCliente, int horasAdd)
        {
            Modelos.ProductoV2.RetornarDatosCarrito retorna = null;
            var depositRequest = new Modelos.TupayInfo.DepositRequest()
            {
                Amount = (decimal)Math.Round(monto, 2),
                Expiration = (horasAdd * 60).ToString(),
                Payer = new Modelos.TupayInfo.Payer()
                {
                    DocumentType = "DNI",
                    Document = documento,
                    FirstName = Convert.ToString(HttpContext.Current.Session["Nombres"]).Trim(),
                    LastName = Convert.ToString(HttpContext.Current.Session["Apellidos_Full"]).Trim(),
                    Email = Convert.ToString(HttpContext.Current.Session["Correo"]).Trim()
                }
            };

            string UrlTupay = new PurchaseContext().PurchaseTupay(depositRequest, ticket, idCliente, horasAdd, "", false);

            if (UrlTupay != "101" && UrlTupay != "102" && UrlTupay != "103" && !string.IsNullOrEmpty(UrlTupay))
            {
                retorna = new Modelos.ProductoV2.RetornarDatosCarrito()
                {
                    Mensaje = "OK",
                    URL = UrlTupay
                };
                LimpiarSession();

                return retorna;
            }

            LimpiarSession();

            if (UrlTupay == "102" || UrlTupay == "103")
            {
                retorna = new Modelos.ProductoV2.RetornarDatosCarrito()
                {
                    Mensaje = "Ha ocurrido un error con los datos proporcionados, por favor vuelva a intentar"
                };
            }

            if (UrlTupay == "101" || string.IsNullOrEmpty(UrlTupay))
            {
                retorna = new Modelos.ProductoV2.RetornarDatosCarrito()
                {
                    Mensaje = "Ocurrió un error inesperado, porfavor actualice la página y vuelva a dar click en Comprar"
                };
            }

            return retorna;
        }
    }
}
