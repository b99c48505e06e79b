/*
 * Turns the cart held in session into a new partner's sign-up and first purchase, through two page
 * web methods: one records the purchase directly, and the other also requests a payment code (CIP)
 * through GetCIP. Both follow the same order. First they reject the request on a failed promotion
 * check, a taken user name, a bad e-mail or a bad document number. Then they check stock for every
 * cart line, create the partner with RegistrarAfiliacion, take the stock, and build a Compra from
 * cart sums and session subtotals before saving it with its lines. When a later step fails,
 * earlier ones are undone by returning stock with DevolverStock and deleting the partner with
 * Eliminarcliente_DPE. LimpiarSession resets the session keys the cart pages share once a purchase
 * ends.
 */
using Modelos;
using Modelos.Authenticate;
using TokenPE = Modelos.TokenPE;
using static Modelos.Cliente;
using static Modelos.ProductoV2;
using Negocios;
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;


using static MelroNia.MetodosComunes;
namespace MelroNia
{
    public partial class DetalleDeCompra : System.Web.UI.Page
    {
        /// <summary>
        /// Signs up a partner and records their purchase from the session cart in one call. Every
        /// outcome comes back as Mensaje, with "OK" meaning saved, so the page reads the message
        /// rather than catching exceptions. The "CarritoProducto" session list must be present,
        /// since the stock loop iterates it. The totals come from session keys such as "SubTotal"
        /// and "SubTotalPuntos" that earlier cart steps filled.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static RetornarDatosCarrito RealizarCompraAfiliacionCanje(string cTienda, string txTienda, string cComprobante, string txComprobante,
                                        string cTitularRUC, string idTCompra, string txTCompra, string cTipoPago, string txCorreo, string txDocumento, string txUsuario, string txFechaNac, string txCDRPreferido, string txCDRPremio,
                                        string txClave, string txNombre, string txApellidoPat, string txApellidoMat, string txSexo, string txTipoDoc,
                                        string txTelefono, string txCelular, string cPais, string cDepartamento, string cProvincia, string cDistrito, string txDireccion, string txReferencia, string txDetraccion, 
                                        string txRUC, string txBanco, string txNumCuenta, string txInterbancaria, string cTCliente, string txUpline, string txRUCCOM, string txDirRUC)
        {
            // oCarrito and oCarritoP2 take the session lists by reference, so when LimpiarSession
            // clears those lists, oCarrito here is emptied too.
            RetornarDatosCarrito rD = null;
            List<ProductoCarrito> oCarrito = new List<ProductoCarrito>();
            List<ProductoCarrito> oCarritoP2 = new List<ProductoCarrito>();
            oCarrito = (List<ProductoCarrito>)HttpContext.Current.Session["CarritoProducto"];
            oCarritoP2 = (List<ProductoCarrito>)HttpContext.Current.Session["CarritoProductoPaquete2"];
            // Number of existing accounts with the trimmed user name; any value of one or more
            // stops the sign-up below.
            int valUser = ClienteLN.getInstance().ValidarCantidadUsuario(txUsuario.Trim());
            Compra oCompra = new Compra();
            // oStock gathers the stock verdict; Productos must start empty because the loop
            // decides Stock from its Count.
            ResponseStock oStock = new ResponseStock();
            oStock.Productos = new List<string>();
            // oRS, cant and idProd are overwritten on every stock check, so after the loop they
            // hold the values of the last check, which the out-of-stock message uses.
            AgregarCarrito oRS = null;
            string cant = "";
            string idProd = "";

            // A failed promotion check clears the whole cart session, since the chosen package
            // cannot be bought. The checks after it return without touching the session, so the
            // buyer can correct one field and submit again.
            if (!ValidarPromocion()) {
                rD = new RetornarDatosCarrito()
                {
                    Mensaje = "Ocurrió un error con el paquete seleccionado, porfavor vuelva a realizar la compra"
                };
                LimpiarSession();
                return rD;
            }
            else if (valUser >= 1)
            {
                rD = new RetornarDatosCarrito()
                {
                    Mensaje = "El Usuario ingresado ya existe, inserte uno nuevo porfavor"
                };
                return rD;
            }

            // Valida el correo
            bool correcorreo = CompraNegocios.getInstance().ConfirmarCorreo(txCorreo.Trim());
            if (!correcorreo)
            {
                rD = new RetornarDatosCarrito()
                {
                    Mensaje = "Ingrese el correo en un formato válido: ejemplo@gmail.com"
                };
                return rD;
            }

            // ValidacionNumero comes from MetodosComunes through the static using; a failed check
            // on the trimmed document number ends the call before any stock or partner work.
            if (!ValidacionNumero(txDocumento.Trim()))
            {
                rD = new RetornarDatosCarrito()
                {
                    Mensaje = "El número de Documento de Identidad es incorrecto"
                };
                return rD;
            }

            // Stock is checked for every line before anything is written, so a shortfall rejects
            // the purchase without creating the partner or taking units.
            foreach (ProductoCarrito itemProd in oCarrito)
            {
                idProd = itemProd.IdProdPeruShop;
                // Product id "110038" is never checked under its own id: it needs stock under
                // "2069" and then under "108683", each for the line's Cantidad, and the line fails
                // if either check fails.
                if (idProd == "110038")
                {
                    idProd = "2069";
                    oRS = VerificarSiHayStock2(idProd, itemProd.Cantidad, itemProd.Codigo);
                    cant = oRS.CantidadExistente;

                    if (oRS.Estado == true)
                    {
                        idProd = "108683";
                        int cantidad2 = itemProd.Cantidad * 2;

                        oRS = VerificarSiHayStock2(idProd, itemProd.Cantidad, itemProd.Codigo);
                        cant = oRS.CantidadExistente;
                        if (oRS.Estado == true)
                        {
                            // Stock becomes true only while no line has failed yet. Once a name is
                            // in Productos, a later line that passes still leaves it false.
                            // Example: line A fails and line B passes; after A, Stock is false and
                            // Productos holds A; after B, Stock = (1 == 0) = false.
                            oStock.Stock = oStock.Productos.Count == 0;
                        }
                        else
                        {
                            // A failing line records the store's display name txTienda and adds
                            // the product name to Productos.
                            oStock.Stock = false;
                            oStock.Establecimiento = txTienda;
                            oStock.Productos.Add(itemProd.NombreProducto);
                        }
                    }
                    else
                    {
                        // Same record as for a failed second check, here when the first check
                        // under "2069" fails and the second is never made.
                        oStock.Stock = false;
                        oStock.Establecimiento = txTienda;
                        oStock.Productos.Add(itemProd.NombreProducto);
                    }

                }
                else
                {
                    oRS = VerificarSiHayStock2(idProd, itemProd.Cantidad, itemProd.Codigo);
                    cant = oRS.CantidadExistente;

                    if (oRS.Estado == true)
                    {
                        oStock.Stock = oStock.Productos.Count == 0;
                    }
                    else
                    {
                        oStock.Stock = false;
                        oStock.Establecimiento = txTienda;
                        oStock.Productos.Add(itemProd.NombreProducto);
                    }
                }
            }

            // With every line in stock, the partner is created first, because the purchase needs
            // its IdCliente as CodCliente.
            if (oStock.Stock == true)
            {
                RetornarDatosAfiliacion oAfiliacion = RegistrarAfiliacion(txDocumento, txFechaNac, txCDRPreferido, txCDRPremio,
                                                                          txUsuario, txClave, txNombre, txApellidoPat, txApellidoMat, txSexo,
                                                                          txTipoDoc, txCorreo, txTelefono, txCelular, cPais, cDepartamento, cProvincia, cDistrito, txDireccion, 
                                                                          txReferencia, txDetraccion, txRUC, txBanco, txNumCuenta, txInterbancaria, cTCliente, txUpline, idTCompra);

                // cantidad sums Cantidad over the lines, for example 2 + 3 gives 5, and becomes
                // Compra.Cantidad.
                int cantidad = oCarrito.Sum(x => x.Cantidad);

                // Estado false means the sign-up did not complete; that case is handled after this
                // block.
                if (oAfiliacion.Estado)
                {
                    double descuentoCI = Convert.ToDouble(HttpContext.Current.Session["descuentoCI"]);
                    string ruc = "";
                    string idOp = "";

                    // Invoice RUC: cComprobante "2" with cTitularRUC "1" takes the session
                    // "RUCSocio", and with cTitularRUC "2" it takes the txRUCCOM argument. Any
                    // other combination leaves it empty.
                    if (cComprobante == "2" && cTitularRUC == "1")//Factura para socio
                    {
                        ruc = Convert.ToString(HttpContext.Current.Session["RUCSocio"]);
                    }
                    else if (cComprobante == "2" && cTitularRUC == "2")//Factura para no socio
                    {
                        ruc = txRUCCOM;
                    }

                    // Read for the partner just created by document number; only the part after
                    // its first 12 characters is stored further down.
                    string paqueteSocio = ClienteLN.getInstance().ObtenerPaqueteSocio(txDocumento.Trim());

                    // montoA, stored as MontoAPagar, is the sum of SubTotalNeto over all lines,
                    // for example 80 + 70 gives 150.
                    double montoA = 0d;
                    if (oCarrito != null)
                    {
                        foreach (ProductoCarrito item in oCarrito)
                        {
                            montoA += item.SubTotalNeto;
                        }
                    }

                    // montoC adds each line's SubTotalNeto in full for Linea "02" and half for
                    // Linea "07" or "09"; other lines add nothing. Example: 100 on a "02" line and
                    // 60 on a "07" line give 130.
                    double montoC = 0;
                    double montoCIns = 0;
                    double puntosGratis = 0;

                    foreach (ProductoCarrito item in oCarrito)
                    {
                        if (item.Linea == "02")
                        {
                            montoC += item.SubTotalNeto;
                        }
                        if (item.Linea == "07" || item.Linea == "09")
                        {
                            montoC += item.SubTotalNeto / 2;
                        }

                        // montoSend is the line's net amount per unit; for example, SubTotalNeto
                        // 120 over cantidadPeruShop 3 gives 40.
                        item.montoSend = item.SubTotalNeto / item.cantidadPeruShop;
                        // Units are taken here, before the purchase is saved, which is why a
                        // failed save below must call DevolverStock.
                        DescontarStockProducto(cTienda, item.IdProdPeruShop, item.cantidadPeruShop, item.Codigo);
                    }

                    // For idTCompra "06", montoCIns = montoC / (1 − d/2) × d/2, where d is
                    // descuentoCI. Example: d 0.2 and montoC 90 give 90 / 0.9 × 0.1 = 10. With d 0
                    // the result is 0.
                    if (idTCompra == "06")
                    {
                        montoCIns = montoC / (1 - descuentoCI / 2) * (descuentoCI / 2);
                    }

                    // idTCompra "23" adds a fixed 500 to the promotion points stored as
                    // PuntosTotalPromo.
                    if (idTCompra == "23")
                    {
                        puntosGratis = puntosGratis + 500;
                    }

                    // The purchase time is the server clock moved back two hours. The same value
                    // fills FechaPago, FechaDeposito and FechaStock and picks the period for IDP.
                    DateTime fechaCompra = DateTime.Now;
                    fechaCompra = fechaCompra.AddHours(-2);

                    oCompra.DireccionRUC = txDirRUC;
                    oCompra.IdopPeruShop = idOp;
                    oCompra.CodCliente = oAfiliacion.IdCliente;
                    oCompra.Cantidad = cantidad;
                    oCompra.MontoTotal = (double)HttpContext.Current.Session["SubTotal"];
                    oCompra.Corazones = Convert.ToDouble(HttpContext.Current.Session["SubTotalCorazones"]);
                    oCompra.PuntosTotal = Convert.ToDouble(HttpContext.Current.Session["SubTotalPuntos"]);
                    oCompra.PuntosTotalPromo = Convert.ToDouble(HttpContext.Current.Session["SubTotalPuntosPromocion"]) + puntosGratis;
                    oCompra.MontoAPagar = montoA;
                    oCompra.FechaPago = fechaCompra;
                    // Recorded with Estado 2 and the payment type sent by the page. The
                    // card-payment fields below are all left empty, with IdPago fixed at
                    // "00000000".
                    oCompra.Estado = 2;
                    oCompra.TipoPago = cTipoPago;
                    oCompra.idTipoCompra = idTCompra;
                    oCompra.TipoCompra = txTCompra;
                    oCompra.DepositoTotal = 0;
                    oCompra.DepositoFraccionado = 0;
                    oCompra.FechaDeposito = fechaCompra;
                    oCompra.FechaStock = fechaCompra;
                    oCompra.Despacho = cTienda;
                    oCompra.montoComision = montoC;
                    oCompra.IdPromo = "";
                    oCompra.cantPromo = 0;
                    oCompra.cantRegalo = 0;
                    oCompra.puntosGastados = 0;
                    oCompra.montoComisionCI = montoCIns;
                    oCompra.IdPago = "00000000";
                    // Datos de compra VISA
                    oCompra.Transaction_Date = "";
                    oCompra.Merchant = "";
                    oCompra.Id_Unico = "";
                    oCompra.Transaction_ID = "";
                    oCompra.CardS = "";
                    oCompra.Aauthorization_Code = "";
                    oCompra.AMOUNT = "";
                    oCompra.CURRENCY = "";
                    oCompra.BRAND = "";
                    oCompra.STATUSS = "";
                    oCompra.ACTION_DESCRIPTION = "";
                    oCompra.NotaDelivery = "";
                    oCompra.Comprobante = txComprobante;
                    oCompra.Ruc = ruc;

                    // PaqueteSocio keeps the text after the first 12 characters; for example, a
                    // 20-character value yields its last 8. Substring throws when the value has
                    // fewer than 12 characters.
                    oCompra.PaqueteSocio = paqueteSocio.Substring(12, paqueteSocio.Length - 12);
                    oCompra.IDP = PeriodoLN.getInstance().ObtenerIdperiodoRango_Fecha(fechaCompra);

                    // Writes the purchase and its lines; a null or empty result means nothing was
                    // saved.
                    string ResultadoCompra = CompraNegocios.getInstance().RegistrarCompraAndDetalle(oCompra, oCarrito);

                    if (ResultadoCompra == "" || ResultadoCompra == null)
                    {
                        // The purchase was not saved: the units taken above go back to the stock, and the new partner goes.
                        DevolverStock(cTienda, oCarrito);
                        ClienteLN.getInstance().Eliminarcliente_DPE(oAfiliacion.IdCliente);
                        return new RetornarDatosCarrito()
                        {
                            Mensaje = "Ocurrió un error inesperado, porfavor vuelva a dar click en Comprar"
                        };
                    }

                    // On success the session is cleared, which empties the lists oCarrito points
                    // to, so nothing after this may read the cart.
                    LimpiarSession();
                    rD = new RetornarDatosCarrito()
                    {
                        Mensaje = "OK"
                    };
                    return rD;
                }

                // The sign-up failed; when RegistrarAfiliacion still returned an IdCliente, that
                // partner is deleted before its Mensaje is passed back.
                if (oAfiliacion.IdCliente != null)
                {
                    ClienteLN.getInstance().Eliminarcliente_DPE(oAfiliacion.IdCliente);
                }

                rD = new RetornarDatosCarrito()
                {
                    Mensaje = oAfiliacion.Mensaje
                };
                return rD;
            }
            else
            {
                // prodsOut joins the failing names, each after a "<br />", for example "<br />A<br
                // />B". Only estab and cant reach the message, though.
                string prodsOut = "";
                foreach (string item in oStock.Productos)
                {
                    prodsOut += "<br />" + item;
                }

                string estab = oStock.Establecimiento;
                // HorasRestantes gets idProd as the last stock check left it, which for a "110038"
                // line is "2069" or "108683" rather than the cart id.
                string horasRestantes = HorasRestantes(idProd);

                if (horasRestantes == "0")
                {
                    if(Convert.ToDouble(cant) < 0)
                    {
                        cant = "0";
                    }
                    rD = new RetornarDatosCarrito()
                    {
                        Mensaje = "Stock insuficiente en el Establecimiento " + estab + ". Actualmente contamos con " + cant
                    };
                    return rD;
                }

                rD = new RetornarDatosCarrito()
                {
                    Mensaje = "Stock insuficiente en el Establecimiento " + estab
                };
                return rD;
            }
        }

