-- Schema of the GIS GMP data: a table a mapped entity (<Entity>Set), the views and the report
-- functions that the DAOs read, and the reference rows that the code reads by number.
-- Statements are separated by GO.

CREATE TABLE GISGMPChargeSet (
    Id INTEGER PRIMARY KEY,
    BillSupplierBillID NVARCHAR(4000),
    ChangeStatus NVARCHAR(4000),
    ChangeDate DATETIME,
    IsSended BIT NOT NULL,
    PackageId NVARCHAR(4000),
    PackageDate DATETIME,
    Person_Id BIGINT,
    PguId NVARCHAR(4000),
    Operation_Id BIGINT,
    BillBillDate DATETIME,
    BillBillFor NVARCHAR(4000),
    BillTotalAmount BIGINT,
    BillVersion NVARCHAR(4000),
    BillMainSupplierBillID NVARCHAR(4000),
    BillURL NVARCHAR(4000),
    BillValidUntil DATETIME,
    MultiplierSize INT,
    Inspectorate_Id BIGINT,
    Inspector_Id BIGINT,
    IsAutoRpgu BIT,
    IsFromPgu BIT,
    UnifiedPayerIdentifier NVARCHAR(4000),
    AltPayerIdentifier NVARCHAR(4000),
    ApplicationID NVARCHAR(4000),
    TreasureBranch NVARCHAR(4000),
    BudgetIndexStatus NVARCHAR(4000),
    BudgetIndexPaymentType NVARCHAR(4000),
    BudgetIndexPurpose NVARCHAR(4000),
    BudgetIndexTaxPeriod NVARCHAR(4000),
    BudgetIndexTaxDocDate NVARCHAR(4000),
    BudgetIndexTaxDocNumber NVARCHAR(4000),
    BillSupplierOrgInfoName NVARCHAR(4000),
    BillSupplierOrgInfoINN NVARCHAR(4000),
    BillSupplierOrgInfoKPP NVARCHAR(4000),
    BillSupplierOrgInfoOGRN NVARCHAR(4000),
    BillSupplierOrgInfoAccountAccount NVARCHAR(4000),
    BillSupplierOrgInfoAccountSubAccount NVARCHAR(4000),
    BillSupplierOrgInfoAccountBankBIK NVARCHAR(4000),
    BillSupplierOrgInfoAccountBankName NVARCHAR(4000),
    BillSupplierOrgInfoAccountBankSWIFT NVARCHAR(4000),
    BillSupplierOrgInfoAccountBankCorrespondentBankAccount NVARCHAR(4000),
    DiscountDate DATETIME,
    DiscountSize DECIMAL(18,2),
    DutyResidueSum DECIMAL(18,2),
    FOName NVARCHAR(4000),
    ErrorText NVARCHAR(4000),
    LSvFO NVARCHAR(4000),
    LSvUFK NVARCHAR(4000),
    TOFK NVARCHAR(4000),
    QuittanceStatus INT,
    StatusProcessingQuittance NVARCHAR(4000),
    KBK NVARCHAR(4000),
    OKATO NVARCHAR(4000),
    PayerName NVARCHAR(4000),
    SrvCode NVARCHAR(4000)
);
GO
CREATE TABLE GISGMPSentChargeSet (
    Id INTEGER PRIMARY KEY,
    BillSupplierBillID NVARCHAR(4000),
    ChangeStatus NVARCHAR(4000),
    ChangeDate DATETIME,
    IsSended BIT NOT NULL,
    PackageId NVARCHAR(4000),
    PackageDate DATETIME,
    Person_Id BIGINT,
    PguId NVARCHAR(4000),
    Operation_Id BIGINT,
    BillBillDate DATETIME,
    BillBillFor NVARCHAR(4000),
    BillTotalAmount BIGINT,
    BillVersion NVARCHAR(4000),
    BillMainSupplierBillID NVARCHAR(4000),
    BillURL NVARCHAR(4000),
    BillValidUntil DATETIME,
    MultiplierSize INT,
    Inspectorate_Id BIGINT,
    Inspector_Id BIGINT,
    UnifiedPayerIdentifier NVARCHAR(4000),
    AltPayerIdentifier NVARCHAR(4000),
    ApplicationID NVARCHAR(4000),
    TreasureBranch NVARCHAR(4000),
    BudgetIndexStatus NVARCHAR(4000),
    BudgetIndexPaymentType NVARCHAR(4000),
    BudgetIndexPurpose NVARCHAR(4000),
    BudgetIndexTaxPeriod NVARCHAR(4000),
    BudgetIndexTaxDocDate NVARCHAR(4000),
    BudgetIndexTaxDocNumber NVARCHAR(4000),
    BillSupplierOrgInfoName NVARCHAR(4000),
    BillSupplierOrgInfoINN NVARCHAR(4000),
    BillSupplierOrgInfoKPP NVARCHAR(4000),
    BillSupplierOrgInfoOGRN NVARCHAR(4000),
    BillSupplierOrgInfoAccountAccount NVARCHAR(4000),
    BillSupplierOrgInfoAccountSubAccount NVARCHAR(4000),
    BillSupplierOrgInfoAccountBankBIK NVARCHAR(4000),
    BillSupplierOrgInfoAccountBankName NVARCHAR(4000),
    BillSupplierOrgInfoAccountBankSWIFT NVARCHAR(4000),
    BillSupplierOrgInfoAccountBankCorrespondentBankAccount NVARCHAR(4000),
    DiscountDate DATETIME,
    DiscountSize DECIMAL(18,2),
    DutyResidueSum DECIMAL(18,2),
    ErrorText NVARCHAR(4000),
    LSvFO NVARCHAR(4000),
    LSvUFK NVARCHAR(4000),
    TOFK NVARCHAR(4000),
    QuittanceStatus INT,
    StatusProcessingQuittance NVARCHAR(4000),
    KBK NVARCHAR(4000),
    OKATO NVARCHAR(4000),
    PayerName NVARCHAR(4000),
    SrvCode NVARCHAR(4000),
    SuccessfulSendDate DATETIME
);
GO
CREATE TABLE GISGMPPaymentSet (
    Id INTEGER PRIMARY KEY,
    ChangeStatus NVARCHAR(4000),
    KBK NVARCHAR(4000),
    OKATO NVARCHAR(4000),
    PayeeINN NVARCHAR(4000),
    PayeeKPP NVARCHAR(4000),
    PaymentTypeAmount BIGINT,
    PaymentTypeApplicationID NVARCHAR(4000),
    PaymentTypeNarrative NVARCHAR(4000),
    PaymentTypePayeeBankAccAccountNumber NVARCHAR(4000),
    PaymentTypePayeeBankAccBIK NVARCHAR(4000),
    PaymentTypePayerIdentifier NVARCHAR(4000),
    PaymentTypePayerPA NVARCHAR(4000),
    PaymentTypePayerName NVARCHAR(4000),
    PaymentTypePaymentDate DATETIME,
    PaymentTypeSupplierBillID NVARCHAR(4000),
    PaymentTypeBudgetIndexPaymentType NVARCHAR(4000),
    PaymentTypeBudgetIndexPurpose NVARCHAR(4000),
    PaymentTypeBudgetIndexStatus NVARCHAR(4000),
    PaymentTypeBudgetIndexTaxDocDate NVARCHAR(4000),
    PaymentTypeBudgetIndexTaxDocNumber NVARCHAR(4000),
    PaymentTypeBudgetIndexTaxPeriod NVARCHAR(4000),
    PaymentTypePaymentIdentificationDataTypeBankBIK NVARCHAR(4000),
    PaymentTypePaymentIdentificationDataTypeBankCorrespondentBankAccount NVARCHAR(4000),
    PaymentTypePaymentIdentificationDataTypeBankName NVARCHAR(4000),
    PaymentTypePaymentIdentificationDataTypeBankSWIFT NVARCHAR(4000),
    PaymentTypePaymentIdentificationDataTypeSystemIdentifier NVARCHAR(4000),
    PaymentTypePaymentIdentificationDataTypeUFK NVARCHAR(4000),
    RecipientServicesIdentifierField NVARCHAR(4000),
    Signature NVARCHAR(4000),
    Version NVARCHAR(4000),
    AccDocNumber NVARCHAR(4000),
    Person_Id BIGINT,
    IsWaitingForSmevAnswer BIT
);
GO
CREATE TABLE GISGMPQuittanceSet (
    Id INTEGER PRIMARY KEY,
    SupplierBillID NVARCHAR(4000),
    ApplicationID NVARCHAR(4000),
    PayeeINN NVARCHAR(4000),
    PayeeKPP NVARCHAR(4000),
    KBK NVARCHAR(4000),
    OKATO NVARCHAR(4000),
    Balance BIGINT,
    PayerIdentifier NVARCHAR(4000),
    CreationDate DATETIME,
    BillStatus NVARCHAR(4000),
    IncomeIdentificationDataPaymentIdentificationDataTypeBankName NVARCHAR(4000),
    IncomeIdentificationDataPaymentIdentificationDataTypeBankCorrespondentBankAccount NVARCHAR(4000),
    IncomeIdentificationDataPaymentIdentificationDataTypeBankBIK NVARCHAR(4000),
    IncomeIdentificationDataPaymentIdentificationDataTypeBankSWIFT NVARCHAR(4000),
    IncomeIdentificationDataPaymentIdentificationDataTypeUFK NVARCHAR(4000),
    IncomeIdentificationDataPaymentIdentificationDataTypeSystemIdentifier NVARCHAR(4000),
    PaymentIdentificationDataPaymentIdentificationDataTypeBankName NVARCHAR(4000),
    PaymentIdentificationDataPaymentIdentificationDataTypeBankCorrespondentBankAccount NVARCHAR(4000),
    PaymentIdentificationDataPaymentIdentificationDataTypeBankBIK NVARCHAR(4000),
    PaymentIdentificationDataPaymentIdentificationDataTypeBankSWIFT NVARCHAR(4000),
    PaymentIdentificationDataPaymentIdentificationDataTypeUFK NVARCHAR(4000),
    PaymentIdentificationDataPaymentIdentificationDataTypeSystemIdentifier NVARCHAR(4000),
    Annulment BIT,
    RefundAmount BIGINT,
    AmountPayment BIGINT,
    Inspector_Id BIGINT
);
GO
CREATE TABLE GISGMPRefundSet (
    Id INTEGER PRIMARY KEY,
    RefundId NVARCHAR(4000),
    ChangeStatus NVARCHAR(4000),
    ChangeDate DATETIME,
    IsSended BIT NOT NULL,
    PackageId NVARCHAR(4000),
    ErrorText NVARCHAR(4000),
    BudgetLevel NVARCHAR(4000),
    Inspectorate_Id BIGINT,
    Inspector_Id BIGINT,
    Person_Id BIGINT,
    KBK NVARCHAR(4000),
    OKATO NVARCHAR(4000),
    Reason NVARCHAR(4000),
    Version NVARCHAR(4000),
    RefundDocDate DATETIME,
    RefundApplicationAmount BIGINT,
    RefundApplicationAppDate DATETIME,
    RefundApplicationAppNum NVARCHAR(4000),
    RefundApplicationPaymentIdentificationDataTypeSystemIdentifier NVARCHAR(4000),
    RefundApplicationPurpose NVARCHAR(4000),
    RefundApplicationСashType NVARCHAR(4000),
    RefundBasisDocDate DATETIME,
    RefundBasisDocKind NVARCHAR(4000),
    RefundBasisDocNumber NVARCHAR(4000),
    RefundPayeePayerBankAccountNumber NVARCHAR(4000),
    RefundPayeePayerBankBik NVARCHAR(4000),
    RefundPayeePayerBankCorrespondentBankAccount NVARCHAR(4000),
    RefundPayeePayerBankName NVARCHAR(4000),
    RefundPayeePayerBankPayeeAccount NVARCHAR(4000),
    RefundPayeePayerIdentifier NVARCHAR(4000),
    RefundPayeePayerKBK NVARCHAR(4000),
    RefundPayeePayerName NVARCHAR(4000),
    RefundPayeePayerOKTMO NVARCHAR(4000),
    RefundPayerINN NVARCHAR(4000),
    RefundPayerKPP NVARCHAR(4000),
    RefundPayerName NVARCHAR(4000),
    RefundPayerOGRN NVARCHAR(4000),
    RefundPayerUBP NVARCHAR(4000)
);
GO
CREATE TABLE GISGMPSentRefundSet (
    Id INTEGER PRIMARY KEY,
    RefundId NVARCHAR(4000),
    ChangeStatus NVARCHAR(4000),
    ChangeDate DATETIME,
    IsSended BIT NOT NULL,
    PackageId NVARCHAR(4000),
    ErrorText NVARCHAR(4000),
    BudgetLevel NVARCHAR(4000),
    Inspectorate_Id BIGINT,
    Inspector_Id BIGINT,
    Person_Id BIGINT,
    KBK NVARCHAR(4000),
    OKATO NVARCHAR(4000),
    Reason NVARCHAR(4000),
    Version NVARCHAR(4000),
    RefundDocDate DATETIME,
    RefundApplicationAmount BIGINT,
    RefundApplicationAppDate DATETIME,
    RefundApplicationAppNum NVARCHAR(4000),
    RefundApplicationPaymentIdentificationDataTypeSystemIdentifier NVARCHAR(4000),
    RefundApplicationPurpose NVARCHAR(4000),
    RefundApplicationСashType NVARCHAR(4000),
    RefundBasisDocDate DATETIME,
    RefundBasisDocKind NVARCHAR(4000),
    RefundBasisDocNumber NVARCHAR(4000),
    RefundPayeePayerBankAccountNumber NVARCHAR(4000),
    RefundPayeePayerBankBik NVARCHAR(4000),
    RefundPayeePayerBankCorrespondentBankAccount NVARCHAR(4000),
    RefundPayeePayerBankName NVARCHAR(4000),
    RefundPayeePayerBankPayeeAccount NVARCHAR(4000),
    RefundPayeePayerIdentifier NVARCHAR(4000),
    RefundPayeePayerKBK NVARCHAR(4000),
    RefundPayeePayerName NVARCHAR(4000),
    RefundPayeePayerOKTMO NVARCHAR(4000),
    RefundPayerINN NVARCHAR(4000),
    RefundPayerKPP NVARCHAR(4000),
    RefundPayerName NVARCHAR(4000),
    RefundPayerOGRN NVARCHAR(4000),
    RefundPayerUBP NVARCHAR(4000),
    SuccessfulSendDate DATETIME
);
GO
CREATE TABLE GISGMPFieldNumberSet (
    Id INTEGER PRIMARY KEY,
    NameCharge NVARCHAR(4000),
    NameRefund NVARCHAR(4000)
);
GO
CREATE TABLE GISGMPServiceCatalogSet (
    Id INTEGER PRIMARY KEY,
    Code NVARCHAR(4000),
    Name NVARCHAR(4000),
    IsActive BIT
);
GO
CREATE TABLE EcisIdentityDocumentTypeSet (
    Id INTEGER PRIMARY KEY,
    IdentityDocumentType_Id BIGINT
);
GO
CREATE TABLE IdentityDocumentTypeSet (
    Id INTEGER PRIMARY KEY,
    Code INT NOT NULL,
    Name NVARCHAR(4000)
);
GO
CREATE TABLE PersonSet (
    Id INTEGER PRIMARY KEY,
    Number BIGINT,
    Inspectorate_Id BIGINT,
    ActivityType_Id BIGINT,
    Name NVARCHAR(4000),
    PersonGroup_Id BIGINT,
    gisgmpIdentityUL NVARCHAR(4000),
    gisgmpIdentityFL1 NVARCHAR(4000),
    gisgmpIdentityFL2 NVARCHAR(4000),
    gisgmpIdentityFL3 NVARCHAR(4000),
    gisgmpIdentityUL201 NVARCHAR(4000),
    gisgmpIdentityFL1201 NVARCHAR(4000),
    gisgmpIdentityFL2201 NVARCHAR(4000),
    gisgmpIdentityFL27 NVARCHAR(4000),
    gisgmpIdentityFL3201 NVARCHAR(4000),
    gisgmpIdentityFL4 NVARCHAR(4000),
    gisgmpIdentityIP21 NVARCHAR(4000)
);
GO
CREATE TABLE ActivityTypeSet (
    Id INTEGER PRIMARY KEY
);
GO
CREATE TABLE InspectorateSet (
    Id INTEGER PRIMARY KEY,
    Code BIGINT NOT NULL,
    Name NVARCHAR(4000),
    INN NVARCHAR(4000),
    KPP NVARCHAR(4000),
    Address NVARCHAR(4000)
);
GO
CREATE TABLE InspectorSet (
    Id INTEGER PRIMARY KEY,
    FullName NVARCHAR(4000),
    Post NVARCHAR(4000),
    Inspectorate_Id BIGINT
);
GO
CREATE TABLE KBKSet (
    Id INTEGER PRIMARY KEY,
    Code NVARCHAR(4000),
    PaymentGroup_Id BIGINT
);
GO
CREATE TABLE PaymentGroupSet (
    Id INTEGER PRIMARY KEY
);
GO
CREATE TABLE PaymentDocumentSet (
    Id INTEGER PRIMARY KEY,
    GISGMPBankIdentity NVARCHAR(4000),
    GISGMPPaymentId NVARCHAR(4000),
    Inspectorate_Id BIGINT,
    KBK NVARCHAR(4000),
    MoneySum DECIMAL(18,2),
    Number NVARCHAR(4000),
    OKATO_Id BIGINT,
    PaymentDate DATETIME,
    PresentationDate DATETIME,
    PaymentDocumentType_Id BIGINT,
    Person_Id BIGINT,
    Purpose NVARCHAR(4000),
    IsClosed BIT NOT NULL,
    PaymentGroup_Id BIGINT
);
GO
CREATE TABLE PaymentDocumentTypeSet (
    Id INTEGER PRIMARY KEY,
    ShortName NVARCHAR(4000)
);
GO
CREATE TABLE PaidActionTypeSet (
    Id INTEGER PRIMARY KEY,
    Fullname NVARCHAR(4000),
    KBK NVARCHAR(4000),
    PaymentGroup_Id BIGINT,
    Price DECIMAL(18,2)
);
GO
CREATE TABLE RegionOptionSet (
    Id INTEGER PRIMARY KEY,
    ValueData NVARCHAR(4000)
);
GO
CREATE TABLE OptionSet (
    Id INTEGER PRIMARY KEY,
    Inspectorate_Id BIGINT NOT NULL,
    Number INT NOT NULL,
    ValueData NVARCHAR(4000)
);
GO
CREATE TABLE EPGUStatementStatusSet (
    Id INTEGER PRIMARY KEY,
    Inspector BIGINT,
    Object_Id NVARCHAR(4000),
    StatusChangeDate DATETIME,
    StatusCode BIGINT,
    IsSended BIT,
    PackageId NVARCHAR(4000)
);
GO
CREATE TABLE EPGUStatementStatusTypeSet (
    Id INTEGER PRIMARY KEY,
    Name NVARCHAR(4000)
);
GO
CREATE TABLE EPGUCarRegistrationStatementSet (
    Id INTEGER PRIMARY KEY,
    PguId NVARCHAR(4000),
    Inspectorate BIGINT,
    ServiceCode NVARCHAR(4000),
    IsPhysical BIT,
    JuridicalInn NVARCHAR(4000),
    JuridicalKpp NVARCHAR(4000),
    JuridicalName NVARCHAR(4000),
    PhysicalSurname NVARCHAR(4000),
    PhysicalFirstname NVARCHAR(4000),
    PhysicalMiddlename NVARCHAR(4000),
    PhysicalIdentityDocumentNumber NVARCHAR(4000),
    PhysicalIdentityDocumentType INT,
    PhysicalCitizenship INT,
    PhysicalPersonGroup INT,
    IsTO BIT,
    Charges NVARCHAR(4000),
    RequestId NVARCHAR(4000),
    CustomClaimNumber NVARCHAR(4000),
    NotFromPortal BIT,
    TypePGU INT
);
GO
CREATE TABLE NotificationSet (
    Id INTEGER PRIMARY KEY,
    CreationDate DATETIME,
    Inspector_Id BIGINT,
    Inspectorate_Id BIGINT,
    IsRead BIT NOT NULL,
    NotificationType_Id BIGINT NOT NULL,
    Text NVARCHAR(4000)
);
GO
CREATE TABLE AdministrativeViolationSet (
    Id INTEGER PRIMARY KEY
);
GO
CREATE TABLE ExamineeExamSet (
    Id INTEGER PRIMARY KEY,
    GISGMPChargeUIN NVARCHAR(4000)
);
GO
CREATE TABLE OKATOSet (
    Id INTEGER PRIMARY KEY,
    Code NVARCHAR(4000),
    IsActive BIT NOT NULL,
    IsDefault BIT NOT NULL,
    Inspectorate_Id BIGINT
);

