/*
 * Runs rank, points and bonus jobs as web methods. It removes pre-registered partners without
 * purchases or directs and lowers stored payment-limit day counts. Ranks are recalculated for the
 * active points period; points are recalculated up the sponsor chain; the Tiburon status is
 * updated; and marketing, schooling, bronze and affiliation bonuses are assigned. The rank jobs
 * share one rule set: PP of at least 40, then at least 2 counted directs, then ranks tried in list
 * order through ObtenerRango. Points recalculation sets recalculation state 3 to true while it
 * runs and clears it when it finishes or fails.
 */
using Modelos;
using Negocios;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.Services;

namespace MelroNia
{
    public partial class Autocompletado : System.Web.Services.WebService
    {
        /// <summary>
        /// Deletes a client from ListarClienteSinCompras_FiltroPreregistro only when
        /// ConsultaDirectosGeneral reports zero directs for the trimmed document. Clients with any
        /// direct are kept.
        /// </summary>
        [WebMethod]
        public string EliminarSocioSinCompra(string prueba)
        {
            List<Cliente> listaClientes = ClienteLN.getInstance().ListarClienteSinCompras_FiltroPreregistro();

            foreach (Cliente cliente in listaClientes)
            {
                int directos = ClienteLN.getInstance().ConsultaDirectosGeneral(cliente.numeroDoc.Trim());

                if (directos == 0)
                {
                    bool banderaAcceso = CompraNegocios.getInstance().EliminarClienteSinCompras(cliente.idCliente);
                }
            }

            respuestaPrueba = "2xx";

            return respuestaPrueba;
        }

        /// <summary>
        /// Lowers the stored numeroDias of limits 3 and 9 by one per call; a value of 5 is written
        /// back as 4. Nothing stops at zero, so repeated calls go negative. An empty list for
        /// either id makes [0] throw before anything is written.
        /// </summary>
        [WebMethod]
        public string ReduccionHorasLimitePagoEfectivo(string prueba)
        {
            List<LimiteDias> LimiteEtP = FechasLimiteLN.getInstance().ListaLimite(3);
            List<LimiteDias> LimiteAyB = FechasLimiteLN.getInstance().ListaLimite(9);

            int diaLimiteActualAyB = LimiteAyB[0].numeroDias - 1;
            int diaLimiteActual = LimiteEtP[0].numeroDias - 1;

            LimiteDias OEySubTotal = new LimiteDias { idLimite = 3, numeroDias = diaLimiteActual };
            LimiteDias ArmSubTotal = new LimiteDias { idLimite = 9, numeroDias = diaLimiteActualAyB };

            FechasLimiteLN.getInstance().ActualizarLimiteAutomático(OEySubTotal);
            FechasLimiteLN.getInstance().ActualizarLimiteAutomático(ArmSubTotal);

            respuestaPrueba = "2xx";

            return respuestaPrueba;
        }

        /// <summary>
        /// Same one-step decrement for limits 4 and 10.
        /// </summary>
        [WebMethod]
        public string ReduccionHorasLimitePagoEfectivo_CDR(string prueba)
        {
            List<Modelos.LimiteDias> LimiteEtP = FechasLimiteLN.getInstance().ListaLimite(4);
            List<Modelos.LimiteDias> LimiteAyB = FechasLimiteLN.getInstance().ListaLimite(10);

            int diaLimiteActualAyB = LimiteAyB[0].numeroDias - 1;
            int diaLimiteActual = LimiteEtP[0].numeroDias - 1;

            Modelos.LimiteDias OEySubTotal = new Modelos.LimiteDias { idLimite = 4, numeroDias = diaLimiteActual };
            Modelos.LimiteDias ArmSubTotal = new Modelos.LimiteDias { idLimite = 10, numeroDias = diaLimiteActualAyB };

            FechasLimiteLN.getInstance().ActualizarLimiteAutomático(OEySubTotal);
            FechasLimiteLN.getInstance().ActualizarLimiteAutomático(ArmSubTotal);

            respuestaPrueba = "2xx";

            return respuestaPrueba;
        }

        /// <summary>
        /// Delegates the whole work to PeriodoLN and returns "2xx".
        /// </summary>
        [WebMethod]
        public string ActualizarMaximoRango(string prueba)
        {
            PeriodoLN.getInstance().ActualizarMaximoRangoGeneral();

            respuestaPrueba = "2xx";

            return respuestaPrueba;
        }

        [WebMethod]
        public string CalcularPuntajePromocion(string prueba)
        {
            PuntosNegocios.getInstance().CalcularPuntajePromocion();
            return "2xx";
        }

