/*
 * Payment-gateway messages in three namespaces, plus one stored record. Data is the request body
 * sent to ask for a CIP, and GetObjects is the reply, read through cip and cipURL or through code,
 * message, field and error. DepositRequest, with its nested Payer, opens a deposit.
 * PaymontNotificationTupay answers it with deposit_id, redirect_url and the amount and reference
 * under payment_info.metadata, and ValidationResponse reports a deposit's status and payment
 * method. DatosTupay stores one deposit, tying its id, reference, URL and status to either a shop
 * ticket or a CDR request.
 */
namespace Modelos.Authenticate
{
    /// <summary>A PagoEfectivo CIP request, as CompraNegocios.GetCIP sends it.</summary>
    public class Data
    {
        public string currency { get; set; }
        /// <summary>
        /// A decimal keeps cents exact, so 59.90 stays 59.90 when it is serialized.
        /// </summary>
        public decimal amount { get; set; }
        public string transactionCode { get; set; }
        public string adminEmail { get; set; }
        /// <summary>
        /// Sent as text, so its format is whatever the caller writes; nothing here parses or checks
        /// it.
        /// </summary>
        public string dateExpiry { get; set; }
        public string paymentConcept { get; set; }
        public string additionalData { get; set; }
        public string userEmail { get; set; }
        public string userId { get; set; }
        public string userName { get; set; }
        public string userLastName { get; set; }
        public string userUbigeo { get; set; }
        public string userCountry { get; set; }
        public string userDocumentType { get; set; }
        public string userDocumentNumber { get; set; }
        public string userCodeCountry { get; set; }
        public int serviceID { get; set; }
    }
}

namespace Modelos.TokenPE
{
    /// <summary>PagoEfectivo's answer to a CIP request: the CIP and its payment URL, or the error.</summary>
    public class GetObjects
    {
        public string code { get; set; }
        public string message { get; set; }
        /// <summary>
        /// Declared long rather than int, so codes above 2,147,483,647 still fit.
        /// </summary>
        public long cip { get; set; }
        public string cipURL { get; set; }
        public string field { get; set; }
        public string error { get; set; }
    }
}

namespace Modelos.TupayInfo
{
    /// <summary>
    /// The request's names are PascalCase and the replies' names below are snake_case; each matches
    /// its wire name only as far as the serializer maps names.
    /// </summary>
    public class DepositRequest
    {
        public string Country { get; set; }
        public string Currency { get; set; }
        public decimal Amount { get; set; }
        public string PaymentMethod { get; set; }
        /// <summary>
        /// Plain text like the other dates in these messages; no format is enforced here.
        /// </summary>
        public string Expiration { get; set; }
        /// <summary>
        /// A nested object; if left null, the request carries no payer details.
        /// </summary>
        public Payer Payer { get; set; }
        public string NotificationUrl { get; set; }
        public string BackUrl { get; set; }
        public string SuccessUrl { get; set; }
        public string ErrorUrl { get; set; }
    }

    public class Payer
    {
        public string DocumentType { get; set; }
        public string Document { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
    }

    /// <summary>Tupay's answer to a new deposit.</summary>
    public class PaymontNotificationTupay
    {
        /// <summary>
        /// The same id that DatosTupay.DepositID and ValidationResponse.deposit_id hold, all of
        /// them int.
        /// </summary>
        public int deposit_id { get; set; }
        public string redirect_url { get; set; }
        /// <summary>
        /// The reference sits two levels down, at payment_info.metadata.reference, and either level
        /// is null until the reply sets it, so read it with null checks.
        /// </summary>
        public PaymentInfo payment_info { get; set; }
    }

    public class PaymentInfo
    {
        /// <summary>
        /// A decimal, like DatosTupay.Monto, so the amount can be copied across without rounding.
        /// </summary>
        public decimal amount { get; set; }
        public Metadata metadata { get; set; }
    }

    public class Metadata
    {
        public string reference { get; set; }
    }

    /// <summary>Tupay's answer to a deposit's validation.</summary>
    public class ValidationResponse
    {
        public int deposit_id { get; set; }
        /// <summary>
        /// Free text that DatosTupay.Status also keeps as text, so any comparison depends on exact
        /// spelling and case.
        /// </summary>
        public string status { get; set; }
        public string payment_method { get; set; }
        public string payment_type { get; set; }
    }
}

namespace Modelos
{
    /// <summary>A Tupay deposit: of a shop purchase (Ticket, IdCliente) or of a CDR order (IdSolicitud_CDR, DNI_CDR).</summary>
    public class DatosTupay
    {
        public string Ticket { get; set; }
        public string IdCliente { get; set; }
        public string IdSolicitud_CDR { get; set; }
        public string DNI_CDR { get; set; }
        public int DepositID { get; set; }
        /// <summary>
        /// FechaCreacion and FechaExpiracion are DateTime values while FechaNotificacion is a
        /// string, so only the first two can be compared or ordered directly.
        /// </summary>
        public System.DateTime FechaCreacion { get; set; }
        public System.DateTime FechaExpiracion { get; set; }
        public decimal Monto { get; set; }
        public string Status { get; set; }
        public string Reference { get; set; }
        public string URL { get; set; }
        public string FechaNotificacion { get; set; }
        public bool Estado { get; set; }
        public string PaymentMethod { get; set; }
        public string PaymentType { get; set; }
    }
}
