/*
 * Exposes ASMX web methods over singleton business objects (each reached through getInstance())
 * for several jobs: compressing the sponsor network, batch fixes of sponsor ids, bulk SMS sending,
 * scheduled tasks, location lookups, partner pre-registration with its checks, and Excel reports.
 * The methods share no state of their own and simply hand data between the business layer,
 * configured HTTP endpoints and files on disk. Failures are recorded through
 * RegistroModificaciones with a fixed document value, a label, the error text and a timestamp
 * shifted back from the current time. The three report methods build an NPOI workbook, save it
 * under a folder in the application base directory with a timestamped name, and return either the
 * file name and timestamp or a single error message.
 */
using Modelos;
using static Modelos.Cliente;
using NPOI.SS.Formula.Functions;
using NPOI.XSSF.UserModel;
using Negocios;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.Services;
using iTextSharp.text.pdf;
using System.Net;
using System.Web.UI;
using System.Net.Http;
using System.Data.SqlTypes;
using System.Security.Policy;
using System.IO;

namespace MelroNia
{
    /// <summary>
    /// Descripción breve de Autocompletado
    /// </summary>
    public partial class Autocompletado : System.Web.Services.WebService
    {
        #region REVISADO
        /// <summary>
        /// Walks every record returned by ListarSociosComprimir and marks each one as compressed.
        /// When a record has direct members, they are first re-attached to the record's own upline
        /// data, so that they move up one level before the record is flagged.
        /// </summary>
        [WebMethod]
        public string CompresionSocios(string prueba)
        {
            // Each Compresion item carries the Documento used to look up its directs and upline,
            // the IdCliente used to flag it, and the TipoCliente that chooses the flagging call.
            List<Compresion> LstCompresiones = ClienteLN.getInstance().ListarSociosComprimir();
            foreach (var item in LstCompresiones)
            {
                // The directs are looked up by the compressed record's document, not by its id.
                List<Compresion.Directos> ListaDirectosSocios = ClienteLN.getInstance().ListarDirectoSocios(item.Documento);
                if (ListaDirectosSocios.Count > 0)
                {
                    // Only the first row of this list is ever read, and it is fetched only when
                    // there are directs to move.
                    List<Compresion.DocumentoUP> ListaDocumentoUp = ClienteLN.getInstance().ListarDocumentoUP(item.Documento);
                    foreach (var itemdirectos in ListaDirectosSocios)
                    {
                        // Both branches rewrite the network map in the same way. They differ only
                        // in the upline handed to ActualizarDatos_Directos_Compresion: directs of
                        // type "01" receive the inherited Upline, and every other type receives an
                        // empty string. Patrocinador and FactorComision are always passed through.
                        if (itemdirectos.TipoCliente == "01")
                        {
                            ClienteLN.getInstance().ActualizarMapaRedComisionCompresion(ListaDocumentoUp[0].Upline, ListaDocumentoUp[0].IdUpline, itemdirectos.Documento, item.Documento);
                            ClienteLN.getInstance().ActualizarDatos_Directos_Compresion(ListaDocumentoUp[0].Upline, ListaDocumentoUp[0].Patrocinador, ListaDocumentoUp[0].FactorComision, itemdirectos.Documento, item.Documento);
                        }
                        else
                        {
                            ClienteLN.getInstance().ActualizarMapaRedComisionCompresion(ListaDocumentoUp[0].Upline, ListaDocumentoUp[0].IdUpline, itemdirectos.Documento, item.Documento);
                            ClienteLN.getInstance().ActualizarDatos_Directos_Compresion("", ListaDocumentoUp[0].Patrocinador, ListaDocumentoUp[0].FactorComision, itemdirectos.Documento, item.Documento);
                        }
                    }

                    // The record is flagged by IdCliente after all its directs have been updated.
                    // Type "01" uses the partner flag call and any other type uses the consultant
                    // flag call.
                    if (item.TipoCliente == "01")
                    {
                        ClienteLN.getInstance().ActualizarDocumentoSocioComprimido(item.IdCliente);
                    }
                    else
                    {
                        ClienteLN.getInstance().ActualizarDocumento_Consultor_CI_Comprimido(item.IdCliente);
                    }
                }
                else
                {
                    // With no directs, the same type-based flagging runs with nothing to
                    // re-attach, so every listed record ends up flagged either way.
                    if(item.TipoCliente == "01")
                    {
                        ClienteLN.getInstance().ActualizarDocumentoSocioComprimido(item.IdCliente);
                    }
                    else
                    {
                        ClienteLN.getInstance().ActualizarDocumento_Consultor_CI_Comprimido(item.IdCliente);
                    }
                }
            }            
            // The fixed "2xx" string is stored in respuestaPrueba and returned regardless of what
            // the loop did. The prueba parameter is never read.
            respuestaPrueba = "2xx";
            return respuestaPrueba;
        }

