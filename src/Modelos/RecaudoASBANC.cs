/*
 * Request types have settable properties, while every reply is set once through its constructor
 * and exposed through getter-only properties. A consultation carries IdConsulta with the payment
 * channel, bank code and product code. A payment repeats IdConsulta, the channel and the bank
 * code, and adds FormaPago and the bank's operation number. A reversal needs only IdConsulta, the
 * bank code and that operation number. ConsultResponse extends ConsultResponseError with the
 * customer's name, and ExtornoResponse reuses the four fields of PagoResponse unchanged.
 */
using System.Collections.Generic;

// The ASBANC collection service's requests and replies (Autocompletado ConsultaASBANC, PagoASBANC, ExtornoASBANC).
namespace Modelos.RecaudoASBANC
{
    public class ConsultRequest
    {
        /// <summary>
        /// IdConsulta is the one field that all three requests share.
        /// </summary>
        public string IdConsulta { get; set; }
        public string CanalPago { get; set; }
        public string CodigoBanco { get; set; }
        public string CodigoProducto { get; set; }
    }

    public class PagoRequest
    {
        public string IdConsulta { get; set; }
        public string CanalPago { get; set; }
        public string FormaPago { get; set; }
        public string CodigoBanco { get; set; }
        public string NumOperacionBanco { get; set; }
    }

    public class ExtornoRequest
    {
        public string IdConsulta { get; set; }
        public string CodigoBanco { get; set; }
        public string NumOperacionBanco { get; set; }
    }

    public class DeudasPendientes
    {
        /// <summary>
        /// Takes thirteen positional arguments, nine strings and four doubles, and a call must
        /// match this order exactly; note that fechaVencimiento comes before fechaEmision.
        /// </summary>
        public DeudasPendientes(string codigoProducto, string numeroDocumento, string descripcionDocumento, string fechaVencimiento, string fechaEmision,
            double deuda, double mora, double gastosAdm, double pagoMinimo, string periodo, string anio, string cuota, string moneda)
        {
            CodigoProducto = codigoProducto; NumeroDocumento = numeroDocumento; DescripcionDocumento = descripcionDocumento; FechaVencimiento = fechaVencimiento;
            FechaEmision = fechaEmision; Deuda = deuda; Mora = mora; GastosAdm = gastosAdm; PagoMinimo = pagoMinimo; Periodo = periodo; Anio = anio; Cuota = cuota; Moneda = moneda;
        }

        public string CodigoProducto { get; }
        public string NumeroDocumento { get; }
        public string DescripcionDocumento { get; }
        public string FechaVencimiento { get; }
        public string FechaEmision { get; }
        /// <summary>
        /// Amounts are doubles, which cannot hold most cents exactly (0.1 + 0.2 gives
        /// 0.30000000000000004), so round totals before showing or comparing them.
        /// </summary>
        public double Deuda { get; }
        public double Mora { get; }
        public double GastosAdm { get; }
        public double PagoMinimo { get; }
        public string Periodo { get; }
        public string Anio { get; }
        public string Cuota { get; }
        public string Moneda { get; }
    }

    public class ConsultResponseError
    {
        /// <summary>
        /// Keeps the debt list reference as given, with no copy, so a null list stays null. Deudas
        /// being getter-only stops the list from being replaced but not from being changed.
        /// </summary>
        public ConsultResponseError(string codigo, string mensaje, List<DeudasPendientes> deudas)
        {
            CodigoRespuesta = codigo; MensajeRespuesta = mensaje; Deudas = deudas;
        }

        public string CodigoRespuesta { get; }
        public string MensajeRespuesta { get; }
        public List<DeudasPendientes> Deudas { get; }
    }

    /// <summary>
    /// Carries the same code, message and debt list as its base, plus NombreCliente; the base
    /// constructor runs first.
    /// </summary>
    public class ConsultResponse : ConsultResponseError
    {
        public ConsultResponse(string codigo, string mensaje, string nombreCliente, List<DeudasPendientes> deudas) : base(codigo, mensaje, deudas)
        {
            NombreCliente = nombreCliente;
        }

        public string NombreCliente { get; }
    }

    /// <summary>
    /// Serves as the payment reply and, through ExtornoResponse, as the reversal reply.
    /// </summary>
    public class PagoResponse
    {
        public PagoResponse(string codigo, string mensaje, string nombreCliente, string idOperacion)
        {
            CodigoRespuesta = codigo; MensajeRespuesta = mensaje; NombreCliente = nombreCliente; IdOperacion = idOperacion;
        }

        public string CodigoRespuesta { get; }
        public string MensajeRespuesta { get; }
        public string NombreCliente { get; }
        public string IdOperacion { get; }
    }

    public class ExtornoResponse : PagoResponse
    {
        /// <summary>
        /// Passes all four arguments straight to PagoResponse in the same order.
        /// </summary>
        public ExtornoResponse(string codigo, string mensaje, string nombreCliente, string idOperacion) : base(codigo, mensaje, nombreCliente, idOperacion) { }
    }
}