        /// <summary>
        /// The result is kept in the listaNombreSocio field as well as returned.
        /// </summary>
        [WebMethod]
        public List<string> AutcompletePatro(string palabra)
        {
            listaNombreSocio = ClienteLN.getInstance().AutocompletePatro(palabra);
            return listaNombreSocio;
        }

        /// <summary>
        /// Applies the same volume test as ObtenerRango and the same qualification-table check. It
        /// does not write VQ; instead it returns one entry with the pass state, the points, the
        /// rank name and the id. Puntos is set only when the total reaches PR, and it is reset to 0
        /// if the table check fails.
        /// </summary>
        private List<PuntosComisiones.RecalculoIndividual> ObtenerRangoIndividual(double VPR, int PR, int PP, int PML, double PPS, List<PuntosComisiones> Directos, double VP, string rango, int idRango, int i, int IDP, string documento)
        {
            List<PuntosComisiones.RecalculoIndividual> lista = new List<PuntosComisiones.RecalculoIndividual>();
            bool Cumple = false;
            double Puntos = 0;
            // First gate: VPR must reach the rank's PR and PPS its PP. Then each direct counts at
            // most PML, and VP, also capped at PML, is added. With PML 500, directs of 800 and
            // 300, and VP 700, the total is 500 + 300 + 500 = 1300.
            if (VPR >= PR && PPS >= PP)
            {
                double PuntosManager = 0;
                foreach (PuntosComisiones item in Directos)
                {
                    if (item.VolumenGeneral >= PML)
                    {
                        PuntosManager += PML;
                    }
                    else
                    {
                        PuntosManager += item.VolumenGeneral;
                    }
                }
                VP = (VP >= PML) ? PML : VP;
                PuntosManager += VP;

                if (PuntosManager >= PR)
                {
                    Cumple = true;
                    Puntos = PuntosManager;
                }
            }
            if (Cumple)
            {
                List<DatosSocios.TablaCalificada> Resultado = SocioLN.getInstance().Datos_Tabla_Calificada(idRango, IDP, documento);
                // Passes only when Eval_Obtenida is at least Eval_Calificada. An empty table
                // result makes [0] throw.
                Cumple = ((Convert.ToDouble(Resultado[0].Eval_Calificada)) > Resultado[0].Eval_Obtenida) ? false : true;
                Puntos = (Cumple == false) ? 0 : Puntos;
            }
            PuntosComisiones.RecalculoIndividual respuesta = new PuntosComisiones.RecalculoIndividual { Estado = Cumple, VQ = Puntos, Rango = rango, IdRango = idRango };
            lista.Add(respuesta);
            return lista;
        }

        /// <summary>
        /// Recalculates ranks for every client in the active points period, using the same rules as
        /// GenerarRangoIndividual. Directs and the counted-direct figure are reloaded for each
        /// client. Each result is written through ActualizarEstadoByPeriodo.
        /// </summary>
        [WebMethod]
        public string GeneraRangoCompleto(string prueba)
        {

            int IDP = PuntosNegocios.getInstance().MostrarIdPeriodoPuntosActivo();

            List<Cliente> listaCliente = ClienteLN.getInstance().ListarClienteCalculoPuntosPeriodo(IDP);
            List<PuntosComisiones> Directos = null;
            List<DatosRango> Rango = PuntosNegocios.getInstance().ListaCalculaRango();
            int count = 0;
            foreach (Cliente cliente in listaCliente)
            {
                count++;
                int cuentaDirectosCalificados = 0;
                double VPR = cliente.VPR;
                double PP = cliente.PP;
                double VP = cliente.VP;
                string rango = "";
                int IdRango = 1;
                int i = 0;
                bool Cumple = false;

                Directos = PuntosNegocios.getInstance().ListaDirectosVPRPeriodo(cliente.numeroDoc, IDP);
                cuentaDirectosCalificados = PuntosNegocios.getInstance().ListaGenerarPPDirectosPeriodo(cliente.numeroDoc, IDP);

                if (PP >= 40)
                {
                    if (cuentaDirectosCalificados >= 2)
                    {
                        // Stops at the first passing rank; if none passes, rango stays empty and
                        // IdRango stays 1.
                        while (!Cumple && i < Rango.Count())
                        {
                            Cumple = ObtenerRango(VPR, Rango[i].PuntajeRango, Rango[i].PP, Rango[i].PML, PP, Directos, VP, i, IDP, cliente.numeroDoc, Rango[i].IdRango);
                            if (Cumple)
                            {
                                rango = Rango[i].Nombre;
                                IdRango = Rango[i].IdRango;
                            }
                            i++;
                        }
                    }
                    else
                    {
                        rango = "EMPRENDEDOR";
                        IdRango = 1;
                    }
                }
                else
                {
                    rango = "NO ACTIVO";
                    IdRango = 0;
                }
                bool EstadoUpdate = PuntosNegocios.getInstance().ActualizarEstadoByPeriodo(cliente.numeroDoc, rango, IDP, IdRango);
            }

            return "2xx";
        }