        #region FUNCIONES UTILES

        /// <summary>
        /// For each client returned by ListarClientePeriodo, resolves the sponsor's document
        /// (item.patrocinador) to a partner id and writes that id as the client's upline id in the
        /// points data. The sponsor is stored as a document number, which is why this lookup step
        /// is needed.
        /// </summary>
        [WebMethod]
        public string ActualizarIdPatrocinio(string prueba)
        {
            List<Cliente> ListaClientes = ClienteLN.getInstance().ListarClientePeriodo();
            foreach (var item in ListaClientes)
            {
                string idsocio = PuntosNegocios.getInstance().ObtenerIdSocioByDocumento(item.patrocinador);
                PuntosNegocios.getInstance().ActualizarIdSocioUplinePuntos(item.idCliente, idsocio);
            }
            // Returns the same fixed "2xx" marker as CompresionSocios. The prueba argument is
            // ignored.
            respuestaPrueba = "2xx";
            return respuestaPrueba;
        }
        /// <summary>
        /// Sends one SMS per queued message through the HTTP endpoint configured under the UrlSms
        /// setting, as a JSON POST. Each message has its own request and its own error handling, so
        /// a network failure on one number does not stop the rest.
        /// </summary>
        [WebMethod]
        public void Masivo()
        {
            List<MensajeMasivo> ListContactoMasivo = ClienteLN.getInstance().ListadoMensajes();
            foreach (var item in ListContactoMasivo)
            {
                string result = "";
                string result_error = "";
                try
                {

                    // The request gets a 60000 ms (60 second) timeout. A slower endpoint surfaces
                    // as a WebException with status Timeout.
                    var httpWebRequest = (HttpWebRequest)WebRequest.Create(System.Configuration.ConfigurationManager.AppSettings["UrlSms"]);
                    httpWebRequest.ContentType = "application/json";
                    httpWebRequest.Method = "POST";
                    httpWebRequest.Timeout = 60000;

                    using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                    {
                        // The body is assembled by hand, and JsonConvert.ToString quotes and
                        // escapes every value. For a number N and text T the result is
                        // {"credentials":{"login":...,"passwd":...}, "destination":["N"],
                        // "message": {"msg":"T","concat":"true"}}, where concat is sent as the
                        // string "true", not as a boolean.
                        string json = "{\"credentials\":{\"login\":" + JsonConvert.ToString(System.Configuration.ConfigurationManager.AppSettings["SmsLogin"]) +
                            ",\"passwd\":" + JsonConvert.ToString(System.Configuration.ConfigurationManager.AppSettings["SmsPasswd"]) + "},";

                        json = json + " \"destination\":[" + JsonConvert.ToString(item.Numero) + "],";

                        json = json + " \"message\": {\"msg\":" + JsonConvert.ToString(item.Mensaje) + ",\"concat\":\"true\"}}";

                        streamWriter.Write(json);
                        streamWriter.Flush();
                        streamWriter.Close();
                    }

                    // GetResponse sends the request and throws a WebException for connection
                    // failures, timeouts and HTTP error statuses. Those cases go to the catch
                    // below.
                    var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();

                    using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                    {
                        result = streamReader.ReadToEnd();
                    }
                }
                catch (System.Net.WebException ex)
                {
                    // Every WebException is logged first, with the current time minus two hours.
                    // Its status is then mapped to a short text: ConnectFailure and Timeout get
                    // fixed messages, and anything else keeps the exception message.
                    bool registro = ClienteLN.getInstance().RegistroModificaciones("12345678", DateTime.Now.AddHours(-2), "Error Sistema", ex.Message.ToString());
                    if (ex.Status == WebExceptionStatus.ConnectFailure)
                    {
                        result_error = "Error en la conexión";
                    }
                    else if (ex.Status == WebExceptionStatus.Timeout)
                    {
                        result_error = "Error TimeOut";
                    }
                    else
                    {
                        result_error = ex.Message;
                    }
                }
                finally
                {
                    // Exactly one line is written to the console per message: the error text if
                    // one was set, otherwise the raw response body. An empty response still prints
                    // an empty line.
                    if (result_error != "")
                    {
                        Console.WriteLine(result_error);
                    }
                    else
                    {
                        Console.WriteLine(result);
                    }
                }
            }
        }
        /// <summary>
        /// Runs EjecucionTarea1 and swallows any exception after logging it under the label
        /// "Tarea1", using the current time minus two hours and 32 minutes. The web call therefore
        /// always completes normally.
        /// </summary>
        [WebMethod]
        public void Tarea1()
        {
            try
            {
                ClienteLN.getInstance().EjecucionTarea1();
            }
            catch (Exception ex)
            {
                bool registro = ClienteLN.getInstance().RegistroModificaciones("12345678", DateTime.Now.AddHours(-2).AddMinutes(-32), "Tarea1", ex.Message);
            }
        }
        /// <summary>
        /// Same pattern as Tarea1, for EjecucionTarea2 with the label "Tarea2".
        /// </summary>
        [WebMethod]
        public void Tarea2()
        {
            try
            {
                ClienteLN.getInstance().EjecucionTarea2();
            }
            catch (Exception ex)
            {
                bool registro = ClienteLN.getInstance().RegistroModificaciones("12345678", DateTime.Now.AddHours(-2).AddMinutes(-32), "Tarea2", ex.Message);
            }
        }
        /// <summary>
        /// Same pattern as Tarea1, for EjecucionTarea3 with the label "Tarea3".
        /// </summary>
        [WebMethod]
        public void Tarea3()
        {
            try
            {
                ClienteLN.getInstance().EjecucionTarea3();
            }
            catch (Exception ex)
            {
                bool registro = ClienteLN.getInstance().RegistroModificaciones("12345678", DateTime.Now.AddHours(-2).AddMinutes(-32), "Tarea3", ex.Message);
            }
        }
        /// <summary>
        /// Same pattern as Tarea1, for EjecucionTarea4 with the label "Tarea4".
        /// </summary>
        [WebMethod]
        public void Tarea4()
        {
            try
            {
                ClienteLN.getInstance().EjecucionTarea4();
            }
            catch (Exception ex)
            {
                bool registro = ClienteLN.getInstance().RegistroModificaciones("12345678", DateTime.Now.AddHours(-2).AddMinutes(-32), "Tarea4", ex.Message);
            }
        }
        /// <summary>
        /// Same pattern as Tarea1, for EjecucionTarea5 with the label "Tarea5".
        /// </summary>
        [WebMethod]
        public void Tarea5()
        {
            try
            {
                ClienteLN.getInstance().EjecucionTarea5();
            }
            catch (Exception ex)
            {
                bool registro = ClienteLN.getInstance().RegistroModificaciones("12345678", DateTime.Now.AddHours(-2).AddMinutes(-32), "Tarea5", ex.Message);
            }
        }
        /// <summary>
        /// Same pattern as Tarea1, for EjecucionTarea6 with the label "Tarea6".
        /// </summary>
        [WebMethod]
        public void Tarea6()
        {
            try
            {
                ClienteLN.getInstance().EjecucionTarea6();
            }
            catch (Exception ex)
            {
                bool registro = ClienteLN.getInstance().RegistroModificaciones("12345678", DateTime.Now.AddHours(-2).AddMinutes(-32), "Tarea6", ex.Message);
            }
        }
        /// <summary>
        /// Same pattern as Tarea1, for EjecucionTarea7 with the label "Tarea7".
        /// </summary>
        [WebMethod]
        public void Tarea7()
        {
            try
            {
                ClienteLN.getInstance().EjecucionTarea7();
            }
            catch (Exception ex)
            {
                bool registro = ClienteLN.getInstance().RegistroModificaciones("12345678", DateTime.Now.AddHours(-2).AddMinutes(-32), "Tarea7", ex.Message);
            }
        }
        /// <summary>
        /// Loads every department, then filters in memory by exact, case-sensitive equality with
        /// CodigoPais. An unknown or null code gives an empty list.
        /// </summary>
        [WebMethod]
        public List<Departamento> GetDepartamentosByPais(string pais)
        {
            List<Departamento> departamentos = DepartamentoLN.getInstance().GetDepartamentos();
            var query = from item in departamentos where item.CodigoPais == pais select item;
            return query.ToList<Departamento>();
        }

