/*
 * The property names follow the message's nesting, so every level of the body is its own class. A
 * request is read as requestBVVA, then recaudosRq, which holds cabecera.operacion and
 * detalle.transaccion, whose numeroReferenciaDeuda names the debt. Every reply is built from the
 * inside out through constructors, and each has a recaudosRs holding a cabecera and a detalle with
 * a respuesta code and description. The outer property name marks the operation:
 * ConsultarDeudaResponse for a consultation, NotificarPagoResponse for a payment and
 * ExtornarPagoResponse for a reversal. The error variants keep that outer name but drop the
 * transaccion.
 */
using System.Collections.Generic;

// The BBVA collection service's request and replies (Autocompletado ConsultaBBBVA, PagoBBBVA, ExtornoBBBVA; api/recaudo).
namespace Modelos.RecaudoBBVA
{
    /// <summary>
    /// The root of an incoming request. The debt reference sits at
    /// recaudosRq.detalle.transaccion.numeroReferenciaDeuda, and each level on the way may be null
    /// until set.
    /// </summary>
    public class requestBVVA
    {
        public recaudosRq recaudosRq { get; set; }
    }

    public class recaudosRq
    {
        public cabecera cabecera { get; set; }
        public detalle detalle { get; set; }
    }

    /// <summary>
    /// Has settable properties and appears in both requests and replies, so a reply can carry the
    /// same operation header object that a request arrived with.
    /// </summary>
    public class cabecera
    {
        public operacion operacion { get; set; }
    }

    public class operacion
    {
        public string codigoOperacion { get; set; }
        public string numeroOperacion { get; set; }
        /// <summary>
        /// The date and time come as two separate strings, and nothing here parses or joins them.
        /// </summary>
        public string fechaOperacion { get; set; }
        public string horaOperacion { get; set; }
    }

    public class detalle
    {
        public transaccion transaccion { get; set; }
    }

    public class transaccion
    {
        public string numeroReferenciaDeuda { get; set; }
    }

    /// <summary>
    /// The code and description of an outcome, both fixed at construction. Payment replies use the
    /// subclass respuestaPagoResponse, which adds nothing to it.
    /// </summary>
    public class respuestaResponse
    {
        public respuestaResponse(string codigo, string descripcion) { this.codigo = codigo; this.descripcion = descripcion; }
        public string codigo { get; }
        public string descripcion { get; }
    }

    public class respuestaPagoResponse : respuestaResponse
    {
        public respuestaPagoResponse(string codigo, string descripcion) : base(codigo, descripcion) { }
    }

    public class detalleResponseError
    {
        public detalleResponseError(respuestaResponse respuesta) { this.respuesta = respuesta; }
        public respuestaResponse respuesta { get; }
    }

    public class recaudorsResponseError
    {
        public recaudorsResponseError(cabecera cabecera, detalleResponseError detalle) { this.cabecera = cabecera; this.detalle = detalle; }
        public cabecera cabecera { get; }
        public detalleResponseError detalle { get; }
    }

    /// <summary>
    /// Shared by consultation and payment errors; ResponseErrorConsulta and ResponseErrorPago
    /// differ only in the property name that wraps it.
    /// </summary>
    public class BBVAResponseError
    {
        public BBVAResponseError(recaudorsResponseError recaudosRs) { this.recaudosRs = recaudosRs; }
        public recaudorsResponseError recaudosRs { get; }
    }

    public class ResponseErrorConsulta
    {
        public ResponseErrorConsulta(BBVAResponseError respuesta) { ConsultarDeudaResponse = respuesta; }
        public BBVAResponseError ConsultarDeudaResponse { get; }
    }

    public class ResponseErrorPago
    {
        public ResponseErrorPago(BBVAResponseError respuesta) { NotificarPagoResponse = respuesta; }
        public BBVAResponseError NotificarPagoResponse { get; }
    }

    /// <summary>
    /// One debt document. Its amounts and its subconcept count are strings, so their format is set
    /// by whoever builds the object.
    /// </summary>
    public class DocumentoArrayResponse
    {
        /// <summary>
        /// Takes eight string arguments in a fixed order; here fechaEmision comes before
        /// fechaVencimiento, the reverse of DeudasPendientes.
        /// </summary>
        public DocumentoArrayResponse(string numero, string descripcionDocumento, string fechaEmision, string fechaVencimiento,
            string importeDeuda, string importeDeudaMinima, string indicadorRestriccPago, string cantidadSubconceptos)
        {
            this.numero = numero; this.descripcionDocumento = descripcionDocumento; this.fechaEmision = fechaEmision; this.fechaVencimiento = fechaVencimiento;
            this.importeDeuda = importeDeuda; this.importeDeudaMinima = importeDeudaMinima; this.indicadorRestriccPago = indicadorRestriccPago; this.cantidadSubconceptos = cantidadSubconceptos;
        }

        public string numero { get; }
        public string descripcionDocumento { get; }
        public string fechaEmision { get; }
        public string fechaVencimiento { get; }
        public string importeDeuda { get; }
        public string importeDeudaMinima { get; }
        public string indicadorRestriccPago { get; }
        public string cantidadSubconceptos { get; }
    }

    /// <summary>
    /// Adds one level, documento, between listaDocumentos and the items, and keeps the given list
    /// by reference.
    /// </summary>
    public class DocumentoObjectResponse
    {
        public DocumentoObjectResponse(List<DocumentoArrayResponse> documento) { this.documento = documento; }
        public List<DocumentoArrayResponse> documento { get; }
    }

