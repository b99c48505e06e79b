/*
 * Exposes script-callable ASMX web methods that recompute each client's rank for a period, record
 * deposit notifications from a payment gateway, answer a bank's collection calls (debt query,
 * payment, reversal) with hand-written JSON, and export pending collection tickets to Excel files.
 * The work is done by singleton business objects reached through getInstance(), and the class
 * keeps no fields of its own between calls. Both rank recalculations walk the period's clients,
 * assign a fixed rank when the activity thresholds fail, and otherwise try each rank definition in
 * list order through a helper that writes the first one that qualifies. The bank endpoints
 * validate the ticket first, log every request together with the outcome code sent back, update
 * the purchase on success, and then write the body and end the HTTP response themselves. Most
 * methods catch their exceptions and turn them into log entries, error replies or returned
 * messages, so callers rarely see a SOAP fault.
 */
using Microsoft.Office.Interop.Excel;
using Modelos;
using static Modelos.Compra;
using Modelos.RecaudoASBANC;
using Modelos.TupayInfo;
using Negocios;
using Newtonsoft.Json;
using NPOI.Util;
using NPOI.XSSF.UserModel;
using GarveLor.Context;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Hosting;
using System.Web.Script.Serialization;
using System.Web.Script.Services;
using System.Web.Services;


namespace MelroNia
{
    /// <summary>
    /// Descripción breve de Autocompletado
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    [System.Web.Script.Services.ScriptService]

    public partial class Autocompletado : System.Web.Services.WebService
    {
        #region Webservice Recalculo

        /// <summary>
        /// Recalculates ranks for period IDP and always returns true, even after a failure; the
        /// outcome appears only in the log rows written through RegistroRecalculoMultinivel.
        /// Periods below 112 run the loop in this method, while periods from 112 upward are handed
        /// whole to NewProcessToRecalculationRange.
        /// </summary>
        [WebMethod]
        public Boolean GeneraRangoADO(int IDP)
        {
            try
            {
                // The lower branch brackets its work with ActualizarEstadoRecalculo(4, true) and
                // then (4, false), and the catch block clears the same flag, so the flag is reset
                // whether the loop ends normally or throws.
                if (IDP < 112)
                {
                    ClienteLN.getInstance().RegistroRecalculoMultinivel("12345678", "INICIO RANGOS " + IDP.ToString(), "OK");
                    ClienteLN.getInstance().ActualizarEstadoRecalculo(4, true);
                    // The rank definitions are loaded once, before the loop, and are shared by
                    // every client, so their list order decides which rank is tried first for each
                    // client.
                    List<Cliente> listaClientsPeriodo = ClienteLN.getInstance().ListarClienteCalculoPuntosPeriodo(IDP);
                    List<DatosRango> listrango = PuntosNegocios.getInstance().ListaCalculaRango();
                    Int32 contador = 0;

                    // The counter is incremented on each pass but never read afterwards.
                    foreach (Cliente item in listaClientsPeriodo)
                    {
                        contador++;

                        //Calcular PP
                        int cuentaDirectosCalificados = 0;
                        bool esRango = false;
                        int indexRango = 0;

                        // The count of qualified directs is fetched for every client, although
                        // only clients whose PP reaches 40 go on to use it.
                        cuentaDirectosCalificados = PuntosNegocios.getInstance().ListaGenerarPPDirectosPeriodo(item.numeroDoc, IDP);

                        // A client with PP below 40 is written as NO ACTIVO with rank 0. A client
                        // with PP of 40 or more but fewer than two qualified directs is written as
                        // EMPRENDEDOR with rank 1. Only clients who meet both thresholds try the
                        // configured ranks.
                        if (item.PP >= 40)
                        {

                            if (cuentaDirectosCalificados >= 2)
                            {

                                List<DirectCustumerStructure> lstStructure = new List<DirectCustumerStructure>();

                                //Verificar Rango
                                while (esRango == false && indexRango < listrango.Count)
                                {
                                    // VPR, not VG, is passed here as the group volume, which is
                                    // one way this path differs from the Dapper version below.
                                    esRango = ObtenerRangoADO(Convert.ToDecimal(item.VPR), item.PP, item.idCliente, item.VP, IDP, item.numeroDoc, listrango[indexRango], lstStructure);
                                    indexRango++;
                                }
                            }
                            else
                            {
                                PuntosNegocios.getInstance().ActualizarRango_Periodo(item.numeroDoc, "EMPRENDEDOR", 1, IDP);
                                PuntosNegocios.getInstance().ActualizarLineaCalificada(item.idCliente, 1, IDP); 
                            }

                        }
                        else
                        {
                            PuntosNegocios.getInstance().ActualizarRango_Periodo(item.numeroDoc, "NO ACTIVO", 0, IDP);
                            PuntosNegocios.getInstance().ActualizarLineaCalificada(item.idCliente, 0, IDP);
                        }
                    }

                    ClienteLN.getInstance().ActualizarEstadoRecalculo(4, false);
                    ClienteLN.getInstance().RegistroRecalculoMultinivel("12345678", "FIN RANGOS " + IDP.ToString(), "OK");
                }
                else
                {
                    PuntosNegocios.getInstance().NewProcessToRecalculationRange(IDP);
                }
            }
            catch (Exception ex)
            {
                ClienteLN.getInstance().ActualizarEstadoRecalculo(4, false);
                ClienteLN.getInstance().RegistroRecalculoMultinivel("12345678", "FIN RANGOS " + IDP.ToString(), ex.Message);
            }

            return true;
        }