        /// <summary>
        /// Same in-memory filter as GetDepartamentosByPais, on CodigoDepartamento over the full
        /// province list.
        /// </summary>
        [WebMethod]
        public List<Provincia> GetProvinciaByDepartamento(string departamento)
        {
            List<Provincia> provincias = ProvinciaLN.getInstance().GetProvincia();
            var query = from item in provincias where item.CodigoDepartamento == departamento select item;
            return query.ToList<Provincia>();
        }

        /// <summary>
        /// Same in-memory filter, on CodigoProvincia over the full district list.
        /// </summary>
        [WebMethod]
        public List<Distrito> GetDistritoByProvincia(string provincia)
        {
            List<Distrito> distritos = DistritoLN.getInstance().GetDistrito();
            var query = from item in distritos where item.CodigoProvincia == provincia select item;
            return query.ToList<Distrito>();
        }
        #endregion
        #endregion
        #region REGISTRO DE SOCIOS
        /// <summary>
        /// Builds and stores a pre-registered client (PreRegistro = 1) together with its package,
        /// then enrolls it in every open points period and commission period. It returns an empty
        /// string on success and an error text only when the sponsor is rejected.
        /// </summary>
        [WebMethod]
        public string PreRegistro(string numeroDocUd, string usuarioUd, string claveUd, string paisTienda, string nombresUd, string apellidoPatUd, string apellidoMatUd,
            string fechaNacUd, string sexoUd, string tipoDocUd, string correoUd, string telefonoUd, string celularUd, string paisUd, string departamentoUd,
            string provinciaUd, string distritoUd, string direccionUd, string referenciaUd, string detraccionUd,  string rucUd, string bancoUd, string depositoUd, string interbancariaUd, string patrocinadorUd, string uplineUd,
            string paqueteUd, string cdrPremioUd, string establecimientoUd, string imagenUd, string fecharegistro, string CodigoPostalUd)
        {
            string factorComision = "";
            string tipoCliente = "";
            // Package "05" gives type "05", package "06" gives type "03", and any other package
            // gives "01".
            tipoCliente = (paqueteUd == "05" ? "05" : paqueteUd == "06" ? "03" : "01");

            // An upline of "0" means none and becomes empty. Example: package "06" with upline "0"
            // gives type "03", upline "" and factorComision equal to the sponsor document. Package
            // "01" with upline "0" leaves factorComision empty.
            uplineUd = uplineUd == "0" ? "" : uplineUd;
            //Al registrarse un mayorista no le asigno un upline, le asigno su patrocinador directamente para su respectiva ganancia
            factorComision = (uplineUd == "" && (tipoCliente == "03" | tipoCliente == "05") ? patrocinadorUd : uplineUd);

            List<StockCDR> establecimientosList = StockLN.getInstance().ListarCDRStock();

            // A value of "0" is kept as "0". Otherwise the CDRPS code is replaced by the trimmed
            // DNICDR of the matching stock entry, or by null when no entry matches.
            establecimientoUd = establecimientoUd == "0" ? "0" : (from c in establecimientosList where c.CDRPS == establecimientoUd select c.DNICDR.Trim()).FirstOrDefault();
            cdrPremioUd = cdrPremioUd == "0" ? "0" : (from c in establecimientosList where c.CDRPS == cdrPremioUd select c.DNICDR.Trim()).FirstOrDefault();

            string mensaje = "";

            // The sponsor is rejected when it is missing, "0", or the applicant's own document. In
            // that case nothing is written.
            if (patrocinadorUd == numeroDocUd || patrocinadorUd == null || patrocinadorUd == "" || patrocinadorUd == "0")
            {
                mensaje = "El registro ha sido incorrecto, porfavor verifique los datos del Patrocinador y actualice la página!";
            }
            else
            {
                // Names, surnames, address and reference are upper-cased and trimmed, and the bank
                // name is only upper-cased. The birth date is parsed with the invariant culture
                // and stored as dd/MM/yyyy, so an unparsable fechaNacUd throws a FormatException.
                Cliente cliente = new Cliente
                {

                    numeroDoc = numeroDocUd.Trim(),
                    usuario = usuarioUd.Trim(),
                    clave = claveUd,
                    nombre = nombresUd.ToUpper().Trim(),
                    apellidoPat = apellidoPatUd.ToUpper().Trim(),
                    apellidoMat = apellidoMatUd.ToUpper().Trim(),
                    apodo = "",
                    fechaNac = Convert.ToDateTime(fechaNacUd, CultureInfo.InvariantCulture).ToString("dd/MM/yyyy"),
                    sexo = sexoUd,
                    tipoDoc = tipoDocUd,
                    correo = correoUd,
                    telefono = telefonoUd,
                    celular = celularUd,
                    pais = paisUd,
                    departamento = departamentoUd,
                    provincia = provinciaUd,
                    ditrito = distritoUd,
                    direccion = direccionUd.ToUpper().Trim(),
                    referencia = referenciaUd.ToUpper().Trim(),
                    nroCtaDetraccion = detraccionUd,
                    ruc = rucUd,
                    nombreBanco = bancoUd.ToUpper(),
                    nroCtaDeposito = depositoUd,
                    nroCtaInterbancaria = interbancariaUd,
                    tipoCliente = tipoCliente,
                    patrocinador = patrocinadorUd,
                    upline = uplineUd,
                    tipoEstablecimiento = "",
                    imagen = imagenUd,
                    FechaRegistro = fecharegistro,
                    IdPeruShop = "",
                    factorComision = factorComision,
                    CDRPremio = cdrPremioUd,
                    CodigoPostal = "",
                    PreRegistro = 1,
                    paisTienda = paisUd
                };

                Descuento descuento = new Descuento
                {
                    IdPackete = paqueteUd,
                    FechaObtencionPackete = fecharegistro
                };

                // The affiliation is registered before any period rows are written, so every
                // period registration refers to a client that has already been created.
                string resultado = ClienteLN.getInstance().RegistrarAfiliacion(cliente, descuento);

                List<Periodo> perios = PeriodoLN.getInstance().ListarIdPeriodo();
                List<Periodo> periosComision = PeriodoLN.getInstance().ListarIdPeriodoComision();

                // The client is registered once in every period returned by ListarIdPeriodo, with
                // the same factorComision, type and sponsor used for the client record.
                foreach (Periodo p in perios)
                {
                    bool ptsperiodo = PeriodoLN.getInstance().RegistroClientePeriodoMultiple(numeroDocUd, factorComision, p.idPeriodo, tipoCliente, patrocinadorUd);
                }


                // For every commission period, the general, EEUU and Bolivia commission
                // registrations run in that order, followed by a retention row for the same
                // period.
                foreach (Periodo pc in periosComision)
                {
                    PeriodoLN.getInstance().RegistroClientePeriodoMultipleComision(numeroDocUd, factorComision, patrocinadorUd, pc.idPeriodoComision, tipoCliente);
                    PeriodoLN.getInstance().RegistroCLientePeriodoMultipleComision_EEUU(numeroDocUd, factorComision, patrocinadorUd, pc.idPeriodoComision, tipoCliente);
                    PeriodoLN.getInstance().RegistroCLientePeriodoMultipleComision_Bolivia(numeroDocUd, factorComision, patrocinadorUd, pc.idPeriodoComision, tipoCliente);
                    PeriodoLN.getInstance().RegistroSocioRetencionXPeriodo(numeroDocUd, pc.idPeriodoComision);
                }
            }

            return mensaje;
        }
        /// <summary>
        /// Checks run in order and the first failure is returned: email format, then whether the
        /// user name is already taken, then whether the document is already taken. The string "0"
        /// means everything passed. All three inputs are trimmed before checking.
        /// </summary>
        [WebMethod]
        public string ValidarDatos(string correoS, string documento, string usuario)
        {
            string stringRegex = @"\A(([a-zA-Z0-9])((\.|\-|_)?[a-zA-Z0-9])*)+(\@)(gmail|hotmail|outlook|yahoo)(\.)(com|net|es)\Z";
            if (!Regex.IsMatch(correoS.Trim(), stringRegex))
            {
                return "Formato de correo incorrecto";
            }
            int usuarios = ClienteLN.getInstance().ValidarCantidadUsuario(usuario.Trim());
            if (usuarios >= 1)
            {
                return "El Usuario ingresado ya existe, inserte uno nuevo porfavor";
            }
            int documentos = ClienteLN.getInstance().ValidarCantidadDocumento(documento.Trim());
            if (documentos >= 1)
            {
                return "El Documento ingresado ya existe, inserte uno nuevo porfavor";
            }
            return "0";
        }


