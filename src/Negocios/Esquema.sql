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

-- A partner's row in each points period.
CREATE TABLE IF NOT EXISTS PeriodoCliente (
    idPeriodo INTEGER,
    idCliente TEXT,
    numeroDoc TEXT,
    factorComision TEXT,
    tipoCliente TEXT,
    patrocinador TEXT
);

-- A partner's rows in each commission period: Pais '01' general, '02' Bolivia, '08' EEUU.
CREATE TABLE IF NOT EXISTS PeriodoComisionCliente (
    idPeriodoComision INTEGER,
    Pais TEXT,
    idCliente TEXT,
    numeroDoc TEXT,
    factorComision TEXT,
    patrocinador TEXT,
    tipoCliente TEXT
);

CREATE TABLE IF NOT EXISTS RetencionSocio (
    idPeriodoComision INTEGER,
    idCliente TEXT,
    numeroDoc TEXT,
    Retencion DOUBLE
);

CREATE TABLE IF NOT EXISTS Compra (
    Ticket TEXT PRIMARY KEY,
    IdCliente TEXT,
    FechaPago DATETIME,
    FechaStock DATETIME,
    Estado INTEGER,
    TipoCompra TEXT,
    PuntosTotal DOUBLE,
    MontoAPagar DOUBLE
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

-- Tienda: the shop's catalogue, cart rules and purchase types
-- A purchase's products (Compra.Estado: 1 waiting for payment, 2 paid; CodigoProductoDC the IdProductoxPais), as the purchases' area keeps them.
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

-- Time limits by id (numeroDias, in hours), as the purchases' area keeps them.
CREATE TABLE IF NOT EXISTS LimiteDias (
    IdLimite INTEGER PRIMARY KEY,
    Descripcion TEXT,
    numeroDias INTEGER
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

CREATE TABLE IF NOT EXISTS ImagenesBanners (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Nombre TEXT,
    Imagen TEXT,
    Pais TEXT
);

INSERT OR IGNORE INTO Packete (IdPackete, Codigo, _Packete, Descuento, Puntos) VALUES
    (30, '30', 'Consumo', '0.15', 0), (41, '41', 'Paquete 20%', '0.20', 100), (42, '42', 'Paquete 25%', '0.25', 200), (43, '43', 'Paquete 30%', '0.30', 300);

INSERT OR IGNORE INTO TipoPago (idPago, descripcion) VALUES ('01', 'DEPOSITO BANCARIO'), ('04', 'PAGOEFECTIVO'), ('10', 'TUPAY');

-- The other time limits (hours): 3 PagoEfectivo and 9 Tupay for partners' purchases, 1 and 2 the shop's stock reservation,
-- 5 call centre, 6 other payments.
INSERT OR IGNORE INTO LimiteDias (IdLimite, Descripcion, numeroDias) VALUES (1, 'RESERVA STOCK', 24), (2, 'RESERVA STOCK PAGOEFECTIVO', 48),
    (3, 'PAGOEFECTIVO SOCIOS', 48), (5, 'CALL CENTER', 24), (6, 'OTROS PAGOS', 48), (9, 'TUPAY SOCIOS', 48);

INSERT OR IGNORE INTO MinimoCompra (Packete, puntaje, monto) VALUES ('', 10, 30);

INSERT INTO PorcentajeVD (MontoMinimo, Porcentaje) SELECT 0, 0.15 WHERE NOT EXISTS (SELECT 1 FROM PorcentajeVD);

INSERT INTO PrecioDelivery (Departamento, Provincia, Distrito, PrecioBase, PrecioKilo) SELECT '0115', '', '', 10, 2 WHERE NOT EXISTS (SELECT 1 FROM PrecioDelivery);