        /// <summary>
        /// Tests one rank definition for one client and, when it qualifies, writes the volume, rank
        /// name and qualified line for the period. The list of directs is queried again on every
        /// call, so a client who goes through five ranks causes five queries.
        /// </summary>
        private Boolean ObtenerRangoADO(decimal VG, double PPS, string idcliente, double VP, int IDP_V, string documento, DatosRango datosRango, List<DirectCustumerStructure> lstStructure)
        {
            bool esRango = false;
            double TotalVolumenRango = 0;

            List<PuntosComisiones> ListaPuntosComisiones = PuntosNegocios.getInstance().ListaDirectosVPRPeriodo(documento, IDP_V);

            // Both the client's own group volume and PP must reach the rank's thresholds before
            // the capped total is worked out; if either falls short, the method skips the writes
            // and returns false.
            if (VG >= datosRango.PuntajeRango && PPS >= datosRango.PP)
            {
                Double Valor_PML = 0;

                // Each direct adds at most PML to the total. With PML 500 and directs at 800 and
                // 300, the sum is 500 + 300 = 800.
                foreach (PuntosComisiones item in ListaPuntosComisiones)
                {
                    if (item.VolumenGeneral >= datosRango.PML)
                    {
                        Valor_PML = Valor_PML + datosRango.PML;
                    }
                    else
                    {
                        Valor_PML = Valor_PML + item.VolumenGeneral;
                    }
                }

                // The client's own VP is capped at PML in the same way. Continuing the example, a
                // VP of 200 gives a total of 1000, which qualifies for a PuntajeRango of 1000 but
                // not for one of 1001.
                VP = (VP >= datosRango.PML) ? datosRango.PML : VP;

                TotalVolumenRango = Valor_PML + VP;

                if (TotalVolumenRango >= datosRango.PuntajeRango)
                {
                    esRango = true;
                }
            }

            // Ranks with IdRango above 3 also need at least Num_Calificada qualified lines in the
            // period. If they don't have them, false is returned and the caller moves on to the
            // next rank definition.
            if (esRango == true && datosRango.IdRango > 3)
            {
                //Verificando que tenga mas de un directo calificado           
                int cantidadLineas = PuntosNegocios.getInstance().CantidadLineasCalificadas(idcliente, datosRango.IdRango, IDP_V);

                if (datosRango.Num_Calificada <= cantidadLineas)
                {
                    PuntosNegocios.getInstance().ActualizarVQ_Periodo(documento, TotalVolumenRango, IDP_V);
                    PuntosNegocios.getInstance().ActualizarRango_Periodo(documento, datosRango.Nombre, datosRango.IdRango, IDP_V);
                    PuntosNegocios.getInstance().ActualizarLineaCalificada(idcliente, datosRango.IdRango, IDP_V);

                    return true;
                }
                else
                {
                    return false;
                }
            }
            else if (esRango == true && datosRango.IdRango <= 3)
            {
                PuntosNegocios.getInstance().ActualizarVQ_Periodo(documento, TotalVolumenRango, IDP_V);
                PuntosNegocios.getInstance().ActualizarRango_Periodo(documento, datosRango.Nombre, datosRango.IdRango, IDP_V);
                PuntosNegocios.getInstance().ActualizarLineaCalificada(idcliente, datosRango.IdRango, IDP_V);
            }

            return esRango;
        }