GO
CREATE TABLE NotificationTypeSet (
    Id INTEGER PRIMARY KEY,
    Name NVARCHAR(4000)
);
GO
CREATE TABLE EPGUServiceSet (
    Id INTEGER PRIMARY KEY,
    ServiceCode NVARCHAR(4000),
    OperationTypeName NVARCHAR(4000)
);
GO
CREATE VIEW vwEPGUStatement AS
SELECT PguId, Charges, RequestId, CustomClaimNumber, NotFromPortal, TypePGU, Inspectorate, ServiceCode
FROM EPGUCarRegistrationStatementSet;
GO
CREATE VIEW vwGISGMPCharge AS
SELECT c.Id, c.BillSupplierBillID, c.ChangeStatus, c.ChangeDate, c.IsSended, c.PackageId, c.PackageDate, c.Person_Id, c.PguId, c.Operation_Id, c.BillBillDate, c.BillBillFor, c.BillTotalAmount, c.BillVersion, c.BillMainSupplierBillID, c.BillURL, c.BillValidUntil, c.MultiplierSize, c.Inspectorate_Id, c.Inspector_Id, c.IsAutoRpgu, c.IsFromPgu, c.UnifiedPayerIdentifier, c.AltPayerIdentifier, c.ApplicationID, c.TreasureBranch, c.BudgetIndexStatus, c.BudgetIndexPaymentType, c.BudgetIndexPurpose, c.BudgetIndexTaxPeriod, c.BudgetIndexTaxDocDate, c.BudgetIndexTaxDocNumber, c.BillSupplierOrgInfoName, c.BillSupplierOrgInfoINN, c.BillSupplierOrgInfoKPP, c.BillSupplierOrgInfoOGRN, c.BillSupplierOrgInfoAccountAccount, c.BillSupplierOrgInfoAccountSubAccount, c.BillSupplierOrgInfoAccountBankBIK, c.BillSupplierOrgInfoAccountBankName, c.BillSupplierOrgInfoAccountBankSWIFT, c.BillSupplierOrgInfoAccountBankCorrespondentBankAccount, c.DiscountDate, c.DiscountSize, c.DutyResidueSum, c.FOName, c.LSvFO, c.LSvUFK, c.TOFK, c.StatusProcessingQuittance, c.KBK, c.OKATO, c.PayerName, c.SrvCode,
    per.Number AS PersonNumber,
    c.BillTotalAmount / 100.0 AS BillTotalAmountMoney,
    CASE WHEN q.Id IS NULL THEN NULL WHEN q.BillStatus IN ('1', '4') THEN 0 ELSE 2 END AS QuittanceStatus,
    CASE WHEN q.Id IS NULL THEN NULL WHEN q.BillStatus = '1' THEN 'Сквитировано' WHEN q.BillStatus = '4' THEN 'Сквитировано с отсутствующим в системе платежом' ELSE 'Не сквитировано' END AS QuittanceStatusText,
    CASE WHEN q.Id IS NULL THEN '' WHEN q.BillStatus = '1' THEN 'Сквитировано' WHEN q.BillStatus = '4' THEN 'Сквитировано с отсутствующим в системе платежом' ELSE 'Не сквитировано' END AS QuittanceStatusTextNew,
    q.Annulment,
    q.PaymentIdentificationDataPaymentIdentificationDataTypeSystemIdentifier AS PaymentTypePaymentIdentificationDataTypeSystemIdentifier,
    COALESCE((SELECT SUM(p.PaymentTypeAmount) FROM GISGMPPaymentSet p WHERE p.PaymentTypeSupplierBillID = c.BillSupplierBillID), 0) AS UsedAmount,
    COALESCE((SELECT SUM(p.PaymentTypeAmount) FROM GISGMPPaymentSet p WHERE p.PaymentTypeSupplierBillID = c.BillSupplierBillID), 0) / 100.0 AS UsedAmountMoney,
    q.RefundAmount
