/*
 * Web Forms page that collects a partner's registration data. On the first request it binds the
 * client-type and establishment lists. The country, department, province and district lists come
 * from static page methods, each of which loads a full list and filters it by the parent code. On
 * postback, RegistrarCliente checks the fields one by one in a fixed order and stops at the first
 * failure with a client alert. Once every field passes, it runs the image upload check, copies
 * every field into a Cliente and registers the closing alert.
 */
using Modelos;
using Negocios;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Services;
using System.Data.SqlTypes;
using System.Data;
using System.Globalization;
using System.Web.UI.HtmlControls;

namespace MelroNia
{
    public class EditarSocio : System.Web.UI.Page
    {

        #region Propiedades

        /// <summary>
        /// Fields map by id to server controls in the markup. cboTipoDoc, cboSexo and txtFecNac are
        /// plain HTML controls, so they are read through Items, SelectedIndex and Value rather than
        /// the WebControls selection properties.
        /// </summary>
        protected TextBox txtUsuario;
        protected TextBox txtClave;
        protected System.Web.UI.WebControls.FileUpload fileUpload;

        protected TextBox txtUpLine;
        protected DropDownList cboTipoCliente;
        protected DropDownList cboTipoEstablecimiento;
        protected TextBox txtApodo;
        protected TextBox txtPatrocinador;
        protected TextBox txtNombres;
        protected TextBox txtApPat;
        protected TextBox txtApMat;
        protected System.Web.UI.HtmlControls.HtmlSelect cboTipoDoc;
        protected TextBox txtNroDoc;
        protected System.Web.UI.HtmlControls.HtmlInputText txtFecNac;
        protected System.Web.UI.HtmlControls.HtmlSelect cboSexo;
        protected TextBox txtCorreo;
        protected TextBox txtTelefono;
        protected TextBox txtCelular;
        protected DropDownList cboPais;
        protected DropDownList cboDepartamento;
        protected DropDownList cboProvincia;
        protected DropDownList cboDistrito;
        protected TextBox txtxDireccion;
        protected TextBox txtReferencia;
        protected Button btnRegistrarCliente;
        protected Button Button1;
        protected TextBox txtRuc;
        protected TextBox txtBanco;
        protected TextBox txtCtaDeposito;
        protected TextBox txtCtaDetraccion;
        protected TextBox txtCtaInterbancaria;

        #endregion

        #region Metodos

        protected void Page_Load(object sender, EventArgs e)
        {
            // Binding only on the first request keeps a postback from rebinding the lists, which
            // would reset what the user picked before RegistrarCliente reads it.
            if (!IsPostBack)
            {
                IniciarLlenadoCombo();
                LlenarEstablecimiento();

            }
        }

        //llenar combo
        private void IniciarLlenadoCombo()
        {
            List<TipoCliente> lista = TipoClienteLN.getInstance().ListarTipo();
            cboTipoCliente.DataSource = lista;
            cboTipoCliente.DataTextField = "tipo";
            cboTipoCliente.DataValueField = "IdTipo";
            cboTipoCliente.DataBind();
            // The placeholder is inserted after DataBind so it stays at index 0. Its value "0" is
            // what RegistrarCliente treats as no type chosen.
            cboTipoCliente.Items.Insert(0, new ListItem("SELECCIONE", "0"));
        }
        private void LlenarEstablecimiento()
        {
            List<Cliente> lista = ClienteLN.getInstance().ListaEstablecimientoColombia();
            cboTipoEstablecimiento.DataSource = lista;
            cboTipoEstablecimiento.DataTextField = "apodo";
            // Each option shows a client's apodo and carries that client's numeroDoc, which is the
            // value that ends up in tipoEstablecimiento.
            cboTipoEstablecimiento.DataValueField = "numeroDoc";
            cboTipoEstablecimiento.DataBind();
            // Here "0" means no establishment. The field is optional, and RegistrarCliente turns
            // "0" into an empty string instead of rejecting it.
            cboTipoEstablecimiento.Items.Insert(0, new ListItem("SELECCIONE", "0"));
        }

