/*
 * Builds the rank-qualification view for the partner in session. It loads current figures and the
 * next rank's requirements from the business layer, turns each of four criteria into a percentage
 * capped at 100, and averages them into PORCENTAJE. The results go into public fields, which keep
 * their defaults (null or 0) when the request is not authenticated or no document number is in
 * session.
 */
using Modelos;
using static Modelos.DatosSocios;
using Negocios;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace GarveLor
{
    public class CabinaCalificacion : System.Web.UI.Page
    {
        /// <summary>
        /// Only cargarDatos fills these: current values have plain names, next-rank requirements
        /// end in _R, and per-criterion percentages end in _P.
        /// </summary>
        public string RANGOPROXIMO;
        public string RANGO;
        public string PUNTOS;
        public string ACTIVOS_DIRECTOS;
        public string LINEAS_CALIFICADAS;
        public string VOLUMEN;
        public string PUNTOS_R;
        public string ACTIVOS_DIRECTOS_R;
        public string LINEAS_CALIFICADAS_R;
        public string VOLUMEN_R;
        public double PUNTOS_P;
        public double ACTIVOS_DIRECTOS_P;
        public double LINEAS_CALIFICADAS_P;
        public double VOLUMEN_P;
        public string PORCENTAJE;
        public double VQActualPB = 0;
        public double VQProximoPB = 0;

        protected void Page_Load(object sender, EventArgs e)
        {
            string NumeroDoc = Convert.ToString(Session["NumDocCliente"]);
            if (HttpContext.Current.Request.IsAuthenticated)
            {
                cargarDatos();
            }
        }

        private void cargarDatos()
        {
            string NumeroDoc = Convert.ToString(Session["NumDocCliente"]);
            string IdCliente = Convert.ToString(Session["IdCliente"]);
            // Convert.ToString turns a missing session entry into an empty string, so this also
            // skips when NumDocCliente was never set or LimpiarSession cleared it.
            if (NumeroDoc != "")
            {
                int IdPeriodo = PuntosNegocios.getInstance().MostrarIdPeriodoPuntosActivo();

                // Every list below is read at index 0, so an empty result from the business layer
                // throws ArgumentOutOfRangeException.
                List<Cliente> _RPdatos = ClienteLN.getInstance().ListarDatosRangoProximo(NumeroDoc);
                List<Cliente> _Datos = ClienteLN.getInstance().ListarDatosIndex(NumeroDoc);

                int _ActivoDirecto = PuntosNegocios.getInstance().ListaGenerarPPDirectosPeriodo(NumeroDoc, IdPeriodo);

                //Datos de Tabla Calificada
                List<TablaCalificada> _TablaCalificada = SocioLN.getInstance().Datos_Tabla_Calificada_Vista(_RPdatos[0].idRango, IdPeriodo, NumeroDoc);

                //Datos Actuales
                PUNTOS = Convert.ToString(_Datos[0].PP);
                RANGOPROXIMO = Convert.ToString(_RPdatos[0].rangoProximo);
                ACTIVOS_DIRECTOS = Convert.ToString(_ActivoDirecto);
                LINEAS_CALIFICADAS = _TablaCalificada[0].Respuesta;
                VOLUMEN = Convert.ToString(_Datos[0].VQ);
                RANGO = Convert.ToString(_Datos[0].rango);
                VQActualPB = Convert.ToDouble(VOLUMEN);
                VQProximoPB = Convert.ToDouble(_RPdatos[0].VQProximo);

                //Datos futuros
                List<RangoProximo> _RangoProximo = SocioLN.getInstance().Datos_Rango_Proximo(_RPdatos[0].idRango);

                PUNTOS_R = _RangoProximo[0].PuntosPersonales;
                ACTIVOS_DIRECTOS_R = _RangoProximo[0].ActivosDirectos;
                LINEAS_CALIFICADAS_R = _RangoProximo[0].LineaCalificada;
                VOLUMEN_R = _RangoProximo[0].VQ_Proximo;


                //comparar con calculo de porcentaje 
                double porcentajeVQ = Convert.ToDecimal(_RPdatos[0].VQProximo) == 0 ? 0 : (VQActualPB * 100) / VQProximoPB;

                // A requirement at or below the current value counts as 100, and this also covers
                // a zero requirement; otherwise, for example, 60 of 100 points rounds to 60.
                PUNTOS_P = (Convert.ToDouble(_RangoProximo[0].PuntosPersonales) <= _Datos[0].PP) ? 100 : Math.Round((_Datos[0].PP * 100) / Convert.ToDouble(_RangoProximo[0].PuntosPersonales), 0);
                ACTIVOS_DIRECTOS_P = (Convert.ToDouble(_RangoProximo[0].ActivosDirectos) <= _ActivoDirecto) ? 100 : Math.Round((_ActivoDirecto * 100) / Convert.ToDouble(_RangoProximo[0].ActivosDirectos), 0);
                LINEAS_CALIFICADAS_P = Convert.ToDouble(_TablaCalificada[0].Eval_Calificada) <= _TablaCalificada[0].Eval_Obtenida ? 100 : Math.Round((_TablaCalificada[0].Eval_Obtenida * 100) / Convert.ToDouble(_TablaCalificada[0].Eval_Calificada), 0);
                VOLUMEN_P = (porcentajeVQ > 100) ? 100 : Math.Round(porcentajeVQ, 0);

                // Multiplying the sum by 100 and dividing by 400 gives the mean of the four capped
                // scores: 60+60+100+75 = 295 gives 73.75. The comma swap keeps a dot decimal when
                // the current culture writes a comma.
                PORCENTAJE = ((PUNTOS_P + ACTIVOS_DIRECTOS_P + LINEAS_CALIFICADAS_P + VOLUMEN_P) * 100 / 400).ToString().Replace(",", ".");
            }
        }

        private void LimpiarSession()
        {
            // Stores an empty string instead of removing the key, and cargarDatos treats that the
            // same as no document.
            Session["NumDocCliente"] = "";
        }
    }
}