        /// <summary>
        /// Same sign-up and purchase as the method above. The differences: it records Estado 1 with
        /// payment type "04", and once the purchase is saved it requests a payment code for montoA.
        /// On success it returns "OK" with the code's URL. Any failure after the save deletes the
        /// partner again.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static RetornarDatosCarrito RealizarCompraAfiliacionPE(string cTienda, string txTienda, string cComprobante, string txComprobante,
                                        string cTitularRUC, string idTCompra, string txTCompra, string cTipoPago, string txCorreo, string txDocumento, string txUsuario, string txFechaNac,
                                        string txCDRPreferido, string txCDRPremio, string txClave, string txNombre, string txApellidoPat, string txApellidoMat, string txSexo, string txTipoDoc,
                                        string txTelefono, string txCelular, string cPais, string cDepartamento, string cProvincia, string cDistrito, string txDireccion, string txReferencia, string txDetraccion,
                                        string txRUC, string txBanco, string txNumCuenta, string txInterbancaria, string cTCliente, string txUpline, string txRUCCOM, string txDirRUC)
        {
            RetornarDatosCarrito rD = null;
            List<ProductoCarrito> oCarrito = new List<ProductoCarrito>();
            List<ProductoCarrito> oCarritoP2 = new List<ProductoCarrito>();
            oCarrito = (List<ProductoCarrito>)HttpContext.Current.Session["CarritoProducto"];
            oCarritoP2 = (List<ProductoCarrito>)HttpContext.Current.Session["CarritoProductoPaquete2"];
            int valUser = ClienteLN.getInstance().ValidarCantidadUsuario(txUsuario.Trim());
            Compra oCompra = new Compra();
            ResponseStock oStock = new ResponseStock();
            oStock.Productos = new List<string>();
            AgregarCarrito oRS = null;
            string cant = "";
            string idProd = "";

            // A failed promotion check clears the cart session; the user, e-mail and document
            // checks below return without touching it.
            if (!ValidarPromocion())
            {
                rD = new RetornarDatosCarrito()
                {
                    Mensaje = "Ocurrió un error con el paquete seleccionado, porfavor vuelva a realizar la compra"
                };
                LimpiarSession();
                return rD;
            }
            else if (valUser >= 1)
            {
                rD = new RetornarDatosCarrito()
                {
                    Mensaje = "El Usuario ingresado ya existe, inserte uno nuevo porfavor"
                };
                return rD;
            }

            // Valida el correo
            bool correcorreo = CompraNegocios.getInstance().ConfirmarCorreo(txCorreo.Trim());
            if (!correcorreo)
            {
                rD = new RetornarDatosCarrito()
                {
                    Mensaje = "Ingrese el correo en un formato válido: ejemplo@gmail.com"
                };
                return rD;
            }

            if (!ValidacionNumero(txDocumento.Trim()))
            {
                rD = new RetornarDatosCarrito()
                {
                    Mensaje = "El número de Documento de Identidad es incorrecto"
                };
                return rD;
            }

            // Same stock loop as above: "110038" is checked as "2069" and then "108683", and Stock
            // stays false once any line has failed.
            foreach (ProductoCarrito itemProd in oCarrito)
            {
                idProd = itemProd.IdProdPeruShop;
                if (idProd == "110038")
                {
                    idProd = "2069";
                    oRS = VerificarSiHayStock2(idProd, itemProd.Cantidad, itemProd.Codigo);
                    cant = oRS.CantidadExistente;

                    if (oRS.Estado == true)
                    {
                        idProd = "108683";
                        int cantidad2 = itemProd.Cantidad * 2;

                        oRS = VerificarSiHayStock2(idProd, itemProd.Cantidad, itemProd.Codigo);
                        cant = oRS.CantidadExistente;
                        if (oRS.Estado == true)
                        {
                            oStock.Stock = oStock.Productos.Count == 0;
                        }
                        else
                        {
                            oStock.Stock = false;
                            oStock.Establecimiento = txTienda;
                            oStock.Productos.Add(itemProd.NombreProducto);
                        }
                    }
                    else
                    {
                        oStock.Stock = false;
                        oStock.Establecimiento = txTienda;
                        oStock.Productos.Add(itemProd.NombreProducto);
                    }

                }
                else
                {
                    oRS = VerificarSiHayStock2(idProd, itemProd.Cantidad, itemProd.Codigo);
                    cant = oRS.CantidadExistente;

                    if (oRS.Estado == true)
                    {
                        oStock.Stock = oStock.Productos.Count == 0;
                    }
                    else
                    {
                        oStock.Stock = false;
                        oStock.Establecimiento = txTienda;
                        oStock.Productos.Add(itemProd.NombreProducto);
                    }
                }
            }

            // The partner is created only after every line passed the stock check.
            if (oStock.Stock == true)
            {
                RetornarDatosAfiliacion oAfiliacion = RegistrarAfiliacion(txDocumento, txFechaNac, txCDRPreferido, txCDRPremio,
                                                                              txUsuario, txClave, txNombre, txApellidoPat, txApellidoMat, txSexo,
                                                                              txTipoDoc, txCorreo, txTelefono, txCelular, cPais, cDepartamento, cProvincia, cDistrito, txDireccion, 
                                                                              txReferencia, txDetraccion, txRUC, txBanco, txNumCuenta, txInterbancaria, 
                                                                              cTCliente, txUpline, idTCompra);

                int cantidad = oCarrito.Sum(x => x.Cantidad);

                if (oAfiliacion.Estado)
                {
                    double puntosGastados = 0;
                    double descuentoCI = Convert.ToDouble(HttpContext.Current.Session["descuentoCI"]);
                    string ruc = "";
                    string idOp = "";

                    // Invoice RUC chosen as in the method above: session "RUCSocio" for titular
                    // "1", txRUCCOM for titular "2", otherwise empty.
                    if (cComprobante == "2" && cTitularRUC == "1")//Factura para socio
                    {
                        ruc = Convert.ToString(HttpContext.Current.Session["RUCSocio"]);
                    }
                    else if (cComprobante == "2" && cTitularRUC == "2")//Factura para no socio
                    {
                        ruc = txRUCCOM;
                    }

                    string paqueteSocio = ClienteLN.getInstance().ObtenerPaqueteSocio(txDocumento.Trim());

                    double montoA = 0d;
                    if (oCarrito != null)
                    {
                        foreach (ProductoCarrito item in oCarrito)
                        {
                            montoA += item.SubTotalNeto;
                        }
                    }

                    double montoC = 0;
                    double montoCIns = 0;
                    double puntosGratis = 0;

                    // montoC here adds only "02" lines in full; there is no half share for "07" or
                    // "09" as in the method above.
                    foreach (ProductoCarrito item in oCarrito)
                    {
                        if (item.Linea == "02")
                        {
                            montoC += item.SubTotalNeto;
                        }

                        if (item.Linea == "02" | item.Linea == "01")
                        {
                            puntosGastados += item.SubTotalPuntos;
                        }
                        item.montoSend = item.SubTotalNeto / item.cantidadPeruShop;
                        // Units are taken before the save, so every failure path that follows the
                        // save must deal with them.
                        DescontarStockProducto(cTienda, item.IdProdPeruShop, item.cantidadPeruShop, item.Codigo);
                    }

                    // For idTCompra "06", same formula as above: montoC 90 with descuentoCI 0.2
                    // gives 10.
                    if (idTCompra == "06")
                    {
                        montoCIns = montoC / (1 - descuentoCI / 2) * (descuentoCI / 2);
                    }

                    if (idTCompra == "23")
                    {
                        puntosGratis = puntosGratis + 500;
                    }

                    DateTime fechaCompra = DateTime.Now;
                    fechaCompra = fechaCompra.AddHours(-2);

                    oCompra.DireccionRUC = txDirRUC;
                    oCompra.IdopPeruShop = idOp;
                    oCompra.CodCliente = oAfiliacion.IdCliente;
                    oCompra.Cantidad = cantidad;
                    oCompra.MontoTotal = (double)HttpContext.Current.Session["SubTotal"];
                    oCompra.PuntosTotal = Convert.ToDouble(HttpContext.Current.Session["SubTotalPuntos"]);
                    oCompra.Corazones = Convert.ToDouble(HttpContext.Current.Session["SubTotalCorazones"]);
                    oCompra.PuntosTotalPromo = Convert.ToDouble(HttpContext.Current.Session["SubTotalPuntosPromocion"]) + puntosGratis;
                    oCompra.MontoAPagar = montoA;
                    oCompra.FechaPago = fechaCompra;
                    // Estado 1 and a TipoPago fixed at "04", whatever cTipoPago the page sent.
                    oCompra.Estado = 1;
                    oCompra.TipoPago = "04";
                    oCompra.idTipoCompra = idTCompra;
                    oCompra.TipoCompra = txTCompra;
                    oCompra.DepositoTotal = 0;
                    oCompra.DepositoFraccionado = 0;
                    oCompra.FechaDeposito = fechaCompra;
                    oCompra.FechaStock = fechaCompra;
                    oCompra.Despacho = cTienda;
                    oCompra.montoComision = montoC;
                    oCompra.IdPromo = "";
                    oCompra.cantPromo = 0;
                    oCompra.cantRegalo = 0;
                    oCompra.puntosGastados = 0;
                    oCompra.montoComisionCI = montoCIns;
                    oCompra.IdPago = "00000000";
                    // Datos de compra VISA
                    oCompra.Transaction_Date = "";
                    oCompra.Merchant = "";
                    oCompra.Id_Unico = "";
                    oCompra.Transaction_ID = "";
                    oCompra.CardS = "";
                    oCompra.Aauthorization_Code = "";
                    oCompra.AMOUNT = "";
                    oCompra.CURRENCY = "";
                    oCompra.BRAND = "";
                    oCompra.STATUSS = "";
                    oCompra.ACTION_DESCRIPTION = "";
                    oCompra.NotaDelivery = "";
                    oCompra.Comprobante = txComprobante;
                    oCompra.Ruc = ruc;

                    // Keeps the text after the first 12 characters; a shorter value makes
                    // Substring throw.
                    oCompra.PaqueteSocio = paqueteSocio.Substring(12, paqueteSocio.Length - 12);
                    oCompra.IDP = PeriodoLN.getInstance().ObtenerIdperiodoRango_Fecha(fechaCompra);

                    // A non-empty result is the purchase's ticket, later sent as transactionCode
                    // and stored with the payment data.
                    string ResultadoCompra = CompraNegocios.getInstance().RegistrarCompraAndDetalle(oCompra, oCarrito);

                    if (ResultadoCompra != "" && ResultadoCompra != null)
                    {
                        // The payment code is requested only when CantidadTicket_DPE returns 1 for
                        // this ticket and partner. Any other count falls through to the stock
                        // return and partner deletion at the end of this block.
                        int cantidadTicket = CompraNegocios.getInstance().CantidadTicket_DPE(ResultadoCompra, oAfiliacion.IdCliente);

                        if (cantidadTicket == 1)
                        {
                            // numeroDias of the first entry from ListaLimite(3) is added to the
                            // creation time as hours to give the expiry.
                            List<LimiteDias> lstLD = FechasLimiteLN.getInstance().ListaLimite(3);
                            int dias = lstLD[0].numeroDias;

                            // Creation time is now minus 2 h 2 min 40 s; for example, 10:00:00
                            // gives 07:57:20. With numeroDias 48, expiry falls two days later at
                            // 07:57:20.
                            fechaCompra = DateTime.Now;
                            fechaCompra = fechaCompra.AddHours(-2);
                            fechaCompra = fechaCompra.AddMinutes(-2);
                            var fechaCreacion = fechaCompra.AddSeconds(-40);
                            var fechaExpiracion = fechaCreacion.AddHours(dias);

                            string AccessKey = "<PAYMENT_SERVICE_ACCESS_KEY>";
                            string ServiceID = "<PAYMENT_SERVICE_ID>";
                            string SecretKey = "<PAYMENT_SERVICE_SECRET_KEY>";
                            // Dates are formatted with their "zzz" offset, and the text "-03:00"
                            // is rewritten as "-05:00". On a server at UTC−3, this labels the
                            // clock moved back two hours as UTC−5, which names the same instant as
                            // the unshifted time. Other offsets pass unchanged.
                            string dateCreacion = Convert.ToString(fechaCreacion.ToString("yyyy-MM-ddTHH:mm:sszzz")).Replace("-03:00", "-05:00");
                            string dateExpiracion = Convert.ToString(fechaExpiracion.ToString("yyyy-MM-ddTHH:mm:sszzz")).Replace("-03:00", "-05:00");
                            // montoA is rounded to two decimals, turned into text and parsed back
                            // by TextoDecimal; for example, 149.999 becomes 150.
                            decimal montoPE = TextoDecimal(Convert.ToString(Math.Round(montoA,2)));

                            // The token is obtained from the three service values and the creation
                            // date string, and is passed to GetCIP as text.
                            object token = CompraNegocios.getInstance().getTokenPE(AccessKey, ServiceID, SecretKey, dateCreacion);

                            // The request carries montoPE in "PEN", the ticket as transactionCode,
                            // the expiry string and the buyer's trimmed e-mail, name and document.
                            // userLastName joins both surnames with one space.
                            Data oData = new Data
                            {
                                currency = "PEN",
                                amount = montoPE,
                                transactionCode = ResultadoCompra,
                                adminEmail = "pagos@tienda.example",
                                dateExpiry = dateExpiracion,
                                paymentConcept = "Prueba - Validar",
                                additionalData = "Datos adicionales",
                                userEmail = txCorreo.Trim(),
                                userId = oAfiliacion.IdCliente,
                                userName = txNombre.Trim(),
                                userLastName = txApellidoPat.Trim()+" "+txApellidoMat.Trim(),
                                userUbigeo = "",
                                userCountry = "PERU",
                                userDocumentType = "DNI",
                                userDocumentNumber = txDocumento.Trim(),
                                userCodeCountry = "+51",
                                serviceID = 0
                            };

                            TokenPE.GetObjects peObj = CompraNegocios.getInstance().GetCIP(oData, Convert.ToString(token));

                            // A null or empty error means a code was issued. Its data is stored
                            // and its URL goes back to the page.
                            if (peObj.error == null || peObj.error == "")
                            {
                                DatosPagoEfectivo oDatosPE;
                                oDatosPE = new DatosPagoEfectivo
                                {
                                    Ticket = ResultadoCompra,
                                    IdCliente = oAfiliacion.IdCliente,
                                    FechaCreacion = fechaCreacion,
                                    FechaExpiracion = fechaExpiracion,
                                    CIP = Convert.ToString(peObj.cip),
                                    Monto = montoA,
                                    CodeStatus = peObj.code
                                };

                                // Stores ticket, partner, creation and expiry times, the CIP as
                                // text, montoA and the returned code.
                                CompraNegocios.getInstance().RegistroDatosPagoEfectivo(oDatosPE);

                                rD = new RetornarDatosCarrito()
                                {
                                    Mensaje = "OK",
                                    URL = peObj.cipURL
                                };
                                // The session is cleared only after rD is built. From here on, the
                                // cart lists are empty.
                                LimpiarSession();
                                return rD;
                            }

                            // The code request failed. peObj.message is logged under the session's
                            // "NumDocCliente", which must be set because ToString is called on it,
                            // with a time of now minus 2 h 32 min. The partner is then deleted and
                            // the session cleared.
                            ClienteLN oClienteLN = ClienteLN.getInstance();
                            string numDocCliente = HttpContext.Current.Session["NumDocCliente"].ToString();
                            fechaCompra = DateTime.Now;
                            fechaCompra = fechaCompra.AddHours(-2);
                            bool registroError = oClienteLN.RegistroModificaciones(numDocCliente, fechaCompra.AddMinutes(-32), "Error Sistema", peObj.message);
                            rD = new RetornarDatosCarrito()
                            {
                                Mensaje = "Ocurrió un error inesperado, porfavor vuelva a realizar la compra"
                            };
                            ClienteLN.getInstance().Eliminarcliente_DPE(oAfiliacion.IdCliente);
                            LimpiarSession();
                            return rD;
                        }
                    }

                    // No purchase of the new partner was saved: the units taken above go back to the stock.
                    DevolverStock(cTienda, oCarrito);
                    ClienteLN.getInstance().Eliminarcliente_DPE(oAfiliacion.IdCliente);
                    rD = new RetornarDatosCarrito()
                    {
                        Mensaje = "Ocurrió un error inesperado, porfavor vuelva a dar click en Comprar"
                    };
                    return rD;
                }

                // Sign-up failed; a returned IdCliente is deleted before its Mensaje goes back.
                if (oAfiliacion.IdCliente != null)
                {
                    ClienteLN.getInstance().Eliminarcliente_DPE(oAfiliacion.IdCliente);
                }

                rD = new RetornarDatosCarrito()
                {
                    Mensaje = oAfiliacion.Mensaje
                };
                return rD;
            }
            else
            {
                // Builds the same "<br />"-joined list of failing names as above; the message uses
                // only estab and cant.
                string prodsOut = "";
                foreach (string item in oStock.Productos)
                {
                    prodsOut += "<br />" + item;
                }

                string estab = oStock.Establecimiento;
                // idProd and cant are left by the last stock check of the loop, not necessarily by
                // the failing line.
                string horasRestantes = HorasRestantes(idProd);

                if (horasRestantes == "0")
                {
                    if (Convert.ToDouble(cant) < 0)
                    {
                        cant = "0";
                    }
                    rD = new RetornarDatosCarrito()
                    {
                        Mensaje = "Stock insuficiente en el Establecimiento " + estab + ". Actualmente contamos con " + cant
                    };
                    return rD;
                }

                rD = new RetornarDatosCarrito()
                {
                    Mensaje = "Stock insuficiente en el Establecimiento " + estab
                };
                return rD;
            }
        }

        /// <summary>
        /// Resets every session key the cart and checkout pages share. The two cart lists are
        /// cleared in place, not replaced, so any variable holding them, such as oCarrito, sees
        /// them empty. Both lists must be present for the casts. Money and point totals go back to
        /// doubles, flags to int 0, and combo selections to the text "0".
        /// </summary>
        internal static void LimpiarSession()
        {
            // Delivery data is replaced with a new DataDelivery rather than edited.
            HttpContext.Current.Session["DataDelivery"] = new DataDelivery();

            ((List<ProductoCarrito>)HttpContext.Current.Session["CarritoProducto"]).Clear();
            ((List<ProductoCarrito>)HttpContext.Current.Session["CarritoProductoPaquete2"]).Clear();
            // Stored as a double; the purchase methods unbox "SubTotal" with a direct cast, which
            // only a boxed double passes.
            HttpContext.Current.Session["PrecioDelivery"] = 0.00d;

            HttpContext.Current.Session["SubTotalCorazones"] = 0d;
            HttpContext.Current.Session["SubTotal"] = 0.00d;
            HttpContext.Current.Session["SubTotalPuntos"] = 0.00d;
            HttpContext.Current.Session["SubTotalPuntosPromocion"] = 0.00d;
            HttpContext.Current.Session["MontoAPagar"] = 0.00d;
            // Page flags reset to int 0.
            HttpContext.Current.Session["EvalDelivery"] = 0;

            HttpContext.Current.Session["NumRUCOP"] = "";
            HttpContext.Current.Session["CBOPreRegistro"] = "";
            HttpContext.Current.Session["NombreDelivery"] = "";
            HttpContext.Current.Session["DNIDelivery"] = "";
            HttpContext.Current.Session["CelularDelivery"] = "";
            HttpContext.Current.Session["DireccionDelivery"] = "";
            HttpContext.Current.Session["TransporteDelivery"] = "";
            HttpContext.Current.Session["DirecTransporteDelivery"] = "";
            HttpContext.Current.Session["ProvinciaDelivery"] = "";
            HttpContext.Current.Session["DirecProvinciaDelivery"] = "";
            HttpContext.Current.Session["sTipoCompraSelect"] = "";
            // Select boxes go back to their "0" choice, while text fields become empty.
            HttpContext.Current.Session["sTipoEntregaSelect"] = "0";
            HttpContext.Current.Session["sMedioPagoSelect"] = "0";
            HttpContext.Current.Session["comboDepartSelect"] = "0";
            HttpContext.Current.Session["comboProvinciaSelect"] = "0";
            HttpContext.Current.Session["comboDistritoSelect"] = "0";
            HttpContext.Current.Session["comboTiendaSelect"] = "";

            HttpContext.Current.Session["PromoAplicada"] = 0;
            HttpContext.Current.Session["VamosCompra"] = 0;
            HttpContext.Current.Session["EliminarPromo"] = 0;
            HttpContext.Current.Session["TiendaRetorna"] = 0;
            HttpContext.Current.Session["ActualizaPag"] = 0;

            // Product codes picked on the package pages are all emptied.
            HttpContext.Current.Session["codProducto"] = "";
            HttpContext.Current.Session["codProducto2"] = "";
            HttpContext.Current.Session["codProducto3"] = "";
            HttpContext.Current.Session["codProducto4"] = "";
            HttpContext.Current.Session["codProdBasico"] = "";
            HttpContext.Current.Session["codProdProfe"] = "";
            HttpContext.Current.Session["codProdEmpre"] = "";
            HttpContext.Current.Session["codProdMillo"] = "";
            HttpContext.Current.Session["codProdBasico2"] = "";
            HttpContext.Current.Session["codProdProfe2"] = "";
            HttpContext.Current.Session["codProdEmpre2"] = "";
            HttpContext.Current.Session["codProdMillo2"] = "";
            HttpContext.Current.Session["TipoPago"] = "";
            HttpContext.Current.Session["tipoCompPromo"] = "";
            HttpContext.Current.Session["TipoAfiliacion"] = "";
            HttpContext.Current.Session["cantRegalo"] = 0;

            HttpContext.Current.Session["cboActivar"] = "0";
            HttpContext.Current.Session["cboComprobante"] = "0";
            HttpContext.Current.Session["cboTitular"] = "0";
            HttpContext.Current.Session["cboPremio"] = "";

            HttpContext.Current.Session["RecargaPagina"] = 0;
            HttpContext.Current.Session["descuentoCI"] = 0;
            HttpContext.Current.Session["montoMomentaneo"] = 0d;
            HttpContext.Current.Session["tokenVISA"] = "";
            HttpContext.Current.Session["SessiontokenVISA"] = "";
            // Reset to "00000000", the same value the purchase methods write to IdPago.
            HttpContext.Current.Session["IdPagoCliente"] = "00000000";
            HttpContext.Current.Session["Transaction_Date"] = "";
            HttpContext.Current.Session["Merchant"] = "";
            HttpContext.Current.Session["Id_Unico"] = "";
            HttpContext.Current.Session["CardS"] = "";
            HttpContext.Current.Session["Aauthorization_Code"] = "";
            HttpContext.Current.Session["EliminaProductoTienda"] = 0;
            HttpContext.Current.Session["EliminaProductoxCDR"] = 0;
            // mostrarCompraTerminada is the one flag this reset sets to 1 rather than 0.
            HttpContext.Current.Session["mostrarCompraTerminada"] = 1;
            HttpContext.Current.Session["ValidarRUC"] = 0;
        }

        /// <summary>
        /// Resets only "PrecioDelivery" and always returns true. It stores a boxed int 0, whereas
        /// LimpiarSession stores the double 0.00d under the same key.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static bool ClearDataDeliverySession()
        {
            HttpContext.Current.Session["PrecioDelivery"] = 0;
            return true;
        }

    }
}