FROM GISGMPChargeSet c
LEFT JOIN PersonSet per ON per.Id = c.Person_Id
LEFT JOIN GISGMPQuittanceSet q ON q.Id = (SELECT MAX(q2.Id) FROM GISGMPQuittanceSet q2 WHERE q2.SupplierBillID = c.BillSupplierBillID);
GO
CREATE VIEW vwGISGMPPayment AS
SELECT p.Id, p.ChangeStatus, p.KBK, p.OKATO, p.PayeeINN, p.PayeeKPP, p.PaymentTypeAmount, p.PaymentTypeApplicationID, p.PaymentTypeNarrative, p.PaymentTypePayeeBankAccAccountNumber, p.PaymentTypePayeeBankAccBIK, p.PaymentTypePayerIdentifier, p.PaymentTypePayerPA, p.PaymentTypePayerName, p.PaymentTypePaymentDate, p.PaymentTypeSupplierBillID, p.PaymentTypeBudgetIndexPaymentType, p.PaymentTypeBudgetIndexPurpose, p.PaymentTypeBudgetIndexStatus, p.PaymentTypeBudgetIndexTaxDocDate, p.PaymentTypeBudgetIndexTaxDocNumber, p.PaymentTypeBudgetIndexTaxPeriod, p.PaymentTypePaymentIdentificationDataTypeBankBIK, p.PaymentTypePaymentIdentificationDataTypeBankCorrespondentBankAccount, p.PaymentTypePaymentIdentificationDataTypeBankName, p.PaymentTypePaymentIdentificationDataTypeBankSWIFT, p.PaymentTypePaymentIdentificationDataTypeSystemIdentifier, p.PaymentTypePaymentIdentificationDataTypeUFK, p.RecipientServicesIdentifierField, p.Signature, p.Version, p.AccDocNumber, p.Person_Id, p.IsWaitingForSmevAnswer,
    per.Number AS PersonNumber,
    (SELECT MAX(c.Inspectorate_Id) FROM GISGMPChargeSet c WHERE c.BillSupplierBillID = p.PaymentTypeSupplierBillID) AS Inspectorate_Id,
    p.PaymentTypeAmount / 100.0 AS PaymentTypeAmountText,
    (SELECT CAST(q.BillStatus AS INT) FROM GISGMPQuittanceSet q WHERE q.Id = (SELECT MAX(q2.Id) FROM GISGMPQuittanceSet q2 WHERE q2.PaymentIdentificationDataPaymentIdentificationDataTypeSystemIdentifier = p.PaymentTypePaymentIdentificationDataTypeSystemIdentifier)) AS QuittanceBillStatus
