CREATE TABLE IF NOT EXISTS TipoCliente (
    IdTipo TEXT PRIMARY KEY,
    tipo TEXT
);

CREATE TABLE IF NOT EXISTS Cliente (
    idCliente TEXT PRIMARY KEY,
    numeroDoc TEXT UNIQUE,
    usuario TEXT UNIQUE,
    clave TEXT,
    nombre TEXT,
    apellidoPat TEXT,
    apellidoMat TEXT,
    apodo TEXT,
    fechaNac TEXT,
    sexo TEXT,
    tipoDoc TEXT,
    correo TEXT,
    telefono TEXT,
    celular TEXT,
    pais TEXT,
    departamento TEXT,
    provincia TEXT,
    ditrito TEXT,
    direccion TEXT,
    referencia TEXT,
    nroCtaDetraccion TEXT,
    ruc TEXT,
    nombreBanco TEXT,
    nroCtaDeposito TEXT,
    nroCtaInterbancaria TEXT,
    tipoCliente TEXT,
    patrocinador TEXT,
    upline TEXT,
    tipoEstablecimiento TEXT,
    imagen TEXT,
    FechaRegistro TEXT,
    IdPeruShop TEXT,
    IdPackete INTEGER,
    Packete TEXT,
    FechaPackete TEXT,
    factorComision TEXT,
    paisTienda TEXT,
    Ubigeo TEXT,
    CDRPremio TEXT,
    CodigoPostal TEXT,
    PreRegistro INTEGER,
    archivo_DNI TEXT,
    archivo_Direccion TEXT,
    FechaClave DATETIME
);

CREATE TABLE IF NOT EXISTS PERIODOCDR (
    IdPeriodo INTEGER PRIMARY KEY AUTOINCREMENT,
    Descripcion TEXT,
    FechaInicio TEXT,
    FechaFin TEXT
);

CREATE TABLE IF NOT EXISTS ComisionLineaCDR (
    IDPeriodoCDR INTEGER,
    DniCDR TEXT,
    Comision DOUBLE,
    LineaCredito DOUBLE
);

CREATE TABLE IF NOT EXISTS Modificaciones (
    IdModificacion INTEGER PRIMARY KEY AUTOINCREMENT,
    Usuario TEXT,
    Fecha DATETIME,
    Accion TEXT,
    Detalle TEXT
);

CREATE TABLE IF NOT EXISTS Pais (
    Codigo TEXT PRIMARY KEY,
    Nombre TEXT
);

CREATE TABLE IF NOT EXISTS LineaCDR (
    idLinea TEXT PRIMARY KEY,
    nombreLinea TEXT
);

CREATE TABLE IF NOT EXISTS InversionCDR (
    IdInversion INTEGER PRIMARY KEY AUTOINCREMENT,
    Fecha DATETIME,
    Monto DECIMAL,
    DNICDR TEXT,
    IdInicial TEXT,
    TipoCompra INTEGER
);

CREATE TABLE IF NOT EXISTS SerieCDR (
    IdSerie INTEGER PRIMARY KEY AUTOINCREMENT,
    DNICDR TEXT UNIQUE,
    Serie TEXT
);

CREATE TABLE IF NOT EXISTS PorcentajeLineaCDR (
    IdLineaCDR INTEGER PRIMARY KEY AUTOINCREMENT,
    IdLinea TEXT,
    CDRPS TEXT,
    Porcentaje DOUBLE
);

CREATE TABLE IF NOT EXISTS PromocionPDF (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Nombre TEXT,
    Vigencia TEXT,
    Archivo TEXT,
    Pais TEXT
);

CREATE TABLE IF NOT EXISTS PremioPDF (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Nombre TEXT,
    Vigencia TEXT,
    Archivo TEXT,
    Pais TEXT
);

INSERT OR IGNORE INTO Pais (Codigo, Nombre) VALUES ('01', 'PERU'), ('02', 'BOLIVIA');

INSERT OR IGNORE INTO LineaCDR (idLinea, nombreLinea) VALUES ('01', 'NUTRICION'), ('02', 'CUIDADO PERSONAL'), ('03', 'BEBIDAS');

INSERT OR IGNORE INTO TipoCliente (IdTipo, tipo) VALUES
    ('03', 'ELITE'), ('05', 'CONSULTOR'), ('06', 'SOCIO EMPRESARIAL'), ('07', 'CDR'),
    ('08', 'CONSULTOR INDEPENDIENTE'), ('09', 'CDR EMPRESARIAL'), ('10', 'ADMINISTRADOR');

INSERT OR IGNORE INTO Cliente (idCliente, numeroDoc, usuario, clave, nombre, apellidoPat, apellidoMat, apodo, tipoDoc, correo, pais, paisTienda, tipoCliente, FechaRegistro) VALUES
    ('1', '10000001', 'ADMIN1', 'Admin2027', 'ADMINISTRADOR', 'UNO', '', 'ADMIN1', '1', 'admin1@localhost', '01', '01', '10', '01/01/2027'),
    ('2', '40000001', 'ADMIN2', 'Admin2027', 'ADMINISTRADOR', 'DOS', '', 'ADMIN2', '1', 'admin2@localhost', '01', '01', '10', '01/01/2027'),
    ('3', '00000001', 'ADMIN3', 'Admin2027', 'ADMINISTRADOR', 'TRES', '', 'ADMIN3', '1', 'admin3@localhost', '01', '01', '10', '01/01/2027'),
    ('4', '45750970', 'ADMIN4', 'Admin2027', 'ADMINISTRADOR', 'CUATRO', '', 'ADMIN4', '1', 'admin4@localhost', '02', '02', '10', '01/01/2027');

