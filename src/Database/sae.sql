-- SAE company database (company number 01): DB_SAE of datos_empresa, reached as
-- DB_SAE.dbo.<TABLE>01 through FormatTableDatabase.getTableSae("<TABLE>"). The linked SAE
-- database (DB_LINKED2, getLinkedTableSae, suffix #EMPRESA_LINKED) is built from this same script.
-- Columns are those the code reads or writes; all nullable, no keys (the code supplies every key).

-- Warehouses (SqlALMACENESRepository).
CREATE TABLE ALMACENES01 (
    CVE_ALM int,
    DESCR varchar(60),
    DIRECCION varchar(255),
    ENCARGADO varchar(60),
    TELEFONO varchar(60),
    LISTA_PREC int,
    CUEN_CONT varchar(40),
    CVE_MENT int,
    CVE_MSAL int,
    STATUS varchar(1),
    LAT float,
    LON float,
    UUID varchar(50),
    VERSION_SINC datetime
);
GO

-- Log of document events (SqlBitaRepository, SqlBitacoraRepository).
CREATE TABLE BITA01 (
    CVE_BITA int,
    CVE_CLIE varchar(10),
    CVE_CAMPANIA varchar(10),
    CVE_ACTIVIDAD varchar(10),
    FECHAHORA datetime,
    CVE_USUARIO int,
    OBSERVACIONES varchar(255),
    STATUS varchar(1),
    NOM_USUARIO varchar(60)
);
GO

-- Customers. Joined to FACTx as C (C.CLAVE = F.CVE_CLPV); SqlClienteSaeRepository (to be written) reads and writes these columns.
CREATE TABLE CLIE01 (
    CLAVE varchar(10),
    STATUS varchar(1),
    NOMBRE varchar(255),
    RFC varchar(20),
    CALLE varchar(255),
    NUMINT varchar(20),
    NUMEXT varchar(20),
    CRUZAMIENTOS varchar(255),
    CRUZAMIENTOS2 varchar(255),
    COLONIA varchar(255),
    CODIGO varchar(10),
    LOCALIDAD varchar(255),
    MUNICIPIO varchar(255),
    ESTADO varchar(255),
    PAIS varchar(60),
    NACIONALIDAD varchar(60),
    REFERDIR varchar(255),
    TELEFONO varchar(60),
    CLASIFIC varchar(10),
    FAX varchar(60),
    PAG_WEB varchar(255),
    CURP varchar(20),
    CVE_ZONA varchar(10),
    IMPRIR varchar(1),
    MAIL varchar(1),
    NIVELSEC int,
    ENVIOSILEN varchar(1),
    EMAILPRED varchar(255),
    DIAREV varchar(20),
    DIAPAGO varchar(20),
    CON_CREDITO varchar(1),
    DIASCRED int,
    LIMCRED float,
    SALDO float,
    LISTA_PREC int,
    CVE_BITA int,
    ULT_PAGOD varchar(20),
    ULT_PAGOM float,
    ULT_PAGOF datetime,
    DESCUENTO float,
    ULT_VENTAD varchar(20),
    ULT_COMPM float,
    FCH_ULTCOM datetime,
    VENTAS float,
    CVE_VEND varchar(10),
    CVE_OBS int,
    TIPO_EMPRESA varchar(1),
    MATRIZ varchar(10),
    PROSPECTO varchar(1),
    CALLE_ENVIO varchar(255),
    NUMINT_ENVIO varchar(20),
    NUMEXT_ENVIO varchar(20),
    CRUZAMIENTOS_ENVIO varchar(255),
    CRUZAMIENTOS_ENVIO2 varchar(255),
    COLONIA_ENVIO varchar(255),
    LOCALIDAD_ENVIO varchar(255),
    MUNICIPIO_ENVIO varchar(255),
    ESTADO_ENVIO varchar(255),
    PAIS_ENVIO varchar(60),
    CODIGO_ENVIO varchar(10),
    CVE_ZONA_ENVIO varchar(10),
    REFERENCIA_ENVIO varchar(255),
    CUENTA_CONTABLE varchar(40),
    ADDENDAF varchar(255),
    ADDENDAD varchar(255),
    NAMESPACE varchar(255),
    METODODEPAGO varchar(255),
    NUMCTAPAGO varchar(255)
);
GO

-- Customer free fields (ICLIE_CLIBRepository).
CREATE TABLE CLIE_CLIB01 (
    CVE_CLIE varchar(10)
);
GO

-- Product lines (SqlLineaProductoRepository).
CREATE TABLE CLIN01 (
    CVE_LIN varchar(20),
    DESC_LIN varchar(60),
    ESUNGPO varchar(1),
    CUENTA_COI varchar(40),
    STATUS varchar(1)
);
GO

-- Purchases (header).
CREATE TABLE COMPC01 (
    TIP_DOC varchar(1),
    CVE_DOC varchar(20),
    CVE_CLPV varchar(10),
    STATUS varchar(1),
    SU_REFER varchar(20),
    FECHA_DOC datetime,
    FECHA_REC datetime,
    FECHA_PAG datetime,
    FECHA_CANCELA datetime,
    CAN_TOT float,
    IMP_TOT1 float,
    IMP_TOT2 float,
    IMP_TOT3 float,
    IMP_TOT4 float,
    DES_TOT float,
    DES_FIN float,
    TOT_IND float,
    OBS_COND varchar(25),
    CVE_OBS int,
    NUM_ALMA int,
    ACT_CXP varchar(1),
    ACT_COI varchar(1),
    ENLAZADO varchar(1),
    TIP_DOC_E varchar(1),
    NUM_MONED int,
    TIPCAMB float,
    NUM_PAGOS int,
    FECHAELAB datetime,
    SERIE varchar(10),
    FOLIO int,
    CTLPOL int,
    ESCFD varchar(1),
    CONTADO varchar(1),
    BLOQ varchar(1),
    FORMAENVIO varchar(1),
    DES_FIN_PORC float,
    DES_TOT_PORC float,
    IMPORTE float,
    TIP_DOC_ANT varchar(1),
    DOC_ANT varchar(20),
    TIP_DOC_SIG varchar(1),
    DOC_SIG varchar(20)
);
GO

-- Purchase returns (header); CVE_VEND, CONDICION and CVE_PEDI because SqlAltaCompraDevolucionSaeRepository selects them.
CREATE TABLE COMPD01 (
    TIP_DOC varchar(1),
    CVE_DOC varchar(20),
    CVE_CLPV varchar(10),
    STATUS varchar(1),
    SU_REFER varchar(20),
    FECHA_DOC datetime,
    FECHA_REC datetime,
    FECHA_PAG datetime,
    FECHA_CANCELA datetime,
    CAN_TOT float,
    IMP_TOT1 float,
    IMP_TOT2 float,
    IMP_TOT3 float,
    IMP_TOT4 float,
    DES_TOT float,
    DES_FIN float,
    TOT_IND float,
    OBS_COND varchar(25),
    CVE_OBS int,
    NUM_ALMA int,
    ACT_CXP varchar(1),
    ACT_COI varchar(1),
    ENLAZADO varchar(1),
    TIP_DOC_E varchar(1),
    NUM_MONED int,
    TIPCAMB float,
    NUM_PAGOS int,
    FECHAELAB datetime,
    SERIE varchar(10),
    FOLIO int,
    CTLPOL int,
    ESCFD varchar(1),
    CONTADO varchar(1),
    BLOQ varchar(1),
    FORMAENVIO varchar(1),
    DES_FIN_PORC float,
    DES_TOT_PORC float,
    IMPORTE float,
    TIP_DOC_ANT varchar(1),
    DOC_ANT varchar(20),
    TIP_DOC_SIG varchar(1),
    DOC_SIG varchar(20),
    CVE_VEND varchar(10),
    CONDICION varchar(25),
    CVE_PEDI varchar(20)
);
GO

-- Purchase orders (header).
CREATE TABLE COMPO01 (
    TIP_DOC varchar(1),
    CVE_DOC varchar(20),
    CVE_CLPV varchar(10),
    STATUS varchar(1),
    SU_REFER varchar(20),
    FECHA_DOC datetime,
    FECHA_REC datetime,
    FECHA_PAG datetime,
    FECHA_CANCELA datetime,
    CAN_TOT float,
    IMP_TOT1 float,
    IMP_TOT2 float,
    IMP_TOT3 float,
    IMP_TOT4 float,
    DES_TOT float,
    DES_FIN float,
    TOT_IND float,
    OBS_COND varchar(25),
    CVE_OBS int,
    NUM_ALMA int,
    ACT_CXP varchar(1),
    ACT_COI varchar(1),
    ENLAZADO varchar(1),
    TIP_DOC_E varchar(1),
    NUM_MONED int,
    TIPCAMB float,
    NUM_PAGOS int,
    FECHAELAB datetime,
    SERIE varchar(10),
    FOLIO int,
    CTLPOL int,
    ESCFD varchar(1),
    CONTADO varchar(1),
    BLOQ varchar(1),
    FORMAENVIO varchar(1),
    DES_FIN_PORC float,
    DES_TOT_PORC float,
    IMPORTE float,
    TIP_DOC_ANT varchar(1),
    DOC_ANT varchar(20),
    TIP_DOC_SIG varchar(1),
    DOC_SIG varchar(20)
);
GO

-- Free fields of purchases.
CREATE TABLE COMPC_CLIB01 (
    CLAVE_DOC varchar(20)
);
GO

-- Free fields of purchase orders.
CREATE TABLE COMPO_CLIB01 (
    CLAVE_DOC varchar(20)
);
GO

-- Receivables: charges (SqlCUEN_MRepository).
CREATE TABLE CUEN_M01 (
    CVE_CLIE varchar(10),
    REFER varchar(20),
    NUM_CPTO int,
    NUM_CARGO int,
    CVE_OBS int,
    NO_FACTURA varchar(20),
    DOCTO varchar(20),
    IMPORTE float,
    FECHA_APLI datetime,
    FECHA_VENC datetime,
    AFEC_COI varchar(1),
    STRCVEVEND varchar(10),
    NUM_MONED int,
    TCAMBIO float,
    IMPMON_EXT float,
    FECHAELAB datetime,
    CTLPOL int,
    CVE_FOLIO varchar(20),
    TIPO_MOV varchar(1),
    CVE_BITA int,
    SIGNO int,
    CVE_AUT int,
    USUARIO int,
    ENTREGADA varchar(1),
    FECHA_ENTREGA datetime,
    STATUS varchar(1),
    REF_SIST varchar(1),
    UUID varchar(50),
    VERSION_SINC datetime
);
GO

-- Receivables: payments (SqlCUEN_DETRepository).
CREATE TABLE CUEN_DET01 (
    CVE_CLIE varchar(10),
    REFER varchar(20),
    ID_MOV int,
    NUM_CPTO int,
    NUM_CARGO int,
    CVE_OBS int,
    NO_FACTURA varchar(20),
    DOCTO varchar(20),
    IMPORTE float,
    FECHA_APLI datetime,
    FECHA_VENC datetime,
    AFEC_COI varchar(1),
    STRCVEVEND varchar(10),
    NUM_MONED int,
    TCAMBIO float,
    IMPMON_EXT float,
    FECHAELAB datetime,
    CTLPOL int,
    CVE_FOLIO varchar(20),
    TIPO_MOV varchar(1),
    CVE_BITA int,
    SIGNO int,
    CVE_AUT int,
    USUARIO int,
    OPERACIONPL varchar(20),
    REF_SIST varchar(1),
    NO_PARTIDA int,
    REFBANCO_ORIGEN varchar(60),
    REFBANCO_DEST varchar(60),
    NUMCTAPAGO_ORIGEN varchar(60),
    NUMCTAPAGO_DESTINO varchar(60),
    NUMCHEQUE varchar(60),
    BENEFICIARIO varchar(255),
    UUID varchar(50),
    VERSION_SINC datetime,
    ID_OPERACION varchar(60),
    CVE_DOC_COMPPAGO varchar(20)
);
GO

-- Links between purchase documents.
CREATE TABLE DOCTOSIGC01 (
    TIP_DOC varchar(1),
    CVE_DOC varchar(20),
    ANT_SIG varchar(1),
    TIP_DOC_E varchar(1),
    CVE_DOC_E varchar(20),
    PARTIDA int,
    PART_E int,
    CANT_E float
);
GO

-- Links between sale documents.
CREATE TABLE DOCTOSIGF01 (
    TIP_DOC varchar(1),
    CVE_DOC varchar(20),
    ANT_SIG varchar(1),
    TIP_DOC_E varchar(1),
    CVE_DOC_E varchar(20),
    PARTIDA int,
    PART_E int,
    CANT_E float
);
GO

-- Quotations (header).
CREATE TABLE FACTC01 (
    TIP_DOC varchar(1),
    CVE_DOC varchar(20),
    CVE_CLPV varchar(10),
    STATUS varchar(1),
    DAT_MOSTR int,
    CVE_VEND varchar(10),
    CVE_PEDI varchar(20),
    FECHA_DOC datetime,
    FECHA_ENT datetime,
    FECHA_VEN datetime,
    FECHA_CANCELA datetime,
    CAN_TOT float,
    IMP_TOT1 float,
    IMP_TOT2 float,
    IMP_TOT3 float,
    IMP_TOT4 float,
    DES_TOT float,
    DES_FIN float,
    COM_TOT float,
    CONDICION varchar(25),
    CVE_OBS int,
    NUM_ALMA int,
    ACT_CXC varchar(1),
    ACT_COI varchar(1),
    ENLAZADO varchar(1),
    TIP_DOC_E varchar(1),
    NUM_MONED int,
    TIPCAMB float,
    NUM_PAGOS int,
    FECHAELAB datetime,
    PRIMERPAGO float,
    RFC varchar(20),
    CTLPOL int,
    ESCFD varchar(1),
    AUTORIZA int,
    SERIE varchar(10),
    FOLIO int,
    AUTOANIO varchar(4),
    DAT_ENVIO int,
    CONTADO varchar(1),
    CVE_BITA int,
    BLOQ varchar(1),
    FORMAENVIO varchar(1),
    DES_FIN_PORC float,
    DES_TOT_PORC float,
    IMPORTE float,
    COM_TOT_PORC float,
    METODODEPAGO varchar(255),
    NUMCTAPAGO varchar(255),
    TIP_DOC_ANT varchar(1),
    DOC_ANT varchar(20),
    TIP_DOC_SIG varchar(1),
    DOC_SIG varchar(20),
    UUID varchar(50),
    VERSION_SINC datetime,
    FORMADEPAGOSAT varchar(5),
    USO_CFDI varchar(5)
);
GO

-- Sale returns (header).
CREATE TABLE FACTD01 (
    TIP_DOC varchar(1),
    CVE_DOC varchar(20),
    CVE_CLPV varchar(10),
    STATUS varchar(1),
    DAT_MOSTR int,
    CVE_VEND varchar(10),
    CVE_PEDI varchar(20),
    FECHA_DOC datetime,
    FECHA_ENT datetime,
    FECHA_VEN datetime,
    FECHA_CANCELA datetime,
    CAN_TOT float,
    IMP_TOT1 float,
    IMP_TOT2 float,
    IMP_TOT3 float,
    IMP_TOT4 float,
    DES_TOT float,
    DES_FIN float,
    COM_TOT float,
    CONDICION varchar(25),
    CVE_OBS int,
    NUM_ALMA int,
    ACT_CXC varchar(1),
    ACT_COI varchar(1),
    ENLAZADO varchar(1),
    TIP_DOC_E varchar(1),
    NUM_MONED int,
    TIPCAMB float,
    NUM_PAGOS int,
    FECHAELAB datetime,
    PRIMERPAGO float,
    RFC varchar(20),
    CTLPOL int,
    ESCFD varchar(1),
    AUTORIZA int,
    SERIE varchar(10),
    FOLIO int,
    AUTOANIO varchar(4),
    DAT_ENVIO int,
    CONTADO varchar(1),
    CVE_BITA int,
    BLOQ varchar(1),
    FORMAENVIO varchar(1),
    DES_FIN_PORC float,
    DES_TOT_PORC float,
    IMPORTE float,
    COM_TOT_PORC float,
    METODODEPAGO varchar(255),
    NUMCTAPAGO varchar(255),
    TIP_DOC_ANT varchar(1),
    DOC_ANT varchar(20),
    TIP_DOC_SIG varchar(1),
    DOC_SIG varchar(20),
    UUID varchar(50),
    VERSION_SINC datetime,
    FORMADEPAGOSAT varchar(5),
    USO_CFDI varchar(5)
);
GO

-- Invoices (header).
CREATE TABLE FACTF01 (
    TIP_DOC varchar(1),
    CVE_DOC varchar(20),
    CVE_CLPV varchar(10),
    STATUS varchar(1),
    DAT_MOSTR int,
    CVE_VEND varchar(10),
    CVE_PEDI varchar(20),
    FECHA_DOC datetime,
    FECHA_ENT datetime,
    FECHA_VEN datetime,
    FECHA_CANCELA datetime,
    CAN_TOT float,
    IMP_TOT1 float,
    IMP_TOT2 float,
    IMP_TOT3 float,
    IMP_TOT4 float,
    DES_TOT float,
    DES_FIN float,
    COM_TOT float,
    CONDICION varchar(25),
    CVE_OBS int,
    NUM_ALMA int,
    ACT_CXC varchar(1),
    ACT_COI varchar(1),
    ENLAZADO varchar(1),
    TIP_DOC_E varchar(1),
    NUM_MONED int,
    TIPCAMB float,
    NUM_PAGOS int,
    FECHAELAB datetime,
    PRIMERPAGO float,
    RFC varchar(20),
    CTLPOL int,
    ESCFD varchar(1),
    AUTORIZA int,
    SERIE varchar(10),
    FOLIO int,
    AUTOANIO varchar(4),
    DAT_ENVIO int,
    CONTADO varchar(1),
    CVE_BITA int,
    BLOQ varchar(1),
    FORMAENVIO varchar(1),
    DES_FIN_PORC float,
    DES_TOT_PORC float,
    IMPORTE float,
    COM_TOT_PORC float,
    METODODEPAGO varchar(255),
    NUMCTAPAGO varchar(255),
    TIP_DOC_ANT varchar(1),
    DOC_ANT varchar(20),
    TIP_DOC_SIG varchar(1),
    DOC_SIG varchar(20),
    UUID varchar(50),
    VERSION_SINC datetime,
    FORMADEPAGOSAT varchar(5),
    USO_CFDI varchar(5)
);
GO

-- Remissions (header).
CREATE TABLE FACTR01 (
    TIP_DOC varchar(1),
    CVE_DOC varchar(20),
    CVE_CLPV varchar(10),
    STATUS varchar(1),
    DAT_MOSTR int,
    CVE_VEND varchar(10),
    CVE_PEDI varchar(20),
    FECHA_DOC datetime,
    FECHA_ENT datetime,
    FECHA_VEN datetime,
    FECHA_CANCELA datetime,
    CAN_TOT float,
    IMP_TOT1 float,
    IMP_TOT2 float,
    IMP_TOT3 float,
    IMP_TOT4 float,
    DES_TOT float,
    DES_FIN float,
    COM_TOT float,
    CONDICION varchar(25),
    CVE_OBS int,
    NUM_ALMA int,
    ACT_CXC varchar(1),
    ACT_COI varchar(1),
    ENLAZADO varchar(1),
    TIP_DOC_E varchar(1),
    NUM_MONED int,
    TIPCAMB float,
    NUM_PAGOS int,
    FECHAELAB datetime,
    PRIMERPAGO float,
    RFC varchar(20),
    CTLPOL int,
    ESCFD varchar(1),
    AUTORIZA int,
    SERIE varchar(10),
    FOLIO int,
    AUTOANIO varchar(4),
    DAT_ENVIO int,
    CONTADO varchar(1),
    CVE_BITA int,
    BLOQ varchar(1),
    FORMAENVIO varchar(1),
    DES_FIN_PORC float,
    DES_TOT_PORC float,
    IMPORTE float,
    COM_TOT_PORC float,
    METODODEPAGO varchar(255),
    NUMCTAPAGO varchar(255),
    TIP_DOC_ANT varchar(1),
    DOC_ANT varchar(20),
    TIP_DOC_SIG varchar(1),
    DOC_SIG varchar(20),
    UUID varchar(50),
    VERSION_SINC datetime,
    FORMADEPAGOSAT varchar(5),
    USO_CFDI varchar(5)
);
GO

-- Purchase folios, one row per TIP_DOC ('o' order, 'c' purchase, 'd' return); SqlFolioOrdenCompraRepository, SqlFOLIOSCRepository (to be written).
CREATE TABLE FOLIOSC01 (
    TIP_DOC varchar(1),
    SERIE varchar(10),
    FOLIODESDE int,
    FOLIOHASTA int,
    ULT_DOC int,
    FECH_ULT_DOC datetime
);
GO

-- Sale folios, one row per TIP_DOC/SERIE ('F','R','D','C'); SqlFolioRemisionRepository reads TIP_DOC='R' AND SERIE='STAND.'; SqlFOLIOSFRepository (to be written).
CREATE TABLE FOLIOSF01 (
    TIP_DOC varchar(1),
    SERIE varchar(10),
    FOLIODESDE int,
    FOLIOHASTA int,
    ULT_DOC int,
    FECH_ULT_DOC datetime
);
GO

-- Tax schemes (SqlEsquemaRepository; SqlIMPURepository to be written).
CREATE TABLE IMPU01 (
    CVE_ESQIMPU int,
    DESCRIPESQ varchar(60),
    IMPUESTO1 float,
    IMPUESTO2 float,
    IMPUESTO3 float,
    IMPUESTO4 float,
    IMP1APLICA int,
    IMP2APLICA int,
    IMP3APLICA int,
    IMP4APLICA int,
    STATUS varchar(1)
);
GO

-- Delivery/invoice data of a document (SqlInfCliRepository).
CREATE TABLE INFCLI01 (
    CVE_INFO int,
    NOMBRE varchar(255),
    CALLE varchar(255),
    NUMINT varchar(20),
    NUMEXT varchar(20),
    CRUZAMIENTOS varchar(255),
    CRUZAMIENTOS2 varchar(255),
    COLONIA varchar(255),
    POB varchar(255),
    CURP varchar(20),
    CVE_ZONA varchar(10),
    REFERDIR varchar(255),
    CODIGO varchar(10),
    ESTADO varchar(255),
    PAIS varchar(60),
    MUNICIPIO varchar(255),
    RFC varchar(20)
);
GO

-- Products. Must share no column with MINVE01, PAR_COMPx01 or PAR_FACTx01 beyond CVE_ART/CVE_OBS/STATUS/UUID: the code joins them with unqualified names.
CREATE TABLE INVE01 (
    CVE_ART varchar(30) PRIMARY KEY,
    DESCR varchar(255),
    LIN_PROD varchar(20),
    CON_SERIE varchar(1),
    UNI_MED varchar(20),
    UNI_EMP float,
    CTRL_ALM varchar(20),
    TIEM_SURT int,
    STOCK_MIN float,
    STOCK_MAX float,
    TIP_COSTEO varchar(1),
    NUM_MON int,
    FCH_ULTCOM datetime,
    COMP_X_REC float,
    FCH_ULTVTA datetime,
    PEND_SURT float,
    EXIST float,
    COSTO_PROM float,
    ULT_COSTO float,
    CVE_OBS int,
    TIPO_ELE varchar(1),
    UNI_ALT varchar(20),
    FAC_CONV float,
    APART float,
    CON_LOTE varchar(1),
    CON_PEDIMENTO varchar(1),
    PESO float,
    VOLUMEN float,
    CVE_ESQIMPU int,
    CVE_BITA int,
    VTAS_ANL_C float,
    VTAS_ANL_M float,
    COMP_ANL_C float,
    COMP_ANL_M float,
    PREFIJO varchar(20),
    TALLA varchar(20),
    COLOR varchar(20),
    CUENT_CONT varchar(40),
    CVE_IMAGEN varchar(255),
    BLK_CST_EXT varchar(1),
    STATUS varchar(1),
    MAN_IEPS varchar(1),
    APL_MAN_IMP int,
    CUOTA_IEPS float,
    APL_MAN_IEPS varchar(1),
    UUID varchar(50),
    VERSION_SINC datetime,
    VERSION_SINC_FECHA_IMG datetime,
    CVE_PRODSERV varchar(20),
    CVE_UNIDAD varchar(20)
);
GO

-- Kardex (stock movements). SqlMinveRepository, SqlRvuRepository, CorreccionKardex; SqlKardexSae7Repository (to be written).
CREATE TABLE MINVE01 (
    CVE_ART varchar(30),
    ALMACEN int,
    NUM_MOV int,
    CVE_CPTO int,
    FECHA_DOCU datetime,
    TIPO_DOC varchar(1),
    REFER varchar(20),
    CLAVE_CLPV varchar(10),
    VEND varchar(10),
    CANT float,
    CANT_COST float,
    PRECIO float,
    COSTO float,
    AFEC_COI varchar(1),
    CVE_OBS int,
    REG_SERIE int,
    UNI_VENTA varchar(10),
    E_LTPD int,
    EXIST_G float,
    EXISTENCIA float,
    TIPO_PROD varchar(1),
    FACTOR_CON float,
    FECHAELAB datetime,
    CTLPOL int,
    CVE_FOLIO varchar(20),
    SIGNO int,
    COSTEADO varchar(1),
    COSTO_PROM_INI float,
    COSTO_PROM_FIN float,
    COSTO_PROM_GRAL float,
    DESDE_INVE varchar(1),
    MOV_ENLAZADO int
);
GO

-- Stock per warehouse (SqlMULTRepository).
CREATE TABLE MULT01 (
    CVE_ART varchar(30),
    CVE_ALM int,
    STATUS varchar(1),
    CTRL_ALM varchar(20),
    EXIST float,
    STOCK_MIN float,
    STOCK_MAX float,
    COMP_X_REC float,
    UUID varchar(50),
    VERSION_SINC datetime,
    PRIMARY KEY (CVE_ART, CVE_ALM)
);
GO

-- Purchase document notes.
CREATE TABLE OBS_DOCC01 (
    CVE_OBS int,
    STR_OBS varchar(max)
);
GO

-- Sale document notes.
CREATE TABLE OBS_DOCF01 (
    CVE_OBS int,
    STR_OBS varchar(max)
);
GO

-- Kardex notes.
CREATE TABLE OMINVE01 (
    CVE_OBS int,
    STR_OBS varchar(max)
);
GO

-- Third-party operations (SqlOPER_TERCERORepository).
CREATE TABLE OPER_TERCEROS01 (
    TIPO int,
    DESCR varchar(60)
);
GO

CREATE TABLE OPER_X_TIPO_TERCERO01 (
    TIP_TERCERO int,
    OPERACION int
);
GO

-- Payables: charges (SqlPAGA_MRepository; also on the linked SAE: SqlRemotePAGA_MRepository).
CREATE TABLE PAGA_M01 (
    CVE_PROV varchar(10),
    REFER varchar(20),
    NUM_CARGO int,
    NUM_CPTO int,
    CVE_FOLIO varchar(20),
    CVE_OBS int,
    NO_FACTURA varchar(20),
    DOCTO varchar(20),
    IMPORTE float,
    FECHA_APLI datetime,
    FECHA_VENC datetime,
    AFEC_COI varchar(1),
    NUM_MONED int,
    TCAMBIO float,
    IMPMON_EXT float,
    FECHAELAB datetime,
    CTLPOL int,
    TIPO_MOV varchar(1),
    CVE_BITA int,
    SIGNO int,
    CVE_AUT int,
    USUARIO int,
    ENTREGADA varchar(1),
    FECHA_ENTREGA datetime,
    REF_SIST varchar(1),
    STATUS varchar(1)
);
GO

-- Payables: payments (SqlPAGA_DETRepository).
CREATE TABLE PAGA_DET01 (
    CVE_PROV varchar(10),
    REFER varchar(20),
    NUM_CPTO int,
    NUM_CARGO int,
    ID_MOV int,
    CVE_FOLIO varchar(20),
    CVE_OBS int,
    NO_FACTURA varchar(20),
    DOCTO varchar(20),
    IMPORTE float,
    FECHA_APLI datetime,
    FECHA_VENC datetime,
    AFEC_COI varchar(1),
    NUM_MONED int,
    TCAMBIO float,
    IMPMON_EXT float,
    FECHAELAB datetime,
    CTLPOL int,
    TIPO_MOV varchar(1),
    CVE_BITA int,
    SIGNO int,
    CVE_AUT int,
    USUARIO int,
    REF_SIST varchar(1),
    NO_PARTIDA int,
    REFBANCO_ORIGEN varchar(60),
    REFBANCO_DEST varchar(60),
    NUMCTAPAGO_ORIGEN varchar(60),
    NUMCTAPAGO_DESTINO varchar(60),
    NUMCHEQUE varchar(60),
    BENEFICIARIO varchar(255)
);
GO

-- Purchase lines.
CREATE TABLE PAR_COMPC01 (
    CVE_DOC varchar(20),
    NUM_PAR int,
    CVE_ART varchar(30),
    CANT float,
    PXR float,
    PREC float,
    COST float,
    IMPU1 float,
    IMPU2 float,
    IMPU3 float,
    IMPU4 float,
    IMP1APLA int,
    IMP2APLA int,
    IMP3APLA int,
    IMP4APLA int,
    TOTIMP1 float,
    TOTIMP2 float,
    TOTIMP3 float,
    TOTIMP4 float,
    DESCU float,
    ACT_INV varchar(1),
    TIP_CAM float,
    UNI_VENTA varchar(10),
    TIPO_ELEM varchar(1),
    TIPO_PROD varchar(1),
    CVE_OBS int,
    REG_SERIE int,
    E_LTPD int,
    FACTCONV float,
    COST_DEV float,
    NUM_ALM int,
    MINDIRECTO float,
    NUM_MOV int,
    TOT_PARTIDA float,
    MAN_IEPS varchar(1),
    APL_MAN_IMP int,
    CUOTA_IEPS float,
    APL_MAN_IEPS varchar(1),
    MTO_PORC float,
    MTO_CUOTA float,
    CVE_ESQ int,
    DESCR_ART varchar(255)
);
GO

-- Purchase return lines.
CREATE TABLE PAR_COMPD01 (
    CVE_DOC varchar(20),
    NUM_PAR int,
    CVE_ART varchar(30),
    CANT float,
    PXR float,
    PREC float,
    COST float,
    IMPU1 float,
    IMPU2 float,
    IMPU3 float,
    IMPU4 float,
    IMP1APLA int,
    IMP2APLA int,
    IMP3APLA int,
    IMP4APLA int,
    TOTIMP1 float,
    TOTIMP2 float,
    TOTIMP3 float,
    TOTIMP4 float,
    DESCU float,
    ACT_INV varchar(1),
    TIP_CAM float,
    UNI_VENTA varchar(10),
    TIPO_ELEM varchar(1),
    TIPO_PROD varchar(1),
    CVE_OBS int,
    REG_SERIE int,
    E_LTPD int,
    FACTCONV float,
    COST_DEV float,
    NUM_ALM int,
    MINDIRECTO float,
    NUM_MOV int,
    TOT_PARTIDA float,
    MAN_IEPS varchar(1),
    APL_MAN_IMP int,
    CUOTA_IEPS float,
    APL_MAN_IEPS varchar(1),
    MTO_PORC float,
    MTO_CUOTA float,
    CVE_ESQ int,
    DESCR_ART varchar(255)
);
GO

-- Purchase order lines.
CREATE TABLE PAR_COMPO01 (
    CVE_DOC varchar(20),
    NUM_PAR int,
    CVE_ART varchar(30),
    CANT float,
    PXR float,
    PREC float,
    COST float,
    IMPU1 float,
    IMPU2 float,
    IMPU3 float,
    IMPU4 float,
    IMP1APLA int,
    IMP2APLA int,
    IMP3APLA int,
    IMP4APLA int,
    TOTIMP1 float,
    TOTIMP2 float,
    TOTIMP3 float,
    TOTIMP4 float,
    DESCU float,
    ACT_INV varchar(1),
    TIP_CAM float,
    UNI_VENTA varchar(10),
    TIPO_ELEM varchar(1),
    TIPO_PROD varchar(1),
    CVE_OBS int,
    REG_SERIE int,
    E_LTPD int,
    FACTCONV float,
    COST_DEV float,
    NUM_ALM int,
    MINDIRECTO float,
    NUM_MOV int,
    TOT_PARTIDA float,
    MAN_IEPS varchar(1),
    APL_MAN_IMP int,
    CUOTA_IEPS float,
    APL_MAN_IEPS varchar(1),
    MTO_PORC float,
    MTO_CUOTA float,
    CVE_ESQ int,
    DESCR_ART varchar(255)
);
GO

-- Free fields of purchase lines.
CREATE TABLE PAR_COMPC_CLIB01 (
    CLAVE_DOC varchar(20),
    NUM_PART int
);
GO

-- Free fields of purchase order lines.
CREATE TABLE PAR_COMPO_CLIB01 (
    CLAVE_DOC varchar(20),
    NUM_PART int
);
GO

-- Quotation lines.
CREATE TABLE PAR_FACTC01 (
    CVE_DOC varchar(20),
    NUM_PAR int,
    CVE_ART varchar(30),
    CANT float,
    PXS float,
    PREC float,
    COST float,
    IMPU1 float,
    IMPU2 float,
    IMPU3 float,
    IMPU4 float,
    IMP1APLA int,
    IMP2APLA int,
    IMP3APLA int,
    IMP4APLA int,
    TOTIMP1 float,
    TOTIMP2 float,
    TOTIMP3 float,
    TOTIMP4 float,
    DESC1 float,
    DESC2 float,
    DESC3 float,
    COMI float,
    APAR float,
    ACT_INV varchar(1),
    NUM_ALM int,
    POLIT_APLI varchar(20),
    TIP_CAM float,
    UNI_VENTA varchar(10),
    TIPO_PROD varchar(1),
    CVE_OBS int,
    REG_SERIE int,
    E_LTPD int,
    TIPO_ELEM varchar(1),
    NUM_MOV int,
    TOT_PARTIDA float,
    IMPRIMIR varchar(1),
    MAN_IEPS varchar(1),
    APL_MAN_IMP int,
    CUOTA_IEPS float,
    APL_MAN_IEPS varchar(1),
    MTO_PORC float,
    MTO_CUOTA float,
    CVE_ESQ int,
    DESCR_ART varchar(255),
    UUID varchar(50),
    VERSION_SINC datetime,
    MINDIRECTO float
);
GO

-- Sale return lines.
CREATE TABLE PAR_FACTD01 (
    CVE_DOC varchar(20),
    NUM_PAR int,
    CVE_ART varchar(30),
    CANT float,
    PXS float,
    PREC float,
    COST float,
    IMPU1 float,
    IMPU2 float,
    IMPU3 float,
    IMPU4 float,
    IMP1APLA int,
    IMP2APLA int,
    IMP3APLA int,
    IMP4APLA int,
    TOTIMP1 float,
    TOTIMP2 float,
    TOTIMP3 float,
    TOTIMP4 float,
    DESC1 float,
    DESC2 float,
    DESC3 float,
    COMI float,
    APAR float,
    ACT_INV varchar(1),
    NUM_ALM int,
    POLIT_APLI varchar(20),
    TIP_CAM float,
    UNI_VENTA varchar(10),
    TIPO_PROD varchar(1),
    CVE_OBS int,
    REG_SERIE int,
    E_LTPD int,
    TIPO_ELEM varchar(1),
    NUM_MOV int,
    TOT_PARTIDA float,
    IMPRIMIR varchar(1),
    MAN_IEPS varchar(1),
    APL_MAN_IMP int,
    CUOTA_IEPS float,
    APL_MAN_IEPS varchar(1),
    MTO_PORC float,
    MTO_CUOTA float,
    CVE_ESQ int,
    DESCR_ART varchar(255),
    UUID varchar(50),
    VERSION_SINC datetime,
    MINDIRECTO float
);
GO

-- Invoice lines.
CREATE TABLE PAR_FACTF01 (
    CVE_DOC varchar(20),
    NUM_PAR int,
    CVE_ART varchar(30),
    CANT float,
    PXS float,
    PREC float,
    COST float,
    IMPU1 float,
    IMPU2 float,
    IMPU3 float,
    IMPU4 float,
    IMP1APLA int,
    IMP2APLA int,
    IMP3APLA int,
    IMP4APLA int,
    TOTIMP1 float,
    TOTIMP2 float,
    TOTIMP3 float,
    TOTIMP4 float,
    DESC1 float,
    DESC2 float,
    DESC3 float,
    COMI float,
    APAR float,
    ACT_INV varchar(1),
    NUM_ALM int,
    POLIT_APLI varchar(20),
    TIP_CAM float,
    UNI_VENTA varchar(10),
    TIPO_PROD varchar(1),
    CVE_OBS int,
    REG_SERIE int,
    E_LTPD int,
    TIPO_ELEM varchar(1),
    NUM_MOV int,
    TOT_PARTIDA float,
    IMPRIMIR varchar(1),
    MAN_IEPS varchar(1),
    APL_MAN_IMP int,
    CUOTA_IEPS float,
    APL_MAN_IEPS varchar(1),
    MTO_PORC float,
    MTO_CUOTA float,
    CVE_ESQ int,
    DESCR_ART varchar(255),
    UUID varchar(50),
    VERSION_SINC datetime,
    MINDIRECTO float
);
GO

-- Remission lines.
CREATE TABLE PAR_FACTR01 (
    CVE_DOC varchar(20),
    NUM_PAR int,
    CVE_ART varchar(30),
    CANT float,
    PXS float,
    PREC float,
    COST float,
    IMPU1 float,
    IMPU2 float,
    IMPU3 float,
    IMPU4 float,
    IMP1APLA int,
    IMP2APLA int,
    IMP3APLA int,
    IMP4APLA int,
    TOTIMP1 float,
    TOTIMP2 float,
    TOTIMP3 float,
    TOTIMP4 float,
    DESC1 float,
    DESC2 float,
    DESC3 float,
    COMI float,
    APAR float,
    ACT_INV varchar(1),
    NUM_ALM int,
    POLIT_APLI varchar(20),
    TIP_CAM float,
    UNI_VENTA varchar(10),
    TIPO_PROD varchar(1),
    CVE_OBS int,
    REG_SERIE int,
    E_LTPD int,
    TIPO_ELEM varchar(1),
    NUM_MOV int,
    TOT_PARTIDA float,
    IMPRIMIR varchar(1),
    MAN_IEPS varchar(1),
    APL_MAN_IMP int,
    CUOTA_IEPS float,
    APL_MAN_IEPS varchar(1),
    MTO_PORC float,
    MTO_CUOTA float,
    CVE_ESQ int,
    DESCR_ART varchar(255),
    UUID varchar(50),
    VERSION_SINC datetime,
    MINDIRECTO float
);
GO

-- Prices per product and price list (SqlPrecioRepository).
CREATE TABLE PRECIO_X_PROD01 (
    CVE_ART varchar(30),
    CVE_PRECIO int,
    PRECIO float,
    PRIMARY KEY (CVE_ART, CVE_PRECIO)
);
GO

-- Suppliers. Joined to COMPx as P (C.CVE_CLPV = P.CLAVE); SqlProveedorSaeRepository / SqlProveedorRepository (to be written).
CREATE TABLE PROV01 (
    CLAVE varchar(10),
    STATUS varchar(1),
    NOMBRE varchar(255),
    RFC varchar(20),
    CALLE varchar(255),
    NUMINT varchar(20),
    NUMEXT varchar(20),
    CRUZAMIENTOS varchar(255),
    CRUZAMIENTOS2 varchar(255),
    COLONIA varchar(255),
    CODIGO varchar(10),
    LOCALIDAD varchar(255),
    MUNICIPIO varchar(255),
    ESTADO varchar(255),
    PAIS varchar(60),
    NACIONALIDAD varchar(60),
    REFERDIR varchar(255),
    TELEFONO varchar(60),
    CLASIFIC varchar(10),
    FAX varchar(60),
    PAG_WEB varchar(255),
    CURP varchar(20),
    CVE_ZONA varchar(10),
    CON_CREDITO varchar(1),
    DIASCRED int,
    LIMCRED float,
    SALDO float,
    ULT_PAGOD varchar(20),
    ULT_PAGOM float,
    ULT_PAGOF datetime,
    ULT_COMPD varchar(20),
    ULT_COMPM float,
    ULT_COMPF datetime,
    VENTAS float,
    DESCUENTO float,
    TIP_TERCERO int,
    TIP_OPERA int,
    CVE_OBS int,
    CUENTA_CONTABLE varchar(40),
    FORMA_PAGO varchar(20),
    BENEFICIARIO varchar(255),
    TITULAR_CUENTA varchar(255),
    BANCO varchar(60),
    SUCURSAL_BANCO varchar(60),
    CUENTA_BANCO varchar(40),
    CLABE varchar(40),
    DESC_OTROS varchar(255),
    IMPRIR varchar(1),
    MAIL varchar(1),
    NIVELSEC int,
    ENVIOSILEN varchar(1),
    EMAILPRED varchar(255),
    CVE_BITA int,
    LISTA_PREC int,
    UUID varchar(50),
    VERSION_SINC datetime
);
GO

-- Supplier free fields (IPROV_CLIBRepository).
CREATE TABLE PROV_CLIB01 (
    CVE_PROV varchar(10)
);
GO

-- Supplier per product; a CVE_PROV holding 'C' is the supplier category (SqlClaveProveedorProductoRepository, SqlRvuRepository; SqlProveedorFamiliaRepository to be written).
CREATE TABLE PRVPROD01 (
    CVE_ART varchar(30),
    CVE_PROV varchar(10),
    COSTO float,
    T_ENTREGA int,
    PRIMARY KEY (CVE_ART, CVE_PROV)
);
GO

-- Last key per table id (0 clients, 12 suppliers, 32, 44, 55, 56, 57, 58, 62).
CREATE TABLE TBLCONTROL01 (
    ID_TABLA int,
    ULT_CVE int
);
GO

-- Third-party types (SqlTIPO_TERCERORepository).
CREATE TABLE TIPO_TERCEROS01 (
    TIPO int,
    DESCR varchar(60)
);
GO

-- Sellers (SqlVENDRepository); joined to FACTx as V.
CREATE TABLE VEND01 (
    CVE_VEND varchar(10),
    STATUS varchar(1),
    NOMBRE varchar(255),
    COMI float,
    CLASIFIC varchar(10),
    CORREOE varchar(255),
    UUID varchar(50),
    VERSION_SINC datetime
);
GO