FROM GISGMPPaymentSet p
LEFT JOIN PersonSet per ON per.Id = p.Person_Id;
GO
CREATE VIEW vwAllPayment AS
SELECT Id, GISGMPPaymentId, MoneySum, MoneySum AS Residue
FROM PaymentDocumentSet;
GO
CREATE VIEW vwGISGMPQuitance AS
SELECT q.*, c.Inspectorate_Id, per.Number AS PersonNumber, q.Balance / 100.0 AS BalanceText
FROM GISGMPQuittanceSet q
LEFT JOIN GISGMPChargeSet c ON c.Id = (SELECT MAX(c2.Id) FROM GISGMPChargeSet c2 WHERE c2.BillSupplierBillID = q.SupplierBillID)
LEFT JOIN PersonSet per ON per.Id = c.Person_Id;
GO
CREATE VIEW vwGISGMPRefund AS
SELECT * FROM GISGMPRefundSet;
GO
CREATE VIEW vwGISGMPSentCharge AS
SELECT * FROM GISGMPSentChargeSet;
GO
CREATE VIEW vwGISGMPSentRefund AS
SELECT * FROM GISGMPSentRefundSet;
GO
CREATE VIEW vwGISGMPPerson AS
SELECT Id, Name, PersonGroup_Id, gisgmpIdentityUL, gisgmpIdentityFL1, gisgmpIdentityFL2, gisgmpIdentityFL3, gisgmpIdentityUL201, gisgmpIdentityFL1201,
    gisgmpIdentityFL2201, gisgmpIdentityFL27, gisgmpIdentityFL3201, gisgmpIdentityFL4, gisgmpIdentityIP21