        /// <summary>
        /// Performs the same rank recalculation as the method above but uses different data calls.
        /// It has no split by period number, does not set or clear the recalculation flag, passes
        /// VG rather than VPR, and also mirrors every rank it writes into ActualizarDataArbol. Like
        /// the other version it always returns true, and any error is recorded only in the log.
        /// </summary>
        [WebMethod]
        public Boolean GeneraRangoDapper(int IDP)
        {
            try
            {
                ClienteLN.getInstance().RegistroRecalculoMultinivel("12345678", "INICIO RANGOS " + IDP.ToString(), "OK");
                List<Cliente> listaClientsPeriodo = ClienteLN.getInstance().ListarClienteCalculoPuntosPeriodo(IDP);
                List<DatosRango> listrango = PuntosNegocios.getInstance().ListaCalculaRango();
                Int32 contador = 0;

                foreach (Cliente item in listaClientsPeriodo)
                {
                    contador++;

                    //Calcular PP
                    int cuentaDirectosCalificados = 0;
                    bool esRango = false;
                    int indexRango = 0;

                    cuentaDirectosCalificados = PuntosNegocios.getInstance().ListaGenerarPPDirectosPeriodo(item.numeroDoc, IDP);

                    if (item.PP >= 40)
                    {

                        if (cuentaDirectosCalificados >= 2)
                        {

                            // This list is passed to the helper, but the helper never reads it.
                            List<DirectCustumerStructure> lstStructure = new List<DirectCustumerStructure>();

                            //Verificar Rango
                            while (esRango == false && indexRango < listrango.Count)
                            {
                                // The values are converted to decimal so that the helper can
                                // compare them exactly against the DatosRango thresholds.
                                esRango = ObtenerRangoDapper(Convert.ToDecimal(item.VG), Convert.ToDecimal(item.PP), item.idCliente, 
                                    Convert.ToDecimal(item.VP), IDP, item.numeroDoc, listrango[indexRango], lstStructure);
                                indexRango++;
                            }
                        }
                        else
                        {
                            // The fixed EMPRENDEDOR and NO ACTIVO assignments are written to three
                            // places here, while the ADO path writes them to two, so the tree data
                            // stays in step with the period rank.
                            PuntosNegocios.getInstance().ActualizarRango_Periodo(item.numeroDoc, "EMPRENDEDOR", 1, IDP);
                            PuntosNegocios.getInstance().ActualizarLineaCalificada(item.idCliente, 1, IDP);
                            PuntosNegocios.getInstance().ActualizarDataArbol("EMPRENDEDOR", 1, 
                                item.idCliente, IDP);
                        }

                    }
                    else
                    {
                        PuntosNegocios.getInstance().ActualizarRango_Periodo(item.numeroDoc, "NO ACTIVO", 0, IDP);
                        PuntosNegocios.getInstance().ActualizarLineaCalificada(item.idCliente, 0, IDP);
                        PuntosNegocios.getInstance().ActualizarDataArbol("NO ACTIVO", 0,
                            item.idCliente, IDP);
                    }
                }

                ClienteLN.getInstance().RegistroRecalculoMultinivel("12345678", "FIN RANGOS " + IDP.ToString(), "OK");
            }
            catch (Exception ex)
            {
                ClienteLN.getInstance().RegistroRecalculoMultinivel("12345678", "FIN RANGOS " + IDP.ToString(), ex.Message);
            }
            return true;
        }

