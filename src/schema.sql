-- Tables that the procedures' cursors read and write, for SQLite: sqlite3 FILE < schema.sql
CREATE TABLE Empresa (
  EmpresaId INTEGER NOT NULL PRIMARY KEY,
  EmpresaRUC INTEGER NOT NULL
);
CREATE TABLE Parametros (
  ParametroCode VARCHAR(40) NOT NULL PRIMARY KEY,
  ParametroValor VARCHAR(1000) NOT NULL DEFAULT ''
);
CREATE TABLE EmpresaParametros (
  EmpresaId INTEGER NOT NULL,
  EmpresaParametroCode VARCHAR(40) NOT NULL,
  EmpresaParametroValor VARCHAR(1000) NOT NULL DEFAULT '',
  PRIMARY KEY (EmpresaId, EmpresaParametroCode)
);
CREATE TABLE MailMensaje (
  EmpresaId INTEGER NOT NULL,
  MailMensajeId INTEGER NOT NULL,
  MailMensajeEntradaSalida CHAR(1) NOT NULL DEFAULT 'S',
  MailMensajeProcesado SMALLINT NOT NULL DEFAULT 0,
  MailMensajeErrorBool SMALLINT NOT NULL DEFAULT 0,
  MailMensajeError VARCHAR(1000) NOT NULL DEFAULT '',
  MailMensajeFechaHoraEnvio DATETIME,
  MailMensajeTo VARCHAR(1000) NOT NULL DEFAULT '',
  MailMensajeSubject VARCHAR(1000) NOT NULL DEFAULT '',
  MailMensajeBody TEXT NOT NULL DEFAULT '',
  PRIMARY KEY (EmpresaId, MailMensajeId)
);
CREATE TABLE MailMensajeAdjuntos (
  EmpresaId INTEGER NOT NULL,
  MailMensajeId INTEGER NOT NULL,
  MailMensajeBodyAttachmentId INTEGER NOT NULL,
  MailMensajeBodyAttachmentFileN VARCHAR(200) NOT NULL DEFAULT '',
  MailMensajeBodyAttachmentFileT VARCHAR(20) NOT NULL DEFAULT '',
  MailMensajeBodyAttachmentFile BLOB,
  PRIMARY KEY (EmpresaId, MailMensajeId, MailMensajeBodyAttachmentId)
);
