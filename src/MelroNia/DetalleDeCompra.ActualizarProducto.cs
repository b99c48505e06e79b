/*
 * Handles a page method call that changes the quantity of one cart line and returns refreshed
 * totals to the client. The cart lives in session as two lists plus running totals such as
 * SubTotal, MontoAPagar and SubTotalPuntos. CarritoProducto has one row per item or package
 * component, and CarritoProductoPaquete2 has one summary row per package or individual item. The
 * request first passes a chain of quantity rules, and any failure returns a message before session
 * is written. On success the affected rows in both lists are recalculated, all totals are rebuilt
 * from the whole cart, promotion limits are re-evaluated against the new points, and the delivery
 * price is recomputed.
 */
using Negocios;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Modelos;
using static Modelos.Cliente;
using System.Data;
using Newtonsoft.Json;
using static Modelos.ProductoV2;


namespace MelroNia
{
    public partial class DetalleDeCompra : System.Web.UI.Page
    {
        /// <summary>
        /// Called from the page's client script. idProdPais is the cart code of the line being
        /// edited, and nuevaCantidad is the requested quantity as text; it must parse as an Int32
        /// or Convert.ToInt32 throws. tipCompra and session flags feed ObtenerSubTotalNeto. When
        /// reenviarActualizar is true, every product-specific promotion entry check is skipped, but
        /// the minimum, single-unit, per-period and maximum checks still run. Returns a
        /// RetornarDatosCarrito whose Mensaje is either "OK" or the reason the quantity was
        /// refused.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static RetornarDatosCarrito ActualizarProducto(string idProdPais, string nuevaCantidad, string tipCompra, Boolean reenviarActualizar)
        {

            // tipoCliente and activoPaquete are only passed on to ObtenerSubTotalNeto, where they
            // help choose the net price of each recalculated row.
            string tipoCliente = Convert.ToString(HttpContext.Current.Session["TipoCliente"]);
            string activoPaquete = Convert.ToString(HttpContext.Current.Session["PacketeSocio"]);
           
            // idCliente keys every database lookup below: the per-period maximum, the delivery
            // data, the available promotion points and the units of each promotion already bought.
            var idCliente = Convert.ToString(HttpContext.Current.Session["IdCliente"]);
            // Translates the cart code into the product code. productoCod is used to fetch catalog
            // rows and to find the package summary row by its CodigoValidar.
            string productoCod = ProductoLN.getInstance().ObtenerIdProductoXIdProductoPais(idProdPais);

            // Evaluated before any rule so its result can be tested further down. Two fields are
            // read: Mensaje, where the text "500" makes the per-period rule refuse the request,
            // and CantMaxima, the cap compared with the new quantity.
            ValidacionMaximoUni_PromoUnica_Paquete maximoUnidades = ProductoLN.getInstance().Cantidad_Maxima_PromoU_Paquete(idProdPais, idCliente, Convert.ToInt32(nuevaCantidad));

            // Catalog rows for the product. Only the first row's idPaquete is read, and the
            // indexing further down requires the list to hold at least one row.
            List<Producto> listaProductosByCodigo = ProductoNegocios.getInstance().ListarProductosByCodigo(productoCod);


            // Loaded once for all products, then filtered by idProdPais in the single-unit
            // promotion check.
            List<PromoUnica_TC_X_Producto> listaPromosUnicasTipoCompraProducto = ProductoLN.getInstance().Lista_Promo_Unica_TC_X_Productos();

            // Replaced inside the package loop by the component list of the edited package, so its
            // Count is the number of components in that package.
            List<PaqueteNatura> paqueteList = new List<PaqueteNatura>();


           
            // The empty lists are replaced at once by the session lists. A missing session entry
            // leaves a null list, and the first LINQ call on it throws.
            List<ProductoCarrito> listProdCarritoSession = new List<ProductoCarrito>();
            List<ProductoCarrito> listProdCarritoSessionPaquete = new List<ProductoCarrito>();
            RetornarDatosCarrito datosRetorno = null;

            // Both lists are edited in place and then stored back under the same keys, so every
            // later reader of the session sees the new quantities.
            listProdCarritoSession = (List<ProductoCarrito>)HttpContext.Current.Session["CarritoProducto"];
            listProdCarritoSessionPaquete = (List<ProductoCarrito>)HttpContext.Current.Session["CarritoProductoPaquete2"];

            // The entry must be set: ToString on a missing entry throws before any check runs.
            string tiendaSelect = HttpContext.Current.Session["comboTiendaSelect"].ToString();

            // obtiene el delivery
            Data_For_Delivery_Calculation data_for_delivery = ClienteLN.getInstance().DataForDelivery(idCliente);
            // Weight is taken from the quantities still in the cart, before this update. For
            // example, 2 units of weight 0.5 plus 1 unit of weight 1.0 give 2.0.
            data_for_delivery.peso = listProdCarritoSession.Sum(x => x.Peso * x.Cantidad);
            // descPrecio is added to every SubTotalConDelivery below, but it is non-zero only when
            // the store value is DeliveryCovina. It is not recomputed after the quantities change,
            // unlike PrecioDelivery near the end.
            double descPrecio = tiendaSelect != "DeliveryCovina" ? 0 : CompraNegocios.getInstance().GetPriceDeliveryVD(data_for_delivery);

            // la cantidad debe ser de al menos 1 unidad
            if (Convert.ToInt32(nuevaCantidad) < 1)
            {
                // SubTotalProd and SubTotalPunt come from CarritoProductoPaquete2 through
                // SingleOrDefault. They are null when no summary row has this code, and
                // SingleOrDefault throws if two rows share it.
                datosRetorno = new RetornarDatosCarrito()
                {
                    Mensaje = "La cantidad mínima seleccionable es de 1 unidad",
                    Total = HttpContext.Current.Session["SubTotal"].ToString(),
                    Monto = Math.Round(Convert.ToDouble(HttpContext.Current.Session["MontoAPagar"]), 2),
                    Puntos = Math.Round(Convert.ToDouble(HttpContext.Current.Session["SubTotalPuntos"]), 2),
                    PuntosPromo = Math.Round(Convert.ToDouble(HttpContext.Current.Session["SubTotalPuntosPromocion"]), 2),
                    SubTotalProd = listProdCarritoSessionPaquete.Where(d => d.Codigo == idProdPais).Select(d => d.SubTotalNeto.ToString()).SingleOrDefault(),
                    SubTotalPunt = listProdCarritoSessionPaquete.Where(d => d.Codigo == idProdPais).Select(d => d.SubTotalPuntos.ToString()).SingleOrDefault(),
                    SubTotalConDelivery = Math.Round(descPrecio + Convert.ToDouble(HttpContext.Current.Session["MontoAPagar"]), 2)
                };

                return datosRetorno;
            }

            // promo unica si es mayor a 1 el minimo de productos per promo unica se retorna
            if ((listaPromosUnicasTipoCompraProducto.Where(x => x.IdProductoXPais == idProdPais)).Count(x => x.Estado == true) > 0 & nuevaCantidad != "1")
            {
                // The message reports Maximo_uni from the first record for the product, whatever
                // that record's Estado is.
                int cantidadMaxima = listaPromosUnicasTipoCompraProducto.Where(lst => lst.IdProductoXPais == idProdPais).Select(lst => lst.Maximo_uni).FirstOrDefault();

                datosRetorno = new RetornarDatosCarrito()
                {
                    Mensaje = "La cantidad máxima seleccionable es de " + cantidadMaxima.ToString() + " unidades",
                    Total = HttpContext.Current.Session["SubTotal"].ToString(),
                    Monto = Math.Round(Convert.ToDouble(HttpContext.Current.Session["MontoAPagar"]), 2),
                    Puntos = Math.Round(Convert.ToDouble(HttpContext.Current.Session["SubTotalPuntos"]), 2),
                    PuntosPromo = Math.Round(Convert.ToDouble(HttpContext.Current.Session["SubTotalPuntosPromocion"]), 2),
                    SubTotalProd = listProdCarritoSessionPaquete.Where(d => d.Codigo == idProdPais).Select(d => d.SubTotalNeto.ToString()).SingleOrDefault(),
                    SubTotalPunt = listProdCarritoSessionPaquete.Where(d => d.Codigo == idProdPais).Select(d => d.SubTotalPuntos.ToString()).SingleOrDefault(),
                    SubTotalConDelivery = Math.Round(descPrecio + Convert.ToDouble(HttpContext.Current.Session["MontoAPagar"]), 2)
                };

                return datosRetorno;
            }

            // no puede tener mas de 1 producto de seguro
            if (idProdPais == "PP00704" && nuevaCantidad != "1")
            {

                datosRetorno = new RetornarDatosCarrito()
                {
                    Mensaje = "Solo puedes solicitar comprar 1 Seguro MLM de Salud y Vida SN",
                    Total = HttpContext.Current.Session["SubTotal"].ToString(),
                    Monto = Math.Round(Convert.ToDouble(HttpContext.Current.Session["MontoAPagar"]), 2),
                    Puntos = Math.Round(Convert.ToDouble(HttpContext.Current.Session["SubTotalPuntos"]), 2),
                    PuntosPromo = Math.Round(Convert.ToDouble(HttpContext.Current.Session["SubTotalPuntosPromocion"]), 2),
                    SubTotalProd = listProdCarritoSessionPaquete.Where(d => d.Codigo == idProdPais).Select(d => d.SubTotalNeto.ToString()).SingleOrDefault(),
                    SubTotalPunt = listProdCarritoSessionPaquete.Where(d => d.Codigo == idProdPais).Select(d => d.SubTotalPuntos.ToString()).SingleOrDefault(),
                    SubTotalConDelivery = Math.Round(descPrecio + Convert.ToDouble(HttpContext.Current.Session["MontoAPagar"]), 2)
                };

                return datosRetorno;
            }


            // The per-period result is checked before the plain maximum, and its message gives
            // CantMaxima as the limit for the period.
            if (maximoUnidades.Mensaje == "500")
            {
                datosRetorno = new RetornarDatosCarrito()
                {
                    Mensaje = "La cantidad máxima seleccionable por periodo es de " + maximoUnidades.CantMaxima.ToString(),
                    Total = HttpContext.Current.Session["SubTotal"].ToString(),
                    Monto = Math.Round(Convert.ToDouble(HttpContext.Current.Session["MontoAPagar"]), 2),
                    Puntos = Math.Round(Convert.ToDouble(HttpContext.Current.Session["SubTotalPuntos"]), 2),
                    PuntosPromo = Math.Round(Convert.ToDouble(HttpContext.Current.Session["SubTotalPuntosPromocion"]), 2),
                    SubTotalProd = listProdCarritoSessionPaquete.Where(d => d.Codigo == idProdPais).Select(d => d.SubTotalNeto.ToString()).SingleOrDefault(),
                    SubTotalPunt = listProdCarritoSessionPaquete.Where(d => d.Codigo == idProdPais).Select(d => d.SubTotalPuntos.ToString()).SingleOrDefault(),
                    SubTotalConDelivery = Math.Round(descPrecio + Convert.ToDouble(HttpContext.Current.Session["MontoAPagar"]), 2)
                };

                return datosRetorno;
            }

            // A CantMaxima of exactly 100 skips the cap entirely. Any other value is an inclusive
            // upper bound: with CantMaxima 4, a request for 4 passes and a request for 5 is
            // refused.
            if (maximoUnidades.CantMaxima != 100)
            {
                if (Convert.ToInt32(nuevaCantidad) > maximoUnidades.CantMaxima)
                {

                    // The message names the cap only. As with the earlier rejections, the totals
                    // and row values shown are the unchanged session values.
                    datosRetorno = new RetornarDatosCarrito()
                    {
                        Mensaje = "La cantidad máxima seleccionable es de " + maximoUnidades.CantMaxima.ToString(),
                        Total = HttpContext.Current.Session["SubTotal"].ToString(),
                        Monto = Math.Round(Convert.ToDouble(HttpContext.Current.Session["MontoAPagar"]), 2),
                        Puntos = Math.Round(Convert.ToDouble(HttpContext.Current.Session["SubTotalPuntos"]), 2),
                        PuntosPromo = Math.Round(Convert.ToDouble(HttpContext.Current.Session["SubTotalPuntosPromocion"]), 2),
                        SubTotalProd = listProdCarritoSessionPaquete.Where(d => d.Codigo == idProdPais).Select(d => d.SubTotalNeto.ToString()).SingleOrDefault(),
                        SubTotalPunt = listProdCarritoSessionPaquete.Where(d => d.Codigo == idProdPais).Select(d => d.SubTotalPuntos.ToString()).SingleOrDefault(),
                        SubTotalConDelivery = Math.Round(descPrecio + Convert.ToDouble(HttpContext.Current.Session["MontoAPagar"]), 2)
                    };

                    return datosRetorno;
                }


            }

            //promos pais
            //seguro paqueteseguro
            if (idProdPais == "PP01140" && reenviarActualizar == false)
            {
                // Entry rule for PP01140 with purchase type 118. totalPuntos is the cart's points
                // before this change, and the unboxing cast requires the session value to be a
                // double, which is what the totals step below stores. puntosDisponibles and
                // cantidadUnidadesPromo come from the database for this client and purchase type.
                double totalPuntos = (double)HttpContext.Current.Session["SubTotalPuntos"];
                string productoxpais_promo = "PP01140";
                int tipoCompraPromo = 118;
                double puntosDisponibles = CompraNegocios.getInstance().PuntosDisponiblesBD2(idCliente, tipoCompraPromo); //lo pusimos 118 porq es la tc de pais
                int cantidadUnidadesPromo = CompraNegocios.getInstance().UnidadesProductoPromoBD2(idCliente, productoxpais_promo, tipoCompraPromo);
                int cantidadProductoSolicitado = listProdCarritoSession.Where(x => x.Codigo == productoxpais_promo).Select(x => x.Cantidad).FirstOrDefault();

                // Allowed units are one per 60 points of cart plus available points, rounded down.
                // Example: 40 cart points and 85 available points give floor(125/60) = 2, so a
                // request for 3 fails. With 1 unit already bought, a request for 3 also breaks the
                // overall limit of 3 units.
                int cantPermitidaPromoPais = (int)Math.Floor((totalPuntos + puntosDisponibles) / 60);
                int cantProductoSolicitado = Convert.ToInt32(nuevaCantidad);
                // Three separate conditions refuse the request: more than the allowed units, more
                // than 3 units counting those already bought, or fewer than 30 points in the cart.
                // The response carries only Mensaje, so the client gets no totals with it.
                if (cantProductoSolicitado > cantPermitidaPromoPais || cantProductoSolicitado + cantidadUnidadesPromo > 3 || totalPuntos < 30)
                {
                    datosRetorno = new RetornarDatosCarrito()
                    {
                        Mensaje = "No cumple con los requisitos para aumentar la promoción"
                    };

                    return datosRetorno;
                }
            }

            //1.15
            if (idProdPais == "PP01307" && reenviarActualizar == false)
            {
                // Entry rule for PP01307 with purchase type 119. This rule uses point tiers
                // instead of a division.
                double totalPuntos = (double)HttpContext.Current.Session["SubTotalPuntos"];
                string productoxpais_promo = "PP01307";
                int tipoCompraPromo = 119;
                double puntosDisponibles = CompraNegocios.getInstance().PuntosDisponiblesBD2(idCliente, tipoCompraPromo);
                int cantidadUnidadesPromo = CompraNegocios.getInstance().UnidadesProductoPromoBD2(idCliente, productoxpais_promo, tipoCompraPromo);

                // cantProductoSolicitado is the new quantity alone. cantProductoSolicitadoINC adds
                // the units already bought, so it can be held to the overall limit of 3.
                int cantProductoSolicitado = Convert.ToInt32(nuevaCantidad);
                int cantProductoSolicitadoINC = Convert.ToInt32(nuevaCantidad) + cantidadUnidadesPromo;

                int cantPermitidaPromoPais = 0;

                // Tiers on cart plus available points: under 50 allows 0, from 50 to under 80
                // allows 1, from 80 to under 110 allows 2, and 110 or more allows 3. Each upper
                // boundary is exclusive, so exactly 80 falls in the tier that allows 2.
                if ((totalPuntos + puntosDisponibles) < 50)
                {
                    cantPermitidaPromoPais = 0;
                }
                else if ((totalPuntos + puntosDisponibles) < 80)
                {
                    cantPermitidaPromoPais = 1;
                }
                else if ((totalPuntos + puntosDisponibles) < 110)
                {
                    cantPermitidaPromoPais = 2;
                }
                else
                {
                    cantPermitidaPromoPais = 3;
                }
                //para evitar que se entre en loop de restriccion se le resta las unidades de este pais
                int cantPermitidaPromoPaisReal = cantPermitidaPromoPais - cantidadUnidadesPromo;

                // The request is compared with what remains of the tier allowance after
                // subtracting units already bought. Example: 95 points give tier 2, and 1 unit
                // bought leaves 1, so a request for 2 fails. Any cart under 30 points fails
                // regardless of the tier.
                if (cantProductoSolicitado > cantPermitidaPromoPaisReal || cantProductoSolicitadoINC > 3 || totalPuntos < 30)
                {
                    datosRetorno = new RetornarDatosCarrito()
                    {
                        Mensaje = "No cumple con los requisitos para adquirir la promoción"
                    };

                    return datosRetorno;
                }
            }


            // despigmentante pais
            if (idProdPais == "PP01313" && reenviarActualizar == false)
            {
                // Entry rule for PP01313. It reads the same purchase type 119 points as PP01307,
                // but its bought units are counted for this code only.
                double totalPuntos = (double)HttpContext.Current.Session["SubTotalPuntos"];
                string productoxpais_promo = "PP01313";
                int tipoCompraPromo = 119;
                double puntosDisponibles = CompraNegocios.getInstance().PuntosDisponiblesBD2(idCliente, tipoCompraPromo);
                int cantidadUnidadesPromo = CompraNegocios.getInstance().UnidadesProductoPromoBD2(idCliente, productoxpais_promo, tipoCompraPromo);
                int cantidadProductoSolicitado = listProdCarritoSession.Where(x => x.Codigo == productoxpais_promo).Select(x => x.Cantidad).FirstOrDefault();

                // One unit per 30 combined points, with a hard limit of 1 counting units already
                // bought. Example: 35 cart points and no available points give floor(35/30) = 1,
                // so a request for 1 passes while none has been bought. Once one has been bought,
                // any request fails because 1 + 1 exceeds 1.
                int cantPermitidaPromoPais = (int)Math.Floor((totalPuntos + puntosDisponibles) / 30);
                int cantProductoSolicitado = Convert.ToInt32(nuevaCantidad);
                if (cantProductoSolicitado > cantPermitidaPromoPais || cantProductoSolicitado + cantidadUnidadesPromo > 1 || totalPuntos < 30)
                {
                    datosRetorno = new RetornarDatosCarrito()
                    {
                        Mensaje = "No cumple con los requisitos para aumentar la promoción"
                    };

                    return datosRetorno;
                }
            }

            // PP01308 follows the PP01140 pattern with purchase type 120: one unit per 60 points,
            // at most 3 units in total, and at least 30 cart points.
            if (idProdPais == "PP01308" && reenviarActualizar == false)
            {
                double totalPuntos = (double)HttpContext.Current.Session["SubTotalPuntos"];
                string productoxpais_promo = "PP01308";
                int tipoCompraPromo = 120;
                double puntosDisponibles = CompraNegocios.getInstance().PuntosDisponiblesBD2(idCliente, tipoCompraPromo);
                int cantidadUnidadesPromo = CompraNegocios.getInstance().UnidadesProductoPromoBD2(idCliente, productoxpais_promo, tipoCompraPromo);
                int cantidadProductoSolicitado = listProdCarritoSession.Where(x => x.Codigo == productoxpais_promo).Select(x => x.Cantidad).FirstOrDefault();

                int cantPermitidaPromoPais = (int)Math.Floor((totalPuntos + puntosDisponibles) / 60);
                int cantProductoSolicitado = Convert.ToInt32(nuevaCantidad);
                if (cantProductoSolicitado > cantPermitidaPromoPais || cantProductoSolicitado + cantidadUnidadesPromo > 3 || totalPuntos < 30)
                {
                    datosRetorno = new RetornarDatosCarrito()
                    {
                        Mensaje = "No cumple con los requisitos para aumentar la promoción"
                    };

                    return datosRetorno;
                }
            }

            // PP01314 follows the PP01313 pattern with purchase type 120: one unit per 30 points
            // and at most 1 unit in total.
            if (idProdPais == "PP01314" && reenviarActualizar == false)
            {
                double totalPuntos = (double)HttpContext.Current.Session["SubTotalPuntos"];
                string productoxpais_promo = "PP01314";
                int tipoCompraPromo = 120;
                double puntosDisponibles = CompraNegocios.getInstance().PuntosDisponiblesBD2(idCliente, tipoCompraPromo);
                int cantidadUnidadesPromo = CompraNegocios.getInstance().UnidadesProductoPromoBD2(idCliente, productoxpais_promo, tipoCompraPromo);
                int cantidadProductoSolicitado = listProdCarritoSession.Where(x => x.Codigo == productoxpais_promo).Select(x => x.Cantidad).FirstOrDefault();

                int cantPermitidaPromoPais = (int)Math.Floor((totalPuntos + puntosDisponibles) / 30);
                int cantProductoSolicitado = Convert.ToInt32(nuevaCantidad);
                if (cantProductoSolicitado > cantPermitidaPromoPais || cantProductoSolicitado + cantidadUnidadesPromo > 1 || totalPuntos < 30)
                {
                    datosRetorno = new RetornarDatosCarrito()
                    {
                        Mensaje = "No cumple con los requisitos para aumentar la promoción"
                    };

                    return datosRetorno;
                }
            }

            //1.20
            if (idProdPais == "PP01309" && reenviarActualizar == false)
            {
                // PP01309 uses the same point tiers and subtraction of bought units as PP01307,
                // with purchase type 121.
                double totalPuntos = (double)HttpContext.Current.Session["SubTotalPuntos"];
                string productoxpais_promo = "PP01309";
                int tipoCompraPromo = 121;
                double puntosDisponibles = CompraNegocios.getInstance().PuntosDisponiblesBD2(idCliente, tipoCompraPromo);
                int cantidadUnidadesPromo = CompraNegocios.getInstance().UnidadesProductoPromoBD2(idCliente, productoxpais_promo, tipoCompraPromo);

                int cantProductoSolicitado = Convert.ToInt32(nuevaCantidad);
                int cantProductoSolicitadoINC = Convert.ToInt32(nuevaCantidad) + cantidadUnidadesPromo;

                int cantPermitidaPromoPais = 0;

                if ((totalPuntos + puntosDisponibles) < 50)
                {
                    cantPermitidaPromoPais = 0;
                }
                else if ((totalPuntos + puntosDisponibles) < 80)
                {
                    cantPermitidaPromoPais = 1;
                }
                else if ((totalPuntos + puntosDisponibles) < 110)
                {
                    cantPermitidaPromoPais = 2;
                }
                else
                {
                    cantPermitidaPromoPais = 3;
                }
                //para evitar que se entre en loop de restriccion se le resta las unidades de este pais
                int cantPermitidaPromoPaisReal = cantPermitidaPromoPais - cantidadUnidadesPromo;

                if (cantProductoSolicitado > cantPermitidaPromoPaisReal || cantProductoSolicitadoINC > 3 || totalPuntos < 30)
                {
                    datosRetorno = new RetornarDatosCarrito()
                    {
                        Mensaje = "No cumple con los requisitos para adquirir la promoción"
                    };

                    return datosRetorno;
                }
            }


            // PP01142 follows the 60-points-per-unit pattern with purchase type 122 and the
            // overall limit of 3.
            if (idProdPais == "PP01142" && reenviarActualizar == false)
            {
                double totalPuntos = (double)HttpContext.Current.Session["SubTotalPuntos"];
                string productoxpais_promo = "PP01142";
                int tipoCompraPromo = 122;
                double puntosDisponibles = CompraNegocios.getInstance().PuntosDisponiblesBD2(idCliente, tipoCompraPromo);
                int cantidadUnidadesPromo = CompraNegocios.getInstance().UnidadesProductoPromoBD2(idCliente, productoxpais_promo, tipoCompraPromo);
                int cantidadProductoSolicitado = listProdCarritoSession.Where(x => x.Codigo == productoxpais_promo).Select(x => x.Cantidad).FirstOrDefault();

                int cantPermitidaPromoPais = (int)Math.Floor((totalPuntos + puntosDisponibles) / 60);
                int cantProductoSolicitado = Convert.ToInt32(nuevaCantidad);
                if (cantProductoSolicitado > cantPermitidaPromoPais || cantProductoSolicitado + cantidadUnidadesPromo > 3 || totalPuntos < 30)
                {
                    datosRetorno = new RetornarDatosCarrito()
                    {
                        Mensaje = "No cumple con los requisitos para aumentar la promoción"
                    };

                    return datosRetorno;
                }
            }

            //desmaquillantes 1.22
            if (idProdPais == "PP01315" && reenviarActualizar == false)
            {
                // PP01315 follows the 30-points-per-unit, single-unit pattern with purchase type
                // 122.
                double totalPuntos = (double)HttpContext.Current.Session["SubTotalPuntos"];
                string productoxpais_promo = "PP01315";
                int tipoCompraPromo = 122;
                double puntosDisponibles = CompraNegocios.getInstance().PuntosDisponiblesBD2(idCliente, tipoCompraPromo);
                int cantidadUnidadesPromo = CompraNegocios.getInstance().UnidadesProductoPromoBD2(idCliente, productoxpais_promo, tipoCompraPromo);
                int cantidadProductoSolicitado = listProdCarritoSession.Where(x => x.Codigo == productoxpais_promo).Select(x => x.Cantidad).FirstOrDefault();

                int cantPermitidaPromoPais = (int)Math.Floor((totalPuntos + puntosDisponibles) / 30);
                int cantProductoSolicitado = Convert.ToInt32(nuevaCantidad);
                if (cantProductoSolicitado > cantPermitidaPromoPais || cantProductoSolicitado + cantidadUnidadesPromo > 1 || totalPuntos < 30)
                {
                    datosRetorno = new RetornarDatosCarrito()
                    {
                        Mensaje = "No cumple con los requisitos para aumentar la promoción"
                    };

                    return datosRetorno;
                }
            }

            //parabrisas 1.23
            if (idProdPais == "PP01310" && reenviarActualizar == false)
            {
                // PP01310 uses the tiered rule with purchase type 123.
                double totalPuntos = (double)HttpContext.Current.Session["SubTotalPuntos"];
                string productoxpais_promo = "PP01310";
                int tipoCompraPromo = 123;
                double puntosDisponibles = CompraNegocios.getInstance().PuntosDisponiblesBD2(idCliente, tipoCompraPromo);
                int cantidadUnidadesPromo = CompraNegocios.getInstance().UnidadesProductoPromoBD2(idCliente, productoxpais_promo, tipoCompraPromo);

                int cantProductoSolicitado = Convert.ToInt32(nuevaCantidad);
                int cantProductoSolicitadoINC = Convert.ToInt32(nuevaCantidad) + cantidadUnidadesPromo;

                int cantPermitidaPromoPais = 0;

                if ((totalPuntos + puntosDisponibles) < 50)
                {
                    cantPermitidaPromoPais = 0;
                }
                else if ((totalPuntos + puntosDisponibles) < 80)
                {
                    cantPermitidaPromoPais = 1;
                }
                else if ((totalPuntos + puntosDisponibles) < 110)
                {
                    cantPermitidaPromoPais = 2;
                }
                else
                {
                    cantPermitidaPromoPais = 3;
                }
                //para evitar que se entre en loop de restriccion se le resta las unidades de este pais
                int cantPermitidaPromoPaisReal = cantPermitidaPromoPais - cantidadUnidadesPromo;

                if (cantProductoSolicitado > cantPermitidaPromoPaisReal || cantProductoSolicitadoINC > 3 || totalPuntos < 30)
                {
                    datosRetorno = new RetornarDatosCarrito()
                    {
                        Mensaje = "No cumple con los requisitos para adquirir la promoción"
                    };

                    return datosRetorno;
                }
            }

            if (idProdPais == "PP01316" && reenviarActualizar == false)
            {
                // PP01316 uses the 30-points-per-unit, single-unit rule with purchase type 123.
                double totalPuntos = (double)HttpContext.Current.Session["SubTotalPuntos"];
                string productoxpais_promo = "PP01316";
                int tipoCompraPromo = 123;
                double puntosDisponibles = CompraNegocios.getInstance().PuntosDisponiblesBD2(idCliente, tipoCompraPromo);
                int cantidadUnidadesPromo = CompraNegocios.getInstance().UnidadesProductoPromoBD2(idCliente, productoxpais_promo, tipoCompraPromo);
                int cantidadProductoSolicitado = listProdCarritoSession.Where(x => x.Codigo == productoxpais_promo).Select(x => x.Cantidad).FirstOrDefault();

                int cantPermitidaPromoPais = (int)Math.Floor((totalPuntos + puntosDisponibles) / 30);
                int cantProductoSolicitado = Convert.ToInt32(nuevaCantidad);
                if (cantProductoSolicitado > cantPermitidaPromoPais || cantProductoSolicitado + cantidadUnidadesPromo > 1 || totalPuntos < 30)
                {
                    datosRetorno = new RetornarDatosCarrito()
                    {
                        Mensaje = "No cumple con los requisitos para aumentar la promoción"
                    };

                    return datosRetorno;
                }
            }

            //balsamos intimos 1.24
            if (idProdPais == "PP01311" && reenviarActualizar == false)
            {
                // PP01311 uses the 60-points-per-unit rule with purchase type 124.
                double totalPuntos = (double)HttpContext.Current.Session["SubTotalPuntos"];
                string productoxpais_promo = "PP01311";
                int tipoCompraPromo = 124;
                double puntosDisponibles = CompraNegocios.getInstance().PuntosDisponiblesBD2(idCliente, tipoCompraPromo);
                int cantidadUnidadesPromo = CompraNegocios.getInstance().UnidadesProductoPromoBD2(idCliente, productoxpais_promo, tipoCompraPromo);
                int cantidadProductoSolicitado = listProdCarritoSession.Where(x => x.Codigo == productoxpais_promo).Select(x => x.Cantidad).FirstOrDefault();

                int cantPermitidaPromoPais = (int)Math.Floor((totalPuntos + puntosDisponibles) / 60);
                int cantProductoSolicitado = Convert.ToInt32(nuevaCantidad);
                if (cantProductoSolicitado > cantPermitidaPromoPais || cantProductoSolicitado + cantidadUnidadesPromo > 3 || totalPuntos < 30)
                {
                    datosRetorno = new RetornarDatosCarrito()
                    {
                        Mensaje = "No cumple con los requisitos para aumentar la promoción"
                    };

                    return datosRetorno;
                }
            }

            if (idProdPais == "PP01312" && reenviarActualizar == false)
            {
                // PP01312 uses the tiered rule with purchase type 125, the only product checked
                // against that purchase type.
                double totalPuntos = (double)HttpContext.Current.Session["SubTotalPuntos"];
                string productoxpais_promo = "PP01312";
                int tipoCompraPromo = 125;
                double puntosDisponibles = CompraNegocios.getInstance().PuntosDisponiblesBD2(idCliente, tipoCompraPromo);
                int cantidadUnidadesPromo = CompraNegocios.getInstance().UnidadesProductoPromoBD2(idCliente, productoxpais_promo, tipoCompraPromo);

                int cantProductoSolicitado = Convert.ToInt32(nuevaCantidad);
                int cantProductoSolicitadoINC = Convert.ToInt32(nuevaCantidad) + cantidadUnidadesPromo;

                int cantPermitidaPromoPais = 0;

                if ((totalPuntos + puntosDisponibles) < 50)
                {
                    cantPermitidaPromoPais = 0;
                }
                else if ((totalPuntos + puntosDisponibles) < 80)
                {
                    cantPermitidaPromoPais = 1;
                }
                else if ((totalPuntos + puntosDisponibles) < 110)
                {
                    cantPermitidaPromoPais = 2;
                }
                else
                {
                    cantPermitidaPromoPais = 3;
                }
                //para evitar que se entre en loop de restriccion se le resta las unidades de este pais
                int cantPermitidaPromoPaisReal = cantPermitidaPromoPais - cantidadUnidadesPromo;

                if (cantProductoSolicitado > cantPermitidaPromoPaisReal || cantProductoSolicitadoINC > 3 || totalPuntos < 30)
                {
                    datosRetorno = new RetornarDatosCarrito()
                    {
                        Mensaje = "No cumple con los requisitos para adquirir la promoción"
                    };

                    return datosRetorno;
                }
            }

            //conjutos
            if (listProdCarritoSession.Where(x => x.Codigo == idProdPais).Select(x => x.Linea).Contains("11") && reenviarActualizar == false ||
               listProdCarritoSession.Where(x => x.Codigo == idProdPais).Select(x => x.Linea).Contains("12") && reenviarActualizar == false)
            {
                {
                    // Applies when the cart row for this code has Linea "11" or "12", so a code
                    // not yet in the cart never matches. These products share purchase type 114
                    // and a fixed limit of 3 units counting those already bought, with no points
                    // requirement. Example: with 2 already bought, a request for 2 fails because 2
                    // + 2 exceeds 3.
                    string productoxpais_promo = idProdPais;
                    int idtipCompra = 114;
                    int cantidadUnidadesPromo = CompraNegocios.getInstance().UnidadesProductoPromoBD2(idCliente, productoxpais_promo, idtipCompra);
                    int cantidadProductoSolicitado = listProdCarritoSession.Where(x => x.Codigo == productoxpais_promo).Select(x => x.Cantidad).FirstOrDefault();


                    int cantPermitidaPromoPais = 3;
                    int cantProductoSolicitado = Convert.ToInt32(nuevaCantidad);
                    if (cantProductoSolicitado > cantPermitidaPromoPais || cantProductoSolicitado + cantidadUnidadesPromo > 3)
                    {
                        datosRetorno = new RetornarDatosCarrito()
                        {
                            Mensaje = "No cumple con los requisitos para aumentar la promoción"
                        };

                        return datosRetorno;
                    }
                }
            }

            //promo kit aromaterapia cociembre - seguro paqueteseguro
            if (idProdPais == "PP01221" && reenviarActualizar == false || idProdPais == "PP01222" && reenviarActualizar == false || idProdPais == "PP01223" && reenviarActualizar == false
                || idProdPais == "PP01224" && reenviarActualizar == false || idProdPais == "PP01225" && reenviarActualizar == false
                || idProdPais == "PP01226" && reenviarActualizar == false || idProdPais == "PP01227" && reenviarActualizar == false
                || idProdPais == "PP01228" && reenviarActualizar == false || idProdPais == "PP01229" && reenviarActualizar == false)
            {
                // For the nine codes PP01221 to PP01229, purchase type 114 allows a single unit in
                // total. A request for 1 passes only when none has been bought yet, and a request
                // for 2 always fails.
                string productoxpais_promo = idProdPais;
                int idtipCompra = 114;
                int cantidadUnidadesPromo = CompraNegocios.getInstance().UnidadesProductoPromoBD2(idCliente, productoxpais_promo, idtipCompra);
                int cantidadProductoSolicitado = listProdCarritoSession.Where(x => x.Codigo == productoxpais_promo).Select(x => x.Cantidad).FirstOrDefault();

                int cantPermitidaPromoPais = 1;
                int cantProductoSolicitado = Convert.ToInt32(nuevaCantidad);
                if (cantProductoSolicitado > cantPermitidaPromoPais || cantProductoSolicitado + cantidadUnidadesPromo > 1)
                {
                    datosRetorno = new RetornarDatosCarrito()
                    {
                        Mensaje = "No cumple con los requisitos para aumentar la promoción"
                    };

                    return datosRetorno;
                }
            }


            // Package membership comes from the catalog row, not the cart row. "0" means the
            // product is sold alone; any other value names the package whose components are
            // rescaled together.
            string tipoPaquete = listaProductosByCodigo[0].idPaquete;

            // corazonesTotal, puntosPaqTotal, puntosPromocionTotal, precioSocioTotal and
            // precioUnitarioTotal sum every cart row and become the session totals.
            // precioPaqTotal, puntosPaqueteTotal, corazonesPaqTotal and puntosPromocionPaqTotal
            // sum only the rows of the edited package and go into its summary row.
            double precioUnitarioTotal = 0;

            double corazonesPaqTotal = 0;
            double puntosPaqTotal = 0;
            double precioPaqTotal = 0;
            double puntosPromocionTotal = 0;
            double corazonesTotal = 0;
            double puntosPaqueteTotal = 0;
            double precioSocioTotal = 0;

            double puntosPromocionPaqTotal = 0;

            // Counts the package components seen so far. When it reaches the number of components
            // in paqueteList, the summary row is written.
            int contadorPaquete = 0;
            // Every row is visited even when only one changes, because the totals at the end of
            // the loop are rebuilt from all rows rather than adjusted by a difference.
            foreach (ProductoCarrito product in listProdCarritoSession)
            {
                if (tipoPaquete != "0")
                {
                    // All component rows of the edited package are rescaled, not only the row
                    // whose code was sent.
                    if (product.idPaquete == tipoPaquete)
                    {
                        contadorPaquete++;
                        // The row's points before the change are captured first, because
                        // ObtenerSubTotalNeto receives both the new and the previous points of the
                        // row.
                        double puntosDatosxProducto = product.Cantidad * product.Puntos;

                        paqueteList = PaqueteLN.getInstance().ListaPaqueteByCodigoPeru(tipoPaquete);
                        // Units of this component in one package, matched on CodigoValidar against
                        // the trimmed idProductoGeneral. The value is 0 when the component is not
                        // listed, which sets the row's quantities and subtotals to zero.
                        int cantidadxCodigoPaquete = paqueteList.Where(c => c.idProductoGeneral.Trim() == product.CodigoValidar).Select(c => c.cantidadGeneral).FirstOrDefault();

                        // Component quantity is the package count times the units per package.
                        // Example: nuevaCantidad 2 with 3 units per package gives Cantidad 6. With
                        // Puntos 10 and PrecioUnitario 15, that gives SubTotalPuntos 60 and
                        // SubTotal 90.
                        product.Cantidad = Convert.ToInt32(nuevaCantidad) * cantidadxCodigoPaquete;
                        product.cantidadPeruShop = Convert.ToInt32(nuevaCantidad) * cantidadxCodigoPaquete;
                        product.precioStr = product.precioStr;
                        product.SubTotalPuntos = Convert.ToInt32(nuevaCantidad) * cantidadxCodigoPaquete * product.Puntos;
                        product.SubTotal = Convert.ToInt32(nuevaCantidad) * cantidadxCodigoPaquete * product.PrecioUnitario;
                        // The net subtotal depends on purchase type, package flag, client type and
                        // product line. The package total and the cart's MontoAPagar are sums of
                        // this value.
                        product.SubTotalNeto = ObtenerSubTotalNeto(tipCompra, activoPaquete, product.SubTotal, tipoCliente, product.Linea, product.SubTotalPuntos, puntosDatosxProducto);
                        precioPaqTotal += product.SubTotalNeto;
                        puntosPaqueteTotal += product.SubTotalPuntos;
                        product.SubTotalCorazones = Convert.ToInt32(nuevaCantidad) * cantidadxCodigoPaquete * product.Corazones;
                        corazonesPaqTotal += product.SubTotalCorazones;

                        // Promotion points scale the same way, and puntosPromocionPaqTotal
                        // collects them for the summary row.
                        product.SubTotalPuntosPromocion = Convert.ToInt32(nuevaCantidad) * cantidadxCodigoPaquete * product.PuntosPromocion;
                        puntosPromocionPaqTotal += product.SubTotalPuntosPromocion;

                        // la session poductopaquete2 tiene solo 1 registro del producto paquete, es el q se usa para guardar prodpaquete en proforma
                        if (contadorPaquete == paqueteList.Count) // solo insertar cuando el conteo de productos es igual al de paqueteList
                        {
                            // The summary row is found by product code and package id. If the cart
                            // holds fewer rows of this package than paqueteList lists, the counter
                            // never reaches the count and the summary row keeps its old values.
                            foreach (ProductoCarrito prod in listProdCarritoSessionPaquete)
                            {
                                if (prod.CodigoValidar == productoCod & prod.idPaquete == tipoPaquete)
                                {
                                    // The summary row holds the package count, not units.
                                    // nuevaCantidad 2 stays 2 here, while the component rows hold
                                    // 2 times their units per package.
                                    prod.Cantidad = Convert.ToInt32(nuevaCantidad);
                                    prod.cantidadPeruShop = Convert.ToInt32(nuevaCantidad);
                                    prod.SubTotal = Convert.ToInt32(nuevaCantidad) * prod.PrecioUnitario;
                                    // The summary row's net amount, corazones and points are the
                                    // component totals, so it reports the package as a whole. For
                                    // example, components with net 90 and 50 give SubTotalNeto
                                    // 140, while its SubTotal uses its own PrecioUnitario.
                                    prod.SubTotalNeto = precioPaqTotal;
                                    prod.SubTotalCorazones = corazonesPaqTotal;
                                    prod.SubTotalPuntos = puntosPaqueteTotal;
                                    prod.SubTotalPuntosPromocion = puntosPromocionPaqTotal;

                                    HttpContext.Current.Session["CarritoProductoPaquete2"] = listProdCarritoSessionPaquete;
                                }
                            }

                        }

                        // Stores the edited list back under its session key. The assignment
                        // repeats for each changed row, with the same result each time.
                        HttpContext.Current.Session["CarritoProducto"] = listProdCarritoSession;
                    }
                }
                else
                {
                    // For an individual product, only the row with the sent code and no package
                    // changes. Other rows pass through unchanged but still count toward the totals
                    // after this branch.
                    if (product.Codigo == idProdPais && product.idPaquete == "0") //prod no paquete - individual
                    {
                        double puntosDatosxProducto = product.Cantidad * product.Puntos;

                        // Example: nuevaCantidad 3 with Puntos 12 and PrecioUnitario 20 gives
                        // SubTotalPuntos 36 and SubTotal 60, and ObtenerSubTotalNeto then sets the
                        // net amount from these.
                        product.Cantidad = Convert.ToInt32(nuevaCantidad);
                        product.cantidadPeruShop = Convert.ToInt32(nuevaCantidad);
                        product.precioStr = product.precioStr;
                        product.SubTotalPuntos = Convert.ToInt32(nuevaCantidad) * product.Puntos;
                        product.SubTotal = Convert.ToInt32(nuevaCantidad) * product.PrecioUnitario;
                        product.SubTotalNeto = ObtenerSubTotalNeto(tipCompra, activoPaquete, product.SubTotal, tipoCliente, product.Linea, product.SubTotalPuntos, puntosDatosxProducto);
                        product.SubTotalCorazones = Convert.ToInt32(nuevaCantidad) * product.Corazones;
                        product.SubTotalPuntosPromocion = Convert.ToInt32(nuevaCantidad) * product.PuntosPromocion;


                        HttpContext.Current.Session["CarritoProducto"] = listProdCarritoSession;
                    }
                }

                // Runs for every row, changed or not, so the session totals written below always
                // describe the whole cart. Example: rows with SubTotal 60 and 40 give
                // precioUnitarioTotal 100.
                corazonesTotal += product.SubTotalCorazones;
                puntosPaqTotal += product.SubTotalPuntos;
                puntosPromocionTotal += product.SubTotalPuntosPromocion;
                precioSocioTotal += product.SubTotalNeto;
                precioUnitarioTotal += product.SubTotal;
            }

            // The summary list also holds individual products, so their row there is recalculated
            // with the same formulas, keeping SubTotalProd in the response in step with the cart.
            // Package summary rows are skipped here because their idPaquete is not "0".
            foreach (ProductoCarrito prod in listProdCarritoSessionPaquete)
            {
                if (prod.Codigo == idProdPais && prod.idPaquete == "0") //prod no paquete - individual
                {
                    double puntosDatosxProducto = prod.Cantidad * prod.Puntos;

                    prod.Cantidad = Convert.ToInt32(nuevaCantidad);
                    prod.cantidadPeruShop = Convert.ToInt32(nuevaCantidad);
                    prod.precioStr = prod.precioStr;
                    prod.SubTotalPuntos = Convert.ToInt32(nuevaCantidad) * prod.Puntos;
                    prod.SubTotal = Convert.ToInt32(nuevaCantidad) * prod.PrecioUnitario;
                    prod.SubTotalNeto = ObtenerSubTotalNeto(tipCompra, activoPaquete, prod.SubTotal, tipoCliente, prod.Linea, prod.SubTotalPuntos, puntosDatosxProducto);
                    prod.SubTotalCorazones = Convert.ToInt32(nuevaCantidad) * prod.Corazones;
                    prod.SubTotalPuntosPromocion = Convert.ToInt32(nuevaCantidad) * prod.PuntosPromocion;

                    HttpContext.Current.Session["CarritoProductoPaquete2"] = listProdCarritoSessionPaquete;
                }
            }

            // Session totals are replaced, not incremented. SubTotal takes the gross sum and
            // MontoAPagar the sum of net subtotals. Because SubTotalPuntos now holds the updated
            // points, the promotion review below sees the cart after the change.
            HttpContext.Current.Session["CarritoProductoPaquete2"] = listProdCarritoSessionPaquete;
            HttpContext.Current.Session["SubTotalPuntos"] = puntosPaqTotal;
            HttpContext.Current.Session["SubTotalCorazones"] = corazonesTotal;
            HttpContext.Current.Session["SubTotalPuntosPromocion"] = puntosPromocionTotal;
            HttpContext.Current.Session["SubTotal"] = precioUnitarioTotal;
            HttpContext.Current.Session["MontoAPagar"] = precioSocioTotal;



            //acciones
            string accionPromocion = "";
            // The three action fields tell the client to remove a promotion line (Eliminar) or cap
            // it (Actualizar, with the maximum). Each block below overwrites them, so when several
            // promotion products need an action, only the last block that sets one is reported.
            // Empty strings mean no action.
            string productoAccion = "";
            string cantidadMaximaAccion = "";
            //seguro PP01140;
            if (listProdCarritoSession.Select(x => x.Codigo).Contains("PP01140"))
            {
                // Review for PP01140. Unlike the entry check, this runs whenever the code is in
                // the cart, even with reenviarActualizar set, and it uses the points after the
                // update. Lowering other products can therefore shrink the allowance for this
                // line.
                double totalPuntos = (double)HttpContext.Current.Session["SubTotalPuntos"];
                string productoxpais_promo = "PP01140";
                int tipoCompraPromo = 118;
                double puntosDisponibles = CompraNegocios.getInstance().PuntosDisponiblesBD2(idCliente, tipoCompraPromo); //lo pusimos 118 porq es la tc de pais
                int cantidadUnidadesPromo = CompraNegocios.getInstance().UnidadesProductoPromoBD2(idCliente, productoxpais_promo, tipoCompraPromo);
                int cantidadProductoSolicitado = listProdCarritoSession.Where(x => x.Codigo == productoxpais_promo).Select(x => x.Cantidad).FirstOrDefault();

                // Math.Min bounds the quotient at 10000 before the cast truncates it. Example: 50
                // cart points and 40 available points give 90/60 = 1.5, cast to 1, so a cart
                // holding 2 units is told to lower the line to 1. Under 60 combined points the
                // result is 0, and the line is marked for removal.
                int cantPermitidaPromoPais = (int)Math.Min(((totalPuntos + puntosDisponibles) / 60), 10000);
                if (cantPermitidaPromoPais == 0)
                { // eliminar
                    accionPromocion = "Eliminar";
                    productoAccion = productoxpais_promo;

                } else if (cantPermitidaPromoPais < cantidadProductoSolicitado)
                { // actualizar
                    accionPromocion = "Actualizar";
                    productoAccion = productoxpais_promo;
                    cantidadMaximaAccion = cantPermitidaPromoPais.ToString();
                }
                
                

            }

            //1.15
            if (listProdCarritoSession.Select(x => x.Codigo).Contains("PP01307"))
            {
                // Review for PP01307 with the point tiers. The allowance left after subtracting
                // units already bought decides the action.
                double totalPuntos = (double)HttpContext.Current.Session["SubTotalPuntos"];
                string productoxpais_promo = "PP01307";
                int tipoCompraPromo = 119;
                double puntosDisponibles = CompraNegocios.getInstance().PuntosDisponiblesBD2(idCliente, tipoCompraPromo);
                int cantidadUnidadesPromo = CompraNegocios.getInstance().UnidadesProductoPromoBD2(idCliente, productoxpais_promo, tipoCompraPromo);
                int cantidadProductoSolicitado = listProdCarritoSession.Where(x => x.Codigo == productoxpais_promo).Select(x => x.Cantidad).FirstOrDefault();

                int cantProductoSolicitado = Convert.ToInt32(nuevaCantidad) + cantidadProductoSolicitado;
                int cantProductoSolicitadoINC = Convert.ToInt32(nuevaCantidad) + (cantidadProductoSolicitado + cantidadUnidadesPromo);

                int cantPermitidaPromoPais = 0;

                if ((totalPuntos + puntosDisponibles) < 50)
                {
                    cantPermitidaPromoPais = 0;
                }
                else if ((totalPuntos + puntosDisponibles) < 80)
                {
                    cantPermitidaPromoPais = 1;
                }
                else if ((totalPuntos + puntosDisponibles) < 110)
                {
                    cantPermitidaPromoPais = 2;
                }
                else
                {
                    cantPermitidaPromoPais = 3;
                }
                //para evitar que se entre en loop de restriccion se le resta las unidades de este pais
                int cantPermitidaPromoPaisReal = cantPermitidaPromoPais - cantidadUnidadesPromo;

                // A remaining allowance of zero or less removes the line. Example: 85 combined
                // points give tier 2. With 1 unit bought the remainder is 1, so a cart holding 2
                // units is capped at 1; with 2 units bought the line is removed.
                if (cantPermitidaPromoPaisReal <= 0)
                { // eliminar
                    accionPromocion = "Eliminar";
                    productoAccion = productoxpais_promo;

                }
                else if (cantPermitidaPromoPaisReal < cantidadProductoSolicitado)
                { // actualizar
                    accionPromocion = "Actualizar";
                    productoAccion = productoxpais_promo;
                    cantidadMaximaAccion = cantPermitidaPromoPaisReal.ToString();

                }
            }
            

            //despigmetante
            if (listProdCarritoSession.Select(x => x.Codigo).Contains("PP01313"))
            {
                // Review for PP01313: one unit per 30 combined points, truncated. For example, 59
                // points allow 1 unit, while 29 points give 0 and the line is removed.
                double totalPuntos = (double)HttpContext.Current.Session["SubTotalPuntos"];
                string productoxpais_promo = "PP01313";
                int tipoCompraPromo = 119;
                double puntosDisponibles = CompraNegocios.getInstance().PuntosDisponiblesBD2(idCliente, tipoCompraPromo);
                int cantidadUnidadesPromo = CompraNegocios.getInstance().UnidadesProductoPromoBD2(idCliente, productoxpais_promo, tipoCompraPromo);
                int cantidadProductoSolicitado = listProdCarritoSession.Where(x => x.Codigo == productoxpais_promo).Select(x => x.Cantidad).FirstOrDefault();

                int cantPermitidaPromoPais = (int)Math.Min(((totalPuntos + puntosDisponibles) / 30), 10000);
                if (cantPermitidaPromoPais == 0)
                { // eliminar
                    accionPromocion = "Eliminar";
                    productoAccion = productoxpais_promo;

                }
                else if (cantPermitidaPromoPais < cantidadProductoSolicitado)
                { // actualizar
                    accionPromocion = "Actualizar";
                    productoAccion = productoxpais_promo;
                    cantidadMaximaAccion = cantPermitidaPromoPais.ToString();
                }

            }



            // Review for PP01308 with purchase type 120 and one unit per 60 combined points. The
            // overall limit of 3 from the entry check is not applied here.
            if (listProdCarritoSession.Select(x => x.Codigo).Contains("PP01308"))
            {
                double totalPuntos = (double)HttpContext.Current.Session["SubTotalPuntos"];
                string productoxpais_promo = "PP01308";
                int tipoCompraPromo = 120;
                double puntosDisponibles = CompraNegocios.getInstance().PuntosDisponiblesBD2(idCliente, tipoCompraPromo);
                int cantidadUnidadesPromo = CompraNegocios.getInstance().UnidadesProductoPromoBD2(idCliente, productoxpais_promo, tipoCompraPromo);
                int cantidadProductoSolicitado = listProdCarritoSession.Where(x => x.Codigo == productoxpais_promo).Select(x => x.Cantidad).FirstOrDefault();

                int cantPermitidaPromoPais = (int)Math.Min(((totalPuntos + puntosDisponibles) / 60), 10000);
                if (cantPermitidaPromoPais == 0)
                { // eliminar
                    accionPromocion = "Eliminar";
                    productoAccion = productoxpais_promo;

                }
                else if (cantPermitidaPromoPais < cantidadProductoSolicitado)
                { // actualizar
                    accionPromocion = "Actualizar";
                    productoAccion = productoxpais_promo;
                    cantidadMaximaAccion = cantPermitidaPromoPais.ToString();
                }

            }

            // Review for PP01314 with purchase type 120 and one unit per 30 combined points. The
            // single-unit limit from the entry check is not applied here.
            if (listProdCarritoSession.Select(x => x.Codigo).Contains("PP01314"))
            {
                double totalPuntos = (double)HttpContext.Current.Session["SubTotalPuntos"];
                string productoxpais_promo = "PP01314";
                int tipoCompraPromo = 120;
                double puntosDisponibles = CompraNegocios.getInstance().PuntosDisponiblesBD2(idCliente, tipoCompraPromo);
                int cantidadUnidadesPromo = CompraNegocios.getInstance().UnidadesProductoPromoBD2(idCliente, productoxpais_promo, tipoCompraPromo);
                int cantidadProductoSolicitado = listProdCarritoSession.Where(x => x.Codigo == productoxpais_promo).Select(x => x.Cantidad).FirstOrDefault();

                int cantPermitidaPromoPais = (int)Math.Min(((totalPuntos + puntosDisponibles) / 30), 10000);

                if (cantPermitidaPromoPais == 0)
                { // eliminar
                    accionPromocion = "Eliminar";
                    productoAccion = productoxpais_promo;

                }
                else if (cantPermitidaPromoPais < cantidadProductoSolicitado)
                { // actualizar
                    accionPromocion = "Actualizar";
                    productoAccion = productoxpais_promo;
                    cantidadMaximaAccion = cantPermitidaPromoPais.ToString();
                }

            }

            // Review for PP01309 with the point tiers for purchase type 121.
            if (listProdCarritoSession.Select(x => x.Codigo).Contains("PP01309"))
            {
                double totalPuntos = (double)HttpContext.Current.Session["SubTotalPuntos"];
                string productoxpais_promo = "PP01309";
                int tipoCompraPromo = 121;
                double puntosDisponibles = CompraNegocios.getInstance().PuntosDisponiblesBD2(idCliente, tipoCompraPromo);
                int cantidadUnidadesPromo = CompraNegocios.getInstance().UnidadesProductoPromoBD2(idCliente, productoxpais_promo, tipoCompraPromo);
                int cantidadProductoSolicitado = listProdCarritoSession.Where(x => x.Codigo == productoxpais_promo).Select(x => x.Cantidad).FirstOrDefault();

                int cantProductoSolicitado = Convert.ToInt32(nuevaCantidad) + cantidadProductoSolicitado;
                int cantProductoSolicitadoINC = Convert.ToInt32(nuevaCantidad) + (cantidadProductoSolicitado + cantidadUnidadesPromo);

                int cantPermitidaPromoPais = 0;

                if ((totalPuntos + puntosDisponibles) < 50)
                {
                    cantPermitidaPromoPais = 0;
                }
                else if ((totalPuntos + puntosDisponibles) < 80)
                {
                    cantPermitidaPromoPais = 1;
                }
                else if ((totalPuntos + puntosDisponibles) < 110)
                {
                    cantPermitidaPromoPais = 2;
                }
                else
                {
                    cantPermitidaPromoPais = 3;
                }
                //para evitar que se entre en loop de restriccion se le resta las unidades de este pais
                int cantPermitidaPromoPaisReal = cantPermitidaPromoPais - cantidadUnidadesPromo;

                if (cantPermitidaPromoPaisReal <= 0)
                { // eliminar
                    accionPromocion = "Eliminar";
                    productoAccion = productoxpais_promo;

                }
                else if (cantPermitidaPromoPaisReal < cantidadProductoSolicitado)
                { // actualizar
                    accionPromocion = "Actualizar";
                    productoAccion = productoxpais_promo;
                    cantidadMaximaAccion = cantPermitidaPromoPaisReal.ToString();

                }
            }

            //1.22
            if (listProdCarritoSession.Select(x => x.Codigo).Contains("PP01142"))
            {
                // Review for PP01142 with purchase type 122 and one unit per 60 combined points.
                double totalPuntos = (double)HttpContext.Current.Session["SubTotalPuntos"];
                string productoxpais_promo = "PP01142";
                int tipoCompraPromo = 122;
                double puntosDisponibles = CompraNegocios.getInstance().PuntosDisponiblesBD2(idCliente, tipoCompraPromo);
                int cantidadUnidadesPromo = CompraNegocios.getInstance().UnidadesProductoPromoBD2(idCliente, productoxpais_promo, tipoCompraPromo);
                int cantidadProductoSolicitado = listProdCarritoSession.Where(x => x.Codigo == productoxpais_promo).Select(x => x.Cantidad).FirstOrDefault();

                int cantPermitidaPromoPais = (int)Math.Min(((totalPuntos + puntosDisponibles) / 60), 10000);
                if (cantPermitidaPromoPais == 0)
                { // eliminar
                    accionPromocion = "Eliminar";
                    productoAccion = productoxpais_promo;

                }
                else if (cantPermitidaPromoPais < cantidadProductoSolicitado)
                { // actualizar
                    accionPromocion = "Actualizar";
                    productoAccion = productoxpais_promo;
                    cantidadMaximaAccion = cantPermitidaPromoPais.ToString();
                }

            }
            
            // desmaquillantes
            if (listProdCarritoSession.Select(x => x.Codigo).Contains("PP01315"))
            {
                // Review for PP01315 with purchase type 122 and one unit per 30 combined points.
                double totalPuntos = (double)HttpContext.Current.Session["SubTotalPuntos"];
                string productoxpais_promo = "PP01315";
                int tipoCompraPromo = 122;
                double puntosDisponibles = CompraNegocios.getInstance().PuntosDisponiblesBD2(idCliente, tipoCompraPromo);
                int cantidadUnidadesPromo = CompraNegocios.getInstance().UnidadesProductoPromoBD2(idCliente, productoxpais_promo, tipoCompraPromo);
                int cantidadProductoSolicitado = listProdCarritoSession.Where(x => x.Codigo == productoxpais_promo).Select(x => x.Cantidad).FirstOrDefault();

                int cantPermitidaPromoPais = (int)Math.Min(((totalPuntos + puntosDisponibles) / 30), 10000);
                if (cantPermitidaPromoPais == 0)
                { // eliminar
                    accionPromocion = "Eliminar";
                    productoAccion = productoxpais_promo;

                }
                else if (cantPermitidaPromoPais < cantidadProductoSolicitado)
                { // actualizar
                    accionPromocion = "Actualizar";
                    productoAccion = productoxpais_promo;
                    cantidadMaximaAccion = cantPermitidaPromoPais.ToString();
                }

            }

            if (listProdCarritoSession.Select(x => x.Codigo).Contains("PP01310"))
            {
                // Review for PP01310 with the point tiers for purchase type 123.
                double totalPuntos = (double)HttpContext.Current.Session["SubTotalPuntos"];
                string productoxpais_promo = "PP01310";
                int tipoCompraPromo = 123;
                double puntosDisponibles = CompraNegocios.getInstance().PuntosDisponiblesBD2(idCliente, tipoCompraPromo);
                int cantidadUnidadesPromo = CompraNegocios.getInstance().UnidadesProductoPromoBD2(idCliente, productoxpais_promo, tipoCompraPromo);
                int cantidadProductoSolicitado = listProdCarritoSession.Where(x => x.Codigo == productoxpais_promo).Select(x => x.Cantidad).FirstOrDefault();

                int cantProductoSolicitado = Convert.ToInt32(nuevaCantidad) + cantidadProductoSolicitado;
                int cantProductoSolicitadoINC = Convert.ToInt32(nuevaCantidad) + (cantidadProductoSolicitado + cantidadUnidadesPromo);

                int cantPermitidaPromoPais = 0;

                if ((totalPuntos + puntosDisponibles) < 50)
                {
                    cantPermitidaPromoPais = 0;
                }
                else if ((totalPuntos + puntosDisponibles) < 80)
                {
                    cantPermitidaPromoPais = 1;
                }
                else if ((totalPuntos + puntosDisponibles) < 110)
                {
                    cantPermitidaPromoPais = 2;
                }
                else
                {
                    cantPermitidaPromoPais = 3;
                }
                //para evitar que se entre en loop de restriccion se le resta las unidades de este pais
                int cantPermitidaPromoPaisReal = cantPermitidaPromoPais - cantidadUnidadesPromo;


                if (cantPermitidaPromoPaisReal <= 0)
                { // eliminar
                    accionPromocion = "Eliminar";
                    productoAccion = productoxpais_promo;

                }
                else if (cantPermitidaPromoPaisReal < cantidadProductoSolicitado)
                { // actualizar
                    accionPromocion = "Actualizar";
                    productoAccion = productoxpais_promo;
                    cantidadMaximaAccion = cantPermitidaPromoPaisReal.ToString();

                }
            }

            if (listProdCarritoSession.Select(x => x.Codigo).Contains("PP01316"))
            {
                // Review for PP01316 with purchase type 123 and one unit per 30 combined points.
                double totalPuntos = (double)HttpContext.Current.Session["SubTotalPuntos"];
                string productoxpais_promo = "PP01316";
                int tipoCompraPromo = 123;
                double puntosDisponibles = CompraNegocios.getInstance().PuntosDisponiblesBD2(idCliente, tipoCompraPromo);
                int cantidadUnidadesPromo = CompraNegocios.getInstance().UnidadesProductoPromoBD2(idCliente, productoxpais_promo, tipoCompraPromo);
                int cantidadProductoSolicitado = listProdCarritoSession.Where(x => x.Codigo == productoxpais_promo).Select(x => x.Cantidad).FirstOrDefault();

                int cantPermitidaPromoPais = (int)Math.Min(((totalPuntos + puntosDisponibles) / 30), 10000);
                if (cantPermitidaPromoPais == 0)
                { // eliminar
                    accionPromocion = "Eliminar";
                    productoAccion = productoxpais_promo;

                }
                else if (cantPermitidaPromoPais < cantidadProductoSolicitado)
                { // actualizar
                    accionPromocion = "Actualizar";
                    productoAccion = productoxpais_promo;
                    cantidadMaximaAccion = cantPermitidaPromoPais.ToString();
                }


            }
            //balsampintimos, 1.24
            if (listProdCarritoSession.Select(x => x.Codigo).Contains("PP01311"))
            {
                // Review for PP01311 with purchase type 124 and one unit per 60 combined points.
                double totalPuntos = (double)HttpContext.Current.Session["SubTotalPuntos"];
                string productoxpais_promo = "PP01311";
                int tipoCompraPromo = 124;
                double puntosDisponibles = CompraNegocios.getInstance().PuntosDisponiblesBD2(idCliente, tipoCompraPromo);
                int cantidadUnidadesPromo = CompraNegocios.getInstance().UnidadesProductoPromoBD2(idCliente, productoxpais_promo, tipoCompraPromo);
                int cantidadProductoSolicitado = listProdCarritoSession.Where(x => x.Codigo == productoxpais_promo).Select(x => x.Cantidad).FirstOrDefault();

                int cantPermitidaPromoPais = (int)Math.Min(((totalPuntos + puntosDisponibles) / 60), 10000);
                if (cantPermitidaPromoPais == 0)
                { // eliminar
                    accionPromocion = "Eliminar";
                    productoAccion = productoxpais_promo;

                }
                else if (cantPermitidaPromoPais < cantidadProductoSolicitado)
                { // actualizar
                    accionPromocion = "Actualizar";
                    productoAccion = productoxpais_promo;
                    cantidadMaximaAccion = cantPermitidaPromoPais.ToString();
                }

            }

            if (listProdCarritoSession.Select(x => x.Codigo).Contains("PP01312"))
            {
                // Review for PP01312 with the point tiers for purchase type 125.
                double totalPuntos = (double)HttpContext.Current.Session["SubTotalPuntos"];
                string productoxpais_promo = "PP01312";
                int tipoCompraPromo = 125;
                double puntosDisponibles = CompraNegocios.getInstance().PuntosDisponiblesBD2(idCliente, tipoCompraPromo);
                int cantidadUnidadesPromo = CompraNegocios.getInstance().UnidadesProductoPromoBD2(idCliente, productoxpais_promo, tipoCompraPromo);
                int cantidadProductoSolicitado = listProdCarritoSession.Where(x => x.Codigo == productoxpais_promo).Select(x => x.Cantidad).FirstOrDefault();

                int cantProductoSolicitado = Convert.ToInt32(nuevaCantidad) + cantidadProductoSolicitado;
                int cantProductoSolicitadoINC = Convert.ToInt32(nuevaCantidad) + (cantidadProductoSolicitado + cantidadUnidadesPromo);

                int cantPermitidaPromoPais = 0;

                if ((totalPuntos + puntosDisponibles) < 50)
                {
                    cantPermitidaPromoPais = 0;
                }
                else if ((totalPuntos + puntosDisponibles) < 80)
                {
                    cantPermitidaPromoPais = 1;
                }
                else if ((totalPuntos + puntosDisponibles) < 110)
                {
                    cantPermitidaPromoPais = 2;
                }
                else
                {
                    cantPermitidaPromoPais = 3;
                }
                //para evitar que se entre en loop de restriccion se le resta las unidades de este pais
                int cantPermitidaPromoPaisReal = cantPermitidaPromoPais - cantidadUnidadesPromo;

                if (cantPermitidaPromoPaisReal <= 0)
                { // eliminar
                    accionPromocion = "Eliminar";
                    productoAccion = productoxpais_promo;

                }
                else if (cantPermitidaPromoPaisReal < cantidadProductoSolicitado)
                { // actualizar
                    accionPromocion = "Actualizar";
                    productoAccion = productoxpais_promo;
                    cantidadMaximaAccion = cantPermitidaPromoPaisReal.ToString();

                }
            }


            if (listProdCarritoSession.Select(x => x.Linea).Contains("11") || listProdCarritoSession.Select(x => x.Linea).Contains("12"))
            {
                {
                    // Only the first cart row in line "11" or "12" is reviewed. With a fixed
                    // allowance of 3, that line is capped at 3 when it holds more.
                    string productoxpais_promo = listProdCarritoSession.Where(x => x.Linea == "11" || x.Linea == "12").Select(x => x.Codigo).FirstOrDefault();

                    int idtipCompra = 114;
                    int cantidadUnidadesPromo = CompraNegocios.getInstance().UnidadesProductoPromoBD2(idCliente, productoxpais_promo, idtipCompra);
                    int cantidadProductoSolicitado = listProdCarritoSession.Where(x => x.Codigo == productoxpais_promo).Select(x => x.Cantidad).FirstOrDefault();

                    int cantPermitidaPromoPais = 3;
                    if (cantPermitidaPromoPais == 0)
                    { // eliminar
                        accionPromocion = "Eliminar";
                        productoAccion = productoxpais_promo;

                    }
                    else if (cantPermitidaPromoPais < cantidadProductoSolicitado)
                    { // actualizar
                        accionPromocion = "Actualizar";
                        productoAccion = productoxpais_promo;
                        cantidadMaximaAccion = cantPermitidaPromoPais.ToString();

                    }
                }
            }

            //promo kit aromaterapia cociembre - seguro paqueteseguro
            if (listProdCarritoSession.Select(x => x.Codigo).Contains("PP01221") || listProdCarritoSession.Select(x => x.Codigo).Contains("PP01222") ||
                listProdCarritoSession.Select(x => x.Codigo).Contains("PP01223") || listProdCarritoSession.Select(x => x.Codigo).Contains("PP01224") ||
                listProdCarritoSession.Select(x => x.Codigo).Contains("PP01225") || listProdCarritoSession.Select(x => x.Codigo).Contains("PP01226") ||
                listProdCarritoSession.Select(x => x.Codigo).Contains("PP01227") || listProdCarritoSession.Select(x => x.Codigo).Contains("PP01228") ||
                listProdCarritoSession.Select(x => x.Codigo).Contains("PP01229")
                )

            {
                {
                    // Picks the first cart code contained in CodigosPromocion114. With a fixed
                    // allowance of 1, a line holding 2 or more units is capped at 1.
                    string productoxpais_promo = listProdCarritoSession.Select(x => x.Codigo).FirstOrDefault(c => CodigosPromocion114.Contains(c));

                    int idtipCompra = 114;
                    int cantidadUnidadesPromo = CompraNegocios.getInstance().UnidadesProductoPromoBD2(idCliente, productoxpais_promo, idtipCompra);
                    int cantidadProductoSolicitado = listProdCarritoSession.Where(x => x.Codigo == productoxpais_promo).Select(x => x.Cantidad).FirstOrDefault();

                    int cantPermitidaPromoPais = 1;
                    if (cantPermitidaPromoPais == 0)
                    { // eliminar
                        accionPromocion = "Eliminar";
                        productoAccion = productoxpais_promo;

                    }
                    else if (cantPermitidaPromoPais < cantidadProductoSolicitado)
                    { // actualizar
                        accionPromocion = "Actualizar";
                        productoAccion = productoxpais_promo;
                        cantidadMaximaAccion = cantPermitidaPromoPais.ToString();

                    }
                }
            }
            //descuento
            DataDelivery dataDelivery = (DataDelivery)HttpContext.Current.Session["DataDelivery"];
            Data_For_Delivery_Calculation _data_for_delivery = new Data_For_Delivery_Calculation();
            // Example: raising an item of weight 0.5 from 2 to 4 units, next to one item of weight
            // 1.0, moves the weight from 2.0 to 3.0.
            _data_for_delivery.peso = listProdCarritoSession.Sum(x => x.Peso * x.Cantidad);
            _data_for_delivery.departamento = dataDelivery.DepartamentoId;
            _data_for_delivery.provincia = dataDelivery.ProvinciaId;
            _data_for_delivery.distrito = dataDelivery.DistritoId;

            double precioDelivery = CompraNegocios.getInstance().GetPriceDeliveryVD(_data_for_delivery);

            HttpContext.Current.Session["PrecioDelivery"] = precioDelivery;



            // retornamos datos
            if (Convert.ToBoolean(HttpContext.Current.Session["RecalculatePrices"]))
            {
                AplicarDescuento(tipCompra, puntosPaqTotal);
                HttpContext.Current.Session["RecalculatePrices"] = false;

                datosRetorno = new RetornarDatosCarrito()
                {
                    Mensaje = "OK",
                    Total = HttpContext.Current.Session["SubTotal"].ToString(),
                    Monto = Math.Round(Convert.ToDouble(HttpContext.Current.Session["MontoAPagar"]), 2),
                    Puntos = Math.Round(Convert.ToDouble(HttpContext.Current.Session["SubTotalPuntos"]), 2),
                    PuntosPromo = Math.Round(Convert.ToDouble(HttpContext.Current.Session["SubTotalPuntosPromocion"]), 2),
                    PrecioDelivery = Math.Round(Convert.ToDouble(HttpContext.Current.Session["PrecioDelivery"]), 2),
                    SubTotalProd = listProdCarritoSessionPaquete.Where(d => d.Codigo == idProdPais).Select(d => d.SubTotalNeto.ToString()).SingleOrDefault(),
                    SubTotalPunt = listProdCarritoSessionPaquete.Where(d => d.Codigo == idProdPais).Select(d => d.SubTotalPuntos.ToString()).SingleOrDefault(),
                    SubTotalConDelivery = Math.Round(descPrecio + Convert.ToDouble(HttpContext.Current.Session["MontoAPagar"]), 2),
                    AccionPromocion = accionPromocion,
                    ProductoAccion = productoAccion,
                    CantidadMaximaAccion = cantidadMaximaAccion,
                    EditTypePurchase = true,
                    TypePurchase = HttpContext.Current.Session["sTipoCompraSelect"].ToString()
                };

                return datosRetorno;
            }
            else
            {
                // Without the flag, the response carries the totals written above, sets
                // EditTypePurchase to false and leaves TypePurchase unset.
                datosRetorno = new RetornarDatosCarrito()
                {
                    Mensaje = "OK",
                    Total = HttpContext.Current.Session["SubTotal"].ToString(),
                    Monto = Math.Round(Convert.ToDouble(HttpContext.Current.Session["MontoAPagar"]), 2),
                    Puntos = Math.Round(Convert.ToDouble(HttpContext.Current.Session["SubTotalPuntos"]), 2),
                    PuntosPromo = Math.Round(Convert.ToDouble(HttpContext.Current.Session["SubTotalPuntosPromocion"]), 2),
                    PrecioDelivery = Math.Round(Convert.ToDouble(HttpContext.Current.Session["PrecioDelivery"]), 2),
                    SubTotalProd = listProdCarritoSessionPaquete.Where(d => d.Codigo == idProdPais).Select(d => d.SubTotalNeto.ToString()).SingleOrDefault(),
                    SubTotalPunt = listProdCarritoSessionPaquete.Where(d => d.Codigo == idProdPais).Select(d => d.SubTotalPuntos.ToString()).SingleOrDefault(),
                    SubTotalConDelivery = Math.Round(descPrecio + Convert.ToDouble(HttpContext.Current.Session["MontoAPagar"]), 2),
                    AccionPromocion = accionPromocion,
                    ProductoAccion = productoAccion,
                    CantidadMaximaAccion = cantidadMaximaAccion,
                    EditTypePurchase = false
                };

                return datosRetorno;
            }


        }
    }
}