    /// <summary>
    /// indMasDeuda and cantidadDocsDeuda are strings the caller sets; nothing here checks
    /// cantidadDocsDeuda against the number of items in listaDocumentos.documento.
    /// </summary>
    public class transaccionResponse
    {
        public transaccionResponse(string numeroReferenciaDeuda, string nombreCliente, string numeroOperacionEmpresa, string indMasDeuda,
            string cantidadDocsDeuda, string datosEmpresa, DocumentoObjectResponse listaDocumentos)
        {
            this.numeroReferenciaDeuda = numeroReferenciaDeuda; this.nombreCliente = nombreCliente; this.numeroOperacionEmpresa = numeroOperacionEmpresa;
            this.indMasDeuda = indMasDeuda; this.cantidadDocsDeuda = cantidadDocsDeuda; this.datosEmpresa = datosEmpresa; this.listaDocumentos = listaDocumentos;
        }

        public string numeroReferenciaDeuda { get; }
        public string nombreCliente { get; }
        public string numeroOperacionEmpresa { get; }
        public string indMasDeuda { get; }
        public string cantidadDocsDeuda { get; }
        public string datosEmpresa { get; }
        public DocumentoObjectResponse listaDocumentos { get; }
    }

    public class detalleResponse
    {
        public detalleResponse(respuestaResponse respuesta, transaccionResponse transaccion) { this.respuesta = respuesta; this.transaccion = transaccion; }
        public respuestaResponse respuesta { get; }
        public transaccionResponse transaccion { get; }
    }

    public class recaudorsResponse
    {
        public recaudorsResponse(cabecera cabecera, detalleResponse detalle) { this.cabecera = cabecera; this.detalle = detalle; }
        public cabecera cabecera { get; }
        public detalleResponse detalle { get; }
    }

    /// <summary>
    /// The success counterpart of BBVAResponseError, holding a recaudorsResponse instead of a
    /// recaudorsResponseError.
    /// </summary>
    public class BBVAResponse
    {
        public BBVAResponse(recaudorsResponse recaudosRs) { this.recaudosRs = recaudosRs; }
        public recaudorsResponse recaudosRs { get; }
    }

    /// <summary>
    /// The outermost object of a consultation reply. Its property name ConsultarDeudaResponse is
    /// the same one ResponseErrorConsulta uses, so success and error share the top key and differ
    /// only inside detalle.
    /// </summary>
    public class Response
    {
        public Response(BBVAResponse respuesta) { ConsultarDeudaResponse = respuesta; }
        public BBVAResponse ConsultarDeudaResponse { get; }
    }

    /// <summary>
    /// Keeps only three of the fields of transaccionResponse, with no customer name, debt indicator
    /// or document list.
    /// </summary>
    public class transaccionPagoResponse
    {
        public transaccionPagoResponse(string numeroReferenciaDeuda, string numeroOperacionEmpresa, string datosEmpresa)
        {
            this.numeroReferenciaDeuda = numeroReferenciaDeuda; this.numeroOperacionEmpresa = numeroOperacionEmpresa; this.datosEmpresa = datosEmpresa;
        }

        public string numeroReferenciaDeuda { get; }
        public string numeroOperacionEmpresa { get; }
        public string datosEmpresa { get; }
    }

    public class detallePagoResponse
    {
        public detallePagoResponse(respuestaPagoResponse respuesta, transaccionPagoResponse transaccion) { this.respuesta = respuesta; this.transaccion = transaccion; }
        public respuestaPagoResponse respuesta { get; }
        public transaccionPagoResponse transaccion { get; }
    }

    /// <summary>
    /// Shared by NotificarPagoResponse and ExtornarPagoResponse, so payment and reversal replies
    /// have the same inner content.
    /// </summary>
    public class recaudoRSPagoResponse
    {
        public recaudoRSPagoResponse(cabecera cabecera, detallePagoResponse detalle) { this.cabecera = cabecera; this.detalle = detalle; }
        public cabecera cabecera { get; }
        public detallePagoResponse detalle { get; }
    }

    public class NotificarPagoResponse
    {
        public NotificarPagoResponse(recaudoRSPagoResponse recaudosRs) { this.recaudosRs = recaudosRs; }
        public recaudoRSPagoResponse recaudosRs { get; }
    }

    public class ExtornarPagoResponse
    {
        public ExtornarPagoResponse(recaudoRSPagoResponse recaudosRs) { this.recaudosRs = recaudosRs; }
        public recaudoRSPagoResponse recaudosRs { get; }
    }

    /// <summary>
    /// The top-level payment reply, where NotificarPagoResponse is both the name of the property
    /// and its type.
    /// </summary>
    public class ResponsePago
    {
        public ResponsePago(NotificarPagoResponse respuesta) { NotificarPagoResponse = respuesta; }
        public NotificarPagoResponse NotificarPagoResponse { get; }
    }

    /// <summary>
    /// The top-level reversal reply, built as new ResponseExtorno(new ExtornarPagoResponse(new
    /// recaudoRSPagoResponse(cabecera, detalle))).
    /// </summary>
    public class ResponseExtorno
    {
        public ResponseExtorno(ExtornarPagoResponse respuesta) { ExtornarPagoResponse = respuesta; }
        public ExtornarPagoResponse ExtornarPagoResponse { get; }
    }
}