        //imagenes
        private void GuardarArchivo(HttpPostedFile file)
        {
            // Uploads go to the site's temp folder, which is created on first use.
            string docFolderAttachments = Server.MapPath("~/temp");

            //si no existe el directorio lo crea
            if (!System.IO.Directory.Exists(docFolderAttachments))
            {
                System.IO.Directory.CreateDirectory(docFolderAttachments);
            }

            // GetFileName keeps only the last segment of the posted name, so a browser that sends
            // a full client path still yields a file directly inside temp.
            string urlNewFile = String.Format(@"{0}\{1}", docFolderAttachments, System.IO.Path.GetFileName(file.FileName));
            //validar si el archivo existe
            if (System.IO.File.Exists(urlNewFile))
            {
                // A file with the same name is never overwritten: the user gets the NombreImagen
                // alert and nothing is saved.
                ClientScript.RegisterStartupScript(GetType(), "myalert", "NombreImagen()", true);
                return;
            }

            //guardas en el servidor
            file.SaveAs(urlNewFile);
        }
        private void carga()
        {
            try
            {
                // When no file is posted nothing happens, so the picture is optional.
                if (fileUpload.HasFile)
                {

                    // This starts as the full file name; the next line cuts it to the text after
                    // the last dot and lowercases it. For "Foto.PNG" that gives "png", which
                    // passes. For "foto", which has no dot, LastIndexOf gives -1, so the whole
                    // name is kept and then rejected.
                    string extension = fileUpload.PostedFile.FileName;
                    extension = extension.Substring(extension.LastIndexOf(".") + 1).ToLower();
                    string[] extensionesPermitidas = new string[5] { "jpg", "jpeg", "bmp", "png", "gif" };

                    // Array.IndexOf returns -1 when the extension is not one of the five listed.
                    // That shows the FormatoImagen alert and skips saving.
                    int indice = Array.IndexOf(extensionesPermitidas, extension);
                    if (indice < 0)
                    {

                        ClientScript.RegisterStartupScript(GetType(), "myalert", "FormatoImagen()", true);
                        return;
                    }
                    GuardarArchivo(fileUpload.PostedFile);
                    
                }
            }
            catch (Exception e)
            {

                throw e;
            }
        }