        /// <summary>
        /// Applies the capped-volume test described for ObtenerRangoADO, but in decimal arithmetic.
        /// The directs come from ListaDirectosRango, which is keyed by client id rather than by
        /// document number.
        /// </summary>
        private Boolean ObtenerRangoDapper(decimal VG, decimal PPS, string idcliente, decimal VP, 
            int IDP_V, string documento, DatosRango datosRango, List<DirectCustumerStructure> lstStructure)
        {
            bool esRango = false;
            decimal TotalVolumenRango = 0;

           
            List<CalculoPuntosStructure> lstCalculoPuntos = 
                PuntosNegocios.getInstance().ListaDirectosRango(idcliente, IDP_V);

            if (VG >= datosRango.PuntajeRango && PPS >= datosRango.PP)
            {
                decimal Valor_PML = 0;

                // Each direct's VG is capped at PML before it is added, so a single large direct
                // can add no more than PML to the total.
                foreach (CalculoPuntosStructure item in lstCalculoPuntos)
                {
                    if (item.VG >= datosRango.PML)
                    {
                        Valor_PML = Valor_PML + datosRango.PML;
                    }
                    else
                    {
                        Valor_PML = Valor_PML + item.VG;
                    }
                }

                VP = (VP >= datosRango.PML) ? datosRango.PML : VP;

                TotalVolumenRango = Valor_PML + VP;

                if (TotalVolumenRango >= datosRango.PuntajeRango)
                {
                    esRango = true;
                }
            }

            if (esRango == true && datosRango.IdRango > 3)
            {
                //Verificando que tenga mas de un directo calificado           
                int cantidadLineas = PuntosNegocios.getInstance().CantidadLineasCalificadas(idcliente, datosRango.IdRango, IDP_V);

                if (datosRango.Num_Calificada <= cantidadLineas)
                {
                    // ActualizarVQ_Periodo takes a double, so the decimal total is converted here;
                    // very precise fractional values can lose precision in that step.
                    PuntosNegocios.getInstance().ActualizarVQ_Periodo(documento, Convert.ToDouble(TotalVolumenRango), IDP_V);
                    PuntosNegocios.getInstance().ActualizarRango_Periodo(documento, datosRango.Nombre, datosRango.IdRango, IDP_V);
                    PuntosNegocios.getInstance().ActualizarLineaCalificada(idcliente, datosRango.IdRango, IDP_V);
                    PuntosNegocios.getInstance().ActualizarDataArbol(datosRango.Nombre, datosRango.IdRango,
                        idcliente, IDP_V);

                    return true;
                }
            }
            else if (esRango == true && datosRango.IdRango <= 3)
            {
                PuntosNegocios.getInstance().ActualizarVQ_Periodo(documento, Convert.ToDouble(TotalVolumenRango), IDP_V);
                PuntosNegocios.getInstance().ActualizarRango_Periodo(documento, datosRango.Nombre, datosRango.IdRango, IDP_V);
                PuntosNegocios.getInstance().ActualizarLineaCalificada(idcliente, datosRango.IdRango, IDP_V);
                PuntosNegocios.getInstance().ActualizarDataArbol(datosRango.Nombre, datosRango.IdRango,
                        idcliente, IDP_V);
            }

            return esRango;
        }

        /// <summary>
        /// Handles a gateway notification for one deposit id. It works only when the purchase
        /// tables hold at least one row for that id, and it then fetches the deposit's current
        /// status from the gateway instead of trusting the caller.
        /// </summary>
        [WebMethod]
        public void NotificationTupay(int deposit_id)
        {
            // SegLog holds the deposit id, status, method and type for the error log. It stays
            // empty if the failure happens before the validation response arrives.
            string SegLog = "";
            try
            {
                List<CountDepositID> cantidad = CompraNegocios.getInstance().GetAllCountDepositID(deposit_id);
                //cantidad de registros en BD
                int countCompra = cantidad.Sum(x => x.Cantidad);
                if (countCompra > 0)
                {
                    PurchaseContext PC = new PurchaseContext();
                    ValidationResponse vr = PC.GetValidationResponse(deposit_id);

                    SegLog = vr.deposit_id + "-" + vr.status + "-" + vr.payment_method + "-" + vr.payment_type;

                    DatosTupay datosTupay = new DatosTupay
                    {
                        DepositID = vr.deposit_id,
                        FechaNotificacion = DateTime.Now.AddHours(-2).ToString(),
                        Status = vr.status,
                        Estado = vr.status == "COMPLETED" ? false : true,
                        PaymentMethod = vr.payment_method,
                        PaymentType = vr.payment_type
                    };

                    // First() throws if no row has TipoConsulta SOCIOS. The catch below then logs
                    // the error, and no update is made.
                    if (cantidad.Where(x => x.TipoConsulta == "SOCIOS").Select(x => x.Cantidad).First() > 0)
                        CompraNegocios.getInstance().ActualizarDatosTupay(datosTupay);
                    else
                        CompraNegocios.getInstance().ActualizarDatosTupay_YW(datosTupay);

                }


            }
            catch (Exception ex)
            {
                ClienteLN.getInstance().RegistroModificaciones("12345678", DateTime.Now.AddHours(-2), "Error Sistema", ex.Message + " - " + SegLog);
            }
        }
        #endregion