FROM PersonSet;
GO
CREATE FUNCTION dbo.fnGISGMPChargeSummaryReport (@BeginDate DATETIME, @EndDate DATETIME)
RETURNS TABLE AS RETURN (
    SELECT i.Name AS InspectorateName, COUNT(c.Id) AS Count, SUM(c.BillTotalAmount) / 100.0 AS Amount
    FROM GISGMPChargeSet c JOIN InspectorateSet i ON i.Id = c.Inspectorate_Id
    WHERE c.BillBillDate BETWEEN @BeginDate AND @EndDate
    GROUP BY i.Name
);
GO
CREATE FUNCTION dbo.fnGISGMPPaymentSummaryReport (@BeginDate DATETIME, @EndDate DATETIME)
RETURNS TABLE AS RETURN (
    SELECT i.Name AS InspectorateName, COUNT(p.Id) AS Count, SUM(p.PaymentTypeAmount) / 100.0 AS Amount
    FROM vwGISGMPPayment p JOIN InspectorateSet i ON i.Id = p.Inspectorate_Id
    WHERE p.PaymentTypePaymentDate BETWEEN @BeginDate AND @EndDate
    GROUP BY i.Name
);
GO
INSERT INTO RegionOptionSet (Id, ValueData) VALUES
    (66, '0'),
    (67, ''),
    (68, ''),
    (69, ''),
    (76, 'LOCALSTATUS'),
    (201, '0');
