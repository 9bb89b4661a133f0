-- Point-of-sale database: DB_BRILETEC of datos_empresa, reached as
-- [SRV_BRILETEC].DB_BRILETEC.dbo.T through FormatTableDatabase.getTableBriletec("T").

-- Ticket lines with the SAE product data (SqlPosVsSaeRepository).
CREATE TABLE PosVsSAE (
    ID varchar(50),
    IDT varchar(50),
    TicketID varchar(50),
    TicketDate datetime,
    ProductID int,
    ProductName varchar(255),
    BarCode varchar(60),
    Price float,
    DiscountPrice float,
    TaxID varchar(50),
    Unit float,
    Exis float,
    ULT_COSTO float,
    CreateDate datetime,
    costo_prom float,
    cveesqimp int,
    precio1 varchar(20)
);
GO

-- Product changes for the point of sale (SqlTEMP_PROD_CHANGESRepository).
CREATE TABLE TEMP_PROD_CHANGES (
    ID varchar(50),
    FOLIO varchar(20),
    DATE datetime,
    PRODUCTID varchar(50),
    CODE varchar(60),
    NAME varchar(255),
    MEASUREMENTUNIT varchar(20),
    CATEGORYID varchar(50),
    TAXCATEGORYID varchar(50),
    PRICE float,
    PRODUCTTYPE int,
    ISSCALE int,
    TYPE int,
    PRINTED int,
    DONE int,
    DONEDATE datetime,
    DONEUSER varchar(60),
    CLAVEPRODSERV varchar(20),
    LINPROD varchar(20),
    COMPRADOR varchar(60),
    JEFEDEPARTAMENTO varchar(60),
    PROVEEDOR1 varchar(10),
    PROVEEDOR2 varchar(10)
);
GO