        #region RecaudoASBANC
        /// <summary>
        /// WS que consume el banco ASBANC para realizar pago
        /// </summary>
        /// <param name="NotificarPago"></param>
        [WebMethod]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public void PagoASBANC(PagoRequest NotificarPago)
        {
            try
            {
                string codPago = NotificarPago.IdConsulta;
                string codigo = "";
                string mensaje = "";

                List<ConsultaCompraBBVA> lstValidacionTicket_Recaudo = CompraNegocios.getInstance()
                    .ValidarTicket_Recaudo(codPago);

                // This shifted clock value supplies the date and time strings that are logged with
                // the request.
                DateTime lima = DateTime.Now.AddHours(-2);

                // Only the first validation row is checked. If the list is empty, indexing it
                // throws, and the catch sends the 99 internal-error reply.
                if (lstValidacionTicket_Recaudo[0].codigo == "0101" || lstValidacionTicket_Recaudo[0].codigo == "3009")
                {
                    // Both codes that reject a payment reach the bank as 99; only the message
                    // tells a missing ticket apart from a client with no debt.
                    codigo = lstValidacionTicket_Recaudo[0].codigo == "0101" ? "99" : "99";
                    mensaje = lstValidacionTicket_Recaudo[0].codigo == "0101" ? 
                        $"NO SE ENCONTRO EL TICKET" : "CLIENTE SIN DEUDAS";

                    PagoResponse responseMasivo = new PagoResponse
                    (
                        codigo,
                        mensaje,
                        "",
                        ""
                    );

                    string resultado = JsonConvert.SerializeObject(responseMasivo);

                    // Rejected payments are logged with an empty bank operation number, since no
                    // payment was applied.
                    string id = CompraNegocios.getInstance().RegistroRequestASBANC("", lima.ToString("dd/MM/yyyy"), lima.ToString("HH:mm:ss"),
                        NotificarPago.CanalPago, NotificarPago.FormaPago, NotificarPago.CodigoBanco, codPago, "PAGO", codigo);

                    HttpContext.Current.Response.Clear();
                    HttpContext.Current.Response.ContentType = "application/json; charset=utf-8";
                    HttpContext.Current.Response.Write(resultado);
                    HttpContext.Current.Response.Flush();
                    HttpContext.Current.Response.End();
                }
                else
                {
                    List<Compra> DatosCompra = CompraNegocios.getInstance().ListaDatosComprasRecaudo(codPago);

                    // Any run of characters that is not a word character, whitespace or one of the
                    // listed punctuation marks becomes one space. For example, AB#CD becomes AB
                    // CD.
                    string nombreCliente = Regex.Replace(DatosCompra[0].NombreCliente, "[^\\w\\s.!@$%^&*()\\-\\/]+", " ");

                    // The id returned by the log insert goes back to the bank in the reply, which
                    // links the bank's operation to the stored request row.
                    string id = CompraNegocios.getInstance().RegistroRequestASBANC(NotificarPago.NumOperacionBanco, lima.ToString("dd/MM/yyyy"), 
                        lima.ToString("HH:mm:ss"), NotificarPago.CanalPago, NotificarPago.FormaPago, NotificarPago.CodigoBanco, codPago, "PAGO", "00");

                    PagoResponse responseMasivo = new PagoResponse
                    (
                       "00",
                        "OK",
                        nombreCliente,
                        id
                    );

                    string resultado = JsonConvert.SerializeObject(responseMasivo);

                    // The purchase is marked paid only after the request row is logged and the
                    // reply is built. If this update throws, the bank gets the 99 error reply
                    // instead of the OK.
                    CompraNegocios.getInstance().ActualizaEstadoCompraRecaudo(codPago);

                    HttpContext.Current.Response.Clear();
                    HttpContext.Current.Response.ContentType = "application/json; charset=utf-8";
                    HttpContext.Current.Response.Write(resultado);
                    HttpContext.Current.Response.Flush();
                    HttpContext.Current.Response.End();
                }

            }
            catch (Exception ex) when (!(ex is System.Threading.ThreadAbortException)) // Response.End() ends a reply by aborting the thread
            {
                // Failures reply with HTTP 500 and a body in the same PagoResponse shape, so the
                // bank can still read code 99.
                PagoResponse response = new PagoResponse
                (
                        "99",
                        "Error interno de servidor",
                        "",
                        ""
                );
                string resultado = JsonConvert.SerializeObject(response);

                HttpContext.Current.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
                HttpContext.Current.Response.Clear();
                HttpContext.Current.Response.ContentType = "application/json; charset=utf-8";
                HttpContext.Current.Response.Write(resultado);
                HttpContext.Current.Response.Flush();
                HttpContext.Current.Response.End();
            }
        }