-- Socios: administración de socios y CDR, pre-registro, perfil
-- Cliente.FechaClave: when the partner last chose its password on EditarPerfil (NULL: given by someone else).
CREATE TABLE IF NOT EXISTS PreguntaSeguridad (
    idCliente TEXT PRIMARY KEY,
    Pregunta TEXT,
    Respuesta TEXT
);

CREATE TABLE IF NOT EXISTS Packete (
    IdPackete INTEGER PRIMARY KEY,
    Codigo TEXT UNIQUE,
    _Packete TEXT,
    Descuento TEXT,
    Puntos DOUBLE
);

-- The stores (establecimientos); numeroDoc is the DNI of the CDR that runs it.
CREATE TABLE IF NOT EXISTS Establecimiento (
    IdPeruShop TEXT PRIMARY KEY,
    apodo TEXT,
    numeroDoc TEXT,
    ruc TEXT,
    Premio INTEGER,
    Delivery INTEGER DEFAULT 0
);

CREATE TABLE IF NOT EXISTS Departamento (
    Codigo TEXT PRIMARY KEY,
    Nombre TEXT,
    CodigoPais TEXT
);

CREATE TABLE IF NOT EXISTS Provincia (
    Codigo TEXT PRIMARY KEY,
    Nombre TEXT,
    CodigoDepartamento TEXT
);

CREATE TABLE IF NOT EXISTS Distrito (
    Codigo TEXT PRIMARY KEY,
    Nombre TEXT,
    CodigoProvincia TEXT
);

CREATE TABLE IF NOT EXISTS Periodo (
    idPeriodo INTEGER PRIMARY KEY AUTOINCREMENT,
    nombre TEXT,
    fechaInicio TEXT,
    fechaFin TEXT
);

CREATE TABLE IF NOT EXISTS PeriodoComision (
    idPeriodoComision INTEGER PRIMARY KEY AUTOINCREMENT,
    nombre TEXT,
    fechaInicio TEXT,
    fechaFin TEXT
);

-- Points and commission periods, which no page creates: one a month, from a year before the database is created to two years after.
WITH RECURSIVE Mes(i, inicio) AS (SELECT 0, date('now', 'start of month', '-12 months') UNION ALL SELECT i + 1, date(inicio, '+1 month') FROM Mes WHERE i < 36),
Datos AS (SELECT trim(substr('Enero     Febrero   Marzo     Abril     Mayo      Junio     Julio     Agosto    SeptiembreOctubre   Noviembre Diciembre ', strftime('%m', inicio) * 10 - 9, 10)) || ' ' || strftime('%Y', inicio) AS nombre,
    '1/' || (strftime('%m', inicio) + 0) || '/' || strftime('%Y', inicio) AS fechaInicio,
    (strftime('%d', date(inicio, '+1 month', '-1 day')) + 0) || '/' || (strftime('%m', inicio) + 0) || '/' || strftime('%Y', inicio) AS fechaFin FROM Mes)
INSERT INTO Periodo (nombre, fechaInicio, fechaFin) SELECT nombre, fechaInicio, fechaFin FROM Datos WHERE NOT EXISTS (SELECT 1 FROM Periodo);

INSERT INTO PeriodoComision (nombre, fechaInicio, fechaFin) SELECT nombre, fechaInicio, fechaFin FROM Periodo WHERE NOT EXISTS (SELECT 1 FROM PeriodoComision) ORDER BY idPeriodo;

-- A partner's row in each points period, with its points (PP personal points, VP personal volume, VR network volume,
-- VG general volume, VQ qualified volume) and its rank in that period.
CREATE TABLE IF NOT EXISTS PeriodoCliente (
    idPeriodo INTEGER,
    idCliente TEXT,
    numeroDoc TEXT,
    factorComision TEXT,
    tipoCliente TEXT,
    patrocinador TEXT,
    PP DOUBLE DEFAULT 0,
    VP DOUBLE DEFAULT 0,
    VIP DOUBLE DEFAULT 0,
    VR DOUBLE DEFAULT 0,
    VG DOUBLE DEFAULT 0,
    VPR DOUBLE DEFAULT 0,
    VQ DOUBLE DEFAULT 0,
    rango TEXT DEFAULT 'NO ACTIVO',
    idRango INTEGER DEFAULT 0,
    MaximoRango TEXT DEFAULT '',
    idPatrocinador TEXT,
    LineaCalificada INTEGER DEFAULT 0,
    IdMaximoRango INTEGER DEFAULT 0
);

-- A partner's rows in each commission period: Pais '01' general, '02' Bolivia, '08' EEUU; the commissions credited:
-- unilevel (COMUNI, by level NIVEL1-5), affiliation (COMAFI, by level AFI1-5), bronze, marketing and schooling bonuses;
-- VIP the purchases' points and Corazones their hearts.
CREATE TABLE IF NOT EXISTS PeriodoComisionCliente (
    idPeriodoComision INTEGER,
    Pais TEXT,
    idCliente TEXT,
    numeroDoc TEXT,
    factorComision TEXT,
    patrocinador TEXT,
    tipoCliente TEXT,
    COMUNI DOUBLE DEFAULT 0,
    NIVEL1 DOUBLE DEFAULT 0,
    NIVEL2 DOUBLE DEFAULT 0,
    NIVEL3 DOUBLE DEFAULT 0,
    NIVEL4 DOUBLE DEFAULT 0,
    NIVEL5 DOUBLE DEFAULT 0,
    COMAFI DOUBLE DEFAULT 0,
    AFI1 DOUBLE DEFAULT 0,
    AFI2 DOUBLE DEFAULT 0,
    AFI3 DOUBLE DEFAULT 0,
    AFI4 DOUBLE DEFAULT 0,
    AFI5 DOUBLE DEFAULT 0,
    COMBRONCE DOUBLE DEFAULT 0,
    COMMERCADEO DOUBLE DEFAULT 0,
    COMESCOLARIDAD DOUBLE DEFAULT 0,
    VIP DOUBLE DEFAULT 0,
    Corazones DOUBLE DEFAULT 0,
    EvalTiburon INTEGER DEFAULT 0
);

