/*
 * Reads and writes GIS GMP payments and turns them into payment documents and statement statuses.
 * Readers query the table through DbSet, or the vwGISGMPPayment view through parameterized SQL.
 * LoadGISGMPPayment requests payments and quittances over SMEV, upserts each one in its own unit
 * of work via CreateGISGMPPayment and pairs payments with stored charges. AfterLoadGISGMPPayment
 * passes quittances to CheckLoadPaymentByPeriodForEPGU, which records a paid status on linked
 * statements in a way that depends on the region code. CreatePaymentDocumentsByGisGmpPaymentList
 * builds KnownPayment documents and binds payments to a person, and the rebind methods set
 * Person_Id from the payer identifier. The status check reads the shared Current state (inspector,
 * inspectorate, region) and may overwrite it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.DAL.EPGU;
using IS.DaldeNia.DAL.Payment;
using IS.DaldeNia.DAL.SMEV;
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.DAL;

namespace IS.DaldeNia.DAL.GISGMP
{
    public partial class GISGMPPaymentDAO : AbstractDAO<GISGMPPayment>, Interface.IGISGMPPaymentDAO
    {
        /// <summary>
        /// CreatePaymentDocumentByGisGmpPayment returns this text when a KnownPayment was stored.
        /// The list method compares results with it by exact string equality to count created
        /// documents. Both sides use this constant, so the wording may change as long as no failure
        /// text equals it.
        /// </summary>
        private const string PaymentsAddSuccess = "Платеж создан!";
        /// <summary>
        /// Returned when a KnownPayment with the same bank identity and unique payment identifier
        /// already exists for the person number. The list method counts it as "already present" by
        /// string equality with this constant.
        /// </summary>
        private const string PaymentsExist = "Такой платежный документ уже имеется по данному лицу!";

        /// <summary>
        /// The unit of work is handed to the base class. The queries below run through _unitOfWork
        /// and DbSet from that base, so all calls on one instance share this context unless a
        /// method opens its own UnitOfWork.
        /// </summary>
        public GISGMPPaymentDAO(UnitOfWorkBase context)
            : base(context)
        {
        }

        /// <summary>
        /// Returns view rows whose payment date falls within whole days from startDate to endDate.
        /// When OKATO codes are given, rows are further limited to those codes.
        /// </summary>
        public List<GISGMPPaymentView> GetAllView(DateTime startDate, DateTime endDate, long? Inspectorate_Id, List<OKATO> listOKTMO)
        {
            // StartOfDay and EndOfDay widen the range to full days, so BETWEEN also includes
            // payments made late on endDate and not only those at midnight.
            DateTime bDate = DateHelper.StartOfDay(startDate);
            DateTime eDate = DateHelper.EndOfDay(endDate);
            string oktFilter = string.Empty;
            // Placeholders {0} and {1} are the date bounds. OKATO codes are appended after them,
            // so their placeholder numbers continue from 2.
            var parameters = new List<object> { bDate, eDate };
            // A null or empty list adds no OKATO condition, and rows with any code are returned.
            if (listOKTMO != null && listOKTMO.Count() > 0)
            {
                oktFilter = " AND OKATO in (";
                var strOktmoCodeList = string.Empty;
                foreach (OKATO okato in listOKTMO)
                {
                    // Each code gets a placeholder numbered by its position in parameters. With
                    // two codes the parameters become {bDate, eDate, c1, c2} and the filter
                    // becomes " AND OKATO in ({2},{3}) ". The codes are sent as query parameters,
                    // not spliced into the SQL text.
                    var placeholder = "{" + parameters.Count + "}";
                    // A null code is sent as an empty string, so no null parameter reaches the
                    // query and such an entry matches only rows whose OKATO is empty.
                    parameters.Add(okato.Code ?? string.Empty);
                    // The first placeholder starts the list and each later one is prefixed with a
                    // comma, so the IN list has no leading or trailing comma.
                    if (string.IsNullOrWhiteSpace(strOktmoCodeList))
                    {
                        strOktmoCodeList = placeholder;
                    }
                    else
                    {
                        strOktmoCodeList += "," + placeholder;
                    }
                }

                // The closing parenthesis and trailing space complete the condition. The filter
                // starts with " AND " because it is appended directly after the date condition.
                oktFilter += strOktmoCodeList + ") ";
            }

            // The SQL text and the parameter array must agree: every {n} in the text needs a value
            // at index n of parameters.
            return _unitOfWork.ExecuteQuery<GISGMPPaymentView>("SELECT * FROM vwGISGMPPayment WHERE PaymentTypePaymentDate BETWEEN {0} AND {1}" + oktFilter, parameters.ToArray()).ToList();
        }

        /// <summary>
        /// Runs one query per identifier and concatenates the results in list order. An identifier
        /// listed twice yields its payments twice, an empty list returns an empty list, and a null
        /// list throws when enumerated.
        /// </summary>
        public List<GISGMPPayment> GetAll(List<string> personIdentity)
        {
            var resultList = new List<GISGMPPayment>();
            foreach (var personId in personIdentity)
            {
                // Matches the payer identifier exactly as stored. Payments are found whether or
                // not they are already bound to a person.
                resultList.AddRange(DbSet.Where(x => x.PaymentTypePayerIdentifier == personId).ToList());
            }

            return resultList;
        }

        /// <summary>
        /// Matches on the stored Person_Id, so payments not yet bound to any person are never
        /// returned here.
        /// </summary>
        public List<GISGMPPayment> GetAllByPersonId(long personId)
        {
            return DbSet.Where(x => x.Person_Id == personId).ToList();
        }

        /// <summary>
        /// Filters through the Person navigation property by the person's Number rather than by
        /// key. Payments without a bound person are left out.
        /// </summary>
        public List<GISGMPPayment> GetAllByPersonNumber(long personNumber)
        {
            return DbSet.Where(x => x.Person.Number == personNumber).ToList();
        }

        /// <summary>
        /// Returns every stored payment whose unique payment identifier equals uip. The list is
        /// empty when none matches.
        /// </summary>
        public List<GISGMPPayment> GetByUIP(string uip)
        {
            return DbSet.Where(x => x.PaymentTypePaymentIdentificationDataTypeSystemIdentifier == uip).ToList() ?? new List<GISGMPPayment>();
        }
        /// <summary>
        /// Этот метод используется при получении платежей
        /// </summary>
        /// <param name="personIdentity"></param>
        /// <returns></returns>
        public List<GISGMPPaymentView> GetAllViewByPayerIdentifier(string personIdentity, bool isOnlyNotQuittance = false)
        {
            // With isOnlyNotQuittance the view is narrowed to rows whose QuittanceBillStatus is 2
            // or null and whose IsWaitingForSmevAnswer is 0 or null. The other view readers below
            // apply the same pair of conditions.
            if (!isOnlyNotQuittance)
                return _unitOfWork.ExecuteQuery<GISGMPPaymentView>(@"SELECT * FROM vwGISGMPPayment WHERE PaymentTypePayerIdentifier = {0}",
                    personIdentity).ToList();
            else
                return _unitOfWork.ExecuteQuery<GISGMPPaymentView>(@"SELECT * FROM vwGISGMPPayment WHERE PaymentTypePayerIdentifier = {0} AND (QuittanceBillStatus = 2 OR QuittanceBillStatus IS NULL)  AND (IsWaitingForSmevAnswer = 0 OR IsWaitingForSmevAnswer IS NULL)",
                    personIdentity).ToList();
        }

        public List<GISGMPPaymentView> GetAllByPersonNumberView(long personNumber, bool isOnlyNotQuittance = false)
        {
            // Has the same two modes as GetAllViewByPayerIdentifier, keyed by the view's
            // PersonNumber column instead of the payer identifier.
            if (!isOnlyNotQuittance)
                return _unitOfWork.ExecuteQuery<GISGMPPaymentView>(@"SELECT * FROM vwGISGMPPayment WHERE PersonNumber = {0}",
                    personNumber).ToList();
            else
                return _unitOfWork.ExecuteQuery<GISGMPPaymentView>(@"SELECT * FROM vwGISGMPPayment WHERE PersonNumber = {0} AND (QuittanceBillStatus = 2 OR QuittanceBillStatus IS NULL) AND (IsWaitingForSmevAnswer = 0 OR IsWaitingForSmevAnswer IS NULL)",
                    personNumber).ToList();
        }

        /// <summary>
        /// Without the flag this reads the whole view. With it, the same quittance status and
        /// SMEV-wait conditions as the per-person readers apply.
        /// </summary>
        public List<GISGMPPaymentView> GetAllPaymentView(bool isOnlyNotQuittance = false)
        {
            if (!isOnlyNotQuittance)
                return _unitOfWork.ExecuteQuery<GISGMPPaymentView>(@"SELECT * FROM vwGISGMPPayment").ToList();
            else
                return _unitOfWork.ExecuteQuery<GISGMPPaymentView>(@"SELECT * FROM vwGISGMPPayment where (QuittanceBillStatus = 2 OR QuittanceBillStatus IS NULL) AND (IsWaitingForSmevAnswer = 0 OR IsWaitingForSmevAnswer IS NULL)").ToList();
        }

        /// <summary>
        /// Returns the first stored payment whose unique payment identifier equals the third
        /// argument, or null when none matches. CreateGISGMPPayment relies on this lookup to decide
        /// between updating and inserting.
        /// </summary>
        public GISGMPPayment Get(string PaymentTypePaymentIdentificationDataTypeBankBIK, string PaymentTypePaymentIdentificationDataTypeBankSWIFT, string PaymentTypePaymentIdentificationDataTypeSystemIdentifier)
        {
            return DbSet.FirstOrDefault(
                    x => x.PaymentTypePaymentIdentificationDataTypeSystemIdentifier == PaymentTypePaymentIdentificationDataTypeSystemIdentifier);
        }
        /// <summary>
        /// Создает новый платеж ГИС ГМП
        /// </summary>
        /// <param name="uow">Активное подключение к БД</param>
        /// <param name="p">Платеж ГИС ГМП</param>
        /// <returns></returns>
        public GISGMPPayment CreateGISGMPPayment(UnitOfWork uow, GISGMPPayment p)
        {
            // A new DAO on the passed uow makes the lookup and creation run in the caller's unit
            // of work instead of this instance's context. The caller's SaveChanges then persists
            // the result.
            GISGMPPaymentDAO gdao = new GISGMPPaymentDAO(uow);
            GISGMPPayment pay = null;

            // Из-за нового задания, в котором указано в какие параметры записать БИК, а в какие записать SWIFT код поправили условия наличия платежа в ГИС ГМП
            pay = gdao.Get(p.PaymentTypePaymentIdentificationDataTypeBankBIK, p.PaymentTypePaymentIdentificationDataTypeBankSWIFT, p.PaymentTypePaymentIdentificationDataTypeSystemIdentifier);

            // This gives upsert behaviour. An existing payment with the same unique identifier is
            // overwritten field by field; otherwise a new entity from Create() is filled.
            // Reloading the same payment therefore does not produce a second row.
            if (pay == null)
            {
                pay = gdao.Create();
            }
            // Each listed field is copied from p, including Person_Id. A reload therefore replaces
            // any person link set earlier with p's value, which may be null.
            pay.ChangeStatus = p.ChangeStatus;
            pay.KBK = p.KBK;
            pay.OKATO = p.OKATO;
            pay.PayeeINN = p.PayeeINN;
            pay.PayeeKPP = p.PayeeKPP;
            pay.PaymentTypeAmount = p.PaymentTypeAmount;
            pay.PaymentTypeApplicationID = p.PaymentTypeApplicationID;
            pay.PaymentTypeBudgetIndexPaymentType = p.PaymentTypeBudgetIndexPaymentType;
            pay.PaymentTypeBudgetIndexPurpose = p.PaymentTypeBudgetIndexPurpose;
            pay.PaymentTypeBudgetIndexStatus = p.PaymentTypeBudgetIndexStatus;
            pay.PaymentTypeBudgetIndexTaxDocDate = p.PaymentTypeBudgetIndexTaxDocDate;
            pay.PaymentTypeBudgetIndexTaxDocNumber = p.PaymentTypeBudgetIndexTaxDocNumber;
            pay.PaymentTypeBudgetIndexTaxPeriod = p.PaymentTypeBudgetIndexTaxPeriod;
            pay.PaymentTypeNarrative = p.PaymentTypeNarrative;
            pay.PaymentTypePayeeBankAccAccountNumber = p.PaymentTypePayeeBankAccAccountNumber;
            pay.PaymentTypePayeeBankAccBIK = p.PaymentTypePayeeBankAccBIK;
            pay.PaymentTypePayerIdentifier = p.PaymentTypePayerIdentifier;
            pay.PaymentTypePayerPA = p.PaymentTypePayerPA;
            pay.PaymentTypePaymentDate = p.PaymentTypePaymentDate;
            pay.PaymentTypePaymentIdentificationDataTypeBankBIK = p.PaymentTypePaymentIdentificationDataTypeBankBIK;
            pay.PaymentTypePaymentIdentificationDataTypeBankCorrespondentBankAccount = p.PaymentTypePaymentIdentificationDataTypeBankCorrespondentBankAccount;
            pay.PaymentTypePaymentIdentificationDataTypeBankName = p.PaymentTypePaymentIdentificationDataTypeBankName;
            pay.PaymentTypePaymentIdentificationDataTypeBankSWIFT = p.PaymentTypePaymentIdentificationDataTypeBankSWIFT;
            pay.PaymentTypePaymentIdentificationDataTypeSystemIdentifier = p.PaymentTypePaymentIdentificationDataTypeSystemIdentifier;
            pay.PaymentTypePaymentIdentificationDataTypeUFK = p.PaymentTypePaymentIdentificationDataTypeUFK;
            pay.PaymentTypeSupplierBillID = p.PaymentTypeSupplierBillID;
            pay.RecipientServicesIdentifierField = p.RecipientServicesIdentifierField;
            pay.Signature = p.Signature;
            pay.Version = p.Version;
            pay.Person_Id = p.Person_Id;
            pay.AccDocNumber = p.AccDocNumber;
            pay.PaymentTypePayerName = p.PaymentTypePayerName;

            // The entity is returned unsaved. LoadGISGMPPayment calls SaveChanges on the same uow
            // right after this call.
            return pay;
        }
        /// <summary>
        /// Этот метод был выделен специально для того, чтобы можно было передавать 
        /// контекст БД извне в него
        /// Создает платеж для конкретного лица используя платеж из ГИС ГМП
        /// </summary>
        /// <param name="gisgmpPaymentList">список платежей ГИС ГМП</param>
        /// <param name="isPhysicalPerson">является ли лицо физическим</param>
        /// <param name="person_Id"></param>
        /// <param name="personNumber"></param>
        /// <returns>В ответе возвращает сообщение, в котором указывает,
        /// что платежей создано и сколько уже есть</returns>
        public string CreatePaymentDocumentsByGisGmpPaymentList(List<GISGMPPayment> gisgmpPaymentList, bool isPhysicalPerson, long person_Id, long personNumber)
        {
            // paysCreated and paysExist tally the two known result texts. Every other outcome
            // falls into the remainder shown last in the summary.
            var paysCreated = 0;
            var paysExist = 0;
            // Count() needs a non-null list; a null list throws here before any document is
            // created.
            var paysAllCount = gisgmpPaymentList.Count();
            string result = "";
            foreach (var payment in gisgmpPaymentList)
            {
                // A new id holder is used for each payment. The created document's id is not read
                // further in this loop.
                var PaymentDocumentId = 0L;
                // Each document is built and saved through this DAO's own _unitOfWork by the
                // single-payment method.
                result = CreatePaymentDocumentByGisGmpPayment(payment, isPhysicalPerson, person_Id, personNumber, ref PaymentDocumentId);

                // String equality with the two constants decides the counters. Failure texts for a
                // null payment, an unknown OKATO or an unknown KBK all start with a different
                // prefix and match neither constant.
                if (result == PaymentsAddSuccess)
                {
                    paysCreated++;

                    // A separate unit of work loads the stored GIS GMP payment by id and saves its
                    // new person link immediately, apart from _unitOfWork. Only payments that
                    // produced a new document are rebound.
                    using (UnitOfWork _uow = new UnitOfWork(false))
                    {
                        GISGMPPaymentDAO gdao = new GISGMPPaymentDAO(_uow);
                        // GetById with payment.Id requires the list items to be stored payments
                        // carrying their database keys.
                        var gisgmpPayment = gdao.GetById(payment.Id);
                        gisgmpPayment.Person_Id = person_Id;
                        _uow.SaveChanges();
                    }
                }
                else
                {
                    if (result == PaymentsExist)
                    {
                        paysExist++;
                    }
                }
            }

            // The fourth count is derived. For example, 5 selected, 3 created and 1 already
            // present gives 5 − 3 − 1 = 1. It counts every payment that was neither created nor
            // found existing, which the label describes as an OKTMO or KBK missing from the
            // reference.
            return string.Format(
                "Было выбрано платежей: {0} " + Environment.NewLine + "Создано платежей: {1}" + Environment.NewLine + "Уже есть для данного лица: {2}" + Environment.NewLine + "Платежей с ОКТМО или КБК, отсутствующими в справочниках: {3}",
                paysAllCount, paysCreated, paysExist, ((paysAllCount - paysCreated) - paysExist));
        }

        /// <summary>
        /// Создает платежный документ из полученного платежа
        /// </summary>
        /// <param name="gisgmpPayment">платеж</param>
        /// <param name="isPhisicalPerson">является ли лицо физическим</param>
        /// <param name="person_Id">идентификатор лица</param>
        /// <param name="personNumber">Номер лица</param>
        /// <returns>В ответе возвращает сообщение, в котором было ли создано или нет</returns>
        public string CreatePaymentDocumentByGisGmpPayment(GISGMPPayment gisgmpPayment, bool isPhisicalPerson, long person_Id, long personNumber,
            ref long paymentDocument_Id, long? inspectorate_Id = null)
        {
            // Failure texts keep this prefix and append a reason. The success and duplicate cases
            // replace it with a constant, and a null payment returns the bare prefix.
            string result = "Платеж не создан! ";
            if (gisgmpPayment != null)
            {
                // All DAOs share this instance's _unitOfWork, so the lookups and the final Add and
                // SaveChanges work in one context.
                var kpDao = new KnownPaymentDAO(_unitOfWork);
                var insdao = new InspectorateDAO(_unitOfWork);
                var kbkdao = new KbkDAO(_unitOfWork);
                var okatodao = new OkatoDAO(_unitOfWork);
                var pdtdao = new PaymentDocumentTypeDAO(_unitOfWork);
                var pdvdao = new PaymentDocumentViewDAO(_unitOfWork);

                KnownPayment paymentDocument = new KnownPayment();
                // The bank identity is the BIK when present and the SWIFT code otherwise. Together
                // with the unique payment identifier and the person number, it forms the duplicate
                // key checked below.
                paymentDocument.GISGMPBankIdentity = string.IsNullOrWhiteSpace(gisgmpPayment.PaymentTypePaymentIdentificationDataTypeBankBIK) ? gisgmpPayment.PaymentTypePaymentIdentificationDataTypeBankSWIFT : gisgmpPayment.PaymentTypePaymentIdentificationDataTypeBankBIK;
                paymentDocument.GISGMPPaymentId = gisgmpPayment.PaymentTypePaymentIdentificationDataTypeSystemIdentifier;
                // An explicit inspectorate_Id takes precedence; otherwise the current session's
                // inspectorate is used. The same choice is made for the OKATO lookup below.
                paymentDocument.Inspectorate = insdao.GetById(inspectorate_Id == null ? Current.Inspectorate_Id : inspectorate_Id.Value);
                paymentDocument.KBK = gisgmpPayment.KBK;
                // The amount is divided by 100 after the cast to decimal?, so 150055 becomes
                // 1500.55. A null amount leaves MoneySum null.
                paymentDocument.MoneySum = gisgmpPayment.PaymentTypeAmount != null ? ((decimal?)gisgmpPayment.PaymentTypeAmount / 100) : null;
                paymentDocument.Number = gisgmpPayment.PaymentTypeBudgetIndexTaxDocNumber;
                // The OKATO code is resolved within the chosen inspectorate. A code not found
                // there yields null, which triggers the early return below.
                paymentDocument.OKATO = okatodao.GetOKATOOnCode(gisgmpPayment.OKATO,
                    inspectorate_Id == null ? Current.Inspectorate_Id : inspectorate_Id);
                paymentDocument.PaymentDate = gisgmpPayment.PaymentTypePaymentDate;
                // PresentationDate is the moment of conversion, not a value taken from the
                // payment.
                paymentDocument.PresentationDate = DateTime.Now;
                // The short name "КВ" selects the document type for a physical person and "ПП" for
                // any other. The lookup result is stored as returned.
                paymentDocument.PaymentDocumentType = isPhisicalPerson ? pdtdao.GetOnShortName("КВ") : pdtdao.GetOnShortName("ПП");
                paymentDocument.Person_Id = person_Id;
                paymentDocument.Purpose = gisgmpPayment.PaymentTypeNarrative;
                paymentDocument.IsClosed = false;

                // A document with an unknown OKATO is not added to the unit of work, so it is never
                // saved. The message includes the code and the unique payment identifier.
                if (paymentDocument.OKATO == null)
                {
                    result += "Из ГИС ГМП получен платеж с ОКАТО, отсутствующим в справочнике текущей инспекции: " + gisgmpPayment.OKATO + "\n" +
                              "№ уникальный идентификатор платежа: " +
                              gisgmpPayment.PaymentTypePaymentIdentificationDataTypeSystemIdentifier +
                              Environment.NewLine;
                    return result;
                }

                // The KBK code must exist in the reference. Its payment group becomes the
                // document's PaymentGroup_Id.
                KBK kbk = new KbkDAO(_unitOfWork).GetKBKOnCode(gisgmpPayment.KBK);
                if (kbk != null)
                {
                    paymentDocument.PaymentGroup_Id = kbk.PaymentGroup.Id;
                    // The duplicate check uses the bank identity, the unique payment identifier
                    // and the person number. The same payment can therefore still become a
                    // document for a different person.
                    if (
                        !kpDao.IsExistsEqualGISGMPPayment(paymentDocument.GISGMPBankIdentity,
                            paymentDocument.GISGMPPaymentId, personNumber))
                    {
                        // The document is added and saved at once. paymentDocument_Id is set only
                        // on this path and only after SaveChanges, when the stored key is
                        // available.
                        _unitOfWork.DbSet<KnownPayment>().Add(paymentDocument);
                        _unitOfWork.SaveChanges();
                        result = PaymentsAddSuccess;
                        paymentDocument_Id = paymentDocument.Id;
                    }
                    else
                    {
                        result = PaymentsExist;
                    }
                }
                else
                {
                    // An unknown KBK leaves the document out of the unit of work and adds the code to
                    // the failure text. paymentDocument_Id is left unchanged.
                    result += "Из ГИС ГМП получен платеж с КБК, отсутствующим в справочнике системы: " + gisgmpPayment.KBK +
                              "\n" +
                              "№ уникальный идентификатор платежа платежа: " +
                              gisgmpPayment.PaymentTypePaymentIdentificationDataTypeSystemIdentifier + Environment.NewLine;
                }
            }

            return result;
        }
        /// <summary>
        /// Вызов процедуры после загрузки платежей ГИС ГМП
        /// </summary>
        /// <param name="quittanceList">Список квитирований по платежам</param>
        public void AfterLoadGISGMPPayment(List<GISGMPQuittance> quittanceList, bool isEndStatementStatus)
        {
            // Any exception from the status check is wrapped with a fixed message, keeping the
            // original as the inner exception.
            try
            {
                using (UnitOfWork _uow = new UnitOfWork(false))
                {
                    // The check runs only for a non-empty list and always with a null charge. The
                    // charges are therefore found from the quittances' supplier bill IDs, and
                    // Current.Inspector is not replaced by the configured inspector.
                    if (quittanceList != null && quittanceList.Count > 0)
                    {
                        CheckLoadPaymentByPeriodForEPGU(null, quittanceList, isEndStatementStatus);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Ошибка при создании статусов заявлений ЕПГУ.", ex);
            }
        }
        /// <summary>
        /// Помимо данных из запроса платежей передает дополнительную информацию
        /// </summary>
        /// <param name="beginDate">дата с (необязательный параметр)</param>
        /// <param name="endDate">дата по (необязательный параметр)</param>
        /// <param name="inspector_id">Идентификатор инспектора</param>
        /// <param name="сhargeList">Список начислений (OUT)</param>
        /// <param name="quittanceList">Список квитирований</param>
        /// <param name="resultList">Список платежей</param>
        /// <param name="paymentsCreatedCount">Количество платежей</param>
        /// <param name="isLoadingPayments">Загружать платежи?</param>
        /// <param name="isLoadingQuittance">загружать квиторвания?</param>
        public void LoadGISGMPPayment(DateTime? beginDate, DateTime? endDate, long inspector_id, out List<GISGMPCharge> сhargeList, out List<GISGMPQuittance> quittanceList, out List<GISGMPPayment> resultList, out int paymentsCreatedCount, bool isLoadingPayments = true, bool isLoadingQuittance = false)
        {
            // All out parameters are assigned before any remote call, so callers get empty lists
            // when a flag disables a part.
            paymentsCreatedCount = 0;

            resultList = new List<GISGMPPayment>();
            сhargeList = new List<GISGMPCharge>();
            if (isLoadingPayments)
            {
                try
                {
                    SMEVQuestion smevQuestion = null;
                    // Payments come from SMEV for the given dates and inspector. smevQuestion is
                    // passed by reference for the agent to fill.
                    resultList = new SMEVAgent().RequestPayments(beginDate, endDate, inspector_id, ref smevQuestion);
                    paymentsCreatedCount = 0;
                    // One CheckResult instance is shared by all payments and passed by reference.
                    // Its CreatedPayment is read right after the check that filled it.
                    CheckResult check = new CheckResult();
                    foreach (GISGMPPayment payment in resultList)
                    {
                        // Each payment has its own unit of work and save. If a later payment
                        // fails, the payments already saved stay in the database, and the
                        // exception ends the whole load.
                        using (UnitOfWork _uow = new UnitOfWork(false))
                        {
                            // An existing row with the same unique identifier is updated and
                            // otherwise one is created, so reloading a period does not duplicate
                            // payments.
                            GISGMPPayment createdPayment = CreateGISGMPPayment(_uow, payment);
                            _uow.SaveChanges();
                            // The payment's supplier bill ID is looked up as a charge UIN.
                            // Payments without a stored charge are saved but neither checked nor
                            // added to the charge list.
                            var charge = new GISGMPChargeDAO(_uow).GetByUIN(createdPayment.PaymentTypeSupplierBillID);
                            if (charge != null)
                            {
                                // Only a ProcessingCompleted result from the period check adds the
                                // created-payment count. Other results still add the charge to the
                                // list.
                                if (CheckLoadPaymentByPeriod(charge, createdPayment, ref check) == (int)CheckGisgmpPaymentResult.ProcessingCompleted)
                                    paymentsCreatedCount += check.CreatedPayment.GetValueOrDefault();

                                сhargeList.Add(charge);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // The wrapped message carries the full text of the original error chain, but
                    // no inner exception is attached, unlike in the quittance branch.
                    throw new ApplicationException("Ошибка при запросе платежей из ГИС ГМП!" + Environment.NewLine + ExceptionHelper.GetFullMessage(e));
                }
            }

            // quittanceList is reset whatever isLoadingPayments is, so it stays empty unless
            // quittance loading is requested.
            quittanceList = new List<GISGMPQuittance>();
            if (isLoadingQuittance)
            {
                try
                {
                    // Quittances are requested by date range only, without the inspector filter
                    // used for payments.
                    quittanceList = new SMEVAgent().RequestQuittances(beginDate, endDate);

                    foreach (GISGMPQuittance quittance in quittanceList)
                    {
                        using (UnitOfWork _uow = new UnitOfWork(false))
                        {
                            // Each quittance is stored and saved in its own unit of work, so
                            // quittances saved before a failure remain.
                            new GISGMPQuittanceDAO(_uow).CreateGISGMPQuittance(_uow, quittance);
                            _uow.SaveChanges();
                        }
                    }

                }
                catch (Exception e)
                {
                    throw new ApplicationException("Ошибка при загрузке квитирований из ГИС ГМП.", e);
                }
            }

        }

        /// <summary>
        /// Writes message to a timestamped text file under logPath and does nothing when logPath is
        /// null. A null name throws at the first Replace.
        /// </summary>
        public static void SaveMessage(string message, string name, string logPath)
        {
            if (logPath != null)
            {
                // Slashes and colons are removed so name can form part of a file name. For
                // example, "a/b:c" becomes "abc".
                name = name.Replace("/", string.Empty);
                name = name.Replace(":", string.Empty);

                string path = logPath;

                // The directory is created the first time a message is saved to it.
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                // A backslash separator is appended, so the resulting path follows the Windows
                // form.
                path = path + "\\";
                // The prefix is a timestamp down to ten-thousandths of a second followed by an
                // underscore, which keeps files from separate calls apart in most cases.
                string pre = DateTime.Now.ToString("yy.MM.dd_HH.mm.ss.ffff") + "_";
                string end = ".RequestErrorShafl.txt";

                try
                {
                    // The first attempt uses the full name: prefix, cleaned name and
                    // ".RequestErrorShafl.txt".
                    string fileName = pre + name + end;
                    File.WriteAllText(path + fileName, message);
                }
                catch
                {
                    // If the first write fails, for example because name still holds other
                    // characters not allowed in file names, the message goes to the fixed name
                    // "Request_.txt" with the same prefix.
                    try
                    {
                        name = "Request_";
                        File.WriteAllText(path + pre + name + ".txt", message);
                    }
                    catch (Exception e)
                    {
                        // As a last resort, only the exception text is written to the prefix
                        // followed by "_error.txt". If that write also fails, the exception
                        // reaches the caller.
                        File.WriteAllText(path + pre + "_error.txt", e.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Запрашивает статус начисления из ГИС ГМП
        /// </summary>
        /// <param name="chargeIdentifier"></param>
        /// <returns></returns>
        public int LoadGISGMPChargeStatus(string chargeIdentifier)
        {
            int result = -1;
            try
            {

                // The agent takes a list of identifiers, so the single one is wrapped in a
                // one-element list. The returned int is passed through unchanged.
                var list = new List<string>();
                list.Add(chargeIdentifier);
                result = (new SMEVAgent()).RequestChargeStatus(list);
            }
            catch (Exception ex)
            {
                // Any failure of the request is rethrown with the full message text of the
                // original error chain and no inner exception.
                throw new ApplicationException("Ошибка при запросе платежей из ГИС ГМП!" + Environment.NewLine + ExceptionHelper.GetFullMessage(ex));
            }

            return result;
        }

        /// <summary>
        /// Получает идентификатор лица по параметру выборки идентификатора плательщика
        /// </summary>
        /// <param name="paymentTypePayerIdentifier">параметр выборки идентификатора</param>
        /// <returns>возвращет идентификатор лица</returns>
        public long? GetPersonIdByPaymentTypePayerIdentifier(string paymentTypePayerIdentifier)
        {
            // A null or empty identifier returns null without running a query.
            if (!string.IsNullOrEmpty(paymentTypePayerIdentifier))
            {
                // {0} is compared with several identity columns of vwGISGMPPerson. Each ISNULL
                // pair takes the legal-entity column when it is not null and the physical-person
                // column otherwise. gisgmpIdentityFL4 is matched by prefix, so a '%' or '_' inside
                // the identifier acts as a wildcard there, and gisgmpIdentityIP21 is compared
                // directly. TOP(1) with ORDER BY Id DESC picks the highest Id when several persons
                // match.
                return _unitOfWork.ExecuteQuery<long?>("SELECT Top(1) Id FROM vwGISGMPPerson p WHERE " +
                                                       "(({0} = ISNULL(p.gisgmpIdentityUL,p.gisgmpIdentityFL1))" +
                                                       "OR({0} = ISNULL(p.gisgmpIdentityUL,p.gisgmpIdentityFL2))" +
                                                       "OR({0} = ISNULL(p.gisgmpIdentityUL,p.gisgmpIdentityFL3))" +
                                                       "OR({0} = ISNULL(p.gisgmpIdentityUL201,p.gisgmpIdentityFL1201))" +
                                                       "OR({0} = ISNULL(p.gisgmpIdentityUL201,p.gisgmpIdentityFL2201))" +
                                                       "OR({0} = ISNULL(p.gisgmpIdentityUL,p.gisgmpIdentityFL27))" +
                                                       "OR({0} = ISNULL(p.gisgmpIdentityUL201,p.gisgmpIdentityFL3201))" +
                                                       "OR(p.gisgmpIdentityFL4 LIKE {0} + '%' )" +
                                                       "OR({0} = gisgmpIdentityIP21) ) " +
                                                       "ORDER BY p.Id DESC",
                    paymentTypePayerIdentifier).FirstOrDefault();
            }

            return null;
        }

        /// <summary>
        /// Returns the name, group and identity columns of the person with that id from
        /// vwGISGMPPerson, or null when no row has that id.
        /// </summary>
        public GISGMPPersonView GetPersonIdentifier(long id)
        {
            return
                _unitOfWork.ExecuteQuery<GISGMPPersonView>(
                        "SELECT PersonGroup_Id, Name, gisgmpIdentityUL, gisgmpIdentityFL1, gisgmpIdentityFL2, gisgmpIdentityFL3, gisgmpIdentityUL201, gisgmpIdentityFL1201, gisgmpIdentityFL2201, gisgmpIdentityFL3201 FROM vwGISGMPPerson WHERE id = {0}",
                        id)
                        .FirstOrDefault();
        }

        /// <summary>
        /// Перепривязка платежей платежей после загрузки
        /// </summary>
        /// <param name="listPayments"></param>
        public void RebindPayments(List<GISGMPPaymentView> listPayments)
        {
            // Each payment is matched by its payer identifier on its own and updated by a direct
            // SQL command. Payments with no match keep their current Person_Id.
            foreach (GISGMPPaymentView payment in listPayments)
            {
                var personId = GetPersonIdByPaymentTypePayerIdentifier(payment.PaymentTypePayerIdentifier);
                if (personId.HasValue)
                {
                    // ExecuteCommand writes straight to GISGMPPaymentSet, so entities already
                    // loaded in this context keep their old Person_Id.
                    _unitOfWork.ExecuteCommand("Update GISGMPPaymentSet set Person_Id = {0} where Id = {1}",
                        personId, payment.Id);
                }
            }
        }

        /// <summary>
        /// Binds one payment to a person and reports whether the stored link changed compared with
        /// the view row passed in.
        /// </summary>
        public bool RebindPayment(GISGMPPaymentView payment)
        {
            // The payer identifier is tried first. If it finds nobody and the payment has a
            // supplier bill ID, the person of the charge with that UIN is used instead.
            var personId = GetPersonIdByPaymentTypePayerIdentifier(payment.PaymentTypePayerIdentifier);
            if (!personId.HasValue && !string.IsNullOrWhiteSpace(payment.PaymentTypeSupplierBillID))
            {
                var chargeDao = new GISGMPChargeDAO(_unitOfWork);
                var charge = chargeDao.GetByUIN(payment.PaymentTypeSupplierBillID);
                if (charge != null && charge.Person_Id != null)
                    personId = charge.Person_Id;
            }
            // The update runs even when no person was found; in that case Person_Id is written as
            // NULL.
            _unitOfWork.ExecuteCommand("Update GISGMPPaymentSet set Person_Id = {0} where Id = {1}",
                personId, payment.Id);

            // The comparison uses the Person_Id the view row held when it was read. For example,
            // 10 before and 12 found gives true, and 10 before with nothing found also gives true
            // because the stored value became null.
            if (payment.Person_Id != personId)
                return true;

            return false;

        }

        /// <summary>
        /// Writes the given personId, including null, without any matching or check.
        /// </summary>
        public void RebindPaymentBySetPersonId(GISGMPPaymentView payment, long? personId)
        {
            _unitOfWork.ExecuteCommand("Update GISGMPPaymentSet set Person_Id = {0} where Id = {1}",
                personId, payment.Id);
        }

        /// <summary>
        /// A LEFT JOIN with PaymentDocumentSet on the unique payment identifier sets
        /// IsExistPaymentDocument to 1 when a document exists. A payment with several documents
        /// appears once per document. Rows returned are unbound payments or those of the given
        /// person number; with a null personNumber the equality is never true in SQL, so only
        /// unbound payments come back.
        /// </summary>
        public List<GISGMPPaymentView> GetAllViewOnPersonOrNullReference(DateTime startDate, DateTime endDate, long? Inspectorate_Id, long? personNumber)
        {
            DateTime bDate = DateHelper.StartOfDay(startDate);
            DateTime eDate = DateHelper.EndOfDay(endDate);
            return _unitOfWork.ExecuteQuery<GISGMPPaymentView>(
                @"SELECT CAST(CASE WHEN pd.ID IS NULL THEN 0 ELSE 1 END AS bit) AS IsExistPaymentDocument,* " +
                @"FROM vwGISGMPPayment vwpg LEFT JOIN PaymentDocumentSet pd ON  vwpg.PaymentTypePaymentIdentificationDataTypeSystemIdentifier = pd.GISGMPPaymentId " +
                @"WHERE vwpg.PaymentTypePaymentDate BETWEEN {0} AND {1} AND (vwpg.Person_Id IS NULL OR vwpg.PersonNumber={2})",
                bDate, eDate, personNumber).ToList();
        }

        /// <summary>
        /// Rows are read as GISGMPPaymentForPerson, which AddRange accepts as GISGMPPayment, and
        /// are returned typed as the base class.
        /// </summary>
        public List<GISGMPPayment> GetAllViewByPersonId(long person_Id)
        {
            var viewPayments = _unitOfWork.ExecuteQuery<GISGMPPaymentForPerson>("SELECT * FROM vwGISGMPPayment p WHERE p.Person_Id = {0}", person_Id).ToList();
            var resultList = new List<GISGMPPayment>();
            resultList.AddRange(viewPayments);

            return resultList;
        }

        /// <summary>
        /// Returns null when no view row has that Id.
        /// </summary>
        public GISGMPPaymentView GetViewById(long Id)
        {
            return _unitOfWork.ExecuteQuery<GISGMPPaymentView>("SELECT * FROM vwGISGMPPayment p WHERE p.Id = {0}", Id).ToList().FirstOrDefault();
        }

        /// <summary>
        /// Works like GetAllViewByPersonId, keyed by the view's PersonNumber instead of Person_Id.
        /// </summary>
        public List<GISGMPPayment> GetAllViewByPersonNumber(long personNumber)
        {
            var viewPayments = _unitOfWork.ExecuteQuery<GISGMPPaymentForPerson>("SELECT * FROM vwGISGMPPayment p WHERE p.PersonNumber = {0}", personNumber).ToList();
            var resultList = new List<GISGMPPayment>();
            resultList.AddRange(viewPayments);

            return resultList;
        }

        /// <summary>
        /// A short projection for one person number: amount, date, supplier bill ID and narrative
        /// from the payment, with MoneySum and Residue from vwAllPayment. IsExistPaymentDocument is
        /// 1 when a joined row exists. Unlike the OrNullReference variant, this one leaves out
        /// unbound payments.
        /// </summary>
        public List<GISGMPPaymentShortView> GetAllViewOnPerson(DateTime startDate, DateTime endDate, long? Inspectorate_Id, long? personNumber)
        {
            DateTime bDate = DateHelper.StartOfDay(startDate);
            DateTime eDate = DateHelper.EndOfDay(endDate);
            return _unitOfWork.ExecuteQuery<GISGMPPaymentShortView>(
                @"SELECT CAST(CASE WHEN pd.ID IS NULL THEN 0 ELSE 1 END AS bit) AS IsExistPaymentDocument,PaymentTypeAmount,PaymentTypePaymentDate,PaymentTypeSupplierBillID,PaymentTypeNarrative,MoneySum,Residue,vwpg.Id " +
                @"FROM vwGISGMPPayment vwpg LEFT JOIN vwAllPayment pd ON  vwpg.PaymentTypePaymentIdentificationDataTypeSystemIdentifier = pd.GISGMPPaymentId " +
                @"WHERE vwpg.PaymentTypePaymentDate BETWEEN {0} AND {1} AND (vwpg.PersonNumber={2})",
                bDate, eDate, personNumber).ToList();
        }

        /// <summary>
        /// Reads through DbSetView instead of DbSet and returns all payments that carry this
        /// supplier bill ID, that is, this charge UIN.
        /// </summary>
        public List<GISGMPPayment> GetPaymentsBySupplierBillId(string bill_Id)
        {
            return DbSetView.Where(x => x.PaymentTypeSupplierBillID == bill_Id).ToList();
        }

        /// <summary>
        /// Loads stored entities for the given view rows through an id Contains filter. An empty
        /// list gives an empty result, and ids with no stored row are skipped.
        /// </summary>
        public List<GISGMPPayment> GetByListView(List<GISGMPPaymentView> list)
        {
            var ids = list.Select(x => x.Id).ToList();
            return DbSet.Where(y => ids.Contains(y.Id)).ToList();
        }

        /// <summary>
        /// Анализ загрузки из ГИС ГМП начислений и квитирований по ним, и определение статуса заявления ЕПГУ
        /// </summary>
        /// <param name="gisgmpCharge">Начисление</param>
        /// <param name="quittanceList">Список квитирований для определения статусов</param>
        /// <param name="checkEndStatusStatement">Проверка на завершение срока действия лоступа к справке</param>
        public int CheckLoadPaymentByPeriodForEPGU(GISGMPCharge gisgmpCharge, List<GISGMPQuittance> quittanceList, bool checkEndStatusStatement)
        {
            // When a charge linked to a statement is given, the inspector configured in the region
            // option becomes Current.Inspector, and that inspector's inspectorate becomes
            // Current.Inspectorate. Statuses and notifications below are then attributed to them.
            // A value of "0" means nothing is configured and throws. Without a charge, the
            // session's current values stay as they are.
            using (UnitOfWork _uow = new UnitOfWork(false))
            {
                if (gisgmpCharge != null && !string.IsNullOrEmpty(gisgmpCharge.PguId))
                {
                    var roDao = new RegionOptionDAO(_uow);
                    var ro = roDao.Get(RegionOption.RegionOptions.InspectorForEditingStatementStatus);
                    var inspDao = new InspectorDAO(_uow);
                    if (ro.ValueData != "0")
                    {
                        // ValueData holds the inspector id as text, so a non-numeric value makes
                        // Convert.ToInt64 throw. The inspector must have an Inspectorate_Id.
                        Inspector inspector = inspDao.GetById(Convert.ToInt64(ro.ValueData));
                        Current.Inspector = inspector;
                        Current.Inspectorate = new InspectorateDAO(_uow).GetById(inspector.Inspectorate_Id.Value);
                    }
                    else
                    {
                        throw new ApplicationException("Инспектор АВТОМАТИЧЕСКИЙ, который должен использоваться для установки статусов, не настроен в областных опциях. Необходимо произвести его настройку для корректной работы!");
                    }
                }
            }

            // charge is used only by the region 76 lookup that finds a statement when no charge
            // was passed in.
            GISGMPCharge charge;

            int? serviceType = null;
            // Region 76 first finds the service type of the statement. Without a charge, it uses
            // the first quittance's charge; when that is not stored, the type stays unknown.
            if (Current.RegionCode == 76)
            {
                // Определяеем на какую услугу пришло начисление.
                EPGUStatementView statementView = null;
                // For region 76 the statement's TypePGU picks the branch. Null or 1 leads to the
                // block just below; any other value falls through to the shared SMEV 3 list that
                // also contains 76.
                using (UnitOfWork _uow = new UnitOfWork(false))
                {
                    if (gisgmpCharge != null)
                    {
                        statementView = new EPGUStatementViewDAO(_uow).GetByPguId(gisgmpCharge.PguId);
                    }
                    else
                    {
                        // Only the first quittance is consulted here, so quittanceList must be
                        // non-empty on this path. AfterLoadGISGMPPayment ensures that before
                        // calling.
                        charge = new GISGMPChargeDAO(_uow).GetByUIN(quittanceList[0].SupplierBillID);
                        if (charge != null)
                            statementView = new EPGUStatementViewDAO(_uow).GetByPguId(charge.PguId);
                    }
                }


                if (statementView != null)
                {
                    serviceType = statementView.TypePGU;
                }
            }

            // Each regional block below follows the same steps. It gathers the charges, fetches
            // quittances by charge when none were given, and stops on charges without a statement.
            // It then records the paid status for each matching quittance and notifies the
            // statement's inspectors. Blocks differ in the bill statuses they accept and in how
            // the status is sent remotely.
            if (Current.RegionCode == 76 && (serviceType == null || serviceType == 1))
            {
                using (UnitOfWork _uow = new UnitOfWork(false))
                {
                    // With a charge passed in, only that charge is checked. Otherwise each
                    // quittance's supplier bill ID is looked up as a UIN, and unknown ones are
                    // skipped.
                    List<GISGMPCharge> gisgmpCharges = new List<GISGMPCharge>();
                    if (gisgmpCharge != null)
                    {
                        gisgmpCharges.Add(gisgmpCharge);
                    }
                    else
                    {
                        foreach (var q in quittanceList)
                        {
                            var gisCharge = new GISGMPChargeDAO(_uow).GetByUIN(q.SupplierBillID);
                            if (gisCharge != null)
                            {
                                gisgmpCharges.Add(gisCharge);
                            }
                        }
                    }

                    // Quittances are requested from SMEV by the charge's UIN only when the caller
                    // gave none and the charge belongs to a statement.
                    if (quittanceList == null && gisgmpCharge != null && gisgmpCharge.PguId != null)
                    {
                        quittanceList = (new SMEVAgent()).RequestQuittancesByCharge(gisgmpCharge.BillSupplierBillID,
                            Core.Data.Consts.GisGmpTypeQueryByChargeConst.Epgu);
                    }

                    // The whole method returns 0 at the first charge that has no PguId or no
                    // statement. Charges later in the list are then not processed, though earlier
                    // ones are already saved.
                    foreach (GISGMPCharge currentCharge in gisgmpCharges)
                    {
                        if (currentCharge.PguId == null)
                            return 0;

                        var statement = new EPGUStatementViewDAO(_uow).GetByPguId(currentCharge.PguId);
                        if (statement == null)
                            return 0;

                        // When a statement has more than one charge, TooManyGisgmpCharges is returned and no status
                        // is set.
                        if (new GISGMPChargeViewDAO(_uow).GetByPguId(statement.PguId).Count > 1)
                        {
                            return (int)CheckGisgmpPaymentResult.TooManyGisgmpCharges;
                        }

                        // Each quittance is tested against the current charge. SaveChanges runs
                        // after every quittance, whether it matched or not.
                        foreach (GISGMPQuittance q in quittanceList)
                        {
                            // Bill statuses "1" and "4" are accepted. The single | evaluates both
                            // comparisons but gives the same result as ||.
                            if (q.BillStatus == "1" | q.BillStatus == "4") //обработан или исполнен
                            {
                                // A true checkEndStatusStatement suppresses all status changes. A
                                // quittance matches when its supplier bill ID equals the charge's
                                // UIN.
                                if (q.SupplierBillID == currentCharge.BillSupplierBillID && !checkEndStatusStatement)
                                {
                                    var epgustatusdao = new EPGUStatementStatusTypeDAO(_uow);
                                    // The status type with id 88 is loaded and its Id stored. The
                                    // same number 88 is sent to the remote service below.
                                    var status = epgustatusdao.GetById(88);
                                    // The new status row is attributed to the current inspector
                                    // when one is set, stamped with the current time, and added
                                    // before the remote call. If that call throws, the SaveChanges
                                    // for this quittance is not reached.
                                    var state = new EPGUStatementStatus();
                                    state.Object_Id = statement.PguId;
                                    if (Current.Inspector != null)
                                    {
                                        state.Inspector = Current.Inspector_Id;
                                    }
                                    state.StatusChangeDate = DateTime.Now;
                                    state.StatusCode = status.Id;
                                    var stateDao = new EPGUStatementStatusDAO(_uow);
                                    stateDao.Add(state);

                                    // RegionCode is 76 inside this block, so the condition holds
                                    // and the remote step always runs.
                                    if (Current.Inspector == null || Current.RegionCode == 76)
                                    {
                                        try
                                        {
                                            long pguId = 0;
                                            string suiChargePguId = "";
                                            // Only statements that came from the portal are
                                            // reported remotely and produce notifications. Others
                                            // get just the local status row.
                                            if (statement.NotFromPortal == false)
                                            {
                                                // The region option holds the status service
                                                // address. "LOCALSTATUS" keeps the change local, and
                                                // an empty or blank value throws.
                                                string addressRegOption = new RegionOptionDAO(_uow).Get(RegionOption.RegionOptions.UrlZIPIDGISGMP).ValueData;
                                                if (addressRegOption != "LOCALSTATUS")
                                                {
                                                    if (String.IsNullOrWhiteSpace(addressRegOption))
                                                    {
                                                        throw new ApplicationException("Не указан адрес сервиса смены статусов. Необходимо указать адрес в Областных опциях.");
                                                    }
                                                    // The client is built from the named binding
                                                    // configuration and the address taken from the
                                                    // option.
                                                    TaltatorOrderServiceReference.TaltatorOrderServiceClient proxy =
                                                        new TaltatorOrderServiceReference.TaltatorOrderServiceClient(
                                                            "BasicHttpBinding_ITaltatorOrderService",
                                                            addressRegOption);

                                                    //1) вызвать сервис SetStatus для Заявления ЕПГУ 
                                                    //в параметре СУИ передавать номер начисления, а не квитирования

                                                    var suiChange = "";
                                                    try
                                                    {
                                                        // suiChange stays empty when the charge view has no
                                                        // charges for the statement.
                                                        if (new GISGMPChargeViewDAO(_uow).GetByPguId(statement.PguId)
                                                                .Count > 0)
                                                        {
                                                            suiChange = currentCharge.BillSupplierBillID;
                                                        }

                                                        // PguId must be numeric. A conversion failure is
                                                        // rethrown with the statement id in the message.
                                                        pguId = Convert.ToInt64(statement.PguId);

                                                        // The service key is the request ID, '#', then the
                                                        // charge UIN. It is the UIN of this charge when
                                                        // the statement has any charges, and empty
                                                        // otherwise.
                                                        suiChargePguId = statement.RequestId + "#" + suiChange;
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        throw new ApplicationException("Не удается преобразовать идентификатор заявки в число: " + statement.PguId + ", " +
                                                                                        ex.Message);
                                                    }

                                                    // A non-null text returned by SetStatus is thrown as
                                                    // an error message; null means the call succeeded.
                                                    string resultText = proxy.SetStatus(suiChargePguId,
                                                            pguId,
                                                            88,
                                                            "Оплачено",
                                                            Current.Inspector != null
                                                                ? Current.Inspector.FullName
                                                                : "", false, null);

                                                    if (resultText != null)
                                                    {
                                                        throw new ApplicationException(resultText);
                                                    }

                                                    // A second call sends status 7 with the same key and
                                                    // texts. Only the first call's returned text is
                                                    // checked for errors.
                                                    proxy.SetStatus(suiChargePguId,
                                                        pguId,
                                                        7,
                                                        "Оплачено",
                                                        Current.Inspector != null
                                                            ? Current.Inspector.FullName
                                                            : "", false, null);

                                                    // Each inspector of the statement's inspectorate
                                                    // code gets an unread information notification
                                                    // naming the charge UIN and the statement number.
                                                    // The notifications are created through
                                                    // NotificationDAO.Create on this unit of work.
                                                    var inspectorDAO = new InspectorDAO(_uow);
                                                    var notificationDAO = new NotificationDAO(_uow);
                                                    foreach (Inspector inspector in inspectorDAO.GetByInspectorateCode(statement.Inspectorate.Value))
                                                    {
                                                        var notification = notificationDAO.Create();
                                                        notification.CreationDate = DateTime.Now;
                                                        notification.Inspector_Id = inspector.Id;
                                                        notification.Inspectorate_Id = inspector.Inspectorate_Id;
                                                        notification.IsRead = false;
                                                        notification.NotificationType_Id =
                                                            Platform.Core.Data.Consts.NotificationTypeConst.
                                                                NotificationInformation;
                                                        notification.Text = "Начисление с UIN " + suiChange +
                                                                     " по заявлению №" + statement.PguId +
                                                                     " было оплачено";
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            // Any failure in the remote step, including the ones
                                            // thrown above, is rethrown with only its message text
                                            // and no inner exception.
                                            throw new ApplicationException("Произошла ошибка при вызове сервиса смены статуса." + Environment.NewLine + ex.Message);
                                        }
                                    }
                                }
                            }

                            // Commits this unit of work's pending changes before the next
                            // quittance is tested.
                            _uow.SaveChanges();
                        }
                    }

                    // ProcessingCompleted is the result that LoadGISGMPPayment treats as processed.
                    return (int)CheckGisgmpPaymentResult.ProcessingCompleted;
                }
            }

            // Region 71 accepts bill statuses "1" and "4" and sends the status through
            // SetStatus71. That call also carries the statement's CustomClaimNumber and the
            // current inspectorate address. Unlike region 76, it has no inspector condition around
            // the remote step and makes a single call.
            if (Current.RegionCode == 71)
            {
                using (UnitOfWork _uow = new UnitOfWork(false))
                {
                    List<GISGMPCharge> gisgmpCharges = new List<GISGMPCharge>();
                    if (gisgmpCharge != null)
                    {
                        gisgmpCharges.Add(gisgmpCharge);
                    }
                    else
                    {
                        foreach (var q in quittanceList)
                        {
                            var gisCharge = new GISGMPChargeDAO(_uow).GetByUIN(q.SupplierBillID);
                            if (gisCharge != null)
                            {
                                gisgmpCharges.Add(gisCharge);
                            }
                        }
                    }

                    // As in the other blocks, SMEV is asked for the quittances of the passed
                    // charge only when the caller supplied none.
                    if (quittanceList == null && gisgmpCharge != null && gisgmpCharge.PguId != null)
                    {
                        quittanceList = (new SMEVAgent()).RequestQuittancesByCharge(gisgmpCharge.BillSupplierBillID,
                            Core.Data.Consts.GisGmpTypeQueryByChargeConst.Epgu);
                    }

                    foreach (GISGMPCharge currentCharge in gisgmpCharges)
                    {
                        // As in region 76, a charge without PguId or without a statement ends the
                        // method with 0.
                        if (currentCharge.PguId == null)
                            return 0;

                        var statement = new EPGUStatementViewDAO(_uow).GetByPguId(currentCharge.PguId);
                        if (statement == null)
                            return 0;

                        if (new GISGMPChargeViewDAO(_uow).GetByPguId(statement.PguId).Count > 1)
                        {
                            return (int)CheckGisgmpPaymentResult.TooManyGisgmpCharges;
                        }

                        foreach (GISGMPQuittance q in quittanceList)
                        {
                            if (q.BillStatus == "1" || q.BillStatus == "4")
                            {
                                // The quittance must both carry an accepted bill status and match
                                // this charge's UIN, and the end-of-status check must be off.
                                if (q.SupplierBillID == currentCharge.BillSupplierBillID && !checkEndStatusStatement)
                                {
                                    var epgustatusdao = new EPGUStatementStatusTypeDAO(_uow);
                                    var status = epgustatusdao.GetById(88);
                                    var state = new EPGUStatementStatus();
                                    state.Object_Id = statement.PguId;
                                    if (Current.Inspector != null)
                                    {
                                        state.Inspector = Current.Inspector_Id;
                                    }
                                    state.StatusChangeDate = DateTime.Now;
                                    state.StatusCode = status.Id;
                                    var stateDao = new EPGUStatementStatusDAO(_uow);
                                    stateDao.Add(state);

                                    try
                                    {
                                        long pguId = 0;
                                        string suiChargePguId = "";
                                        // Statements not from the portal get only the local status
                                        // row.
                                        if (statement.NotFromPortal == false)
                                        {
                                            string addressRegOption = new RegionOptionDAO(_uow).Get(RegionOption.RegionOptions.UrlZIPIDGISGMP).ValueData;
                                            if (addressRegOption != "LOCALSTATUS")
                                            {
                                                if (String.IsNullOrWhiteSpace(addressRegOption))
                                                {
                                                    throw new ApplicationException("Не указан адрес сервиса смены статусов. Необходимо указать адрес в Областных опциях.");
                                                }
                                                TaltatorOrderServiceReference.TaltatorOrderServiceClient proxy =
                                                    new TaltatorOrderServiceReference.TaltatorOrderServiceClient(
                                                        "BasicHttpBinding_ITaltatorOrderService",
                                                        addressRegOption);

                                                var suiChange = "";
                                                try
                                                {
                                                    if (new GISGMPChargeViewDAO(_uow).GetByPguId(statement.PguId)
                                                            .Count > 0)
                                                    {
                                                        suiChange = currentCharge.BillSupplierBillID;
                                                    }

                                                    pguId = Convert.ToInt64(statement.PguId);

                                                    // The key is RequestId, '#', and the charge UIN or
                                                    // an empty string. For example, RequestId "R1" with
                                                    // UIN "U1" gives "R1#U1".
                                                    suiChargePguId = statement.RequestId + "#" + suiChange;
                                                }
                                                catch (Exception ex)
                                                {
                                                    throw new ApplicationException("Не удается преобразовать идентификатор заявки в число: " + statement.PguId + ", " +
                                                                                    ex.Message);
                                                }

                                                // Current.Inspectorate is the one set at the start
                                                // when a charge was passed. Otherwise the session's
                                                // inspectorate supplies the address, or an empty
                                                // string is sent when none is set.
                                                string resultText = proxy.SetStatus71(suiChargePguId,
                                                        statement.CustomClaimNumber,
                                                        pguId,
                                                        88,
                                                        "Оплачено",
                                                        Current.Inspector != null
                                                            ? Current.Inspector.FullName
                                                            : "",
                                                        Current.Inspectorate != null
                                                            ? Current.Inspectorate.Address
                                                            : "", false, null, null);

                                                // A non-null returned text is treated as an error
                                                // and thrown, so no notifications are created for
                                                // that quittance.
                                                if (resultText != null)
                                                {
                                                    throw new ApplicationException(resultText);
                                                }

                                                var inspectorDAO = new InspectorDAO(_uow);
                                                var notificationDAO = new NotificationDAO(_uow);
                                                foreach (Inspector inspector in inspectorDAO.GetByInspectorateCode(statement.Inspectorate.Value))
                                                {
                                                    var notification = notificationDAO.Create();
                                                    notification.CreationDate = DateTime.Now;
                                                    notification.Inspector_Id = inspector.Id;
                                                    notification.Inspectorate_Id = inspector.Inspectorate_Id;
                                                    notification.IsRead = false;
                                                    notification.NotificationType_Id =
                                                        Platform.Core.Data.Consts.NotificationTypeConst.
                                                            NotificationInformation;
                                                    notification.Text = "Начисление с UIN " + suiChange +
                                                                 " по заявлению №" + statement.PguId +
                                                                 " было оплачено";
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        throw new ApplicationException("Произошла ошибка при вызове сервиса смены статуса." + Environment.NewLine + ex.Message);
                                    }
                                }
                            }

                            // Commits this quittance's pending changes before the next quittance
                            // is tested.
                            _uow.SaveChanges();
                        }
                    }

                    return (int)CheckGisgmpPaymentResult.ProcessingCompleted;
                }
            }

            // Regions 44 and 47 also accept bill status "5". They build the key from PguId and the
            // statement's ServiceCode instead of RequestId and UIN, and the numeric pguId sent is
            // 0.
            if (Current.RegionCode == 44 || Current.RegionCode == 47)
            {
                using (UnitOfWork _uow = new UnitOfWork(false))
                {
                    List<GISGMPCharge> gisgmpCharges = new List<GISGMPCharge>();
                    if (gisgmpCharge != null)
                    {
                        gisgmpCharges.Add(gisgmpCharge);
                    }
                    else
                    {
                        foreach (var q in quittanceList)
                        {
                            var gisCharge = new GISGMPChargeDAO(_uow).GetByUIN(q.SupplierBillID);
                            if (gisCharge != null)
                            {
                                gisgmpCharges.Add(gisCharge);
                            }
                        }
                    }

                    // Quittances are fetched by charge only when none were passed and the charge
                    // has a PguId.
                    if (quittanceList == null && gisgmpCharge != null && gisgmpCharge.PguId != null)
                    {
                        quittanceList = (new SMEVAgent()).RequestQuittancesByCharge(gisgmpCharge.BillSupplierBillID,
                            Core.Data.Consts.GisGmpTypeQueryByChargeConst.Epgu);
                    }

                    foreach (GISGMPCharge currentCharge in gisgmpCharges)
                    {
                        if (currentCharge.PguId == null)
                            return 0;

                        var statement = new EPGUStatementViewDAO(_uow).GetByPguId(currentCharge.PguId);
                        if (statement == null)
                            return 0;

                        if (new GISGMPChargeViewDAO(_uow).GetByPguId(statement.PguId).Count > 1)
                        {
                            return (int)CheckGisgmpPaymentResult.TooManyGisgmpCharges;
                        }

                        foreach (GISGMPQuittance q in quittanceList)
                        {
                            // Bill status "5" is accepted here in addition to "1" and "4".
                            if (q.BillStatus == "1" || q.BillStatus == "4" || q.BillStatus == "5")
                            {
                                if (q.SupplierBillID == currentCharge.BillSupplierBillID && !checkEndStatusStatement)
                                {
                                    var epgustatusdao = new EPGUStatementStatusTypeDAO(_uow);
                                    var status = epgustatusdao.GetById(88);
                                    var state = new EPGUStatementStatus();
                                    state.Object_Id = statement.PguId;
                                    if (Current.Inspector != null)
                                    {
                                        state.Inspector = Current.Inspector_Id;
                                    }
                                    state.StatusChangeDate = DateTime.Now;
                                    state.StatusCode = status.Id;
                                    var stateDao = new EPGUStatementStatusDAO(_uow);
                                    stateDao.Add(state);

                                    try
                                    {
                                        long pguId = 0;
                                        string suiChargePguId = "";
                                        if (statement.NotFromPortal == false)
                                        {
                                            string addressRegOption = new RegionOptionDAO(_uow).Get(RegionOption.RegionOptions.UrlZIPIDGISGMP).ValueData;
                                            if (addressRegOption != "LOCALSTATUS")
                                            {
                                                if (String.IsNullOrWhiteSpace(addressRegOption))
                                                {
                                                    throw new ApplicationException("Не указан адрес сервиса смены статусов. Необходимо указать адрес в Областных опциях.");
                                                }
                                                TaltatorOrderServiceReference.TaltatorOrderServiceClient proxy =
                                                    new TaltatorOrderServiceReference.TaltatorOrderServiceClient(
                                                        "BasicHttpBinding_ITaltatorOrderService",
                                                        addressRegOption);

                                                // suiChange is still worked out because the
                                                // notification text below names the charge UIN.
                                                var suiChange = "";
                                                try
                                                {
                                                    if (new GISGMPChargeViewDAO(_uow).GetByPguId(statement.PguId)
                                                            .Count > 0)
                                                    {
                                                        suiChange = currentCharge.BillSupplierBillID;
                                                    }

                                                    // pguId stays 0 and no conversion takes place, so
                                                    // the text key alone identifies the statement to the
                                                    // service.
                                                    pguId = 0;

                                                    // For example, PguId "P1" with ServiceCode "S1"
                                                    // gives the key "P1#S1".
                                                    suiChargePguId = statement.PguId + "#" + statement.ServiceCode;
                                                }
                                                catch (Exception ex)
                                                {
                                                    throw new ApplicationException("Не удается преобразовать идентификатор заявки в число: " + statement.PguId + ", " +
                                                                                    ex.Message);
                                                }

                                                // A single SetStatus call is made with status 88. A
                                                // non-null returned text stops the step with an
                                                // error.
                                                string resultText = proxy.SetStatus(suiChargePguId,
                                                        pguId,
                                                        88,
                                                        "Оплачено",
                                                        Current.Inspector != null
                                                            ? Current.Inspector.FullName
                                                            : "", false, null);

                                                if (resultText != null)
                                                {
                                                    throw new ApplicationException(resultText);
                                                }

                                                var inspectorDAO = new InspectorDAO(_uow);
                                                var notificationDAO = new NotificationDAO(_uow);
                                                foreach (Inspector inspector in inspectorDAO.GetByInspectorateCode(statement.Inspectorate.Value))
                                                {
                                                    var notification = notificationDAO.Create();
                                                    notification.CreationDate = DateTime.Now;
                                                    notification.Inspector_Id = inspector.Id;
                                                    notification.Inspectorate_Id = inspector.Inspectorate_Id;
                                                    notification.IsRead = false;
                                                    notification.NotificationType_Id =
                                                        Platform.Core.Data.Consts.NotificationTypeConst.
                                                            NotificationInformation;
                                                    notification.Text = "Начисление с UIN " + suiChange +
                                                                 " по заявлению №" + statement.PguId +
                                                                 " было оплачено";
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        throw new ApplicationException("Произошла ошибка при вызове сервиса смены статуса." + Environment.NewLine + ex.Message);
                                    }
                                }
                            }

                            // Commits pending changes after each quittance, as in the other
                            // blocks.
                            _uow.SaveChanges();
                        }
                    }

                    return (int)CheckGisgmpPaymentResult.ProcessingCompleted;
                }
            }

            // Region 35 mirrors region 76. It uses the same RequestId and UIN key and a numeric
            // PguId, but makes only the status 88 call.
            if (Current.RegionCode == 35)
            {
                using (UnitOfWork _uow = new UnitOfWork(false))
                {
                    List<GISGMPCharge> gisgmpCharges = new List<GISGMPCharge>();
                    if (gisgmpCharge != null)
                    {
                        gisgmpCharges.Add(gisgmpCharge);
                    }
                    else
                    {
                        foreach (var q in quittanceList)
                        {
                            var gisCharge = new GISGMPChargeDAO(_uow).GetByUIN(q.SupplierBillID);
                            if (gisCharge != null)
                            {
                                gisgmpCharges.Add(gisCharge);
                            }
                        }
                    }

                    if (quittanceList == null && gisgmpCharge != null && gisgmpCharge.PguId != null)
                    {
                        quittanceList = (new SMEVAgent()).RequestQuittancesByCharge(gisgmpCharge.BillSupplierBillID,
                            Core.Data.Consts.GisGmpTypeQueryByChargeConst.Epgu);
                    }

                    foreach (GISGMPCharge currentCharge in gisgmpCharges)
                    {
                        if (currentCharge.PguId == null)
                            return 0;

                        var statement = new EPGUStatementViewDAO(_uow).GetByPguId(currentCharge.PguId);
                        if (statement == null)
                            return 0;

                        if (new GISGMPChargeViewDAO(_uow).GetByPguId(statement.PguId).Count > 1)
                        {
                            return (int)CheckGisgmpPaymentResult.TooManyGisgmpCharges;
                        }

                        foreach (GISGMPQuittance q in quittanceList)
                        {
                            // Only bill statuses "1" and "4" are accepted here.
                            if (q.BillStatus == "1" || q.BillStatus == "4")
                            {
                                if (q.SupplierBillID == currentCharge.BillSupplierBillID && !checkEndStatusStatement)
                                {
                                    var epgustatusdao = new EPGUStatementStatusTypeDAO(_uow);
                                    var status = epgustatusdao.GetById(88);
                                    var state = new EPGUStatementStatus();
                                    state.Object_Id = statement.PguId;
                                    if (Current.Inspector != null)
                                    {
                                        state.Inspector = Current.Inspector_Id;
                                    }
                                    state.StatusChangeDate = DateTime.Now;
                                    state.StatusCode = status.Id;
                                    var stateDao = new EPGUStatementStatusDAO(_uow);
                                    stateDao.Add(state);

                                    // RegionCode is 35 inside this block, so the condition holds
                                    // and the remote step always runs.
                                    if (Current.Inspector == null || Current.RegionCode == 35)
                                    {
                                        try
                                        {
                                            long pguId = 0;
                                            string suiChargePguId = "";
                                            if (statement.NotFromPortal == false)
                                            {
                                                string addressRegOption = new RegionOptionDAO(_uow).Get(RegionOption.RegionOptions.UrlZIPIDGISGMP).ValueData;
                                                if (addressRegOption != "LOCALSTATUS")
                                                {
                                                    if (String.IsNullOrWhiteSpace(addressRegOption))
                                                    {
                                                        throw new ApplicationException("Не указан адрес сервиса смены статусов. Необходимо указать адрес в Областных опциях.");
                                                    }
                                                    TaltatorOrderServiceReference.TaltatorOrderServiceClient proxy =
                                                        new TaltatorOrderServiceReference.TaltatorOrderServiceClient(
                                                            "BasicHttpBinding_ITaltatorOrderService",
                                                            addressRegOption);

                                                    var suiChange = "";
                                                    try
                                                    {
                                                        if (new GISGMPChargeViewDAO(_uow).GetByPguId(statement.PguId)
                                                                .Count > 0)
                                                        {
                                                            suiChange = currentCharge.BillSupplierBillID;
                                                        }

                                                        // The statement's PguId must be numeric; otherwise
                                                        // the catch below rethrows with the id.
                                                        pguId = Convert.ToInt64(statement.PguId);

                                                        // The key follows the same RequestId '#' UIN form as
                                                        // region 76, e.g. "R1#U1".
                                                        suiChargePguId = statement.RequestId + "#" + suiChange;
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        throw new ApplicationException("Не удается преобразовать идентификатор заявки в число: " + statement.PguId + ", " +
                                                                                        ex.Message);
                                                    }

                                                    // A non-null returned text from SetStatus is thrown
                                                    // as an error, and no notifications follow.
                                                    string resultText = proxy.SetStatus(suiChargePguId,
                                                            pguId,
                                                            88,
                                                            "Оплачено",
                                                            Current.Inspector != null
                                                                ? Current.Inspector.FullName
                                                                : "", false, null);

                                                    if (resultText != null)
                                                    {
                                                        throw new ApplicationException(resultText);
                                                    }

                                                    var inspectorDAO = new InspectorDAO(_uow);
                                                    var notificationDAO = new NotificationDAO(_uow);
                                                    foreach (Inspector inspector in inspectorDAO.GetByInspectorateCode(statement.Inspectorate.Value))
                                                    {
                                                        var notification = notificationDAO.Create();
                                                        notification.CreationDate = DateTime.Now;
                                                        notification.Inspector_Id = inspector.Id;
                                                        notification.Inspectorate_Id = inspector.Inspectorate_Id;
                                                        notification.IsRead = false;
                                                        notification.NotificationType_Id =
                                                            Platform.Core.Data.Consts.NotificationTypeConst.
                                                                NotificationInformation;
                                                        notification.Text = "Начисление с UIN " + suiChange +
                                                                     " по заявлению №" + statement.PguId +
                                                                     " было оплачено";
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            throw new ApplicationException("Произошла ошибка при вызове сервиса смены статуса." + Environment.NewLine + ex.Message);
                                        }
                                    }
                                }
                            }

                            // Commits this quittance's pending changes before the next one.
                            _uow.SaveChanges();
                        }
                    }

                    return (int)CheckGisgmpPaymentResult.ProcessingCompleted;
                }
            }

            // These regions report the status through SMEV 3 instead of the status service. Region
            // 76 reaches this block only when its statement's service type is set and is not 1.
            // Bill statuses "1", "4" and "5" are accepted.
            if (Current.RegionCode == 54
                || Current.RegionCode == 48
                || Current.RegionCode == 26
                || Current.RegionCode == 76
                || Current.RegionCode == 73
                || Current.RegionCode == 62
                || Current.RegionCode == 25
                || Current.RegionCode == 56
                || Current.RegionCode == 28
                || Current.RegionCode == 39
                || Current.RegionCode == 45
                || Current.RegionCode == 46
                || Current.RegionCode == 69
                || Current.RegionCode == 89)
            {
                using (UnitOfWork _uow = new UnitOfWork(false))
                {
                    List<GISGMPCharge> gisgmpCharges = new List<GISGMPCharge>();
                    if (gisgmpCharge != null)
                    {
                        gisgmpCharges.Add(gisgmpCharge);
                    }
                    else
                    {
                        // Failures while mapping quittances to charges are wrapped with their own
                        // message, keeping the original as the inner exception.
                        try
                        {
                            foreach (var q in quittanceList)
                            {
                                var gisCharge = new GISGMPChargeDAO(_uow).GetByUIN(q.SupplierBillID);
                                if (gisCharge != null)
                                {
                                    gisgmpCharges.Add(gisCharge);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            throw new ApplicationException("Ошибка при получении начислений по квитированиям.", ex);
                        }
                    }

                    // Quittances are requested by charge only when none were passed in, as in the
                    // other blocks.
                    if (quittanceList == null && gisgmpCharge != null && gisgmpCharge.PguId != null)
                    {
                        quittanceList = (new SMEVAgent()).RequestQuittancesByCharge(gisgmpCharge.BillSupplierBillID,
                            Core.Data.Consts.GisGmpTypeQueryByChargeConst.Epgu);
                    }

                    foreach (GISGMPCharge currentCharge in gisgmpCharges)
                    {
                        // A charge without PguId or without a statement ends the method with 0;
                        // remaining charges are skipped.
                        if (currentCharge.PguId == null)
                            return 0;

                        var statement = new EPGUStatementViewDAO(_uow).GetByPguId(currentCharge.PguId);
                        if (statement == null)
                            return 0;

                        if (new GISGMPChargeViewDAO(_uow).GetByPguId(statement.PguId).Count > 1)
                        {
                            return (int)CheckGisgmpPaymentResult.TooManyGisgmpCharges;
                        }

                        foreach (GISGMPQuittance q in quittanceList)
                        {
                            if (q.BillStatus == "1" || q.BillStatus == "4" || q.BillStatus == "5")
                            {
                                if (q.SupplierBillID == currentCharge.BillSupplierBillID && !checkEndStatusStatement)
                                {
                                    var epgustatusdao = new EPGUStatementStatusTypeDAO(_uow);
                                    var status = epgustatusdao.GetById(88);
                                    var state = new EPGUStatementStatus();
                                    state.Object_Id = statement.PguId;
                                    if (Current.Inspector != null)
                                    {
                                        state.Inspector = Current.Inspector_Id;
                                    }
                                    state.StatusChangeDate = DateTime.Now;
                                    state.StatusCode = status.Id;
                                    var stateDao = new EPGUStatementStatusDAO(_uow);
                                    stateDao.Add(state);

                                    try
                                    {
                                        // The statement id is passed as text, so no numeric
                                        // conversion is needed in this block.
                                        string pguId = statement.PguId;
                                        if (statement.NotFromPortal == false)
                                        {
                                            // IsSended is set to true and PackageId cleared on the
                                            // local status row before the SMEV call. The call
                                            // sends status code 7 with the current inspectorate
                                            // code.
                                            SMEVAgent agent = new SMEVAgent(false);
                                            state.IsSended = true;
                                            state.PackageId = null;
                                            agent.SetStatusEPGUSmev3(pguId,
                                                Current.Inspector != null ? Current.Inspector.FullName : "", "Оплачено",
                                                DateTime.Now, 7, Current.InspectorateCode);

                                            var inspectorDAO = new InspectorDAO(_uow);
                                            var notificationDAO = new NotificationDAO(_uow);
                                            foreach (Inspector inspector in inspectorDAO.GetByInspectorateCode(statement.Inspectorate.Value))
                                            {
                                                var notification = notificationDAO.Create();
                                                notification.CreationDate = DateTime.Now;
                                                notification.Inspector_Id = inspector.Id;
                                                notification.Inspectorate_Id = inspector.Inspectorate_Id;
                                                notification.IsRead = false;
                                                notification.NotificationType_Id =
                                                    Platform.Core.Data.Consts.NotificationTypeConst.
                                                        NotificationInformation;
                                                // The UIN in the text comes from the first charge
                                                // that the charge view returns for the statement.
                                                // The earlier count check limits that view to at
                                                // most one charge.
                                                notification.Text = "Начисление с UIN " +
                                                             new GISGMPChargeViewDAO(_uow).GetByPguId(statement.PguId).First().BillSupplierBillID +
                                                             " по заявлению №" + statement.PguId +
                                                             " было оплачено";
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        throw new ApplicationException("Произошла ошибка при вызове сервиса смены статуса." + Environment.NewLine + ex.Message);
                                    }
                                }
                            }

                            // Commits this quittance's pending changes, including the IsSended
                            // flag set above.
                            _uow.SaveChanges();
                        }
                    }

                    return (int)CheckGisgmpPaymentResult.ProcessingCompleted;
                }
            }

            // Region 2 handles a single charge passed in only and does not look at quittances;
            // without a charge (as after a payment load) it does nothing and returns 0 below.
            if (Current.RegionCode == 2 && gisgmpCharge != null)
            {
                using (UnitOfWork _uow = new UnitOfWork(false))
                {
                    // The statement is found from the passed charge's PguId. A missing statement
                    // returns 0 with nothing recorded.
                    EPGUStatementView statement = new EPGUStatementViewDAO(_uow).GetByPguId(gisgmpCharge.PguId);
                    if (statement == null)
                        return 0;

                    var epgustatusdao = new EPGUStatementStatusTypeDAO(_uow);
                    var status = epgustatusdao.GetById(88);
                    var state = new EPGUStatementStatus();
                    state.Object_Id = statement.PguId;
                    if (Current.Inspector != null)
                    {
                        state.Inspector = Current.Inspector_Id;
                    }
                    state.StatusChangeDate = DateTime.Now;
                    state.StatusCode = status.Id;
                    var stateDao = new EPGUStatementStatusDAO(_uow);
                    // The status row is added before the remote call. A failure there leaves the
                    // SaveChanges below unreached.
                    stateDao.Add(state);

                    try
                    {
                        long pguId = 0;
                        // Region 2 keys the remote call by the statement's RequestId alone and
                        // sends 0 as pguId.
                        string requestId = statement.RequestId;
                        if (statement.NotFromPortal == false)
                        {
                            string addressRegOption = new RegionOptionDAO(_uow).Get(RegionOption.RegionOptions.UrlZIPIDGISGMP).ValueData;
                            if (addressRegOption != "LOCALSTATUS")
                            {
                                if (String.IsNullOrWhiteSpace(addressRegOption))
                                {
                                    throw new ApplicationException("Не указан адрес сервиса смены статусов. Необходимо указать адрес в Областных опциях.");
                                }
                                TaltatorOrderServiceReference.TaltatorOrderServiceClient proxy =
                                    new TaltatorOrderServiceReference.TaltatorOrderServiceClient(
                                        "BasicHttpBinding_ITaltatorOrderService",
                                        addressRegOption);

                                // A non-null returned text is thrown as an error, so notifications
                                // are created only after the service accepted the change.
                                string resultText = proxy.SetStatus(requestId, pguId,
                                    88, "Оплачено",
                                    Current.Inspector != null
                                        ? Current.Inspector.FullName
                                        : "", false, null);
                                if (resultText != null)
                                {
                                    throw new ApplicationException(resultText);
                                }

                                var inspectorDAO = new InspectorDAO(_uow);
                                var notificationDAO = new NotificationDAO(_uow);
                                foreach (Inspector inspector in inspectorDAO.GetByInspectorateCode(statement.Inspectorate.Value))
                                {
                                    var notification = notificationDAO.Create();
                                    notification.CreationDate = DateTime.Now;
                                    notification.Inspector_Id = inspector.Id;
                                    notification.Inspectorate_Id = inspector.Inspectorate_Id;
                                    notification.IsRead = false;
                                    notification.NotificationType_Id =
                                        Platform.Core.Data.Consts.NotificationTypeConst.
                                            NotificationInformation;
                                    // The notification text uses the passed charge's UIN directly.
                                    notification.Text = "Начисление с UIN " +
                                                 gisgmpCharge.BillSupplierBillID +
                                                 " по заявлению №" + statement.PguId + " было оплачено";
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new ApplicationException("Произошла ошибка при вызове сервиса смены статуса." + Environment.NewLine + ex.Message);
                    }

                    // Commits the status row and notifications of this single charge.
                    _uow.SaveChanges();
                }

                return (int)CheckGisgmpPaymentResult.ProcessingCompleted;
            }

            // Region 29 also requires a charge to be passed. It records the status row and, for
            // portal statements, notifies the inspectors, with no remote call.
            if (Current.RegionCode == 29 && gisgmpCharge != null)
            {
                using (UnitOfWork _uow = new UnitOfWork(false))
                {
                    EPGUStatementView statement = new EPGUStatementViewDAO(_uow).GetByPguId(gisgmpCharge.PguId);
                    if (statement == null)
                        return 0;

                    var epgustatusdao = new EPGUStatementStatusTypeDAO(_uow);
                    var status = epgustatusdao.GetById(88);
                    var state = new EPGUStatementStatus();
                    state.Object_Id = statement.PguId;
                    if (Current.Inspector != null)
                    {
                        state.Inspector = Current.Inspector_Id;
                    }
                    state.StatusChangeDate = DateTime.Now;
                    state.StatusCode = status.Id;
                    var stateDao = new EPGUStatementStatusDAO(_uow);
                    stateDao.Add(state);

                    try
                    {
                        if (statement.NotFromPortal == false)
                        {
                            var inspectorDAO = new InspectorDAO(_uow);
                            var notificationDAO = new NotificationDAO(_uow);
                            // Each inspector of the statement's inspectorate code gets an unread
                            // information notification naming the charge UIN and statement number.
                            foreach (Inspector inspector in inspectorDAO.GetByInspectorateCode(statement.Inspectorate.Value))
                            {
                                var notification = notificationDAO.Create();
                                notification.CreationDate = DateTime.Now;
                                notification.Inspector_Id = inspector.Id;
                                notification.Inspectorate_Id = inspector.Inspectorate_Id;
                                notification.IsRead = false;
                                notification.NotificationType_Id =
                                    Platform.Core.Data.Consts.NotificationTypeConst.
                                        NotificationInformation;
                                notification.Text = "Начисление с UIN " +
                                             gisgmpCharge.BillSupplierBillID +
                                             " по заявлению №" + statement.PguId + " было оплачено";
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new ApplicationException("Произошла ошибка при вызове сервиса смены статуса." + Environment.NewLine + ex.Message);
                    }

                    // Commits the status row and notifications in one save.
                    _uow.SaveChanges();
                }

                return (int)CheckGisgmpPaymentResult.ProcessingCompleted;
            }

            // Reached for regions that have no block here, and for regions 2 and 29 when no charge
            // is given. Nothing is changed in these cases.
            return 0;
        }

        /// <summary>
        /// Binds every payment whose supplier bill ID is the UIN of a charge with this PguId, in a
        /// single SQL update. Entities already loaded in the context are not refreshed.
        /// </summary>
        public void SetPersonId(long personId, string pguId)
        {
            _unitOfWork.ExecuteCommand(
                    "Update GISGMPPaymentSet SET Person_Id={0} WHERE PaymentTypeSupplierBillID in (SELECT BillSupplierBillID FROM GISGMPChargeSet WHERE PguId = {1})",
                    personId, pguId);
        }

        /// <summary>
        /// Returns true when any stored payment has this unique payment identifier, the same key
        /// Get and CreateGISGMPPayment use to choose between update and insert.
        /// </summary>
        public bool IsExistingPaymentWithSameUniquePaymentIdentifire(string upi)
        {
            return DbSet.Any(x => x.PaymentTypePaymentIdentificationDataTypeSystemIdentifier == upi);
        }
    }
}