        /// <summary>
        /// Returns whether one rank is reached. The capped volume total from the first gate is
        /// compared with PR, and then the qualification table is checked. Only when both pass is
        /// the total written as the client's VQ for the period. Puntos is set whenever the first
        /// gate passes, but it is stored only after the table check.
        /// </summary>
        private bool ObtenerRango(double VPR, int PR, int PP, int PML, double PPS, List<PuntosComisiones> Directos, double VP, int i, int IDP, string documento, int IdRango)
        {
            bool Cumple = false;
            double Puntos = 0;
            if (VPR >= PR && PPS >= PP)
            {
                double PuntosManager = 0;
                foreach (PuntosComisiones item in Directos)
                {
                    if (item.VolumenGeneral >= PML)
                    {
                        PuntosManager += PML;
                    }
                    else
                    {
                        PuntosManager += item.VolumenGeneral;
                    }
                }
                VP = (VP >= PML) ? PML : VP;
                PuntosManager += VP;
                Puntos = PuntosManager;
                if (PuntosManager >= PR)
                {
                    Cumple = true;
                }
            }
            if (Cumple)
            {
                List<DatosSocios.TablaCalificada> Resultado = SocioLN.getInstance().Datos_Tabla_Calificada(IdRango, IDP, documento);
                // Same table rule as in ObtenerRangoIndividual: obtained must be at least the
                // qualifying value.
                Cumple = ((Convert.ToDouble(Resultado[0].Eval_Calificada)) > Resultado[0].Eval_Obtenida) ? false : true;
            }
            if (Cumple)
            {
                // Because callers stop at the first passing rank, this write happens at most once
                // per client per run.
                bool EstadoVQ = PuntosNegocios.getInstance().ActualizarVQPeriodo(documento, Puntos, IDP);
            }

            return Cumple;
        }


        /***
        * Método que recalcula los rangos que ya se encuentran en producción.
        */
        public void RecalculoRangos()
        {
            // Read outside the try so the catch can put the period in its log entry. A failure
            // here is not logged and propagates.
            int IDP = PuntosNegocios.getInstance().MostrarIdPeriodoPuntosActivo();

            try
            {
                // Start and end entries go to the recalculation log under a fixed document value.
                ClienteLN.getInstance().RegistroRecalculoMultinivel("10000001", "INICIO RANGOS " + IDP.ToString(), "OK");

                List<Cliente> listaCliente = ClienteLN.getInstance().ListarClienteCalculoPuntosPeriodo(IDP);
                List<DatosRango> Rango = PuntosNegocios.getInstance().ListaCalculaRango();
                int count = 0;
                foreach (Cliente cliente in listaCliente)
                {
                    count++;

                    int cuentaDirectosCalificados = 0;
                    bool Cumple = false;
                    int i = 0;
                    cuentaDirectosCalificados = PuntosNegocios.getInstance().ListaGenerarPPDirectosPeriodo(cliente.numeroDoc, IDP);


                    if (cliente.PP >= 40)
                    {
                        if (cuentaDirectosCalificados >= 2)
                        {
                            // One empty list is created per client and handed to every rank
                            // attempt for that client.
                            List<DirectCustumerStructure> Directos = new List<DirectCustumerStructure>();
                            while (!Cumple && i < Rango.Count)
                            {
                                // Rank attempts stop at the first true result. Rank and line
                                // updates for passing clients are left to ObtenerRangoADO.
                                Cumple = ObtenerRangoADO(Convert.ToDecimal(cliente.VPR), cliente.PP, cliente.idCliente, cliente.VP, IDP, cliente.numeroDoc, Rango[i], Directos);
                                i++;
                            }
                        }
                        else
                        {
                            // ActualizarRango_Periodo takes the rank id before the period, the
                            // reverse of ActualizarEstadoByPeriodo.
                            PuntosNegocios.getInstance().ActualizarRango_Periodo(cliente.numeroDoc, "EMPRENDEDOR", 1, IDP);
                            PuntosNegocios.getInstance().ActualizarLineaCalificada(cliente.idCliente, 1, IDP);
                        }
                    }
                    else
                    {
                        PuntosNegocios.getInstance().ActualizarRango_Periodo(cliente.numeroDoc, "NO ACTIVO", 0, IDP);
                        PuntosNegocios.getInstance().ActualizarLineaCalificada(cliente.idCliente, 0, IDP);
                    }
                }
                // Clears recalculation state 3 and logs the end of the run. The catch does the
                // same with the exception message and does not rethrow.
                ClienteLN.getInstance().ActualizarEstadoRecalculo(3, false);
                ClienteLN.getInstance().RegistroRecalculoMultinivel("10000001", "FIN RANGOS " + IDP.ToString(), "OK");
            }
            catch (Exception ex)
            {
                ClienteLN.getInstance().ActualizarEstadoRecalculo(3, false);
                ClienteLN.getInstance().RegistroRecalculoMultinivel("10000001", "FIN RANGOS " + IDP.ToString(), ex.Message);
            }
        }