        /// <summary>
        /// Returns the establishment list unchanged from the business layer.
        /// </summary>
        [WebMethod]
        public List<Cliente> LlenarEstablecimiento()
        {
            List<Cliente> ListaEstablecimiento = ClienteLN.getInstance().ListaEstablecimiento();
            return ListaEstablecimiento;
        }

        /// <summary>
        /// Returns the same establishment list as LlenarEstablecimiento.
        /// </summary>
        [WebMethod]
        private List<Cliente> LlenarEstablecimientoPremio()
        {
            List<Cliente> ListaEstablecimiento = ClienteLN.getInstance().ListaEstablecimiento();
            return ListaEstablecimiento;
        }

        #endregion
        #region PRUEBAS
        #region MULTINIVEL
        /// <summary>
        /// Exports the network tree of one document for period IDP to an .xlsx file. It returns the
        /// file name and the timestamp string, or only the error message on failure, so callers can
        /// tell the two outcomes apart by the list length (two items or one).
        /// </summary>
        [WebMethod]
        public List<string> Reporte_Red_Multinivel(string documento, int IDP) //tabla Reporte Excel red
        {
            List<string> _datoExcel = new List<string>();

            try
            
            {
                List<ElementosTreeGrid> ListaTreeGrid = ElementosTreeGridLN.getInstance().ListaTreeGridByPeriodo(documento, IDP);
                DateTime fecha_hora = DateTime.Now;
                // The current-culture date and time text has its slashes turned into dashes and
                // its colons into dots, so it can be used as a file name. Two exports within the
                // same second share a name, and FileMode.Create below overwrites the earlier file.
                string fecha_excel = fecha_hora.ToString().Replace("/", "-").Replace(":", ".");
                string ruta = AppDomain.CurrentDomain.BaseDirectory + @"redMultinivel\";
                // CreateDirectory does nothing when the folder already exists, so it is safe to
                // call on every export.
                Directory.CreateDirectory(ruta);
                var book = new NPOI.XSSF.UserModel.XSSFWorkbook();
                string fecha_excel_descarga = "";
                var sheet = book.CreateSheet("Descarga");

                // The loop runs Count + 1 times. Row 0 holds the headers and row i holds element i
                // - 1, so three elements give rows 0 to 3. The inner loop body runs exactly once
                // per row.
                for (int i = 0; i <= ListaTreeGrid.Count; i++)
                {
                    var fila = sheet.CreateRow(i);
                    for (int j = 0; j < 1; j++)
                    {
                        if (i == 0)
                        {
                            fila.CreateCell(0).SetCellValue("Nivel");
                            fila.CreateCell(1).SetCellValue("Nombres");
                            fila.CreateCell(2).SetCellValue("PP");
                            fila.CreateCell(3).SetCellValue("VIP");
                            fila.CreateCell(4).SetCellValue("VP");
                            fila.CreateCell(5).SetCellValue("VR");
                            fila.CreateCell(6).SetCellValue("VG");
                            fila.CreateCell(7).SetCellValue("VQ");
                            fila.CreateCell(8).SetCellValue("Rango Actual");
                            fila.CreateCell(9).SetCellValue("Rango Máximo");
                            fila.CreateCell(10).SetCellValue("Inscripción");
                            fila.CreateCell(11).SetCellValue("Teléfono");
                            fila.CreateCell(12).SetCellValue("País");
                        }
                        else
                        {
                            fila.CreateCell(0).SetCellValue(ListaTreeGrid[i - 1].IDRANGO);
                            fila.CreateCell(1).SetCellValue(ListaTreeGrid[i - 1].LastName);
                            fila.CreateCell(2).SetCellValue(ListaTreeGrid[i - 1].PP);
                            fila.CreateCell(3).SetCellValue(ListaTreeGrid[i - 1].VIP);
                            fila.CreateCell(4).SetCellValue(ListaTreeGrid[i - 1].VP);
                            fila.CreateCell(5).SetCellValue(ListaTreeGrid[i - 1].VR);
                            fila.CreateCell(6).SetCellValue(ListaTreeGrid[i - 1].VG);
                            fila.CreateCell(7).SetCellValue(ListaTreeGrid[i - 1].VQ);
                            fila.CreateCell(8).SetCellValue(ListaTreeGrid[i - 1].Rango);
                            fila.CreateCell(9).SetCellValue(ListaTreeGrid[i - 1].MAXIMORANGO);
                            fila.CreateCell(10).SetCellValue(ListaTreeGrid[i - 1].Fecha);
                            fila.CreateCell(11).SetCellValue(ListaTreeGrid[i - 1].Telefono);
                            fila.CreateCell(12).SetCellValue(ListaTreeGrid[i - 1].Pais);
                        }
                    }
                }

                using (var stream = new System.IO.FileStream(ruta + fecha_excel + ".xlsx", System.IO.FileMode.Create, System.IO.FileAccess.Write))
                {
                    book.Write(stream);
                }
                string[] data = { fecha_excel + ".xlsx", fecha_hora.ToString() };
                _datoExcel = new List<string>(data);

                return _datoExcel;
            }
            catch (Exception ex)
            {
                // The full exception text, including the stack trace, is logged, while the caller
                // receives only the message.
                bool registro = ClienteLN.getInstance().RegistroModificaciones("12345678", DateTime.Now.AddHours(-2), "Error Sistema Excel", Convert.ToString(ex));


                _datoExcel.Add(ex.Message);
                return _datoExcel;
            }
        }
        #endregion
        #region LOGISTICO
        /// <summary>
        /// Fetches dispatch operations from the logistics service by POSTing to the configured base
        /// URL plus "LDespachos", with the TokenDespachos value in a "token" header and no body. It
        /// then writes them to a timestamped workbook under "excel logistico\despacho".
        /// </summary>
        [WebMethod]
        public List<string> Reporte_Despacho() //tabla Operacion Despacho
        {
            List<string> _datoExcel = new List<string>();

            try
            {

                string strToken = System.Configuration.ConfigurationManager.AppSettings["TokenDespachos"];
                WebRequest request = WebRequest.Create(System.Configuration.ConfigurationManager.AppSettings["UrlLogistica"] + "LDespachos");
                request.Method = "POST";
                request.ContentType = "application/json";
                request.Headers.Add("token", strToken);

                HttpWebResponse response = (HttpWebResponse)request.GetResponse();

                string jsonString = "";
                using (var sr = new System.IO.StreamReader(response.GetResponseStream()))
                {
                    jsonString = sr.ReadToEnd();
                }

                // The response is expected to deserialize into Model_ReporteLogistico with a
                // despachos list. If the body is empty or that list is absent, the indexing below
                // throws and the catch returns the message.
                Model_ReporteLogistico modelo = JsonConvert.DeserializeObject<Model_ReporteLogistico>(jsonString);
                DateTime fecha_hora = DateTime.Now;
                string fecha_excel = fecha_hora.ToString().Replace("/", "-").Replace(":", ".");
                string ruta = AppDomain.CurrentDomain.BaseDirectory + @"excel logistico\despacho\";
                Directory.CreateDirectory(ruta);
                var book = new NPOI.XSSF.UserModel.XSSFWorkbook();
                var sheet = book.CreateSheet("Reporte");

                // The layout matches the network report: headers in row 0 and dispatch i - 1 in
                // row i. The client or destination column is filled with idcliente and the voucher
                // column with tipodoc.
                for (int i = 0; i <= modelo.despachos.Count; i++)
                {
                    var fila = sheet.CreateRow(i);
                    for (int j = 0; j < 1; j++)
                    {
                        if (i == 0)
                        {
                            fila.CreateCell(0).SetCellValue("IDOP");
                            fila.CreateCell(1).SetCellValue("Almacen Origen");
                            fila.CreateCell(2).SetCellValue("Cliente / Destino");
                            fila.CreateCell(3).SetCellValue("Fecha / Hora");
                            fila.CreateCell(4).SetCellValue("Comprobante asociado");
                            fila.CreateCell(5).SetCellValue("IDPRO");
                            fila.CreateCell(6).SetCellValue("Producto");
                            fila.CreateCell(7).SetCellValue("Cantidad");
                        }
                        else
                        {
                            fila.CreateCell(0).SetCellValue(modelo.despachos[i - 1].idop);
                            fila.CreateCell(1).SetCellValue(modelo.despachos[i - 1].local);
                            fila.CreateCell(2).SetCellValue(modelo.despachos[i - 1].idcliente);
                            fila.CreateCell(3).SetCellValue(modelo.despachos[i - 1].hora);
                            fila.CreateCell(4).SetCellValue(modelo.despachos[i - 1].tipodoc);
                            fila.CreateCell(5).SetCellValue(modelo.despachos[i - 1].idprod);
                            fila.CreateCell(6).SetCellValue(modelo.despachos[i - 1].nombre);
                            fila.CreateCell(7).SetCellValue(modelo.despachos[i - 1].cantidad);
                        }
                    }
                }

                using (var stream = new System.IO.FileStream(ruta + fecha_excel + ".xlsx", System.IO.FileMode.Create, System.IO.FileAccess.Write))
                {
                    book.Write(stream);
                }
                // The returned pair has the same shape as in the other reports: the file name with
                // its .xlsx extension, then the timestamp text.
                string[] data = { fecha_excel + ".xlsx", fecha_hora.ToString() };
                _datoExcel = new List<string>(data);

                return _datoExcel;

            }
            catch (Exception ex)
            {


                bool registro = ClienteLN.getInstance().RegistroModificaciones("12345678", DateTime.Now.AddHours(-2), "Error Sistema Excel", Convert.ToString(ex));


                _datoExcel.Add(ex.Message);
                return _datoExcel;
            }
        }