        /// <summary>
        /// WS que consume el banco ASBANC para realizar extorno
        /// </summary>
        /// <param name="RevertirPago"></param>
        [WebMethod]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public void ExtornoASBANC(ExtornoRequest RevertirPago)
        {
            try
            {
                string codPago = RevertirPago.IdConsulta;
                List<ConsultaCompraBBVA> lstValidacionTicket_Recaudo = CompraNegocios.getInstance().ValidarTicketExtornoBBVA(codPago);
                DateTime lima = DateTime.Now.AddHours(-2);
                // Validation code 3014 means no payment is recorded for the ticket, and the bank
                // receives 99. Any other code is treated as reversible.
                if (lstValidacionTicket_Recaudo[0].codigo == "3014")
                {
                    ExtornoResponse response = new ExtornoResponse
                    (
                        "99",
                        "EXTORNO NO PROCESADO PORQUE NO EXISTE REGISTRO DEL PAGO",
                        "",
                        ""
                    );

                    string resultado = JsonConvert.SerializeObject(response);
                    string id = CompraNegocios.getInstance().RegistroRequestASBANC("", lima.ToString("dd/MM/yyyy"), lima.ToString("HH:mm:ss"),
                        "", "", RevertirPago.CodigoBanco, codPago, "EXTORNO", "99");

                    HttpContext.Current.Response.Clear();
                    HttpContext.Current.Response.ContentType = "application/json; charset=utf-8";
                    HttpContext.Current.Response.Write(resultado);
                    HttpContext.Current.Response.Flush();
                    HttpContext.Current.Response.End();
                }
                else
                {
                    //este sistema a la hora de mandar el extorno verifica si existe la compra si existe lo extorna
                    List<Compra> DatosCompra = CompraNegocios.getInstance().ListaDatosComprasRecaudo(codPago);
                    string nombreCliente = Regex.Replace(DatosCompra[0].NombreCliente, "[^\\w\\s.!@$%^&*()\\-\\/]+", " ");

                    string id = CompraNegocios.getInstance().RegistroRequestASBANC(RevertirPago.NumOperacionBanco, lima.ToString("dd/MM/yyyy"), lima.ToString("HH:mm:ss"),
                      "", "", RevertirPago.CodigoBanco, codPago, "EXTORNO", "00");
                    ExtornoResponse response = new ExtornoResponse
                    (
                         "00",
                        "OK",
                        nombreCliente,
                        id
                    );

                    string resultado = JsonConvert.SerializeObject(response);

                    // The purchase state is reversed after the reply is serialized but before it
                    // is written, so if this call fails the bank gets the 500 reply.
                    CompraNegocios.getInstance().ActualizaEstadoCompraExtornoRecaudo(codPago);
                    HttpContext.Current.Response.Clear();
                    HttpContext.Current.Response.ContentType = "application/json; charset=utf-8";
                    HttpContext.Current.Response.Write(resultado);
                    HttpContext.Current.Response.Flush();
                    HttpContext.Current.Response.End();
                }


            }
            catch (Exception ex) when (!(ex is System.Threading.ThreadAbortException))
            {
                ExtornoResponse response = new ExtornoResponse
                (
                        "99",
                        "Error interno de servidor",
                        "",
                        ""
                );
                string resultado = JsonConvert.SerializeObject(response);

                HttpContext.Current.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
                HttpContext.Current.Response.Clear();
                HttpContext.Current.Response.ContentType = "application/json; charset=utf-8";
                HttpContext.Current.Response.Write(resultado);
                HttpContext.Current.Response.Flush();
                HttpContext.Current.Response.End();
            }

        }