        [WebMethod]
        public void RecalculoPuntajes()
        {

            // Read outside the try so the catch can log the period.
            int IDP = PuntosNegocios.getInstance().MostrarIdPeriodoPuntosActivo();

            try
            {
                ClienteLN.getInstance().RegistroRecalculoMultinivel("10000001", "INICIO PUNTAJE " + IDP.ToString(), "OK");

                ClienteLN.getInstance().ActualizarEstadoRecalculo(3, true);

                List<Cliente.RecalculoPuntos> Lista = ClienteLN.getInstance().ListarClienteRecalculoPuntos(IDP);

                int count = 0;
                foreach (Cliente.RecalculoPuntos item in Lista)
                {
                    count++;

                    // PV and PUV hold PuntosReales; PUC, PPromo and PUR hold PuntosPromo. The
                    // positional slots of ActualizarPuntosComisiones decide where each value
                    // lands.
                    double PV = item.PuntosReales, PUV = item.PuntosReales, PUC = item.PuntosPromo, PPromo = item.PuntosPromo, PUR = item.PuntosPromo;
                    string Doc = item.Documento;
                    int j = 0;
                    int IDPERIODO = IDP;

                    // Package "29" skips the chain walk. Only the upline from
                    // ListarUpline_VentaDirecta receives PUC, in the second slot.
                    if (item.Paquete != "29")
                    {
                        List<string> Lista_Genealogia = new List<string>();

                        // Climbs the chain one document at a time through ListarFactorComision
                        // until it returns an empty string. Lista_Genealogia ends up ordered from
                        // the nearest upline outward.
                        while (Doc != "")
                        {
                            Doc = ClienteLN.getInstance().ListarFactorComision(Doc, IDP);

                            if (Doc != "")
                            {
                                Lista_Genealogia.Add(Doc);
                            }
                        }

                        // The client's own row receives PUC in the second slot and PUR in the
                        // fourth for the active period.
                        CompraNegocios.getInstance().ActualizarPuntosComisiones(item.Documento, 0, PUC, 0, PUR, 0, IDPERIODO);

                        // PuntosReales and the VIP points are applied only when the client's
                        // IDP_PP equals the active period.
                        if (IDPERIODO == item.IDP_PP)
                        {
                            CompraNegocios.getInstance().ActualizarPuntosComisiones(item.Documento, PV, 0, 0, 0, 0, item.IDP_PP);
                        }

                        if (IDPERIODO == item.IDP_PP)
                        {
                            bool VIP = CompraNegocios.getInstance().ActualizarPuntosVIP(item.Documento, PUV, item.IDP_PP);
                        }

                        // Packages "05" and "06" with a non-empty Factor also credit the sponsor
                        // with PUC, and with VIP points when the periods match.
                        if ((item.Paquete == "05" | item.Paquete == "06") & item.Factor != "")
                        {
                            CompraNegocios.getInstance().ActualizarPuntosComisiones(item.Patrocinador, 0, PUC, 0, 0, 0, IDPERIODO);
                            if (IDPERIODO == item.IDP_PP)
                            {
                                bool VIP = CompraNegocios.getInstance().ActualizarPuntosVIP(item.Patrocinador, PUV, item.IDP_PP);
                            }

                        }

                        // For packages "05" and "06", the nearest upline (j = 0) receives only
                        // PUR. Every other upline receives PUC in the third slot and PUR in the
                        // fourth. j mirrors the foreach position, so Lista_Genealogia[j] is the
                        // current Documento.
                        foreach (string Documento in Lista_Genealogia)
                        {
                            if ((item.Paquete == "05" | item.Paquete == "06") & j == 0)
                            {
                                CompraNegocios.getInstance().ActualizarPuntosComisiones(Lista_Genealogia[j], 0, 0, 0, PUR, 0, IDPERIODO);
                            }
                            else
                            {
                                if (item.Paquete != "29")
                                {
                                    CompraNegocios.getInstance().ActualizarPuntosComisiones(Lista_Genealogia[j], 0, 0, PUC, PUR, 0, IDPERIODO);
                                }
                            }
                            j = j + 1;
                        }

                        // Packages other than "05", "06" and "29" trigger ActualizarVPR on the
                        // sponsor.
                        if (item.Paquete != "05" & item.Paquete != "06" & item.Paquete != "29")
                        {
                            bool VPR = CompraNegocios.getInstance().ActualizarVPR(item.Patrocinador, IDPERIODO);
                        }
                    }
                    else
                    {
                        string upline = ClienteLN.getInstance().ListarUpline_VentaDirecta(Doc, IDPERIODO);
                        CompraNegocios.getInstance().ActualizarPuntosComisiones(upline, 0, PUC, 0, 0, 0, IDPERIODO);
                    }
                }

                ClienteLN.getInstance().RegistroRecalculoMultinivel("10000001", "FIN PUNTAJE " + IDP.ToString(), "OK");
                // Ranges are recalculated for the period only after every client's points are
                // applied; state 3 is then cleared.
                PuntosNegocios.getInstance().NewProcessToRecalculationRange(IDP);
                ClienteLN.getInstance().ActualizarEstadoRecalculo(3, false);

            }
            catch (Exception e)
            {
                // The exception is logged with its message and is not rethrown.
                ClienteLN.getInstance().ActualizarEstadoRecalculo(3, false);
                ClienteLN.getInstance().RegistroRecalculoMultinivel("10000001", "FIN PUNTAJE " + IDP.ToString(), e.Message);
            }
        }