GO
INSERT INTO EPGUStatementStatusTypeSet (Id, Name) VALUES
    (8, 'Ожидание поступления платы'),
    (88, 'Оплачено');
GO
INSERT INTO NotificationTypeSet (Id, Name) VALUES (1, 'Информационное');
GO
INSERT INTO GISGMPFieldNumberSet (NameCharge, NameRefund) VALUES
    ('AltPayerIdentifier', NULL),
    ('ApplicationID', NULL),
    ('BillBillDate', NULL),
    ('BillBillFor', NULL),
    ('BillMainSupplierBillID', NULL),
    ('BillSupplierBillID', NULL),
    ('BillSupplierOrgInfoAccountAccount', NULL),
    ('BillSupplierOrgInfoAccountBankBIK', NULL),
    ('BillSupplierOrgInfoAccountBankCorrespondentBankAccount', NULL),
    ('BillSupplierOrgInfoAccountBankName', NULL),
    ('BillSupplierOrgInfoAccountBankSWIFT', NULL),
    ('BillSupplierOrgInfoAccountSubAccount', NULL),
    ('BillSupplierOrgInfoINN', NULL),
    ('BillSupplierOrgInfoKPP', NULL),
    ('BillSupplierOrgInfoName', NULL),
    ('BillSupplierOrgInfoOGRN', NULL),
    ('BillTotalAmount', NULL),
    ('BillURL', NULL),
    ('BillValidUntil', NULL),
    ('BillVersion', NULL),
    ('BudgetIndexPaymentType', NULL),
    ('BudgetIndexPurpose', NULL),
    ('BudgetIndexStatus', NULL),
    ('BudgetIndexTaxDocDate', NULL),
    ('BudgetIndexTaxDocNumber', NULL),
    ('BudgetIndexTaxPeriod', NULL),
    ('DiscountDate', NULL),
    ('DiscountSize', NULL),
    ('DutyResidueSum', NULL),
    ('Inspectorate_Id', NULL),
    ('Inspector_Id', NULL),
    ('KBK', NULL),
    ('LSvFO', NULL),
    ('LSvUFK', NULL),
    ('MultiplierSize', NULL),
    ('OKATO', NULL),
    ('Operation_Id', NULL),
    ('PayerName', NULL),
    ('Person_Id', NULL),
    ('PguId', NULL),
    ('SrvCode', NULL),
    ('TOFK', NULL),
    ('TreasureBranch', NULL),
    ('UnifiedPayerIdentifier', NULL),
    (NULL, 'BudgetLevel'),
    (NULL, 'Inspectorate_Id'),
    (NULL, 'Inspector_Id'),
    (NULL, 'KBK'),
    (NULL, 'OKATO'),
    (NULL, 'Person_Id'),
    (NULL, 'Reason'),
    (NULL, 'RefundApplicationAmount'),
    (NULL, 'RefundApplicationAppDate'),
    (NULL, 'RefundApplicationAppNum'),
    (NULL, 'RefundApplicationPaymentIdentificationDataTypeSystemIdentifier'),
    (NULL, 'RefundApplicationPurpose'),
    (NULL, 'RefundApplicationСashType'),
    (NULL, 'RefundBasisDocDate'),
    (NULL, 'RefundBasisDocKind'),
    (NULL, 'RefundBasisDocNumber'),
    (NULL, 'RefundDocDate'),
    (NULL, 'RefundId'),
    (NULL, 'RefundPayeePayerBankAccountNumber'),
    (NULL, 'RefundPayeePayerBankBik'),
    (NULL, 'RefundPayeePayerBankCorrespondentBankAccount'),
    (NULL, 'RefundPayeePayerBankName'),
    (NULL, 'RefundPayeePayerBankPayeeAccount'),
    (NULL, 'RefundPayeePayerIdentifier'),
    (NULL, 'RefundPayeePayerKBK'),
    (NULL, 'RefundPayeePayerName'),
    (NULL, 'RefundPayeePayerOKTMO'),
    (NULL, 'RefundPayerINN'),
    (NULL, 'RefundPayerKPP'),
    (NULL, 'RefundPayerName'),
    (NULL, 'RefundPayerOGRN'),
    (NULL, 'RefundPayerUBP'),
    (NULL, 'Version');
