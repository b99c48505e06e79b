CREATE TABLE IF NOT EXISTS TipoCliente (
    idTipoCliente TEXT PRIMARY KEY,
    descripcion TEXT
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
    Ubigeo TEXT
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
    Comision REAL,
    LineaCredito REAL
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
    DNICDR TEXT,
    Serie TEXT
);

CREATE TABLE IF NOT EXISTS PorcentajeLineaCDR (
    IdLineaCDR INTEGER PRIMARY KEY AUTOINCREMENT,
    IdLinea TEXT,
    CDRPS TEXT,
    Porcentaje REAL
);

INSERT OR IGNORE INTO Pais (Codigo, Nombre) VALUES ('01', 'PERU'), ('02', 'BOLIVIA');

INSERT OR IGNORE INTO LineaCDR (idLinea, nombreLinea) VALUES ('01', 'NUTRICION'), ('02', 'CUIDADO PERSONAL'), ('03', 'BEBIDAS');

INSERT OR IGNORE INTO TipoCliente (idTipoCliente, descripcion) VALUES
    ('03', 'ELITE'), ('05', 'CONSULTOR'), ('06', 'SOCIO EMPRESARIAL'), ('07', 'CDR'),
    ('08', 'CONSULTOR INDEPENDIENTE'), ('09', 'CDR EMPRESARIAL'), ('10', 'ADMINISTRADOR');

INSERT OR IGNORE INTO Cliente (idCliente, numeroDoc, usuario, clave, nombre, apellidoPat, apellidoMat, apodo, tipoDoc, correo, pais, paisTienda, tipoCliente, FechaRegistro) VALUES
    ('1', '10000001', 'ADMIN1', 'Admin2027', 'ADMINISTRADOR', 'UNO', '', 'ADMIN1', '1', 'admin1@localhost', '01', '01', '10', '01/01/2027'),
    ('2', '40000001', 'ADMIN2', 'Admin2027', 'ADMINISTRADOR', 'DOS', '', 'ADMIN2', '1', 'admin2@localhost', '01', '01', '10', '01/01/2027'),
    ('3', '00000001', 'ADMIN3', 'Admin2027', 'ADMINISTRADOR', 'TRES', '', 'ADMIN3', '1', 'admin3@localhost', '01', '01', '10', '01/01/2027'),
    ('4', '45750970', 'ADMIN4', 'Admin2027', 'ADMINISTRADOR', 'CUATRO', '', 'ADMIN4', '1', 'admin4@localhost', '02', '02', '10', '01/01/2027');

-- Socios: administración de socios y CDR, pre-registro, perfil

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
    Pais TEXT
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

CREATE TABLE IF NOT EXISTS PeriodoComision (
    idPeriodoComision INTEGER PRIMARY KEY AUTOINCREMENT,
    nombre TEXT,
    fechaInicio TEXT,
    fechaFin TEXT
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
    Sustraccion REAL,
    Observacion TEXT
);

CREATE TABLE IF NOT EXISTS Horas_Limite_YW (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    NombreYW TEXT,
    Horas INTEGER
);

CREATE TABLE IF NOT EXISTS MontosValidacion (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Monto REAL,
    Descripcion TEXT
);

INSERT OR IGNORE INTO FechaPedidoComisionCDR (ID_Pedido, FechaInicio, FechaFin) VALUES (1, '', '');