        /// <summary>
        /// First finds the current commission period: the first of the top three periods whose
        /// range, with the end extended by one day, contains the clock shifted back two hours. If
        /// none matches, IDP stays 0. Then, for each listed client, it moves the Tiburon evaluation
        /// from 1 to 2, or from any other value to 1, once enough time has passed since
        /// registration.
        /// </summary>
        [WebMethod]
        public string ActualizarEstadoTiburon(string prueba)
        {
            List<Periodo> periodos = PeriodoLN.getInstance().ListarPeriodoComisionTop3();
            DateTime fechaActual = System.DateTime.Now.AddHours(-2);
            bool Encontrado = false;
            int i = 0;
            int IDP = 0;
            while (!Encontrado && i < periodos.Count())
            {
                DateTime fechaInicio = DateTime.ParseExact(periodos[i].fechaInicio, "d/M/yyyy", CultureInfo.InvariantCulture);
                DateTime fechaFin = DateTime.ParseExact(periodos[i].fechaFin, "d/M/yyyy", CultureInfo.InvariantCulture).AddDays(+1);
                if (fechaActual >= fechaInicio && fechaActual < fechaFin)
                {
                    Encontrado = true;
                    IDP = periodos[i].idPeriodoComision;
                }
                i++;
            }

            List<Cliente> ListaCliente = ClienteLN.getInstance().ListarClienteTiburon(IDP);

            foreach (Cliente cliente in ListaCliente)
            {
                // The registration date parses to midnight in d/M/yyyy form; a different format
                // throws.
                DateTime fechaRegistro = DateTime.ParseExact(cliente.FechaRegistro, "d/M/yyyy", CultureInfo.InvariantCulture);

                int evalTiburon = PuntosNegocios.getInstance().ObtenerEvaluacionTiburon(cliente.numeroDoc, IDP);
                // Three windows come from the registration month. fechaCompare equals fechaFin, so
                // the first window is the last day of the month. The second is days 1 to 15, and
                // the third is everything in between. Take registration on day 10: the evaluation
                // becomes 1 once the clock passes the start of day 15. It then becomes 2 from the
                // first day of the next month.
                if (evalTiburon == 1)
                {
                    DateTime fechaInicio = new DateTime(fechaRegistro.Year, fechaRegistro.Month, 1);
                    DateTime fechaFin = fechaInicio.AddMonths(1).AddDays(-1);
                    DateTime fechaCompare = fechaFin.AddDays(0);
                    if (fechaRegistro >= fechaCompare && fechaRegistro <= fechaFin)
                    {
                        // Last-day registrations reach 2 once the clock reaches the first day of
                        // the second following month.
                        if (fechaActual >= fechaInicio.AddMonths(2))
                        {
                            bool Update = ClienteLN.getInstance().ActualizarEvalTiburonFec(cliente.numeroDoc, 2, IDP);
                        }
                    }
                    else if (fechaRegistro >= fechaInicio && fechaRegistro <= fechaInicio.AddDays(14))
                    {
                        if (fechaActual >= fechaFin.AddDays(+1))
                        {
                            bool Update = ClienteLN.getInstance().ActualizarEvalTiburonFec(cliente.numeroDoc, 2, IDP);
                        }
                    }
                    else
                    {
                        // Days 16 onward, excluding the last day, reach 2 once the clock is more
                        // than 15 days past month end.
                        if (fechaActual > fechaFin.AddDays(+15))
                        {
                            bool Update = ClienteLN.getInstance().ActualizarEvalTiburonFec(cliente.numeroDoc, 2, IDP);
                        }
                    }
                }
                else
                {
                    DateTime fechaInicio = new DateTime(fechaRegistro.Year, fechaRegistro.Month, 1);
                    DateTime fechaFin = fechaInicio.AddMonths(1).AddDays(-1);
                    DateTime fechaCompare = fechaFin.AddDays(0);
                    if (fechaRegistro >= fechaCompare && fechaRegistro <= fechaFin)
                    {
                        // Last-day registrations reach 1 once the clock is more than 15 days past
                        // month end.
                        if (fechaActual > fechaFin.AddDays(+15))
                        {
                            bool Update = ClienteLN.getInstance().ActualizarEvalTiburonFec(cliente.numeroDoc, 1, IDP);
                        }
                    }
                    else if (fechaRegistro >= fechaInicio && fechaRegistro <= fechaInicio.AddDays(14))
                    {
                        if (fechaActual > fechaInicio.AddDays(+14))
                        {
                            bool Update = ClienteLN.getInstance().ActualizarEvalTiburonFec(cliente.numeroDoc, 1, IDP);
                        }
                    }
                    else
                    {
                        // Days 16 onward reach 1 once the clock passes the start of the next
                        // month.
                        if (fechaActual > fechaFin.AddDays(1))
                        {
                            bool Update = ClienteLN.getInstance().ActualizarEvalTiburonFec(cliente.numeroDoc, 1, IDP);
                        }
                    }
                }
            }

            respuestaPrueba = "2xx";

            return respuestaPrueba;
        }
        /// <summary>
        /// For each client with purchases, sums points over each of the last four periods, counting
        /// only periods ending on or after the registration date. Position c maps these sums to p1
        /// to p4. Clients whose marketing evaluation is 0 then get the highest tier they meet.
        /// </summary>
        [WebMethod]
        public string ActualizarBonoMercadeo(string prueba)
        {
            List<Cliente> ListaCliente = ClienteLN.getInstance().ListarClienteConCompras();

            foreach (Cliente cliente in ListaCliente)
            {
                int evalMerca = PuntosNegocios.getInstance().ObtenerEvaluacionMercadeo(cliente.numeroDoc);
                // Fetched again for every client; the order of the returned list decides which
                // period becomes p1 and which p4.
                List<Periodo> ListaPeriodo = PeriodoLN.getInstance().ListarUltimos4Periodos();

                DateTime fechaRegistro = DateTime.ParseExact(cliente.FechaRegistro, "d/M/yyyy", CultureInfo.InvariantCulture);
                double p1 = 0, p2 = 0, p3 = 0, p4 = 0, Puntos = 0;
                int c = 0;
                bool Update = false;
                while (c < (ListaPeriodo.Count))
                {
                    DateTime fechaFin = DateTime.ParseExact(ListaPeriodo[c].fechaFin, "d/M/yyyy", CultureInfo.InvariantCulture);
                    if (fechaRegistro <= fechaFin)
                    {
                        Puntos = PuntosNegocios.getInstance().ObtenerPuntosXFechas(cliente.numeroDoc, ListaPeriodo[c].fechaInicio, ListaPeriodo[c].fechaFin);
                    }
                    if (c == 0)
                    {
                        p1 = Puntos;
                    }
                    else if (c == 1)
                    {
                        p2 = Puntos;
                    }
                    else if (c == 2)
                    {
                        p3 = Puntos;
                    }
                    else if (c == 3)
                    {
                        p4 = Puntos;
                    }
                    c++;
                }
                if (evalMerca == 0)
                {
                    // Tiers step down by 100 on every threshold, and the first tier met wins. Take
                    // p1 450, p2 550, p3 650 and p4 750. The 700 tier fails because p4 is below
                    // 800. The 600 tier passes with 750/650/550/450 against 700/600/500/400, so
                    // 600 is written.
                    if (p4 >= 800 && p3 >= 700 && p2 >= 600 && p1 >= 500)
                    {
                        Update = PuntosNegocios.getInstance().ActualizarComisionMercadeo(cliente.numeroDoc, 700);
                    }
                    else if (p4 >= 700 && p3 >= 600 && p2 >= 500 && p1 >= 400)
                    {
                        Update = PuntosNegocios.getInstance().ActualizarComisionMercadeo(cliente.numeroDoc, 600);
                    }
                    else if (p4 >= 600 && p3 >= 500 && p2 >= 400 && p1 >= 300)
                    {
                        Update = PuntosNegocios.getInstance().ActualizarComisionMercadeo(cliente.numeroDoc, 500);
                    }
                    else if (p4 >= 500 && p3 >= 400 && p2 >= 300 && p1 >= 200)
                    {
                        Update = PuntosNegocios.getInstance().ActualizarComisionMercadeo(cliente.numeroDoc, 400);
                    }
                    else if (p4 >= 400 && p3 >= 300 && p2 >= 200 && p1 >= 100)
                    {
                        Update = PuntosNegocios.getInstance().ActualizarComisionMercadeo(cliente.numeroDoc, 300);
                    }
                }
            }

            respuestaPrueba = "2xx";

            return respuestaPrueba;
        }
        [WebMethod]
        public string ActualizarBonoEscolaridad(string prueba)
        {
            List<Cliente> ListaCliente = ClienteLN.getInstance().ListarClienteConCompras();
            // Every schooling commission is reset before the loop, so clients meeting no rule end
            // with the reset value.
            bool Reset = PuntosNegocios.getInstance().ResetearComEscolaridadAutomatico();

            foreach (Cliente cliente in ListaCliente)
            {
                int evalEscol = PuntosNegocios.getInstance().ObtenerEvaluacionEscolaridadAutomatico(cliente.numeroDoc);
                int requerimiento = PuntosNegocios.getInstance().ObtenerRequerimientoEscolaridadAutomatico(cliente.numeroDoc);
                // A requirement of 2 or more gives 800 when the evaluation is below 1, and 500
                // when it is 1 or more. A requirement below 2 writes nothing.
                if (evalEscol < 1)
                {
                    if (requerimiento >= 2)
                    {
                        bool Update = PuntosNegocios.getInstance().ActualizarEscolaridadAutomatico(cliente.numeroDoc, 800);
                    }
                }
                else
                {
                    if (evalEscol >= 1 && requerimiento >= 2)
                    {
                        bool Update = PuntosNegocios.getInstance().ActualizarEscolaridadAutomatico(cliente.numeroDoc, 500);
                    }
                }
            }

            respuestaPrueba = "2xx";

            return respuestaPrueba;
        }
        [WebMethod]
        public string ActualizarBonoBronce(string prueba)
        {
            List<Cliente> ListaCliente = ClienteLN.getInstance().ListarClienteConCompras();

            foreach (Cliente cliente in ListaCliente)
            {
                // Only clients whose bronze evaluation is below 1 are checked. A requirement of 2
                // or more writes 150.
                int evalBronce = PuntosNegocios.getInstance().ObtenerEvaluacionBronce(cliente.numeroDoc);
                if (evalBronce < 1)
                {
                    int requerimiento = PuntosNegocios.getInstance().ObtenerRequerimientoBronce(cliente.numeroDoc);
                    if (requerimiento > 1)
                    {
                        bool Update = PuntosNegocios.getInstance().ActualizarComisionBronce(cliente.numeroDoc, 150);
                    }
                }
            }

            respuestaPrueba = "2xx";

            return respuestaPrueba;
        }
        /// <summary>
        /// Resets affiliation commissions, then reads the active commission period's trimmed start
        /// and end dates and lists affiliation purchases between them. For each purchase it climbs
        /// up to five sponsors and pays each one a percentage of montoComision for its level. A
        /// sponsor is paid only if its summed PP reaches 40 and its package is eligible for that
        /// level.
        /// </summary>
        [WebMethod]
        public string ActualizarBonoAfiliacion(string prueba)
        {

            List<Periodo> Periodos = PeriodoLN.getInstance().ListarPeriodosCalculoComision();
            bool Reset = PuntosNegocios.getInstance().ResetearComAfiAutomatico();

            int IDP = PuntosNegocios.getInstance().MostrarIdPeriodoComisionActivo();


            // FirstOrDefault yields null when the active id is not among the listed periods, and
            // null is then passed as the date range.
            string FechaInicio = Periodos.Where(c => c.idPeriodoComision == IDP).Select(c => c.fechaInicio.Trim()).FirstOrDefault();
            string FechaFin = Periodos.Where(c => c.idPeriodoComision == IDP).Select(c => c.fechaFin.Trim()).FirstOrDefault();

            List<Compra> Compras = CompraNegocios.getInstance().ListaCompraAfiliacion(FechaInicio, FechaFin);

            foreach (Compra compra in Compras)
            {
                int o = 0;
                int desc = 0;
                bool parar = false;
                string docCom = compra.DNICliente;
                List<ComAfiliacion> dataPat = new List<ComAfiliacion>();
                // Stops after five sponsors or when ListaDatosPatrocinioAfiliaciones returns null.
                // Each next lookup uses the previous sponsor's trimmed document.
                while (o < 5 && !parar)
                {
                    o++;
                    ComAfiliacion patro = ClienteLN.getInstance().ListaDatosPatrocinioAfiliaciones(IDP, docCom);
                    if (patro == null)
                    {
                        parar = true;
                    }
                    else
                    {
                        dataPat.Add(patro);
                        docCom = patro.documento.Trim();
                    }
                }

                // desc tracks the position, so dataPat[desc] is the current data. Levels 0 to 4
                // pay 30%, 5%, 3%, 2% and 1%; with montoComision 200 these are 60, 10, 6, 4 and 2.
                // The eligible packages narrow as the level rises: "01" to "04" and "23", then
                // "02" onward, then "03" onward, then "04" and "23", and finally only "23".
                foreach (ComAfiliacion data in dataPat)
                {
                    double Pp = PuntosNegocios.getInstance().ObtenerSumaPPRecalculo(data.documento, IDP);


                    if (Pp >= 40 && (dataPat[desc].paquete == "01" | dataPat[desc].paquete == "02" | dataPat[desc].paquete == "03" | dataPat[desc].paquete == "04" | dataPat[desc].paquete == "23") && desc == 0)
                    {
                        double monto = compra.montoComision * 0.30;
                        // The amount is passed as the total and again in the slot for its level:
                        // the fourth argument for level 0, up to the eighth for level 4.
                        bool Update = CompraNegocios.getInstance().ActualizarComisionAfiliacion(dataPat[desc].documento, monto, IDP, monto, 0, 0, 0, 0);
                    }
                    if (Pp >= 40 && (dataPat[desc].paquete == "02" | dataPat[desc].paquete == "03" | dataPat[desc].paquete == "04" | dataPat[desc].paquete == "23") && desc == 1)
                    {
                        double monto = compra.montoComision * 0.05;
                        bool Update = CompraNegocios.getInstance().ActualizarComisionAfiliacion(dataPat[desc].documento, monto, IDP, 0, monto, 0, 0, 0);
                    }
                    if (Pp >= 40 && (dataPat[desc].paquete == "03" | dataPat[desc].paquete == "04" | dataPat[desc].paquete == "23") && desc == 2)
                    {
                        double monto = compra.montoComision * 0.03;
                        bool Update = CompraNegocios.getInstance().ActualizarComisionAfiliacion(dataPat[desc].documento, monto, IDP, 0, 0, monto, 0, 0);
                    }
                    if (Pp >= 40 && (dataPat[desc].paquete == "04" | dataPat[desc].paquete == "23") && desc == 3)
                    {
                        double monto = compra.montoComision * 0.02;
                        bool Update = CompraNegocios.getInstance().ActualizarComisionAfiliacion(dataPat[desc].documento, monto, IDP, 0, 0, 0, monto, 0);
                    }
                    if (Pp >= 40 && dataPat[desc].paquete == "23" && desc == 4)
                    {
                        double monto = compra.montoComision * 0.01;
                        bool Update = CompraNegocios.getInstance().ActualizarComisionAfiliacion(dataPat[desc].documento, monto, IDP, 0, 0, 0, 0,monto);
                    }
                    desc++;
                }
            }

            respuestaPrueba = "2xx";
            return respuestaPrueba;
        }

    }
}
