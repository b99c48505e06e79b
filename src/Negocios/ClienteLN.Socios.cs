/*
 * Registers, edits, deletes and looks up partner rows in Cliente and the store rows in
 * Establecimiento, with each method opening its own connection from Conexion and closing it when
 * it returns. Both registration paths go through one private insert that numbers the new row and
 * resolves the package id from a package code. The uniqueness checks share one COUNT(*) query and
 * differ only in their condition. Compression is a sequence of calls the caller makes in order:
 * read the directs and the compressed partner's upline data, re-point the directs' Cliente and
 * commission rows, then add a suffix to the compressed partner's document and user.
 */
using Dapper;
using Modelos;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Negocios
{
    public partial class ClienteLN
    {
        private const string CamposCliente = "numeroDoc, usuario, clave, nombre, apellidoPat, apellidoMat, apodo, fechaNac, sexo, tipoDoc, correo, telefono, celular, " +
            "pais, departamento, provincia, ditrito, direccion, referencia, nroCtaDetraccion, ruc, nombreBanco, nroCtaDeposito, nroCtaInterbancaria, " +
            "tipoCliente, patrocinador, upline, tipoEstablecimiento, imagen, FechaRegistro, IdPeruShop, factorComision, paisTienda, Ubigeo, " +
            "CDRPremio, CodigoPostal, PreRegistro, archivo_DNI, archivo_Direccion";

        /// <summary>
        /// Inserts one partner row and returns its new idCliente as text. The package is given by
        /// code: Packete stores the code as passed, while IdPackete is looked up from it and stays
        /// NULL when no Packete row has that code.
        /// </summary>
        private static string InsertarCliente(IDbConnection cn, Cliente cliente, string codigoPackete, string fechaPackete)
        {
            // Ids are compared as integers, not as text. With ids "2" and "10" the maximum is 10
            // and the new id is "11", whereas text ordering would pick "2". An empty table gives 0
            // + 1, so the first id is "1".
            string id = cn.ExecuteScalar<string>("SELECT CAST(IFNULL(MAX(CAST(idCliente AS INTEGER)), 0) + 1 AS TEXT) FROM Cliente");
            // The three Adds supply the placeholders that lie outside the Cliente column list.
            var parametros = new DynamicParameters(cliente);
            parametros.Add("idCliente", id);
            parametros.Add("codigoPackete", codigoPackete);
            parametros.Add("fechaPackete", fechaPackete);
            cn.Execute("INSERT INTO Cliente (idCliente, " + CamposCliente + ", IdPackete, Packete, FechaPackete) VALUES (@idCliente, @" +
                CamposCliente.Replace(", ", ", @") + ", (SELECT IdPackete FROM Packete WHERE Codigo = @codigoPackete), @codigoPackete, @fechaPackete)", parametros);
            return id;
        }

        public bool RegistroCliente(Cliente cliente, Packete packete)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // InsertarCliente returns the text of a number, never null, so this returns true
                // whenever the insert completes. A failing insert comes out as an exception, not
                // as false.
                return InsertarCliente(cn, cliente, packete.Codigo, packete.fechaDescuento) != null;
            }
        }

        public string RegistrarAfiliacion(Cliente cliente, Descuento descuento)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Returns the new id. The discount's IdPackete is used as a Packete code, and
                // FechaObtencionPackete becomes FechaPackete.
                return InsertarCliente(cn, cliente, descuento.IdPackete, descuento.FechaObtencionPackete);
            }
        }

        public bool ActualizarCLiente(Cliente cliente)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Overwrites every listed column from cliente, matched by idCliente, including
                // clave and the three package fields. FechaRegistro, PreRegistro, FechaClave,
                // CDRPremio, CodigoPostal and the two archivo columns keep their stored values.
                // Because FechaClave is untouched, a password changed here does not restart the
                // expiry check in ValidadCaducidadClave.
                return cn.Execute("UPDATE Cliente SET numeroDoc = @numeroDoc, usuario = @usuario, clave = @clave, nombre = @nombre, apellidoPat = @apellidoPat, " +
                    "apellidoMat = @apellidoMat, apodo = @apodo, fechaNac = @fechaNac, sexo = @sexo, tipoDoc = @tipoDoc, correo = @correo, telefono = @telefono, " +
                    "celular = @celular, pais = @pais, departamento = @departamento, provincia = @provincia, ditrito = @ditrito, direccion = @direccion, " +
                    "referencia = @referencia, nroCtaDetraccion = @nroCtaDetraccion, ruc = @ruc, nombreBanco = @nombreBanco, nroCtaDeposito = @nroCtaDeposito, " +
                    "nroCtaInterbancaria = @nroCtaInterbancaria, tipoCliente = @tipoCliente, patrocinador = @patrocinador, upline = @upline, " +
                    "tipoEstablecimiento = @tipoEstablecimiento, imagen = @imagen, IdPeruShop = @IdPeruShop, IdPackete = @IdPackete, Packete = @Packete, " +
                    "FechaPackete = @FechaPackete, factorComision = @factorComision, paisTienda = @paisTienda, Ubigeo = @Ubigeo WHERE idCliente = @idCliente", cliente) > 0;
            }
        }

        public bool EliminarCliente(string idCliente, int idPackete)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // The partner's rows in the period, commission, retention and security-question
                // tables are removed by idCliente in one batch, before the partner row itself.
                cn.Execute("DELETE FROM PeriodoCliente WHERE idCliente = @idCliente; DELETE FROM PeriodoComisionCliente WHERE idCliente = @idCliente; " +
                    "DELETE FROM RetencionSocio WHERE idCliente = @idCliente; DELETE FROM PreguntaSeguridad WHERE idCliente = @idCliente", new { idCliente });
                // The result reports only whether the Cliente row existed.
                return cn.Execute("DELETE FROM Cliente WHERE idCliente = @idCliente", new { idCliente }) > 0;
            }
        }

        public List<Cliente> ListarCliente()
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // The numeric cast puts "10" after "9".
                return cn.Query<Cliente>("SELECT * FROM Cliente ORDER BY CAST(idCliente AS INTEGER)").ToList();
            }
        }

        public List<Cliente> ListarCliente100()
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Because InsertarCliente numbers rows one past the highest id, these are the 100
                // most recently inserted partners, newest first.
                return cn.Query<Cliente>("SELECT * FROM Cliente ORDER BY CAST(idCliente AS INTEGER) DESC LIMIT 100").ToList();
            }
        }

        public List<Cliente> ListarClienteFiltrado(string documento, string datos)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // The document must start with the given text, while the names only need to
                // contain it anywhere in "nombre apellidoPat apellidoMat". Null or blank arguments
                // become "", so the pattern for that argument is '%' alone. For example, ("12",
                // "ana") matches document "12345" with nombre "Ana", since SQLite's LIKE ignores
                // case for ASCII letters.
                return cn.Query<Cliente>("SELECT * FROM Cliente WHERE numeroDoc LIKE @documento || '%' " +
                    "AND (IFNULL(nombre, '') || ' ' || IFNULL(apellidoPat, '') || ' ' || IFNULL(apellidoMat, '')) LIKE '%' || @datos || '%' ORDER BY CAST(idCliente AS INTEGER)",
                    new { documento = (documento ?? "").Trim(), datos = (datos ?? "").Trim() }).ToList();
            }
        }

        public List<Cliente> ListarClientePorIdCliente(string idCliente)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Query<Cliente>("SELECT * FROM Cliente WHERE idCliente = @idCliente", new { idCliente }).ToList();
            }
        }

        public List<Cliente> DNIEXISTE(string documento)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Both sides are trimmed, so spaces stored around a document do not hide a match.
                // The caller tests whether the list is empty.
                return cn.Query<Cliente>("SELECT * FROM Cliente WHERE TRIM(numeroDoc) = TRIM(@documento)", new { documento }).ToList();
            }
        }

        public List<Cliente> UsuarioExiste(string usuario)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Ignores case and surrounding spaces on both sides.
                return cn.Query<Cliente>("SELECT * FROM Cliente WHERE UPPER(TRIM(usuario)) = UPPER(TRIM(@usuario))", new { usuario }).ToList();
            }
        }

        public Cliente ValidarPatrocinador(string patrocinador)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Never returns null: an unknown sponsor yields a Cliente whose only set field is
                // an empty numeroDoc.
                return cn.Query<Cliente>("SELECT * FROM Cliente WHERE TRIM(numeroDoc) = TRIM(@patrocinador)", new { patrocinador })
                    .FirstOrDefault() ?? new Cliente { numeroDoc = "" };
            }
        }

        private static int Contar(string condicion, object parametros)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // The condition is joined into the SQL text; callers pass fixed fragments and bind
                // their values through parametros.
                return cn.ExecuteScalar<int>("SELECT COUNT(*) FROM Cliente WHERE " + condicion, parametros);
            }
        }

        public int ValidarCantidadUsuario(string usuario)
        {
            // Ignores case but, unlike UsuarioExiste, does not trim.
            return Contar("UPPER(usuario) = UPPER(@usuario)", new { usuario });
        }

        public int ValidarCantidadDocumento(string documento)
        {
            return Contar("numeroDoc = @documento", new { documento });
        }

        public int ValidarCantidadCorreo(string correo)
        {
            // Compares e-mails in lower case, so "A@x" and "a@x" count as the same.
            return Contar("LOWER(correo) = LOWER(@correo)", new { correo });
        }

        public int ValidarCantidadCelular(string celular)
        {
            return Contar("celular = @celular", new { celular });
        }

        public int ValidarUsuarioUpdateDatos(string usuario, string idCliente)
        {
            // Leaves the partner's own row out, so keeping an unchanged user during an edit counts
            // 0.
            return Contar("UPPER(usuario) = UPPER(@usuario) AND idCliente <> @idCliente", new { usuario, idCliente });
        }

        public int ValidarDocumentoUpdateDatos(string documento, string idCliente)
        {
            return Contar("numeroDoc = @documento AND idCliente <> @idCliente", new { documento, idCliente });
        }

        // "Clave Vencida" when the partner never chose its password (given at registration) or chose it over six months ago.
        public string ValidadCaducidadClave(string idCliente)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                DateTime? fecha = cn.Query<DateTime?>("SELECT FechaClave FROM Cliente WHERE idCliente = @idCliente", new { idCliente }).FirstOrDefault();
                // A missing row and a never-set FechaClave both read as null and give "Clave
                // Vencida". A date seven months back falls before now minus six months and also
                // expires.
                return fecha == null || fecha.Value < DateTime.Now.AddMonths(-6) ? "Clave Vencida" : "Clave Vigente";
            }
        }

        public string ValidadPreguntasSeguridadUsuario(string idCliente)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // "Existe" as soon as at least one question row exists for the partner.
                return cn.ExecuteScalar<int>("SELECT COUNT(*) FROM PreguntaSeguridad WHERE idCliente = @idCliente", new { idCliente }) > 0 ? "Existe" : "No Existe";
            }
        }

        // EditarPerfil: the partner's own password, and its security question and answer.
        public bool ActualizarClaveYPregunta(string idCliente, string clave, string pregunta, string respuesta)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Replaces an existing row only where the new one clashes with a unique key of
                // PreguntaSeguridad; otherwise it adds a row.
                cn.Execute("INSERT OR REPLACE INTO PreguntaSeguridad (idCliente, Pregunta, Respuesta) VALUES (@idCliente, @pregunta, @respuesta)",
                    new { idCliente, pregunta, respuesta });
                // Setting FechaClave to now restarts the six-month window. The bool reflects only
                // this update, and the question is already stored even when no partner matches.
                return cn.Execute("UPDATE Cliente SET clave = @clave, FechaClave = @fecha WHERE idCliente = @idCliente",
                    new { idCliente, clave, fecha = DateTime.Now }) > 0;
            }
        }

        // Stores (establecimientos): all of them, and those that hand out prizes.
        public List<Cliente> ListaEstablecimiento()
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Store rows are mapped onto Cliente through the four selected columns.
                return cn.Query<Cliente>("SELECT IdPeruShop, apodo, numeroDoc, ruc FROM Establecimiento ORDER BY apodo").ToList();
            }
        }

        public List<Cliente> ListaEstablecimientoColombia()
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // The same rows as ListaEstablecimiento, ordered by IdPeruShop instead of apodo.
                return cn.Query<Cliente>("SELECT IdPeruShop, apodo, numeroDoc, ruc FROM Establecimiento ORDER BY IdPeruShop").ToList();
            }
        }

        public List<Cliente> ListaEstablecimientoPremio()
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Query<Cliente>("SELECT IdPeruShop, apodo, numeroDoc, ruc FROM Establecimiento WHERE Premio = 1 ORDER BY apodo").ToList();
            }
        }

        public bool ActualizarDniCDR(string documento, string idPeruShop)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // True when a store with that IdPeruShop exists.
                return cn.Execute("UPDATE Establecimiento SET numeroDoc = @documento WHERE IdPeruShop = @idPeruShop", new { documento, idPeruShop }) > 0;
            }
        }

        public bool ResetearEstablecimientoFavorito(string documento)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // tipoEstablecimiento holds a document here: every partner whose value equals it
                // is cleared. Returns false when no partner had it.
                return cn.Execute("UPDATE Cliente SET tipoEstablecimiento = '' WHERE tipoEstablecimiento = @documento", new { documento }) > 0;
            }
        }

        // The sponsor's directs, as upline choices (name and document).
        public List<Cliente> ListarUpline(string documento)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Query<Cliente>("SELECT numeroDoc, nombre || ' ' || IFNULL(apellidoPat, '') || ' ' || IFNULL(apellidoMat, '') AS nombre FROM Cliente " +
                    "WHERE patrocinador = @documento ORDER BY nombre", new { documento = documento.Trim() }).ToList();
            }
        }

        // The same, leaving out directs whose own pre-registration is still pending.
        public List<Cliente> ListarUplinePreRegistro(string documento)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // A NULL PreRegistro counts as not pre-registered.
                return cn.Query<Cliente>("SELECT numeroDoc, nombre || ' ' || IFNULL(apellidoPat, '') || ' ' || IFNULL(apellidoMat, '') AS nombre FROM Cliente " +
                    "WHERE patrocinador = @documento AND IFNULL(PreRegistro, 0) = 0 ORDER BY nombre", new { documento = documento.Trim() }).ToList();
            }
        }

        public List<Cliente.ClientePreRegistro> ListarClientesPreRegistro(string documento)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Lists only rows with PreRegistro exactly 1, so NULL is excluded. Unlike the two
                // queries above, the document is not trimmed. Each row carries a "document - name
                // surname" label and its package code.
                return cn.Query<Cliente.ClientePreRegistro>("SELECT idCliente AS IdCliente, Packete AS IdPaquete, numeroDoc || ' - ' || nombre || ' ' || IFNULL(apellidoPat, '') AS CboPreregistro, tipoCliente AS TipoCliente FROM Cliente " +
                    "WHERE patrocinador = @documento AND PreRegistro = 1 ORDER BY CAST(idCliente AS INTEGER)", new { documento }).ToList();
            }
        }

        public bool ActualizarDatosPreregistro(string upline, string tipoCliente, string packete, string idCliente)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // The package code is stored as given and IdPackete is resolved from it, becoming
                // NULL for an unknown code. PreRegistro is left unchanged.
                return cn.Execute("UPDATE Cliente SET upline = @upline, tipoCliente = @tipoCliente, Packete = @packete, " +
                    "IdPackete = (SELECT IdPackete FROM Packete WHERE Codigo = @packete) WHERE idCliente = @idCliente",
                    new { upline, tipoCliente, packete, idCliente }) > 0;
            }
        }

        // Compression: the partner's directs move up to its own upline, sponsor and commission factor.
        public List<Cliente.Compresion.Directos> ListarDirectoSocios(string documento)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Query<Cliente.Compresion.Directos>("SELECT tipoCliente AS TipoCliente, numeroDoc AS Documento FROM Cliente WHERE patrocinador = @documento",
                    new { documento }).ToList();
            }
        }

        public List<Cliente.Compresion.DocumentoUP> ListarDocumentoUP(string documento)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // The LEFT JOIN still returns the row when the upline has no Cliente row, with
                // IdUpline null. This matches the unmarked document, so it must run before
                // MarcarComprimido adds the suffix.
                return cn.Query<Cliente.Compresion.DocumentoUP>("SELECT c.upline AS Upline, u.idCliente AS IdUpline, c.patrocinador AS Patrocinador, " +
                    "c.factorComision AS FactorComision FROM Cliente c LEFT JOIN Cliente u ON u.numeroDoc = c.upline WHERE c.numeroDoc = @documento",
                    new { documento }).ToList();
            }
        }

        public bool ActualizarMapaRedComisionCompresion(string upline, string idUpline, string documentoDirecto, string documentoComprimido)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Only commission rows whose factor is the compressed partner move, in every
                // period, since there is no period filter.
                return cn.Execute("UPDATE PeriodoComisionCliente SET factorComision = @upline WHERE numeroDoc = @documentoDirecto AND factorComision = @documentoComprimido",
                    new { upline, documentoDirecto, documentoComprimido }) > 0;
            }
        }

        public bool ActualizarDatos_Directos_Compresion(string upline, string patrocinador, string factorComision, string documentoDirecto, string documentoComprimido)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // The patrocinador condition makes this touch only directs still under the
                // compressed partner. A repeated call finds no row and returns false.
                return cn.Execute("UPDATE Cliente SET upline = @upline, patrocinador = @patrocinador, factorComision = @factorComision " +
                    "WHERE numeroDoc = @documentoDirecto AND patrocinador = @documentoComprimido",
                    new { upline, patrocinador, factorComision, documentoDirecto, documentoComprimido }) > 0;
            }
        }

        // The compressed partner keeps its row with a marked document and user ("-C" socio, "-CI" consultant or CI), freeing the originals.
        private static bool MarcarComprimido(string idCliente, string marca)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // For example "12345" becomes "12345-C" and user "ana" becomes "ana-C", so the
                // exact-match document and user checks no longer find the original values. Running
                // it twice gives "12345-C-C".
                return cn.Execute("UPDATE Cliente SET numeroDoc = numeroDoc || @marca, usuario = usuario || @marca WHERE idCliente = @idCliente",
                    new { idCliente, marca }) > 0;
            }
        }

        public bool ActualizarDocumentoSocioComprimido(string idCliente)
        {
            return MarcarComprimido(idCliente, "-C");
        }

        public bool ActualizarDocumento_Consultor_CI_Comprimido(string idCliente)
        {
            return MarcarComprimido(idCliente, "-CI");
        }
    }
}
