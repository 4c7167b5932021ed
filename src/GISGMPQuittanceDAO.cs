/*
 * Reads, stores and refreshes GISGMP quittance records, through the DbSet or through raw SQL on
 * the unit of work, and sends quittance requests through SMEVAgent. SendQuittanceSmev3 first
 * re-reads the charge and payments to confirm that none is already quittanced, then sends.
 * SendQuittance sends without that check, then pulls the charge's quittances back from SMEV and
 * stores each one. CreateGISGMPQuittance is the shared mapping step used when storing. It reuses
 * the newest stored row with the same payment system identifier (Get marks older duplicates for
 * removal) or creates a new row, then copies every field. Failures are rethrown with Russian
 * messages, with the cause either attached as the inner exception or folded into the text.
 */
namespace IS.DaldeNia.DAL.GISGMP
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using IS.DaldeNia.DAL.Common;
    using IS.DaldeNia.DAL.SMEV;
    using IS.DaldeNia.DAL.GISGMP.Interface;
    using IS.DaldeNia.Platform.Common;
    using IS.DaldeNia.Platform.DAL.Common;
    using IS.DaldeNia.Core.Data;

    using IS.DaldeNia.Core.Data.Domain.GISGMP;
    using IS.Core.Data;

    /// <summary>
    /// This file contains code for working with GISGMP information.
    /// </summary>
    public class GISGMPQuittanceDAO : AbstractDAO<GISGMPQuittance>, IGISGMPQuittanceDAO
    {
        public GISGMPQuittanceDAO(UnitOfWorkBase context)
            : base(context)
        {
        }
        /// <summary>
        /// Fixed message prefix used when the person-based GetAll wraps a failure.
        /// </summary>
        protected string errorMassage
        {
            get
            {
                return "Ошибка получения данных по квитированию:";
            }
        }
        /// <summary>
        /// Returns the newest quittance by CreationDate with the given payment system identifier,
        /// or null when there is none. Every older row with that identifier is marked for removal,
        /// so after the caller saves, at most one row per identifier remains. For example, three
        /// matches created at times 1, 2 and 3 keep the time-3 row and remove the other two.
        /// </summary>
        public GISGMPQuittance Get(string paymentSystemIdentifier)
        {
            GISGMPQuittance result = null;
            var list = DbSet.Where(x => x.PaymentIdentificationDataPaymentIdentificationDataTypeSystemIdentifier == paymentSystemIdentifier).OrderByDescending(x => x.CreationDate).ToList();

            if (list.Count > 0)
            {
                result = list[0];
                // Taking the kept row out of the list stops the loop below from removing it.
                list.Remove(result);
            }
            foreach (var item in list)
                DbSet.Remove(item);
            return result;
        }

        /// <summary>
        /// Runs parameterised raw SQL on the view over whole days. A null inspectorate_id turns the
        /// filter into Inspectorate_Id = Inspectorate_Id, so every row whose inspectorate is not
        /// NULL passes.
        /// </summary>
        public List<GISGMPQuittanceView> GetAllView(DateTime beginDate, DateTime endDate, long? inspectorate_id)
        {
            // Widening to the start and end of day makes both ends inclusive, so passing the same
            // date twice returns that entire day.
            beginDate = DateHelper.StartOfDay(beginDate);
            endDate = DateHelper.EndOfDay(endDate);
            return _unitOfWork.ExecuteQuery<GISGMPQuittanceView>(
            "SELECT * FROM vwGISGMPQuitance WHERE CreationDate BETWEEN {0} AND {1} AND Inspectorate_Id = ISNULL({2}, Inspectorate_Id)",
            beginDate,
            endDate,
            inspectorate_id).ToList<GISGMPQuittanceView>();
        }
        /// <summary>
        /// Same inclusive whole-day range as GetAllView, but read through the DbSet without any
        /// inspectorate filter.
        /// </summary>
        public List<GISGMPQuittance> GetAll(DateTime beginDate, DateTime endDate)
        {
            beginDate = (beginDate).StartOfDay();
            endDate = (endDate).EndOfDay();

            return DbSet.Where(x => x.CreationDate >= beginDate && x.CreationDate <= endDate).ToList();
        }

        /// <summary>
        /// A null start becomes 1970-01-01 and a null end becomes now, both widened to whole days.
        /// For each payer identifier, it collects quittances for bills charged to personNumber
        /// (when given) plus quittances carrying that PayerIdentifier, each once by Id. An empty
        /// identifier list returns an empty list even when personNumber is set.
        /// </summary>
        public List<GISGMPQuittance> GetAll(List<string> payerIdentifire, long? personNumber,
            DateTime? startDate, DateTime? endDate)
        {
            try
            {
                startDate = (startDate ?? new DateTime(1970, 1, 1)).StartOfDay();
                endDate = (endDate ?? DateTime.Now).EndOfDay();

                List<GISGMPQuittance> result = new List<GISGMPQuittance>();
                var gisgmpChargeDAO = new GISGMPChargeViewDAO(_unitOfWork);
                foreach (string identifier in payerIdentifire)
                {
                    if (personNumber.HasValue)
                    {
                        // The person's charges are looked up inside the identifier loop, so they
                        // are queried again for each identifier; the Id check keeps each quittance
                        // once.
                        foreach (var item in gisgmpChargeDAO.GetByPersonNumber(personNumber))
                           foreach (var q in DbSet.Where(x => x.SupplierBillID == item.BillSupplierBillID 
                               && x.CreationDate >= startDate && x.CreationDate <= endDate).ToList())
                                if (result.FirstOrDefault(x => x.Id == q.Id) == null)
                                    result.Add(q);
                    }
                    foreach (var q in DbSet.Where(x => x.PayerIdentifier == identifier
                        && x.CreationDate >= startDate && x.CreationDate <= endDate).ToList())
                        if (result.FirstOrDefault(x => x.Id == q.Id) == null)
                            result.Add(q);
                }
                return result;
            }
            catch (Exception e)
            {
                throw new Exception(errorMassage, e);
            }
        }

     
        /// <summary>
        /// Returns true when the send succeeds and otherwise throws, so it never returns false.
        /// smev_Id stays null unless the agent sets it. Every failure, including a failed
        /// pre-check, is rethrown with its full message flattened into the text and no inner
        /// exception.
        /// </summary>
        public bool SendQuittanceSmev3(GISGMPChargeView gisgmpCharge, List<GISGMPPayment> listGISGMPPayment, out long? smev_Id)
        {
            smev_Id = null;
            try
            {
                SMEVAgent agent = new SMEVAgent();
                // Must run before sending: it throws when the charge or any payment is already
                // quittanced or in processing, so nothing is sent.
                CheckGISGMPChargeAndPaymentToQuittance(gisgmpCharge, listGISGMPPayment);
                // Sends the bill ID together with the system identifier of each payment, in list
                // order.
                agent.SendQuittance(gisgmpCharge.BillSupplierBillID, listGISGMPPayment.Select(x => x.PaymentTypePaymentIdentificationDataTypeSystemIdentifier).ToArray(), out smev_Id);
                return true;
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Ошибка при отправке квитирования!" + Environment.NewLine + ExceptionHelper.GetFullMessage(ex));
            }

        
        }
        /// <summary>
        /// Sends without the pre-check used by SendQuittanceSmev3, then downloads the charge's
        /// quittances. Either stage failing throws, so the method returns true or throws.
        /// </summary>
        public bool SendQuittance(GISGMPChargeView gisgmpCharge, List<GISGMPPayment> listGISGMPPayment)
        {
            long? smev_Id = null;
            bool response = false;

            try
            {
                SMEVAgent agent = new SMEVAgent();
                agent.SendQuittance(gisgmpCharge.BillSupplierBillID, listGISGMPPayment.Select(x => x.PaymentTypePaymentIdentificationDataTypeSystemIdentifier).ToArray(), out smev_Id);
                response = true;
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Ошибка при отправке квитирования!" + Environment.NewLine + ExceptionHelper.GetFullMessage(ex));
            }

            try
            {
                SMEVAgent agent = new SMEVAgent();
                foreach (var q in agent.RequestQuittancesByCharge(gisgmpCharge.BillSupplierBillID, null))
                {
                    // Each quittance gets its own unit of work and save, so quittances stored
                    // before a later failure stay saved.
                    using (UnitOfWork uow = new UnitOfWork(false))
                    {
                        GISGMPQuittanceDAO dao = new GISGMPQuittanceDAO(uow);
                        dao.CreateGISGMPQuittance(uow, q);
                        uow.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Ошибка при загрузке квитирований из ГИС ГМП.", ex);
            }
            return response;
        }
        /// <summary>
        /// Returns every stored row for the bill, unlike GetQuittanceForAnnulment, which returns
        /// only one.
        /// </summary>
        public List<GISGMPQuittance> GetPaymentIdentifireByCharge(string chargeIdentifire)
        {
            return _unitOfWork.ExecuteQuery<GISGMPQuittance>("SELECT * FROM GISGMPQuittanceSet WHERE SupplierBillID = {0}",
                chargeIdentifire).ToList();
        }

        /// <summary>
        /// Uses one new unit of work rather than this DAO's context and saves after each quittance.
        /// It returns the list as received from SMEV, not the stored entities.
        /// </summary>
        public List<GISGMPQuittance> LoadQuittanceByPayerIdentifier(List<string> payerIdentifire, long person_id)
        {
            var agent = new SMEVAgent();
            var quittance = agent.RequestQuittances(payerIdentifire, person_id);
            using (UnitOfWork uow = new UnitOfWork(false))
            {
                foreach (var q in quittance)
                {
                    CreateGISGMPQuittance(uow, q);
                    uow.SaveChanges();
                }
                return quittance;
            }
            }

        /// <summary>
        /// Returns null when nothing matches. With several matches, the row returned is unspecified
        /// because there is no ordering.
        /// </summary>
        public IS.DaldeNia.Core.Data.GISGMPQuittance GetQuittanceForAnnulment(string uin)
        {
            return this.DbSet.Where(x => x.SupplierBillID == uin).FirstOrDefault();
        }
        /// <summary>
        /// Works entirely on the uow passed in, not on this DAO's context, and returns the filled
        /// entity. Saving is left to the caller.
        /// </summary>
        public GISGMPQuittance CreateGISGMPQuittance(UnitOfWork uow, GISGMPQuittance q, SMEVQuestion item = null)
        {
            GISGMPQuittanceDAO gisgmpQuittanceDAO = new GISGMPQuittanceDAO(uow);
            GISGMPQuittance gisgmpQuittance = null;
            // Only a 32-character identifier other than "PaymentNotLoaded" is looked up. For
            // example, "PaymentNotLoaded", or an identifier of any other length, always gets a new
            // row.
            if (q.PaymentIdentificationDataPaymentIdentificationDataTypeSystemIdentifier != "PaymentNotLoaded"
                 && q.PaymentIdentificationDataPaymentIdentificationDataTypeSystemIdentifier.Length == 32)
            {
                // Get also marks older rows with this identifier for removal in uow.
                gisgmpQuittance = gisgmpQuittanceDAO.Get(q.PaymentIdentificationDataPaymentIdentificationDataTypeSystemIdentifier);
            }
            if (gisgmpQuittance == null)
            {
                gisgmpQuittance = gisgmpQuittanceDAO.Create();
            }

            gisgmpQuittance.SupplierBillID = q.SupplierBillID;
            gisgmpQuittance.ApplicationID = q.ApplicationID;
            gisgmpQuittance.PayeeINN = q.PayeeINN;
            gisgmpQuittance.PayeeKPP = q.PayeeKPP;
            gisgmpQuittance.KBK = q.KBK;
            gisgmpQuittance.OKATO = q.OKATO;
            gisgmpQuittance.Balance = q.Balance;
            gisgmpQuittance.PayerIdentifier = q.PayerIdentifier;
            gisgmpQuittance.CreationDate = q.CreationDate;
            gisgmpQuittance.BillStatus = q.BillStatus;
            gisgmpQuittance.IncomeIdentificationDataPaymentIdentificationDataTypeBankName = q.IncomeIdentificationDataPaymentIdentificationDataTypeBankName;
            gisgmpQuittance.IncomeIdentificationDataPaymentIdentificationDataTypeBankCorrespondentBankAccount = q.IncomeIdentificationDataPaymentIdentificationDataTypeBankCorrespondentBankAccount;
            gisgmpQuittance.IncomeIdentificationDataPaymentIdentificationDataTypeBankBIK = q.IncomeIdentificationDataPaymentIdentificationDataTypeBankBIK;
            gisgmpQuittance.IncomeIdentificationDataPaymentIdentificationDataTypeBankSWIFT = q.IncomeIdentificationDataPaymentIdentificationDataTypeBankSWIFT;
            gisgmpQuittance.IncomeIdentificationDataPaymentIdentificationDataTypeUFK = q.IncomeIdentificationDataPaymentIdentificationDataTypeUFK;
            gisgmpQuittance.IncomeIdentificationDataPaymentIdentificationDataTypeSystemIdentifier = q.IncomeIdentificationDataPaymentIdentificationDataTypeSystemIdentifier;
            gisgmpQuittance.PaymentIdentificationDataPaymentIdentificationDataTypeBankName = q.PaymentIdentificationDataPaymentIdentificationDataTypeBankName;
            gisgmpQuittance.PaymentIdentificationDataPaymentIdentificationDataTypeBankCorrespondentBankAccount = q.PaymentIdentificationDataPaymentIdentificationDataTypeBankCorrespondentBankAccount;
            gisgmpQuittance.PaymentIdentificationDataPaymentIdentificationDataTypeBankBIK = q.PaymentIdentificationDataPaymentIdentificationDataTypeBankBIK;
            gisgmpQuittance.PaymentIdentificationDataPaymentIdentificationDataTypeBankSWIFT = q.PaymentIdentificationDataPaymentIdentificationDataTypeBankSWIFT;
            // "PaymentNotLoaded" is replaced by a fixed Russian marker text, here and in the
            // system identifier below.
            gisgmpQuittance.PaymentIdentificationDataPaymentIdentificationDataTypeUFK = q.PaymentIdentificationDataPaymentIdentificationDataTypeUFK != "PaymentNotLoaded" ? q.PaymentIdentificationDataPaymentIdentificationDataTypeUFK : "Сквитировано без платежа";
            gisgmpQuittance.PaymentIdentificationDataPaymentIdentificationDataTypeSystemIdentifier = q.PaymentIdentificationDataPaymentIdentificationDataTypeSystemIdentifier != "PaymentNotLoaded" ? q.PaymentIdentificationDataPaymentIdentificationDataTypeSystemIdentifier : "Сквитировано без платежа";
            gisgmpQuittance.Annulment = q.Annulment;
            gisgmpQuittance.RefundAmount = q.RefundAmount;
            gisgmpQuittance.AmountPayment = q.AmountPayment;

            // The inspector is copied only for a question whose Type matches this text, ignoring
            // case under the current culture. Otherwise Inspector_Id keeps its existing or default
            // value.
            if (item != null && string.Equals(item.Type, "ГИС ГМП Квитирование", StringComparison.CurrentCultureIgnoreCase))
            {
                gisgmpQuittance.Inspector_Id = item.Inspector_Id;
            }
            return gisgmpQuittance;
        }
        public GISGMPQuittance GetQuittanceByUniquePaymentIdentifier(String upi)
        {
            // SingleOrDefault throws when more than one row shares the identifier; Get leaves at
            // most one per identifier once saved.
            return DbSet.SingleOrDefault(x => x.PaymentIdentificationDataPaymentIdentificationDataTypeSystemIdentifier == upi);
        }
        /// <summary>
        /// Throws when the charge or any payment fails its check, wrapping the cause as the inner
        /// exception of an ApplicationException.
        /// </summary>
        private void CheckGISGMPChargeAndPaymentToQuittance(GISGMPChargeView gisgmpCharge, List<GISGMPPayment> listGISGMPPayment)
        {
            try
            {
                var charge = new GISGMPChargeViewDAO(_unitOfWork).GetById(gisgmpCharge.Id);
                // The check uses the copy read from the database just above, not the charge
                // passed in, which may be older.
                if (!GISGMPHelper.IsNotQuittanceCharge(charge))
                    throw new Exception("Начисление уже сквитировано, либо запрос находится в обработке. Для повторного квитирования отмените предыдущее квитирование.");

                var paymentDAO = new GISGMPPaymentViewDAO(_unitOfWork);
                // Each payment is re-read by Id from the view. The first one that fails stops the
                // check.
                foreach (var payment in listGISGMPPayment)
                {
                    if (!GISGMPHelper.IsNotQuittancePayment(paymentDAO.GetById(payment.Id)))
                        throw new Exception("Платеж уже сквитирован, либо запрос находится в обработке. Для повторного квитирования отмените предыдущее квитирование.");
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Ошибка при проверки квитирования начисления и платежа! ", ex);
            }

        }
    }

 
}