        /// <summary>
        /// Queries one operation by idop from the logistics service at "LConsultaOp", sending the
        /// TokenConsultaOp header and a JSON body serialized from Model_ReporteLogistico.Idop. Its
        /// Pedido lines are written to a workbook under "excel logistico\recepcion".
        /// </summary>
        [WebMethod]
        public List<string> Reporte_Recepcion(string idop) //tabla Operacion Recepcion
        {
            List<string> _datoExcel = new List<string>();

            try
            {

                string strToken = System.Configuration.ConfigurationManager.AppSettings["TokenConsultaOp"];
                WebRequest request = WebRequest.Create(System.Configuration.ConfigurationManager.AppSettings["UrlLogistica"] + "LConsultaOp");
                request.Method = "POST";
                request.ContentType = "application/json";
                request.Headers.Add("token", strToken);

                // The writer is disposed before GetResponse is called, which closes the request
                // stream so the body is complete when the request is sent.
                using (var sw = new System.IO.StreamWriter(request.GetRequestStream()))
                {
                    Model_ReporteLogistico.Idop item = new Model_ReporteLogistico.Idop(idop);

                    string json = JsonConvert.SerializeObject(item);
                    sw.Write(json);
                }

                HttpWebResponse response = (HttpWebResponse)request.GetResponse();

                string jsonString = "";
                using (var sr = new System.IO.StreamReader(response.GetResponseStream()))
                {
                    jsonString = sr.ReadToEnd();
                }

                Model_ReporteLogistico modelo = JsonConvert.DeserializeObject<Model_ReporteLogistico>(jsonString);
                DateTime fecha_hora = DateTime.Now;
                string fecha_excel = fecha_hora.ToString().Replace("/", "-").Replace(":", ".");
                string ruta = AppDomain.CurrentDomain.BaseDirectory + @"excel logistico\recepcion\";
                Directory.CreateDirectory(ruta);

                var book = new NPOI.XSSF.UserModel.XSSFWorkbook();
                var sheet = book.CreateSheet("Reporte");

                // Row 0 holds the headers and row i holds Pedido line i - 1. The "Nro Guia" column
                // is always written as an empty string.
                for (int i = 0; i <= modelo.Pedido.Count; i++)
                {
                    var fila = sheet.CreateRow(i);
                    for (int j = 0; j < 1; j++)
                    {
                        if (i == 0)
                        {
                            fila.CreateCell(0).SetCellValue("IDOP");
                            fila.CreateCell(1).SetCellValue("Almacen Origen");
                            fila.CreateCell(2).SetCellValue("Almacen Destino");
                            fila.CreateCell(3).SetCellValue("Fecha / Hora");
                            fila.CreateCell(4).SetCellValue("Nro Guia");
                            fila.CreateCell(5).SetCellValue("IDPRO");
                            fila.CreateCell(6).SetCellValue("Producto");
                            fila.CreateCell(7).SetCellValue("Cantidad");
                        }
                        else
                        {
                            fila.CreateCell(0).SetCellValue(modelo.Pedido[i - 1].idop);
                            fila.CreateCell(1).SetCellValue(modelo.Pedido[i - 1].localorg);
                            fila.CreateCell(2).SetCellValue(modelo.Pedido[i - 1].localdst);
                            fila.CreateCell(3).SetCellValue(modelo.Pedido[i - 1].hora);
                            fila.CreateCell(4).SetCellValue("");
                            fila.CreateCell(5).SetCellValue(modelo.Pedido[i - 1].idprod);
                            fila.CreateCell(6).SetCellValue(modelo.Pedido[i - 1].nombre);
                            fila.CreateCell(7).SetCellValue(modelo.Pedido[i - 1].cantidad);
                        }
                    }
                }

                using (var stream = new System.IO.FileStream(ruta + fecha_excel + ".xlsx", System.IO.FileMode.Create, System.IO.FileAccess.Write))
                {
                    book.Write(stream);
                }
                string[] data = { fecha_excel + ".xlsx", fecha_hora.ToString() };
                _datoExcel = new List<string>(data);

                return _datoExcel;

            }
            catch (Exception ex)
            {
                // Failures are logged and returned the same way as in the other report methods.
                bool registro = ClienteLN.getInstance().RegistroModificaciones("12345678", DateTime.Now.AddHours(-2), "Error Sistema Excel", Convert.ToString(ex));

                _datoExcel.Add(ex.Message);
                return _datoExcel;
            }
        }
        #endregion
        #region LOCALIZADOR DE CDR
        /// <summary>
        /// The four locator methods pass their argument straight to the business layer and return
        /// its list unchanged.
        /// </summary>
        [WebMethod]
        public List<Departamento> ListaDepartamento_YW(string pais)
        {
            List<Departamento> ListaDepartamento = DepartamentoLN.getInstance().ListaDepartamento_YW(pais);
            return ListaDepartamento;
        }
        [WebMethod]
        public List<Distrito> ListarDistrito_by_Departamento_YW(string departamento)
        {
            List<Distrito> ListarDistrito_by_Departamento = DistritoLN.getInstance().ListarDistrito_by_Departamento_YW(departamento);
            return ListarDistrito_by_Departamento;
        }
        [WebMethod]
        public List<Cliente> ListaYW_by_Distrito(string distrito)
        {
            List<Cliente> ListaCDR = CdrLN.getInstance().ListaYW_by_Distrito(distrito);
            return ListaCDR;
        }
        [WebMethod]
        public List<Cliente> Lista_Datos_YW_by_id(string id)
        {
            List<Cliente> ListaCDR = CdrLN.getInstance().Lista_Datos_YW_by_id(id);
            return ListaCDR;
        }
        #endregion
        #region POPUP
        /// <summary>
        /// Returns whatever image value ArchivosLN reports for the active popup.
        /// </summary>
        [WebMethod]
        public string GetPopupActivo()
        {
            string imagenPopup = ArchivosLN.getInstance().GetPopupActivo();
            return imagenPopup;
        }
        /// <summary>
        /// Looks up the currently active points period id first, then lists the top sales for the
        /// given client within that period only.
        /// </summary>
        [WebMethod]
        public List<TopVentas> Lista_TopVentasActual(string idCliente)
        {
            int periodoActual = PuntosNegocios.getInstance().MostrarIdPeriodoPuntosActivo(); //periodo actuale

            List<TopVentas> lista = ClienteLN.getInstance().Lista_TopVentas(idCliente, periodoActual);

            return lista;
        }
        #endregion
        #endregion
    }
}