        /// <summary>
        /// WS que consume el banco ASBANC para realizar consulta de deuda
        /// </summary>
        /// <param name="ConsultarDeuda"></param>
        [WebMethod]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public void ConsultaASBANC(ConsultRequest ConsultarDeuda)
        {
            try
            {
                string codPago = ConsultarDeuda.IdConsulta;
                string codigo = "";
                string mensaje = "";
                List<ConsultaCompraBBVA> lstValidacionTicket_Recaudo = CompraNegocios.getInstance().ValidarTicket_Recaudo(codPago);
                List<DeudasPendientes> lstDeudas = new List<DeudasPendientes> { };
                DateTime lima = DateTime.Now.AddHours(-2);
                if (lstValidacionTicket_Recaudo[0].codigo == "0101" || lstValidacionTicket_Recaudo[0].codigo == "3009")
                {
                    // Unlike the payment call, the query keeps the two cases apart: a missing
                    // ticket returns 99 and a client with no debt returns 22.
                    codigo = lstValidacionTicket_Recaudo[0].codigo == "0101" ? "99" : "22";
                    mensaje = lstValidacionTicket_Recaudo[0].codigo == "0101" ? "NO SE ENCONTRO EL TICKET" : "CLIENTE SIN DEUDAS";
                    ConsultResponseError responseConsulta = new ConsultResponseError
                    (
                       codigo,
                       mensaje,
                       lstDeudas
                    );

                    string resultado = JsonConvert.SerializeObject(responseConsulta);
                    string id = CompraNegocios.getInstance().RegistroRequestASBANC("", lima.ToString("dd/MM/yyyy"), lima.ToString("HH:mm:ss"),
                        ConsultarDeuda.CanalPago, "", ConsultarDeuda.CodigoBanco, codPago, "CONSULTA", codigo);
                    HttpContext.Current.Response.Clear();
                    HttpContext.Current.Response.ContentType = "application/json; charset=utf-8";
                    HttpContext.Current.Response.Write(resultado);
                    HttpContext.Current.Response.Flush();
                    HttpContext.Current.Response.End();
                }
                else
                {
                    List<Compra> DatosCompra = CompraNegocios.getInstance().ListaDatosComprasRecaudo(codPago);
                    string nombreCliente = Regex.Replace(DatosCompra[0].NombreCliente, "[^\\w\\s.!@$%^&*()\\-\\/]+", " ");

                    // Dates go out as day, month and year digits with the slashes removed, eight
                    // characters in all. The amount due is passed twice, with two zeros between,
                    // and the payment year comes from FechaPago.
                    DeudasPendientes deudasPendiente = new DeudasPendientes
                    (
                        ConsultarDeuda.CodigoProducto,
                        codPago,
                        DatosCompra[0].Comprobante,
                        DatosCompra[0].FechaExpiracionRecaudo.ToString("dd/MM/yyyy").Replace("/",""),
                        DatosCompra[0].FechaPago.ToString("dd/MM/yyyy").Replace("/",""),
                        DatosCompra[0].MontoAPagar,
                        0,
                        0,
                        DatosCompra[0].MontoAPagar,
                        "00",
                        DatosCompra[0].FechaPago.Year.ToString(),
                        "00",
                        "1"
                    );

                    lstDeudas.Add(deudasPendiente);

                    ConsultResponse responseConsulta = new ConsultResponse
                    (
                       "00",
                       "OK",
                       nombreCliente,
                       lstDeudas
                    );

                    string resultado = JsonConvert.SerializeObject(responseConsulta);
                    // Successful queries are logged with an empty bank operation number, because a
                    // query moves no money.
                    string id = CompraNegocios.getInstance().RegistroRequestASBANC("", lima.ToString("dd/MM/yyyy"), lima.ToString("HH:mm:ss"),
                        ConsultarDeuda.CanalPago, "", ConsultarDeuda.CodigoBanco,
                        codPago, "CONSULTA", "00");

                    HttpContext.Current.Response.Clear();
                    HttpContext.Current.Response.ContentType = "application/json; charset=utf-8";
                    HttpContext.Current.Response.Write(resultado);
                    HttpContext.Current.Response.Flush();
                    HttpContext.Current.Response.End();
                }

            }
            catch (Exception ex) when (!(ex is System.Threading.ThreadAbortException))
            {
                // The error reply keeps the ConsultResponseError shape with an empty debt list, so
                // the bank sees the same structure whatever the outcome.
                ConsultResponseError response = new ConsultResponseError
                (
                   "99",
                   "Error interno de servidor",
                   new List<DeudasPendientes> { }
                );

                string resultado = JsonConvert.SerializeObject(response);
                HttpContext.Current.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
                HttpContext.Current.Response.Clear();
                HttpContext.Current.Response.ContentType = "application/json; charset=utf-8";
                HttpContext.Current.Response.Write(resultado);
                HttpContext.Current.Response.Flush();
                HttpContext.Current.Response.End();
            }


        }
        #endregion


