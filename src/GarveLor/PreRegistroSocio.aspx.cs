/*
 * Runs a member pre-registration page. On first load it sends the visitor on by client type and by
 * password and security-question state, fills three dropdowns, and puts the signed-in member's
 * document number in the sponsor box. Client script then calls two page methods. ValidarDatos
 * saves nothing; it returns "0" when the user name, document, e-mail and mobile are unused and
 * well formed, and otherwise the first failing message. PreRegistro, which does not call
 * ValidarDatos itself, maps the package to a client type and works out the commission parent. It
 * then saves the member with the package and enrolls the new document number in every period and
 * commission period that is returned.
 */
using Modelos;
using Negocios;
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.DynamicData;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text.RegularExpressions;

namespace GarveLor
{
    public partial class PreRegistroSocio : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Only on first load: types "03" and "05" go to Index and type "10" goes to Principal,
            // before any list is loaded.
            if (!IsPostBack)
            {

                if (!System.Web.HttpContext.Current.Request.IsAuthenticated) Response.Redirect("Login.aspx");
                if (Convert.ToString(Session["TipoCliente"]) == "03" |
                   Convert.ToString(Session["TipoCliente"]) == "05"
                  )
                {
                    Response.Redirect("Index.aspx");
                }
                if (Convert.ToString(Session["TipoCliente"]) == "10")
                {
                    Response.Redirect("Principal.aspx");
                }


                LlenarEstablecimiento();
                LlenarEstablecimientoPremio();
                CargarListaUpline();

                // The sponsor box starts with the signed-in member's document number, taken from
                // the session.
                txtPatrocinador.Text = Convert.ToString(Session["NumDocCliente"]);

                string idCliente = Convert.ToString(Session["IdCliente"]);

                string response = "";

                // Password expiry is checked before the security questions. The exact text "Clave
                // Vencida" stores the reason in the session and redirects to EditarPerfil.
                response = ClienteLN.getInstance().ValidadCaducidadClave(idCliente);

                if (response == "Clave Vencida")
                {

                    Session["clave_vencida"] = response;

                    Response.Redirect("EditarPerfil.aspx");

                }

                // Reached only when the password has not expired, because the earlier Redirect
                // ends the request.
                response = ClienteLN.getInstance().ValidadPreguntasSeguridadUsuario(idCliente);


                if (response == "No Existe")
                {

                    Session["preguntas_seguridad"] = response;

                    Response.Redirect("EditarPerfil.aspx");

                }
                               

            }
        }

        private void LlenarEstablecimiento()
        {          
            var lista = ClienteLN.getInstance().ListaEstablecimiento();
            cboTipoEstablecimiento.DataSource = lista;
            cboTipoEstablecimiento.DataTextField = "apodo";
            cboTipoEstablecimiento.DataValueField = "IdPeruShop";
            cboTipoEstablecimiento.DataBind();
            // The placeholder is inserted after DataBind, because DataBind rebuilds the item list
            // and would drop an earlier insert. Its value "0" is the no-choice marker.
            cboTipoEstablecimiento.Items.Insert(0, new System.Web.UI.WebControls.ListItem("Seleccione", "0"));            
        }

        private void LlenarEstablecimientoPremio()
        {
            var lista = ClienteLN.getInstance().ListaEstablecimientoPremio();
            cboPremio.DataSource = lista;            
            cboPremio.DataTextField = "apodo";           
            cboPremio.DataValueField = "IdPeruShop";
            cboPremio.DataBind();
            // Same "0" placeholder; PreRegistro keeps a "0" prize choice as "0" and looks up any
            // other value.
            cboPremio.Items.Insert(0, new System.Web.UI.WebControls.ListItem("Seleccione", "0"));           
        }

        private void CargarListaUpline()
        {
            string nrodoc = System.Convert.ToString(Session["NumDocCliente"]);
            // Uplines are listed for the signed-in member's document number: the text is Nombre
            // and the value is NumeroDoc.
            var lista = ClienteLN.getInstance().ListarUpline(nrodoc);
            CboUpLine.DataSource = lista;
            CboUpLine.DataTextField = "Nombre";
            CboUpLine.DataValueField = "NumeroDoc";
            CboUpLine.DataBind();       
            // A "0" upline choice becomes an empty upline in PreRegistro.
            CboUpLine.Items.Insert(0, new System.Web.UI.WebControls.ListItem("Seleccione", "0"));
        }

        /// <summary>What Page_Load asks, for the page methods: Page_Load never runs for them.</summary>
        private static bool Autorizado()
        {
            return Acceso.Excluye("03", "05", "10");
        }

        [System.Web.Services.WebMethod]
        public static string ValidarDatos(string correoS, string documento, string usuario , string celular)
        {          
            // null means refusal; "0" means every check passed.
            if (!Autorizado()) return null;
            try{

                // The checks run in a fixed order and stop at the first failure; a count of 1 or
                // more means the value is already in use. A null argument throws at Trim, and the
                // catch rethrows it.
                int validacionUsuario = ClienteLN.getInstance().ValidarCantidadUsuario(usuario.Trim());
                if (validacionUsuario >= 1){                    
                   return "El usuario ingresado ya existe, inserte uno nuevo porfavor";
                }

                int validacionDocumento = ClienteLN.getInstance().ValidarCantidadDocumento(documento.Trim());
                if (validacionDocumento >= 1){
                    return "El documento ingresado ya existe, inserte uno nuevo porfavor";
                    }

                int validacionCorreo = ClienteLN.getInstance().ValidarCantidadCorreo(correoS.Trim());
                if (validacionCorreo >= 1){
                    return "El correo ingresado ya existe, inserte uno nuevo porfavor";
                    }
                ///vALIDACION DE FORMATO CORREO

                string pattern = @"\A(([a-zA-Z0-9])((\.|\-|_)?[a-zA-Z0-9])*)+(\@)(gmail|hotmail|outlook|yahoo)(\.)(com|net|es)\Z";

                if (!Regex.IsMatch(correoS.Trim(), pattern))
                {
                    return "Formato de correo incorrecto";
                }

                // Use is checked before format, so a number already taken reports "ya existe" even
                // when its format is also wrong.
                int validacionCelular = ClienteLN.getInstance().ValidarCantidadCelular(celular.Trim());
                if (validacionCelular >= 1)
                {
                    return "El celular ingresado ya existe, inserte uno nuevo porfavor";
                }

                // A match means rejection. It matches when the text starts with 0 to 8, or when it
                // holds any digit six or more times in a row. For example, "912345678" passes,
                // "812345678" fails, "999999123" fails on six 9s, and "999991234" passes.
                string patternCelular = @"^[0-8]|([0-9])\1\1\1\1\1+";

                if (Regex.IsMatch(celular.Trim(), patternCelular))
                {
                    return "Formato de celular incorrecto";
                }
            }catch (Exception e)
            {
                throw e;
            }                       
                     
            return "0";
        }

        [WebMethod]
        public static string PreRegistro(string numeroDocUd, string usuarioUd, string claveUd, string paisTienda, string nombresUd,
        string apellidoPatUd, string apellidoMatUd, string fechaNacUd, string sexoUd, string tipoDocUd, string correoUd,
        string telefonoUd, string celularUd, string paisUd, string departamentoUd, string provinciaUd, string distritoUd,
        string direccionUd, string referenciaUd, string detraccionUd, string rucUd, string bancoUd, string depositoUd,
        string interbancariaUd, string patrocinadorUd, string uplineUd, string paqueteUd, string cdrPremioUd, string establecimientoUd,
        string imagenUd, string fecharegistro,string CodigoPostalUd,string archivoDNIUd, string archivoDireccionUd, string Ubigeo
        )
        {
            // Nothing is read or saved on refusal.
            if (!Autorizado()) return null;
            
            string factorComision = ""; 
            string tipoCliente = "";
            // Package "05" gives type "05", "06" gives "03", "29" gives "11", and any other value
            // gives "01".
            tipoCliente = paqueteUd == "05" ? "05"
                            : paqueteUd == "06" ? "03"
                            : paqueteUd == "29" ? "11" : "01"; //Packete 29 cDR PREMIUM

            // "0" is the dropdown placeholder, so "no upline" is stored as an empty string.
            uplineUd = uplineUd == "0" ? "" : uplineUd;           
            // With no upline and type 03, 05 or 11, the sponsor becomes the commission parent. For
            // example, package "06" with upline "0" gives factorComision = patrocinadorUd. For
            // type "01" with no upline, factorComision stays "".
            factorComision = uplineUd == "" & (tipoCliente == "03" || tipoCliente == "05" || tipoCliente == "11") ? patrocinadorUd : uplineUd;
        
            // The stock list is read once and used by both lookups below, before the sponsor check
            // runs.
            var listaCDRSTOCK = StockLN.getInstance().ListarCDRStock();
         
            /*Establecimiento*/
            establecimientoUd = establecimientoUd != "0" ? listaCDRSTOCK.Where(c => c.CDRPS == establecimientoUd).Select(c => c.DNICDR.Trim()).FirstOrDefault() : establecimientoUd;
                        
            // A non-"0" prize code is matched against each stock row's CDRPS, and the first
            // match's trimmed DNICDR is used. With no match the result is null.
            cdrPremioUd = cdrPremioUd == "0" ? "0" : listaCDRSTOCK.Where(c => c.CDRPS == cdrPremioUd).Select(c => c.DNICDR.Trim()).FirstOrDefault();

            string mostrarMensaje = "";

            // A sponsor that is missing, empty, "0" or equal to the new member's own document
            // stops the save; only the message is returned.
            if ((patrocinadorUd == numeroDocUd) || (patrocinadorUd == null) || (patrocinadorUd == "") || (patrocinadorUd == "0"))
            {
                mostrarMensaje = "El registro ha sido incorrecto, porfavor verifique los datos del Patrocinador y actualice la página!";
            }
            else
            {              
              try {

                // Document and user are trimmed. Names, address and reference are trimmed and
                // upper-cased, and the bank name is upper-cased. fechaNac is parsed in the current
                // culture and rewritten as dd/MM/yyyy; an unparsable date throws. Runs of
                // whitespace in the mobile number collapse to one space, so "987  654 321 "
                // becomes "987 654 321".
                Cliente cliente = new Cliente
                            {
                                numeroDoc = numeroDocUd.Trim(),
                                usuario = usuarioUd.Trim(),
                                clave = claveUd,
                                nombre = nombresUd.ToUpper().Trim(),
                                apellidoPat = apellidoPatUd.ToUpper().Trim(),
                                apellidoMat = apellidoMatUd.ToUpper().Trim(),
                                apodo = "",
                                fechaNac = Convert.ToDateTime(fechaNacUd).ToString("dd/MM/yyyy"),
                                sexo = sexoUd,
                                tipoDoc = tipoDocUd,
                                correo = correoUd,
                                telefono = telefonoUd,

                                celular =Regex.Replace(celularUd, @"\s+", " ").Trim(),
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
                                PreRegistro=1,
                                paisTienda = paisUd,
                                archivo_DNI = archivoDNIUd,
                                archivo_Direccion = archivoDireccionUd,
                                Ubigeo = Ubigeo
                            };

                            // Links the chosen package to the registration date sent by the
                            // client.
                            Descuento descuento = new Descuento
                            {
                                IdPackete = paqueteUd,
                                FechaObtencionPackete = fecharegistro
                            };

                            // The affiliation is saved before any period enrollment below.
                            string resultado = ClienteLN.getInstance().RegistrarAfiliacion(cliente, descuento);

                            var listidperiodo = PeriodoLN.getInstance().ListarIdPeriodo();
                            var listaidPeriodoComision = PeriodoLN.getInstance().ListarIdPeriodoComision();

                            // One enrollment per period id returned, using the same commission
                            // parent, client type and sponsor.
                            foreach (var item in listidperiodo)
                            {
                                bool registroestadoCuenta = PeriodoLN.getInstance().RegistroClientePeriodoMultiple(numeroDocUd, factorComision, item.idPeriodo,tipoCliente,patrocinadorUd);
                            }

                            // Each commission period gets three separate registration calls with
                            // identical arguments.
                            foreach (var item in listaidPeriodoComision)
                            {                                
                                PeriodoLN.getInstance().RegistroClientePeriodoMultipleComision(numeroDocUd, factorComision, patrocinadorUd, item.idPeriodoComision, tipoCliente);
                                PeriodoLN.getInstance().RegistroCLientePeriodoMultipleComision_EEUU(numeroDocUd, factorComision, patrocinadorUd, item.idPeriodoComision, tipoCliente);
                                PeriodoLN.getInstance().RegistroCLientePeriodoMultipleComision_Bolivia(numeroDocUd, factorComision, patrocinadorUd, item.idPeriodoComision, tipoCliente);
                            }                                                      
                        }
                        catch (Exception e)
                        {
                            throw e;
                        }
            }          
              
            // An empty string means the save path ran; otherwise it holds the sponsor error.
            return mostrarMensaje;

        }

       
    }
}