        /// <summary>
        /// Each failed check registers one alert under the same key and returns, so the user sees
        /// only the first missing field per postback. The upload and the Cliente fields are handled
        /// only after every check passes.
        /// </summary>
        protected void RegistrarCliente(object sender, EventArgs e)
        {
            // The visible texts of the sex and document options are kept for the Cliente. The
            // checks below use the document option's value and the sex option's index instead.
            var sexo = cboSexo.Items[cboSexo.SelectedIndex].Text;
            var tipoDoc = cboTipoDoc.Items[cboTipoDoc.SelectedIndex].Text;
            int index = cboSexo.SelectedIndex;
            string intValueSexo = index.ToString();

            string valorTipoDoc = cboTipoDoc.Items[cboTipoDoc.SelectedIndex].Value;
            string tip = cboTipoCliente.SelectedItem.Value.ToString();
            string dep = cboDepartamento.SelectedValue.ToString();
            string pro = cboProvincia.SelectedValue.ToString();
            string dis = cboDistrito.SelectedValue.ToString();

            string vfecN = txtFecNac.Value;
            DateTime fechaActual = DateTime.Now;
            DateTime fechaN;
            // The birth date must match d/M/yyyy exactly, day first and without required leading
            // zeros. Text with dashes or in year-first order fails and leaves fechaValida false.
            bool fechaValida = DateTime.TryParseExact(vfecN, "d/M/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out fechaN);


            if (txtUsuario.Text == "")
            {
                ClientScript.RegisterStartupScript(GetType(), "myalert", "FaltaUsuario()", true);
                return;
            }

            if (tip == "0")
            {
                ClientScript.RegisterStartupScript(GetType(), "myalert", "FaltaTipoCliente()", true);
                return;
            }
            if (txtNombres.Text == "")
            {
                ClientScript.RegisterStartupScript(GetType(), "myalert", "FaltaNombre()", true);
                return;
            }
            // Both surnames are required, so an empty paternal or maternal surname stops here.
            if (txtApPat.Text == "" | txtApMat.Text == "")
            {
                ClientScript.RegisterStartupScript(GetType(), "myalert", "FaltaApellido()", true);
                return;
            }
            if (valorTipoDoc == "0")
            {
                ClientScript.RegisterStartupScript(GetType(), "myalert", "FaltaTipoDoc()", true);
                return;
            }
            if (txtNroDoc.Text == "")
            {
                ClientScript.RegisterStartupScript(GetType(), "myalert", "FaltaDocumento()", true);
                return;
            }
            // The birth date plus 18 years must fall strictly before now. For someone born exactly
            // 18 years ago today, the sum is today at midnight, which is already past, so they
            // pass. Someone born one day later fails until the next day.
            if (!fechaValida || fechaN.AddYears(18) >= fechaActual)
            {
                ClientScript.RegisterStartupScript(GetType(), "myalert", "FaltaFechaNac()", true);
                return;
            }
            // Index 0 is the select's first option and is taken as no sex chosen; any other
            // position passes.
            if (intValueSexo == "0")
            {
                ClientScript.RegisterStartupScript(GetType(), "myalert", "FaltaSexo()", true);
                return;
            }
            if (txtCorreo.Text == "")
            {
                ClientScript.RegisterStartupScript(GetType(), "myalert", "FaltaCorreo()", true);
                return;
            }

            // At each of the three location levels, "0" marks an unselected entry.
            if (dep == "0")
            {
                ClientScript.RegisterStartupScript(GetType(), "myalert", "FaltaDepartamento()", true);
                return;
            }
            if (pro == "0")
            {
                ClientScript.RegisterStartupScript(GetType(), "myalert", "FaltaProvincia()", true);
                return;
            }
            if (dis == "0")
            {
                ClientScript.RegisterStartupScript(GetType(), "myalert", "FaltaDistrito()", true);
                return;
            }
            if (txtxDireccion.Text == "")
            {
                ClientScript.RegisterStartupScript(GetType(), "myalert", "FaltaDireccion()", true);
                return;
            }
            // The upload check runs only once the form is valid. Its format or duplicate-name
            // alert does not stop the code below from running.
            carga();
            string combo_tipoEstablecimiento = cboTipoEstablecimiento.SelectedItem.Value.ToString();
            if (combo_tipoEstablecimiento == "0")
            {
                combo_tipoEstablecimiento = "";
            }

            Cliente cliente = new Cliente();
            cliente.usuario = txtUsuario.Text;
            // clave is filled from the document number, not from txtClave.
            cliente.clave = txtNroDoc.Text;
            cliente.nombre = txtNombres.Text;
            cliente.apellidoPat = txtApPat.Text;
            cliente.apellidoMat = txtApMat.Text;
            cliente.apodo = txtApodo.Text;
            // fechaNac keeps the raw text as typed, not the parsed DateTime.
            cliente.fechaNac = txtFecNac.Value;
            cliente.sexo = sexo;
            cliente.tipoDoc = tipoDoc;
            cliente.numeroDoc = txtNroDoc.Text;
            cliente.correo = txtCorreo.Text;
            cliente.telefono = txtTelefono.Text;
            cliente.celular = txtCelular.Text;
            cliente.departamento = dep;
            cliente.provincia = pro;
            cliente.ditrito = dis;
            cliente.direccion = txtxDireccion.Text;
            cliente.referencia = txtReferencia.Text;
            cliente.nroCtaDetraccion = txtCtaDetraccion.Text;
            cliente.ruc = txtRuc.Text;
            cliente.nombreBanco = txtBanco.Text;
            cliente.nroCtaDeposito = txtCtaDeposito.Text;
            cliente.nroCtaInterbancaria = txtCtaInterbancaria.Text;
            cliente.tipoCliente = tip;
            cliente.patrocinador = txtPatrocinador.Text;
            cliente.upline = txtUpLine.Text;
            cliente.tipoEstablecimiento = combo_tipoEstablecimiento;
            // imagen stores the name as the browser posted it, not the path written under temp.
            cliente.imagen = fileUpload.PostedFile.FileName;
            // The closing alertme script is registered through ScriptManager, unlike the
            // validation alerts, which use ClientScript.
            ScriptManager.RegisterClientScriptBlock(this.Page, this.Page.GetType(), "myalert", "alertme()", true);
        }

        protected void prueba(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// These static page methods feed the cascading location lists. Because they are static
        /// they cannot touch the page's controls.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public static List<Pais> GetPais()
        {
            // An identity Select followed by ToList only returns a shallow copy of the business
            // list.
            List<Pais> lista = PaisLN.getInstance().ListarPais();
            var query = lista.Select(item => item);
            return query.ToList();
        }

        [WebMethod(EnableSession = true)]
        public static List<Departamento> GetDepartamentosByPais(string pais)
        {
            List<Departamento> lista = DepartamentoLN.getInstance().GetDepartamentos();
            // Every call loads all departments and filters them in memory with exact,
            // case-sensitive equality on CodigoPais. An unknown code gives an empty list.
            var query = lista.Where(item => item.CodigoPais == pais);
            return query.ToList();
        }

        [WebMethod(EnableSession = true)]
        public static List<Provincia> GetProvinciaByDepartamento(string departamento)
        {
            List<Provincia> lista = ProvinciaLN.getInstance().GetProvincia();
            // Provinces follow the same pattern: the full list is filtered by CodigoDepartamento.
            var query = lista.Where(item => item.CodigoDepartamento == departamento);
            return query.ToList();
        }

        [WebMethod(EnableSession = true)]
        public static List<Distrito> GetDistritoByProvincia(string provincia)
        {
            List<Distrito> lista = DistritoLN.getInstance().GetDistrito();
            // Districts likewise: the full list is filtered by CodigoProvincia, and an unmatched
            // code returns an empty list.
            var query = lista.Where(item => item.CodigoProvincia == provincia);
            return query.ToList();
        }

        #endregion

    }
}