CREATE TABLE IF NOT EXISTS RetencionSocio (
    idPeriodoComision INTEGER,
    idCliente TEXT,
    numeroDoc TEXT,
    Retencion DOUBLE
);

-- The purchase tickets given out (AUTOINCREMENT: a deleted purchase's number is not given again).
CREATE TABLE IF NOT EXISTS NumeroTicket (
    Numero INTEGER PRIMARY KEY AUTOINCREMENT
);

-- A purchase (Compra.CodCliente is stored as IdCliente). Estado: 1 waiting for its payment, 2 paid.
-- TipoPago: '01' bank collection ticket (BBVA, ASBANC), '04' PagoEfectivo, '10' Tupay, others paid at the shop.
-- IdopPeruShop: the order number the order web service gave; FechaPagada (yyyyMMdd) and NumOperacion: the bank's payment.
CREATE TABLE IF NOT EXISTS Compra (
    Ticket TEXT PRIMARY KEY,
    IdCliente TEXT,
    DireccionRUC TEXT,
    IdopPeruShop TEXT,
    Cantidad INTEGER,
    MontoTotal DOUBLE,
    PuntosTotal DOUBLE,
    Corazones DOUBLE,
    PuntosTotalPromo DOUBLE,
    MontoAPagar DOUBLE,
    FechaPago DATETIME,
    FechaStock DATETIME,
    FechaExpiracionRecaudo DATETIME,
    FechaDeposito DATETIME,
    Estado INTEGER,
    TipoPago TEXT,
    idTipoCompra TEXT,
    TipoCompra TEXT,
    DepositoTotal DOUBLE,
    DepositoFraccionado DOUBLE,
    Despacho TEXT,
    montoComision DOUBLE,
    montoComisionCI DOUBLE,
    IdPromo TEXT,
    cantPromo INTEGER,
    cantRegalo INTEGER,
    puntosGastados DOUBLE,
    IdPago TEXT,
    Transaction_Date TEXT,
    Merchant TEXT,
    Id_Unico TEXT,
    Transaction_ID TEXT,
    CardS TEXT,
    Aauthorization_Code TEXT,
    AMOUNT TEXT,
    CURRENCY TEXT,
    BRAND TEXT,
    STATUSS TEXT,
    ACTION_DESCRIPTION TEXT,
    NotaDelivery TEXT,
    NotaPS TEXT,
    Comprobante TEXT,
    Ruc TEXT,
    PaqueteSocio TEXT,
    PaquetePosterior TEXT,
    IDP INTEGER,
    FechaPagada TEXT,
    NumOperacion TEXT,
    FechaEnvioPS DATETIME
);

CREATE TABLE IF NOT EXISTS DatosPersonalesCDR (
    DniCDR TEXT,
    Nombres TEXT,
    ApellidoPat TEXT,
    ApellidoMat TEXT,
    Documento TEXT
);

CREATE TABLE IF NOT EXISTS LimiteSD (
    DNICDR TEXT,
    Limite DOUBLE,
    Estado INTEGER
);

INSERT OR IGNORE INTO TipoCliente (IdTipo, tipo) VALUES ('01', 'SOCIO');

INSERT OR IGNORE INTO Packete (IdPackete, Codigo, _Packete) VALUES (1, '01', 'BASICO'), (2, '05', 'CONSULTOR'), (3, '06', 'ELITE');

INSERT OR IGNORE INTO Establecimiento (IdPeruShop, apodo, numeroDoc, ruc, Premio) VALUES
    ('PS01', 'TIENDA LIMA', '', '20100000001', 1), ('PS02', 'TIENDA LA PAZ', '', '1000000001', 0);

INSERT OR IGNORE INTO Departamento (Codigo, Nombre, CodigoPais) VALUES
    ('0115', 'LIMA', '01'), ('0104', 'AREQUIPA', '01'), ('0202', 'LA PAZ', '02'), ('0207', 'SANTA CRUZ', '02');

INSERT OR IGNORE INTO Provincia (Codigo, Nombre, CodigoDepartamento) VALUES
    ('011501', 'LIMA', '0115'), ('010401', 'AREQUIPA', '0104'), ('020201', 'MURILLO', '0202'), ('020701', 'ANDRES IBANEZ', '0207');

INSERT OR IGNORE INTO Distrito (Codigo, Nombre, CodigoProvincia) VALUES
    ('01150101', 'LIMA', '011501'), ('01150122', 'MIRAFLORES', '011501'), ('01040101', 'AREQUIPA', '010401'),
    ('02020101', 'LA PAZ', '020201'), ('02070101', 'SANTA CRUZ DE LA SIERRA', '020701');

-- Productos y promociones
CREATE TABLE IF NOT EXISTS Producto (
    IdProducto TEXT PRIMARY KEY,
    Linea TEXT,
    UnidadMedida TEXT,
    Contenido TEXT,
    Descripcion TEXT,
    UnidadPresentacion INTEGER,
    IdPresentacion TEXT,
    PrecioUnitario DECIMAL,
    Puntos DECIMAL,
    Paquete TEXT,
    precioCDR DECIMAL,
    Promocion INTEGER,
    PuntosPromocion DECIMAL,
    LineaCDR TEXT,
    Corazones DECIMAL,
    Canal TEXT,
    Pais TEXT,
    Peso DOUBLE
);

CREATE TABLE IF NOT EXISTS ProductoPais (
    IdProductoxPais TEXT PRIMARY KEY,
    IdProducto TEXT,
    Nombre TEXT,
    IdProductoPeruShop TEXT,
    Foto TEXT,
    Pais TEXT,
    Prod_Promo INTEGER
);

CREATE TABLE IF NOT EXISTS StockCDR (
    IdStock INTEGER PRIMARY KEY AUTOINCREMENT,
    DNICDR TEXT,
    IDProducto TEXT,
    IDPS TEXT,
    Imagen TEXT,
    Cantidad INTEGER,
    IDProductoXPais TEXT,
    ControlStock INTEGER,
    ProdPromo INTEGER,
    Pais TEXT
);

CREATE TABLE IF NOT EXISTS LineaProducto (
    idLinea TEXT PRIMARY KEY,
    nombreLinea TEXT
);

CREATE TABLE IF NOT EXISTS Presentacion (
    idPresentacion TEXT PRIMARY KEY,
    nombrePresentacion TEXT
);

CREATE TABLE IF NOT EXISTS PaqueteNatura (
    idPaquete TEXT PRIMARY KEY,
    nombrePaquete TEXT
);

CREATE TABLE IF NOT EXISTS ReglasProductoVD (
    IdRegla INTEGER PRIMARY KEY AUTOINCREMENT,
    Pais TEXT,
    UnidadesConsultor INTEGER,
    PeriodoConsultor INTEGER,
    AntiguedadConsultor INTEGER,
    UnidadesPatrocinador INTEGER,
    PeriodoPatrocinador INTEGER,
    AntiguedadPatrocinador INTEGER
);

CREATE TABLE IF NOT EXISTS Regla_X_Producto (
    IdRegla INTEGER,
    IdProductoXPais TEXT
);

CREATE TABLE IF NOT EXISTS PromocionUnica (
    IdPromo INTEGER PRIMARY KEY AUTOINCREMENT,
    ProductoPais TEXT,
    FechaInicio TEXT,
    FechaFin TEXT,
    Estado INTEGER,
    Cantidad INTEGER
);

CREATE TABLE IF NOT EXISTS PromoUnica_TC (
    IdPromo INTEGER PRIMARY KEY AUTOINCREMENT,
    Pais TEXT,
    Maximo_uni INTEGER,
    Estado INTEGER
);

CREATE TABLE IF NOT EXISTS PromoUnica_TC_X_Producto (
    IdPromo INTEGER,
    IdProductoXPais TEXT
);

CREATE TABLE IF NOT EXISTS PromoUnica_Paquete (
    IdPromoU INTEGER PRIMARY KEY AUTOINCREMENT,
    IdProductoXPais TEXT,
    Pais TEXT,
    Maximo_uni INTEGER,
    Obligatorio INTEGER,
    Estado INTEGER
);

CREATE TABLE IF NOT EXISTS PromoUnica_by_TCliente (
    IdPromoU INTEGER,
    TipoCliente TEXT
);

CREATE TABLE IF NOT EXISTS PromoUnica_by_TCompra (
    IdPromoU INTEGER,
    TipoCompra TEXT
);

INSERT OR IGNORE INTO LineaProducto (idLinea, nombreLinea) VALUES ('01', 'NUTRICION'), ('02', 'CUIDADO PERSONAL'), ('03', 'BEBIDAS'), ('04', 'BEAUTY PLUS');

INSERT OR IGNORE INTO Presentacion (idPresentacion, nombrePresentacion) VALUES ('01', 'UNIDAD'), ('02', 'CAJA'), ('03', 'FRASCO'), ('04', 'SOBRE');

INSERT OR IGNORE INTO PaqueteNatura (idPaquete, nombrePaquete) VALUES ('00', 'SIN PAQUETE'), ('01', 'PAQUETE BASICO'), ('02', 'PAQUETE EMPRESARIAL');

-- Configuración de los CDR

CREATE TABLE IF NOT EXISTS FechaPedidoComisionCDR (
    ID_Pedido INTEGER PRIMARY KEY,
    FechaInicio TEXT,
    FechaFin TEXT
);

CREATE TABLE IF NOT EXISTS SustraccionInversion (
    ID_sustraccion INTEGER PRIMARY KEY AUTOINCREMENT,
    DNI_CDR TEXT,
    Sustraccion DOUBLE,
    Observacion TEXT
);

CREATE TABLE IF NOT EXISTS Horas_Limite_YW (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    NombreYW TEXT,
    Horas INTEGER
);

CREATE TABLE IF NOT EXISTS MontosValidacion (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Monto DOUBLE,
    Descripcion TEXT
);

INSERT OR IGNORE INTO FechaPedidoComisionCDR (ID_Pedido, FechaInicio, FechaFin) VALUES (1, '', '');

-- Autocompletado: registration, look-ups, reports, scheduled tasks and SMS
-- Each run of the scheduled tasks Tarea1..7.
CREATE TABLE IF NOT EXISTS EjecucionTarea (
    IdEjecucion INTEGER PRIMARY KEY AUTOINCREMENT,
    Tarea TEXT,
    Fecha DATETIME
);

-- The SMS of the mass mailing waiting to be sent (Masivo).
CREATE TABLE IF NOT EXISTS MensajeMasivo (
    IdMensaje INTEGER PRIMARY KEY AUTOINCREMENT,
    Numero TEXT,
    Mensaje TEXT
);

-- The id the order web service gave to each invoicing holder (document or RUC).
CREATE TABLE IF NOT EXISTS IdRuc (
    Documento TEXT PRIMARY KEY,
    IdRuc TEXT,
    Fecha DATETIME
);

-- Each paid purchase's commission amount (Compra.montoComision) in the commission period of its payment (actualizarComisiones).
CREATE TABLE IF NOT EXISTS ComisionCompra (
    IdComision INTEGER PRIMARY KEY AUTOINCREMENT,
    Documento TEXT,
    FactorComision TEXT,
    Patrocinador TEXT,
    Paquete TEXT,
    Monto DOUBLE,
    IdTipoCompra TEXT,
    TipoCliente TEXT,
    IdPeriodoComision INTEGER,
    IdPeriodo INTEGER,
    FechaPago DATETIME
);

-- Pedidos y stock de los CDR: orders (solicitudes) with their products, payments by PagoEfectivo and Tupay
-- A CDR that accepted the Yachai Wasi terms.
CREATE TABLE IF NOT EXISTS AprobacionTerminosCDR (
    IdCliente TEXT PRIMARY KEY,
    Fecha DATETIME
);

-- An order of a CDR: Fecha yyyy-MM-dd; Estado PENDIENTE until approved (APROBADO, with the order service's IDOP).
CREATE TABLE IF NOT EXISTS SolicitudCDR (
    IdSolicitud INTEGER PRIMARY KEY AUTOINCREMENT,
    DNICDR TEXT,
    Fecha TEXT,
    TipoPago TEXT,
    Monto DOUBLE,
    Estado TEXT DEFAULT 'PENDIENTE',
    IDOP TEXT,
    SaldoLC TEXT,
    FechaAprobacion TEXT,
    PDF TEXT,
    Voucher TEXT
);

CREATE TABLE IF NOT EXISTS SolicitudProductoCDR (
    IdSolicitud INTEGER,
    DNICDR TEXT,
    IDProducto TEXT,
    IDPS TEXT,
    Cantidad INTEGER,
    IDProductoXPais TEXT
);

CREATE TABLE IF NOT EXISTS SustraccionComisionesLC (
    IdSustraccion INTEGER PRIMARY KEY AUTOINCREMENT,
    IdPeriodo INTEGER,
    IdPedido INTEGER,
    DniCDR TEXT,
    Fecha DATETIME,
    Monto_General DOUBLE,
    Concepto TEXT,
    Descripcion TEXT
);

-- IdDatos is the order's IdSolicitud; Pagado stays 0 until PagoEfectivo reports the CIP paid.
CREATE TABLE IF NOT EXISTS DatosPagoEfectivoCDR (
    IdDatos INTEGER PRIMARY KEY,
    DniCDR TEXT,
    FechaCreacion DATETIME,
    FechaExpiracion DATETIME,
    CIP TEXT,
    Monto DOUBLE,
    CodeStatus TEXT,
    Pagado INTEGER DEFAULT 0
);

-- Tupay deposits: of CDR orders (DatosTupay_CDR) and of shop purchases (DatosTupay). Estado 1 until COMPLETED.
CREATE TABLE IF NOT EXISTS DatosTupay_CDR (
    IdSolicitud_CDR TEXT,
    DNI_CDR TEXT,
    DepositID INTEGER,
    FechaCreacion DATETIME,
    FechaExpiracion DATETIME,
    Monto DECIMAL,
    Status TEXT,
    Reference TEXT,
    URL TEXT,
    FechaNotificacion TEXT,
    Estado INTEGER DEFAULT 1,
    PaymentMethod TEXT,
    PaymentType TEXT
);

CREATE TABLE IF NOT EXISTS DatosTupay (
    Ticket TEXT,
    IdCliente TEXT,
    DepositID INTEGER,
    FechaCreacion DATETIME,
    FechaExpiracion DATETIME,
    Monto DECIMAL,
    Status TEXT,
    Reference TEXT,
    URL TEXT,
    FechaNotificacion TEXT,
    Estado INTEGER DEFAULT 1,
    PaymentMethod TEXT,
    PaymentType TEXT,
    FechaPagada TEXT
);

-- Time limits by id (numeroDias, in hours): 4 a CDR's PagoEfectivo CIP, 10 a CDR's Tupay deposit.
CREATE TABLE IF NOT EXISTS LimiteDias (
    IdLimite INTEGER PRIMARY KEY,
    Descripcion TEXT,
    numeroDias INTEGER
);

-- The purchase types a CDR may choose, by country (DNICDR set: only for that CDR); the week days (1 Monday .. 7 Sunday)
-- on which line-of-credit/additional (Tipo LC) and emergency (Tipo EMERGENCIA) purchases are open.
CREATE TABLE IF NOT EXISTS TipoCompraCDR (
    IDTipoCompra INTEGER,
    Descripcion TEXT,
    Pais TEXT,
    DNICDR TEXT,
    UNIQUE (IDTipoCompra, Pais, DNICDR)
);

CREATE TABLE IF NOT EXISTS DiasActivosCDR (
    IDDias INTEGER,
    Tipo TEXT,
    UNIQUE (IDDias, Tipo)
);

INSERT OR IGNORE INTO LimiteDias (IdLimite, Descripcion, numeroDias) VALUES (4, 'PAGOEFECTIVO CDR', 48), (10, 'TUPAY CDR', 48);

INSERT OR IGNORE INTO TipoCompraCDR (IDTipoCompra, Descripcion, Pais) SELECT t.id, t.nombre, p.Codigo FROM
    (SELECT 1 AS id, 'PAGOEFECTIVO' AS nombre UNION ALL SELECT 2, 'PAGOEFECTIVO ADICIONAL' UNION ALL SELECT 3, 'LINEA DE CREDITO'
     UNION ALL SELECT 9, 'PAGOEFECTIVO OTRO CDR' UNION ALL SELECT 10, 'ADICIONAL DEPOSITO' UNION ALL SELECT 11, 'EMERGENCIA DEPOSITO'
     UNION ALL SELECT 13, 'ADICIONAL CANJE' UNION ALL SELECT 14, 'EMERGENCIA CANJE' UNION ALL SELECT 16, 'ADICIONAL TUPAY'
     UNION ALL SELECT 17, 'EMERGENCIA TUPAY' UNION ALL SELECT 18, 'TUPAY OTRO CDR') t, Pais p
    WHERE NOT EXISTS (SELECT 1 FROM TipoCompraCDR);

INSERT OR IGNORE INTO DiasActivosCDR (IDDias, Tipo) VALUES (1, 'LC'), (2, 'LC'), (3, 'LC'), (4, 'LC'), (5, 'LC'), (6, 'LC'), (7, 'LC'),
    (1, 'EMERGENCIA'), (2, 'EMERGENCIA'), (3, 'EMERGENCIA'), (4, 'EMERGENCIA'), (5, 'EMERGENCIA'), (6, 'EMERGENCIA'), (7, 'EMERGENCIA');

-- The stock holders the order code names: the Peru (99966698) and Bolivia (00005874) warehouses and 00003, where
-- rejected orders return their stock; clients of type 07 so that GestionarStock lists them.
INSERT OR IGNORE INTO Cliente (idCliente, numeroDoc, usuario, clave, nombre, apodo, tipoDoc, pais, paisTienda, tipoCliente, IdPeruShop) VALUES
    ('99966698', '99966698', 'ALMACENPE', NULL, 'ALMACEN PERU', 'ALMACEN PERU', '1', '01', '01', '07', 'RedCovina'),
    ('00005874', '00005874', 'ALMACENBO', NULL, 'ALMACEN BOLIVIA', 'ALMACEN BOLIVIA', '1', '02', '02', '07', 'RedAndina'),
    ('00003', '00003', 'ALMACEN3', NULL, 'ALMACEN DEVOLUCIONES', 'ALMACEN DEVOLUCIONES', '1', '01', '01', '07', 'RedCovina');

-- Autocompletado: purchases, bank collections, PagoEfectivo and Tupay deposits, points and commissions
-- Points credited per points period (PeriodoCliente): PP the partner's own points, VR its network's, VG both, VPR the points of
-- the partners whose commission factor it is, VIP its purchases' points; per commission period (PeriodoComisionCliente): VIP, Corazones.
CREATE TABLE IF NOT EXISTS DetalleCompra (
    IdDetalle INTEGER PRIMARY KEY AUTOINCREMENT,
    Ticket TEXT,
    CodigoProductoDC TEXT,
    IdProductoPeruShop TEXT,
    Cantidad INTEGER,
    CantiPS INTEGER,
    PrecioUnitario DOUBLE,
    PrecioPS DOUBLE,
    SubTotal DOUBLE,
    Puntos DOUBLE,
    PuntosPromocion DOUBLE,
    Corazones DOUBLE,
    LineaSend TEXT
);

-- Each call of the BBVA and ASBANC collection services.
CREATE TABLE IF NOT EXISTS RequestBBVA (
    IdRequest INTEGER PRIMARY KEY AUTOINCREMENT,
    codigoOperacion TEXT,
    numeroOperacion TEXT,
    fechaOperacion TEXT,
    horaOperacion TEXT,
    codigo TEXT,
    numeroReferenciaDeuda TEXT,
    Fecha DATETIME,
    Tipo TEXT
);

CREATE TABLE IF NOT EXISTS RequestASBANC (
    IdRequest INTEGER PRIMARY KEY AUTOINCREMENT,
    NumOperacionBanco TEXT,
    Fecha TEXT,
    Hora TEXT,
    CanalPago TEXT,
    FormaPago TEXT,
    CodigoBanco TEXT,
    IdConsulta TEXT,
    Tipo TEXT,
    Codigo TEXT
);

-- A purchase's PagoEfectivo CIP; FechaPagada and NumOperacion come with PagoEfectivo's notification.
CREATE TABLE IF NOT EXISTS DatosPagoEfectivo (
    Ticket TEXT,
    IdCliente TEXT,
    FechaCreacion DATETIME,
    FechaExpiracion DATETIME,
    CIP TEXT,
    Monto DOUBLE,
    CodeStatus TEXT,
    FechaPagada TEXT,
    NumOperacion TEXT
);

-- Delivery address of a purchase sent to the partner's door.
CREATE TABLE IF NOT EXISTS DataDelivery (
    Ticket TEXT,
    PaisId TEXT,
    DepartamentoId TEXT,
    ProvinciaId TEXT,
    DistritoId TEXT,
    Direccion TEXT,
    Referencia TEXT,
    Nombres_ApellidosDestinatario TEXT,
    DocumentoDestinatario TEXT,
    CelularDestinatario TEXT
);

-- Whether the paid purchases' job is running (one row).
CREATE TABLE IF NOT EXISTS EstadoTarea (
    Tarea TEXT PRIMARY KEY,
    Estado INTEGER
);

-- Partners whose rank is to be recalculated for a period, after a purchase credited them.
CREATE TABLE IF NOT EXISTS DatosRangoIndividual (
    Documento TEXT,
    IdPeriodo INTEGER,
    UNIQUE (Documento, IdPeriodo)
);

-- The other time limits (hours): 3 PagoEfectivo and 9 Tupay for partners' purchases, 1 and 2 the shop's stock reservation,
-- 5 call centre, 6 other payments.
INSERT OR IGNORE INTO LimiteDias (IdLimite, Descripcion, numeroDias) VALUES (1, 'RESERVA STOCK', 24), (2, 'RESERVA STOCK PAGOEFECTIVO', 48),
    (3, 'PAGOEFECTIVO SOCIOS', 48), (5, 'CALL CENTER', 24), (6, 'OTROS PAGOS', 48), (9, 'TUPAY SOCIOS', 48);

-- Rangos y puntos: the ranks and the batches' log. PeriodoCliente also holds VQ the qualified volume, rango/idRango the
-- period's rank, LineaCalificada the rank its line counts with, MaximoRango/IdMaximoRango the highest rank reached up to
-- the period, idPatrocinador the sponsor's idCliente. The bonus batches write the Pais '01' row of PeriodoComisionCliente;
-- EvalTiburon is the Tiburon evaluation (0, 1 or 2).
-- EstadoTarea's lock flags of the rank batches: Tarea '3' points recalculation, '4' ranks, '5' individual ranks.
-- The ranks, read highest first by the rank loops; a partner with PP 40 and two qualified directs is at least EMPRENDEDOR.
CREATE TABLE IF NOT EXISTS DatosRango (
    IdRango INTEGER PRIMARY KEY,
    Nombre TEXT,
    PuntajeRango INTEGER,
    PP INTEGER,
    PML INTEGER,
    Num_Calificada INTEGER
);

INSERT OR IGNORE INTO DatosRango (IdRango, Nombre, PuntajeRango, PP, PML, Num_Calificada) VALUES
    (1, 'EMPRENDEDOR', 0, 40, 0, 0), (2, 'BRONCE', 300, 40, 180, 0), (3, 'PLATA', 600, 40, 360, 0),
    (4, 'ORO', 1500, 60, 900, 2), (5, 'ZAFIRO', 3000, 80, 1800, 2), (6, 'RUBI', 6000, 100, 3600, 3),
    (7, 'ESMERALDA', 12000, 100, 7200, 3), (8, 'DIAMANTE', 25000, 100, 15000, 4);

CREATE TABLE IF NOT EXISTS RecalculoMultinivel (
    IdRecalculo INTEGER PRIMARY KEY AUTOINCREMENT,
    Usuario TEXT,
    Fecha DATETIME,
    Accion TEXT,
    Detalle TEXT
);

-- Documents, media and news: banners, information and marketing documents, pop-ups, collection files, logistics report, news
CREATE TABLE IF NOT EXISTS ImagenesBanners (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Nombre TEXT,
    Imagen TEXT,
    Pais TEXT
);

CREATE TABLE IF NOT EXISTS DocumentosInformacion (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Nombre TEXT,
    Archivo TEXT,
    TipoArchivo TEXT,
    Codigo TEXT,
    Pais TEXT
);

CREATE TABLE IF NOT EXISTS DocumentosMarketing (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Nombre TEXT,
    Url TEXT,
    Archivo TEXT,
    Pais TEXT
);

CREATE TABLE IF NOT EXISTS Popup (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Nombre TEXT,
    Imagen TEXT,
    Estado BOOLEAN
);

CREATE TABLE IF NOT EXISTS ArchivosRecaudo (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    Banco TEXT,
    NombreArchivo TEXT,
    Fecha TEXT,
    Accion TEXT
);

CREATE TABLE IF NOT EXISTS ReporteLogistico (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    Tipo TEXT,
    idop TEXT,
    local TEXT,
    localorg TEXT,
    localdst TEXT,
    idcliente TEXT,
    hora TEXT,
    tipodoc TEXT,
    idprod TEXT,
    nombre TEXT,
    cantidad DOUBLE,
    Usuario TEXT
);

CREATE TABLE IF NOT EXISTS Novedad (
    idNovedades INTEGER PRIMARY KEY AUTOINCREMENT,
    titulo TEXT,
    mensaje TEXT,
    enlace TEXT,
    imagen TEXT,
    estado BOOLEAN,
    fecha TEXT
);

-- The products inside a bundle (Producto.Paquete = idPaquete).
CREATE TABLE IF NOT EXISTS PaqueteNaturaDetalle (
    idPaquete TEXT,
    idProductoGeneral TEXT,
    cantidadGeneral INTEGER
);

CREATE TABLE IF NOT EXISTS TipoPago (
    idPago TEXT PRIMARY KEY,
    descripcion TEXT
);

-- Minimum purchase per partner package; Packete '' is every other package.
CREATE TABLE IF NOT EXISTS MinimoCompra (
    Packete TEXT PRIMARY KEY,
    puntaje DOUBLE,
    monto DOUBLE
);

-- Delivery price: PrecioBase plus PrecioKilo per kilo, by district (or the whole province or department when Distrito/Provincia are '').
CREATE TABLE IF NOT EXISTS PrecioDelivery (
    Departamento TEXT,
    Provincia TEXT,
    Distrito TEXT,
    PrecioBase DOUBLE,
    PrecioKilo DOUBLE
);

-- Direct-sale partners' (type 11) discount by what they buy in the period.
CREATE TABLE IF NOT EXISTS PorcentajeVD (
    MontoMinimo DOUBLE,
    Porcentaje DOUBLE
);

-- The points a partner bought in a period, kept by PacketeNegocios.UpdateUserDiscount.
CREATE TABLE IF NOT EXISTS DescuentoSocio (
    idCliente TEXT PRIMARY KEY,
    idPeriodo INTEGER,
    Puntos DOUBLE
);

INSERT OR IGNORE INTO Packete (IdPackete, Codigo, _Packete, Descuento, Puntos) VALUES
    (30, '30', 'Consumo', '0.15', 0), (41, '41', 'Paquete 20%', '0.20', 100), (42, '42', 'Paquete 25%', '0.25', 200), (43, '43', 'Paquete 30%', '0.30', 300);

INSERT OR IGNORE INTO TipoPago (idPago, descripcion) VALUES ('01', 'DEPOSITO BANCARIO'), ('04', 'PAGOEFECTIVO'), ('10', 'TUPAY');

INSERT OR IGNORE INTO MinimoCompra (Packete, puntaje, monto) VALUES ('', 10, 30);

INSERT INTO PorcentajeVD (MontoMinimo, Porcentaje) SELECT 0, 0.15 WHERE NOT EXISTS (SELECT 1 FROM PorcentajeVD);

INSERT INTO PrecioDelivery (Departamento, Provincia, Distrito, PrecioBase, PrecioKilo) SELECT '0115', '', '', 10, 2 WHERE NOT EXISTS (SELECT 1 FROM PrecioDelivery);

-- The new plan's bonuses by level: Bono 'AFILIACION', 'LIDERAZGO', 'GENERACION' or 'SUPERGENERACION'.
CREATE TABLE IF NOT EXISTS ComisionBono (
    idPeriodoComision INTEGER,
    idCliente TEXT,
    Bono TEXT,
    Nivel INTEGER,
    Porcentaje DOUBLE,
    Monto DOUBLE
);

-- Closed periods kept apart: points periods up to the last one here, and commission periods below the first one after
-- the last one here (per country), are read from these tables.
CREATE TABLE IF NOT EXISTS PeriodoClienteHistorico (
    idPeriodo INTEGER,
    idCliente TEXT,
    numeroDoc TEXT,
    patrocinador TEXT,
    PP DOUBLE,
    VP DOUBLE,
    VIP DOUBLE,
    VR DOUBLE,
    VG DOUBLE,
    VQ DOUBLE,
    rango TEXT,
    idRango INTEGER,
    MaximoRango TEXT
);

CREATE TABLE IF NOT EXISTS PeriodoComisionClienteHistorico (
    idPeriodoComision INTEGER,
    Pais TEXT,
    idCliente TEXT,
    numeroDoc TEXT,
    COMUNI DOUBLE,
    COMAFI DOUBLE,
    COMBRONCE DOUBLE,
    COMMERCADEO DOUBLE,
    COMESCOLARIDAD DOUBLE
);

-- Facturación de comisiones: the partners' invoices per commission period and their redemption control.
CREATE TABLE IF NOT EXISTS ControlCanjes (
    Id_Datos INTEGER PRIMARY KEY AUTOINCREMENT,
    IdPeriodo INTEGER,
    IdCliente TEXT,
    TipoCliente TEXT,
    RUC TEXT,
    Archivo TEXT,
    DniCliente TEXT,
    Nombres TEXT,
    FechaRegistro DATETIME,
    EstadoSaldoDisponible TEXT,
    SolicitudCanje BOOLEAN NOT NULL DEFAULT 0,
    MontoCanje DECIMAL NOT NULL DEFAULT 0,
    EstadoCanje TEXT,
    Tickets TEXT,
    Observacion TEXT,
    Correcion TEXT,
    Sellado BOOLEAN NOT NULL DEFAULT 0
);

-- Ventas: call-centre orders and QR-paid orders
-- The customer of a call-centre order (Compra.idTipoCompra '28'), filled in by the operator after the order is registered.
CREATE TABLE IF NOT EXISTS DatosPedidoCall (
    Ticket TEXT PRIMARY KEY,
    Nombres TEXT,
    Apellidos TEXT,
    Celular TEXT,
    Correo TEXT,
    Tipo_Documento TEXT,
    Documento TEXT,
    Direccion TEXT,
    Referencia TEXT,
    Latitud TEXT,
    Longitud TEXT,
    Doc_Comprobante TEXT,
    Tipo_Comprobante TEXT,
    Tipo_Pago TEXT
);

-- The QR payment of a purchase paid by QR (GestionarPedidosQR lists the purchases that have one).
CREATE TABLE IF NOT EXISTS DatosQR (
    Ticket TEXT PRIMARY KEY,
    Celular TEXT,
    NumOperacion TEXT,
    Monto DOUBLE,
    FechaPago DATETIME
);