        #region Excel Descarga
        //Interop
        [WebMethod]
        public string CrearArchivoInterop(string prueba)
        {
            try
            {
                List<Recaudo> ListaDatos = CompraNegocios.getInstance().ListaPendientesRecaudo("01");

                _Application excel;
                Workbook worKbooK;
                Worksheet worKsheeT;

                // The separators in the culture-formatted current time are replaced so the text
                // can serve as a file name: slashes become dashes and colons become dots.
                string fecha = DateTime.Now.ToString();
                fecha = fecha.Replace("/", "-").Replace(":", ".");

                // The output folder is created if it is missing, and CreateDirectory does nothing
                // if the folder already exists.
                string ruta = AppDomain.CurrentDomain.BaseDirectory + "recaudo\\Descarga\\";
                Directory.CreateDirectory(ruta);

                int row = 2;

                string mensaje = "";

                // Creating a Excel object. 
                excel = new Microsoft.Office.Interop.Excel.Application();
                if (excel == null)
                {
                    mensaje = "Excel is not properly installed!!";
                    return mensaje;
                }

                // The workbook starts with one worksheet. Row 1 holds the headers and the data
                // begins at row 2.
                worKbooK = excel.Workbooks.Add(XlWBATemplate.xlWBATWorksheet);
                worKsheeT = (Worksheet)excel.ActiveSheet;

                worKsheeT.Cells[1, "A"] = "Codigo";
                worKsheeT.Cells[1, "B"] = "Nombre";
                worKsheeT.Cells[1, "C"] = "Informacion";

                foreach (Recaudo item in ListaDatos)
                {
                    // FormD splits accented letters into a base letter plus a combining mark, and
                    // the regex then removes the mark, so Núñez is written as Nunez.
                    string AlfaNumerica = Regex.Replace(item.nombres.Normalize(NormalizationForm.FormD), "[^a-zA-z0-9 ]+", "");

                    // Columns A and C both receive the ticket, so the code and the information
                    // column carry the same value.
                    worKsheeT.Cells[row, "A"] = item.ticket;
                    worKsheeT.Cells[row, "B"] = AlfaNumerica;
                    worKsheeT.Cells[row, "C"] = item.ticket;

                    row++;
                }

                worKbooK.SaveAs(Path.Combine(ruta, fecha + ".xlsx"),
                    Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                // The workbook is closed and Excel is quit only on the success path; an exception
                // before this point leaves both open.
                worKbooK.Close();
                excel.Quit();
                return "ok";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }

        }


        //NPOI
        [WebMethod]
        public List<string> CrearArchivoNPOI(string pais)
        {
            List<string> lst = new List<string>();
            try
            {
                List<Recaudo> ListaDatos = CompraNegocios.getInstance().ListaPendientesRecaudo(pais);
                DateTime hoy = DateTime.Now;
                string fecha = hoy.ToString();
                fecha = fecha.Replace("/", "-").Replace(":", ".");

                string ruta = AppDomain.CurrentDomain.BaseDirectory + "recaudo\\Descarga\\";
                Directory.CreateDirectory(ruta);

                string data = "";

                var workbook = new XSSFWorkbook();
                var excelSheet = workbook.CreateSheet("Descarga");

                // Row 0 is the header and row i holds item i - 1, so the loop runs to Count
                // inclusive and writes Count + 1 rows. An empty list still produces a header-only
                // file.
                for (int i = 0; i <= ListaDatos.Count; i++)
                {
                    var row = excelSheet.CreateRow(i);
                    for (int j = 0; j < 1; j++)
                    {
                        if (i == 0)
                        {
                            row.CreateCell(0).SetCellValue("Codigo");
                            row.CreateCell(1).SetCellValue("Nombre");
                            row.CreateCell(2).SetCellValue("Informacion");

                        }
                        else
                        {
                            // The same accent stripping as in the Interop export is applied, so
                            // both exports produce the same names.
                            data = Regex.Replace(ListaDatos[i - 1].nombres.Normalize(NormalizationForm.FormD), "[^a-zA-z0-9 ]+", "");
                            row.CreateCell(0).SetCellValue(ListaDatos[i - 1].ticket);
                            row.CreateCell(1).SetCellValue(data);
                            row.CreateCell(2).SetCellValue(ListaDatos[i - 1].ticket);
                        }
                    }
                }
                // The stream is disposed when the using block ends, which releases the file even
                // if Write throws.
                using (var fileData = new FileStream(ruta + fecha + ".xlsx", FileMode.Create, FileAccess.Write))
                {
                    workbook.Write(fileData);
                }

                // The file name returned here is the one written to disk, so a caller can use it
                // to fetch the download.
                lst = new List<string> { fecha + ".xlsx", hoy.ToString() };
                return lst;
            }
            catch (Exception ex)
            {
                // The full exception text, including the stack trace, is logged, while only the
                // message goes back to the caller.
                Boolean registro = ClienteLN.getInstance().RegistroModificaciones("12345678", DateTime.Now.AddHours(-2), "Error Sistema Excel", Convert.ToString(ex));
                lst.Add(ex.Message);
                return lst;
            }

        }
        #endregion

        [WebMethod]
        public void RespuestaMensaje()
        {
        }

        /// <summary>
        /// Forwards the factor to the promotion-points update and returns OK without checking the
        /// result. Any exception reaches the caller as a service fault.
        /// </summary>
        [WebMethod]
        public string Factor_X_Puntos(int factor)
        {
            ProductoLN.getInstance().Factor_X_PuntosPromocion(factor);
            return "OK";
        }

        /// <summary>
        /// Forwards the divisor to the promotion-points update in the same way. A zero divisor is
        /// passed on unchanged, because no check is made here.
        /// </summary>
        [WebMethod]
        public string Divisor_Puntos(int divisor)
        {
            ProductoLN.getInstance().Divisor_PuntosPromocion(divisor);
            return "OK";
        }
    }
}
