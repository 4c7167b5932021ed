 /*
  * Stores, finds and builds payment charges over one shared unit of work, and pushes a "waiting
  * for payment" status for portal statements. Queries that go through DbSetView eager-load the
  * payer with its activity type and inspectorate; the others read the bare set.
  * AutoCreateChargeForStatement and CreateCharge both turn a statement into a charge with the same
  * payer-identifier and tax-document rules. The first one saves the charge, gets its UIN and hands
  * it to SMEVAgent.AddCharge together with SetStatusWaitForPayment as a callback. That static
  * method opens its own UnitOfWork and adds a status row, then calls a region-specific remote
  * service picked by Current.RegionCode. It saves the row only after that call succeeds.
  */
 #region

using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using IS.Core.Data;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Core.Data.Consts;
using IS.DaldeNia.Core.Data.Domain.EPGU;
using IS.DaldeNia.DAL.AdministrativeViolation;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.DAL.Constants;
using IS.DaldeNia.DAL.EPGU;
using IS.DaldeNia.DAL.EPGU.Helper;
using IS.DaldeNia.DAL.GISGMP.Interface;
using IS.DaldeNia.DAL.NSI;
using IS.DaldeNia.DAL.Payment;
using IS.DaldeNia.DAL.SMEV;
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.DAL.Exam;
using SMEVServiceLicense;

#endregion

namespace IS.DaldeNia.DAL.GISGMP
{
    /// <summary>
    /// DAO для работы с таблицей начислений
    /// </summary>
    public class GISGMPChargeDAO : AbstractDAO<GISGMPCharge>, IGISGMPChargeDAO
    {        
        #region Constructors

        /// <summary>
        /// Every query and save here goes through the unit of work passed in. The helper DAOs
        /// created inside methods (payment, sent-charge, option DAOs) are built over the same
        /// _unitOfWork, so their changes are saved together with this DAO's.
        /// </summary>
        public GISGMPChargeDAO(UnitOfWorkBase context)
            : base(context)
        {
            
        }

        #endregion

        #region Properties

        /// <summary>
        /// Ошибка выгрузки данных
        /// </summary>
        protected string errorMassage
        {
            // Prefix for the exception that GetChargeId and GetChargeIdByBillSupplierBillID throw
            // around any query failure; the original exception is kept as the inner exception.
            get { return "Ошибка получения данных по начислению:"; }
        }

        /// <summary>
        /// Queries built on this view load Person, Person.ActivityType and Person.Inspectorate in
        /// the same query. Methods that use DbSet directly (GetByPguId, GetByUIN,
        /// GetFromSuplierBillIdNull, the bind methods) return charges without these navigation
        /// properties loaded.
        /// </summary>
        protected override IQueryable<GISGMPCharge> DbSetView
        {
            get
            {
                return DbSet.Include(x => x.Person).Include(x => x.Person.ActivityType).Include(x => x.Person.Inspectorate);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Выборка списка Начислений по телу для экспорта
        /// </summary>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="Inspectorate_Id"></param>
        /// <param name="isNotSended"></param>
        /// <returns></returns>
        public List<GISGMPCharge> Get(DateTime startDate, DateTime endDate, long Inspectorate_Id, bool isNotSended)
        {
            // Both bounds are widened to whole days and both comparisons are inclusive. A start of
            // 10:30 becomes 00:00 of that day, and an end of 09:00 becomes the end of its day, so
            // charges billed late on the last day are still included.
            var sd = startDate.StartOfDay();
            var ed = endDate.EndOfDay();

            // With isNotSended set, only charges whose IsSended flag is false are kept. Otherwise
            // sent and unsent charges in the range are both returned. Both branches filter by the
            // payer's inspectorate, so charges with no Person are never returned.
            if (isNotSended)
            {
                return
                    DbSetView.Where(
                        x =>
                        x.BillBillDate >= sd && x.BillBillDate <= ed && x.Person.Inspectorate_Id == Inspectorate_Id &&
                        x.IsSended == false).ToList();
            }
            return
                DbSetView.Where(
                    x => x.BillBillDate >= sd && x.BillBillDate <= ed && x.Person.Inspectorate_Id == Inspectorate_Id)
                         .ToList();
        }

        /// <summary>
        /// Проверка существования КБК для нарушений
        /// </summary>
        /// <param name="operation_Id"></param>
        /// <param name="kbk"></param>
        /// <returns></returns>
        public List<GISGMPCharge> Get(long operation_Id, string kbk)
        {            
                // Both the operation id and the KBK must match exactly. An empty list means this
                // operation has no charge with that KBK yet.
                return DbSetView.Where(x => x.Operation_Id == operation_Id && x.KBK == kbk).ToList();            
        }

        /// <summary>
        /// Выборка начислений для Выгрузки в тело начислений
        /// </summary>
        /// <param name="operation_Id"></param>
        /// <returns></returns>
        public List<GISGMPCharge> GetByOperation(long operation_Id)
        {
            // Returns every charge of the operation with its payer loaded, in database order.
            return DbSetView.Where(x => x.Operation_Id == operation_Id).ToList();
        }

        public List<GISGMPCharge> GetByPguId(string pguId)
        {
            // Matches PguId exactly and skips the DbSetView includes. A null pguId is passed into
            // the query as is.
            return DbSet.Where(x => x.PguId == pguId).ToList();
        }

        /// <summary>
        /// Получить Начисление по УИН
        /// </summary>
        /// <param name="uin"></param>
        /// <returns></returns>
        public GISGMPCharge GetByUIN(string uin)
        {
            // Returns the first row with this UIN, or null if there is none. Several rows with the
            // same UIN do not throw here, unlike GetChargeIdByBillSupplierBillID.
            return DbSet.FirstOrDefault(x => x.BillSupplierBillID == uin);
        }

        /// <summary>
        /// Возвращает все начисления плательщика по Person_Id
        /// </summary>
        /// <param name="personId">Id плательщика</param>
        /// <returns></returns>
        public List<GISGMPCharge> GetAllByPersonId(long personId)
        {
            // Includes the payer data from DbSetView. Charges with a null Person_Id never match.
            return DbSetView.Where(x => x.Person_Id == personId).ToList();
        }

        /// <summary>
        /// Привязать начисление к плательщику
        /// </summary>
        /// <param name="chargeView">Начисление</param>
        /// <param name="person">Плательщик</param>
        public void BindChargeToPerson(GISGMPChargeView chargeView, PersonView person)
        {
            // The charge is looked up by the view's Id on the plain set. SingleOrDefault throws if
            // more than one row has that Id.
            var e = this.DbSet.SingleOrDefault(x => x.Id == chargeView.Id);

            if (e != null)
            {
                // A null person clears Person_Id and unbinds the charge. Otherwise Person_Id is
                // set to the given person's Id. The change is saved at once, together with any
                // other pending changes in the unit of work.
                e.Person_Id = person == null ? default(long?) : person.Id;
                _unitOfWork.SaveChanges();
            }
        }

        /// <summary>
        /// Перепривязка начаисления к плательщику из-за изменения данных в карточке плательщика
        /// </summary>
        /// <param name="chargeView"></param>
        public bool RebindChargeToPerson(GISGMPChargeView chargeView)
        {
            // The payer is found by the charge's UnifiedPayerIdentifier through the payment DAO,
            // not by the payer card data. So a rebind works only when some payer is already known
            // under that identifier.
            var personId = new GISGMPPaymentDAO(_unitOfWork).GetPersonIdByPaymentTypePayerIdentifier(chargeView.UnifiedPayerIdentifier);
            var charge = this.DbSet.SingleOrDefault(x => x.Id == chargeView.Id);

            // Nothing is changed and false is returned when the charge is gone or no payer
            // matches. An existing binding is never cleared here, unlike BindChargeToPerson with a
            // null person.
            if (charge == null || !personId.HasValue)
            {
                return false;
            }
            charge.Person_Id = personId;

            _unitOfWork.SaveChanges();
            return true;
        }

        public List<GISGMPCharge> GetForLastHour()
        {
            // The value named ed is the lower bound: charges billed in the last 60 minutes or
            // later are returned. There is no upper bound, so charges dated in the future are
            // included too.
            var ed = DateTime.Now.AddHours(-1);

            return DbSetView.Where(x => x.BillBillDate >= ed).ToList();
        }

        /// <summary>
        /// Выборка начислений, к которым нужно подобрать оплату
        /// </summary>
        /// <returns></returns>
        public List<GISGMPCharge> GetFromPguNotSended(int countDay = 7)
        {
            // Non-portal charges use a window of countDay days back from now through the end of
            // today. With the default 7, a charge billed eight days ago drops out, while one
            // billed this evening stays in.
            var minDate = DateTime.Now.AddDays(-countDay);
            var maxDate = DateHelper.EndOfDay(DateTime.Now);
            //Начисления, созданные из заявок ПГУ, выбираются за последний месяц
            var minDateFromPgu = DateTime.Now.AddMonths(-1);

            // Only unsent charges are returned, in two groups. Charges created from portal
            // statements are taken from the last month with no upper date bound. Every other
            // charge needs a UIN and must fall inside the countDay window. A null IsFromPgu counts
            // as not from the portal, because of the != true comparison.
            return DbSetView.Where(x => x.IsSended == false 
                                    &&  ((x.IsFromPgu == true && x.BillBillDate >= minDateFromPgu) ||
                                        (x.BillSupplierBillID != null && x.IsFromPgu != true && ( x.BillBillDate >= minDate && x.BillBillDate <= maxDate)))).ToList();
        }

        /// <summary>
        /// Выборка начислений, к которым нужно подобрать оплату
        /// </summary>
        /// <returns></returns>
        public List<GISGMPCharge> GetFromSuplierBillIdNull()
        {
            // Returns charges that have no UIN yet, read from the plain set without payer data.
            return DbSet.Where(x => x.BillSupplierBillID == null).ToList();
        }

        /// <summary>
        /// Проверка статуса при отправке начисления
        /// </summary>
        /// <param name="uow"></param>
        /// <param name="statement"></param>
        /// <param name="sentByUser">В случае, если в сообщении нет инициатора отправки</param>
        /// <param name="regionCode"></param>
        /// <returns></returns>
        private static Boolean CheckStatementStatus(UnitOfWork uow, EPGUStatementView statement, Boolean sentByUser, Byte regionCode)
        {
            // A missing statement lets the caller go on, and the caller then does nothing, because
            // it also checks for null before changing anything.
            if (statement == null) return true;
            
            // Region code 24 skips every check here. Its statements can list two UINs, which
            // GetByUIN could not match as a single value. The region 24 branch of the caller
            // checks the sent state of each UIN itself.
            if (Current.RegionCode == 24) return true;

            // statement.Charges is used directly as one UIN. If no charge has it, the status is
            // null and the next line throws.
            var charge = new GISGMPChargeDAO(uow).GetByUIN(statement.Charges);
            var actualChangeStatus = charge?.ChangeStatus;
            // An empty or missing change status is treated as an error rather than as permission
            // to send. SetStatusWaitForPayment wraps this exception again.
            if (String.IsNullOrEmpty(actualChangeStatus)) throw new Exception("Ошибка в CheckStatementStatus, статус начисления не может быть пустой! "
                                            );
            // A send started by the user from the interface is always allowed once the status
            // check above has passed, even if the portal status is already 8.
            if (sentByUser)
            {
                return true;
            }

            // Only a charge still in change status "1" is checked against the portal status.
            // Charges in other change statuses may send the status again.
            if (actualChangeStatus.Equals("1"))
            {
                var statementStatus = new EPGUStatementStatusDAO(uow).GetByPguId(statement.PguId);
                //если статус ПГУ = 8 "Ожидание поступления платы за оказание услуги", статус повторно не отправляется
                if (statementStatus?.StatusCode == EPGUStatementStatusType.EPGUStatementStatusTypes.WaitForPaymentPGU)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Считает что отправку заявки на ожидание оплаты выполняет пользователь
        /// </summary>
        /// <param name="pguid"></param>
        /// <param name="setStatusEPGUSmev3Delegate"></param>
        public static void SetStatusWaitForPayment(string pguid, Platform.Common.Delegates.SetStatusEPGUSmev3Delegate setStatusEPGUSmev3Delegate)
        {
            // The two-argument form treats the send as not started by the user. So for a charge in
            // change status "1", the status is skipped when the portal status is already 8.
            SetStatusWaitForPayment(pguid, setStatusEPGUSmev3Delegate, false);
        }

        /// <summary>
        /// Вызывается из нескольких мест регистрации отправки на ожидание оплаты
        /// </summary>
        /// <param name="pguid"></param>
        /// <param name="setStatusEPGUSmev3Delegate"></param>
        /// <param name="sentByUser">Признак того, что пользователь выполнил отправку заявки на ожидание оплаты из интерфейса</param>
        public static void SetStatusWaitForPayment(string pguid, Platform.Common.Delegates.SetStatusEPGUSmev3Delegate setStatusEPGUSmev3Delegate, Boolean sentByUser)
        {
            // A separate UnitOfWork is opened and disposed here, so the status rows this method
            // adds are saved independently of the caller's unit of work, and only by the
            // SaveChanges at the end of the method.
            using (var uow = new UnitOfWork(false))
            {
                var dao = new EPGUStatementViewDAO(uow);
                var statement = dao.GetByPguId(pguid);
                try
                {
                    // A false result means the status must not be sent again, and the method
                    // returns without adding or saving anything. Any exception from the check is
                    // rethrown with the original as inner exception.
                    if (!CheckStatementStatus(uow, statement, sentByUser, Current.RegionCode)) return;
                }
                catch (Exception ex)
                {
                    throw new Exception("Ошибка при CheckStatementStatus в SetStatusWaitForPayment ", ex);
                }
                if (statement != null)
                {
                    // Only statements explicitly marked NotFromPortal == false are handled. A null
                    // flag is treated like a statement not from the portal, and nothing is saved.
                    if (statement.NotFromPortal != null && statement.NotFromPortal == false)
                    {
                        //установка статуса ПГУ  8 - Ожидание поступления платы
                        if (Current.RegionCode == 76 && (statement.TypePGU == null || statement.TypePGU == 1))
                        {
                            #region 8 - Ожидание поступления платы в ПГУ
                            // The status row is added before the remote call. If any call below
                            // throws, the method leaves before uow.SaveChanges, so the row is
                            // discarded with the unit of work.
                            var statusTypePGU8 = new EPGUStatementStatusTypeDAO(uow).GetById(EPGUStatementStatusType.EPGUStatementStatusTypes.WaitForPaymentPGU);
                            EPGUStatementStatus statusPgu = new EPGUStatementStatus
                            {
                                Inspector = Current.Inspector_Id,
                                Object_Id = statement.PguId,
                                StatusChangeDate = DateTime.Now,
                                StatusCode = statusTypePGU8.Id
                            };
                            new EPGUStatementStatusDAO(uow).Add(statusPgu);

                            try
                            {
                                {
                                    {
                                        //вызов сервиса смены статуса в ПГУ
                                        if (statement.NotFromPortal != null && statement.NotFromPortal == false)
                                        {
                                            // The option is read through the unit of work that
                                            // holds the pending status row; reading saves nothing.
                                            string zipidUrl = new RegionOptionDAO(uow).Get(RegionOption.RegionOptions.UrlZIPIDGISGMP).ValueData;
                                            // The option value "LOCALSTATUS" keeps the status
                                            // local: the row is still saved, but no remote call is
                                            // made. An empty or blank value is a configuration
                                            // error and throws.
                                            if (zipidUrl != "LOCALSTATUS")
                                            {
                                                if (String.IsNullOrWhiteSpace(zipidUrl))
                                                    throw new ApplicationException("Не указан адрес сервиса смены статусов. Необходимо указать адрес в Областных опциях.");
                                                var taltatorOrderService = new TaltatorOrderServiceReference.TaltatorOrderServiceClient("BasicHttpBinding_ITaltatorOrderService", zipidUrl);

                                                long pguIdNumber;
                                                string toUidFormat;

                                                try
                                                {
                                                    // PguId must parse as a 64-bit number; otherwise the
                                                    // catch below reports that it cannot be converted.
                                                    // The UIN is taken from the first charge linked to
                                                    // the statement, or is empty when there is none. A
                                                    // RequestId of "R1" with no charge gives "R1#".
                                                    pguIdNumber = Convert.ToInt64(statement.PguId);
                                                    var billsByStatement = new GISGMPChargeViewDAO(uow).GetByPguId(statement.PguId);
                                                    var uin = "";
                                                    if (billsByStatement.Count > 0)
                                                    {
                                                        uin = billsByStatement.First().BillSupplierBillID;
                                                    }
                                                    //берем  УИН
                                                    toUidFormat = statement.RequestId + "#" + uin;
                                                }
                                                catch (Exception ex)
                                                {
                                                    throw new ApplicationException(string.Format("Не удается преобразовать идентификатор заявки в число: {0}, {1}",statement.PguId, ex.Message));
                                                }
                                                // The service returns null on success and error text
                                                // otherwise. Any non-null answer is thrown and ends
                                                // up in the outer catch.
                                                string soapMessage = taltatorOrderService.SetStatus(toUidFormat, pguIdNumber, 8, "Ожидает оплаты", Current.Inspector != null
                                                             ? Current.Inspector.FullName
                                                             : "", false, null);

                                                if (soapMessage != null)
                                                    throw new ApplicationException(soapMessage);
                                                 
                                                // The same identifiers are sent a second time with
                                                // status 7, only after the status 8 call has
                                                // succeeded. A failure here still discards the
                                                // status row, although status 8 has already been set
                                                // remotely.
                                                soapMessage = taltatorOrderService.SetStatus(toUidFormat, pguIdNumber, 7, "Ожидает оплаты", Current.Inspector != null
                                                              ? Current.Inspector.FullName
                                                              : "", false, null);

                                                if (soapMessage != null)
                                                    throw new ApplicationException(soapMessage);
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // Every failure inside the block, including the configuration and
                                // conversion errors, is rethrown as one ApplicationException. Only
                                // the inner message text is carried into the new message.
                                throw new ApplicationException(string.Format(
                                                                                 "Произошла ошибка при вызове сервиса смены статуса.{0}{1}",
                                                                                 Environment.NewLine, ex.Message));
                            }
                            #endregion
                        }
                        else if (Current.RegionCode == 71)
                        {
                            #region 8 - Ожидание поступления платы в ПГУ
                            // Region 71 adds the same status row under the current inspector and
                            // sends only status 8.
                            EPGUStatementStatusType statusTypePGU = new EPGUStatementStatusTypeDAO(uow).GetById(EPGUStatementStatusType.EPGUStatementStatusTypes.WaitForPaymentPGU);
                            EPGUStatementStatus statusPgu = new EPGUStatementStatus
                            {
                                Inspector = Current.Inspector_Id,
                                Object_Id = statement.PguId,
                                StatusChangeDate = DateTime.Now,
                                StatusCode = statusTypePGU.Id
                            };
                            new EPGUStatementStatusDAO(uow).Add(statusPgu);

                            try
                            {
                                {
                                    {
                                        //вызов сервиса смены статуса в ПГУ
                                        if (statement.NotFromPortal != null && statement.NotFromPortal == false)
                                        {
                                            string zipidUrl = new RegionOptionDAO(uow).Get(RegionOption.RegionOptions.UrlZIPIDGISGMP).ValueData;
                                            if (zipidUrl != "LOCALSTATUS")
                                            {
                                                if (String.IsNullOrWhiteSpace(zipidUrl))
                                                    throw new ApplicationException("Не указан адрес сервиса смены статусов. Необходимо указать адрес в Областных опциях.");
                                                var taltatorOrderService = new TaltatorOrderServiceReference.TaltatorOrderServiceClient("BasicHttpBinding_ITaltatorOrderService", zipidUrl);

                                                long pguIdNumber;
                                                string toUidFormat;

                                                try
                                                {
                                                    // The same PguId parsing and RequestId#UIN
                                                    // identifier as in the region 76 branch.
                                                    pguIdNumber = Convert.ToInt64(statement.PguId);
                                                    var billsByStatement = new GISGMPChargeViewDAO(uow).GetByPguId(statement.PguId);
                                                    var uin = "";
                                                    if (billsByStatement.Count > 0)
                                                    {
                                                        uin = billsByStatement.First().BillSupplierBillID;
                                                    }
                                                    //берем  УИН
                                                    toUidFormat = statement.RequestId + "#" + uin;
                                                }
                                                catch (Exception ex)
                                                {
                                                    throw new ApplicationException(string.Format("Не удается преобразовать идентификатор заявки в число: {0}, {1}", statement.PguId, ex.Message));
                                                }

                                                // SetStatus71 also takes the statement's
                                                // CustomClaimNumber and the current inspectorate's
                                                // address. Without a current inspectorate, an empty
                                                // address is sent.
                                                string soapMessage = taltatorOrderService.SetStatus71(toUidFormat, statement.CustomClaimNumber, pguIdNumber, 8, "Ожидает оплаты", Current.Inspector != null
                                                            ? Current.Inspector.FullName
                                                            : "", Current.Inspectorate != null ? Current.Inspectorate.Address : "", false, null, null);
                                                if (soapMessage != null)
                                                    throw new ApplicationException(soapMessage);
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                throw new ApplicationException(string.Format(
                                                                                 "Произошла ошибка при вызове сервиса смены статуса.{0}{1}",
                                                                                 Environment.NewLine, ex.Message));
                            }
                            #endregion
                        }
                        else if (Current.RegionCode == 44)
                        {
                            #region 8 - Ожидание поступления платы в ПГУ
                            // The status row and the remote call use the inspector named in a
                            // region option, not the current user. The option value must parse as
                            // an inspector id; otherwise Convert throws before anything is added.
                            var inspectorOption = new RegionOptionDAO(uow).Get(RegionOption.RegionOptions.InspectorForEditingStatementStatus);
                            var inspectorForEditingStatementStatus = new InspectorDAO(uow).GetById(Convert.ToInt64(inspectorOption.ValueData));

                            EPGUStatementStatusType statusTypePGU = new EPGUStatementStatusTypeDAO(uow).GetById(EPGUStatementStatusType.EPGUStatementStatusTypes.WaitForPaymentPGU);
                            EPGUStatementStatus statusPgu = new EPGUStatementStatus
                            {
                                Inspector = inspectorForEditingStatementStatus.Id,
                                Object_Id = statement.PguId,
                                StatusChangeDate = DateTime.Now,
                                StatusCode = statusTypePGU.Id
                            };
                            new EPGUStatementStatusDAO(uow).Add(statusPgu);

                            try
                            {
                                {
                                    {
                                        //вызов сервиса смены статуса в ПГУ
                                        if (statement.NotFromPortal != null && statement.NotFromPortal == false)
                                        {
                                            string zipidUrl = new RegionOptionDAO(uow).Get(RegionOption.RegionOptions.UrlZIPIDGISGMP).ValueData;
                                            if (zipidUrl != "LOCALSTATUS")
                                            {
                                                if (String.IsNullOrWhiteSpace(zipidUrl))
                                                    throw new ApplicationException("Не указан адрес сервиса смены статусов. Необходимо указать адрес в Областных опциях.");
                                                var taltatorOrderService = new TaltatorOrderServiceReference.TaltatorOrderServiceClient("BasicHttpBinding_ITaltatorOrderService", zipidUrl);

                                                long pguIdNumber;
                                                string toUidFormat;

                                                try
                                                {
                                                    // No numeric PguId is sent in this region; the
                                                    // number is fixed at 0. The identifier is built as
                                                    // PguId#ServiceCode#UIN instead, for example
                                                    // "123#Svc#" when the statement has no charge.
                                                    pguIdNumber = 0;
                                                    var billsByStatement = new GISGMPChargeViewDAO(uow).GetByPguId(statement.PguId);
                                                    var uin = "";
                                                    if (billsByStatement.Count > 0)
                                                    {
                                                        uin = billsByStatement.First().BillSupplierBillID;
                                                    }
                                                    //берем  УИН
                                                    toUidFormat = statement.PguId + "#" + statement.ServiceCode + "#" + uin;
                                                }
                                                catch (Exception ex)
                                                {
                                                    throw new ApplicationException(string.Format("Не удается преобразовать идентификатор заявки в число: {0}, {1}", statement.PguId, ex.Message));
                                                }

                                                // Only status 8 is sent, signed with the configured
                                                // inspector's full name. Any non-null reply is an
                                                // error.
                                                string soapMessage = taltatorOrderService.SetStatus(toUidFormat, pguIdNumber, 8, "Ожидает оплаты", inspectorForEditingStatementStatus.FullName, false, null);
                                                if (soapMessage != null)
                                                    throw new ApplicationException(soapMessage);
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                throw new ApplicationException(string.Format(
                                                                                 "Произошла ошибка при вызове сервиса смены статуса.{0}{1}",
                                                                                 Environment.NewLine, ex.Message));
                            }
                            #endregion
                        }
                        else if (Current.RegionCode == 47)
                        {
                            #region 8 - Ожидание поступления платы в ПГУ
                            // Region 47 repeats the region 44 flow: the inspector comes from the
                            // option, the number is 0 and the identifier is PguId#ServiceCode#UIN.
                            var inspectorOption = new RegionOptionDAO(uow).Get(RegionOption.RegionOptions.InspectorForEditingStatementStatus);
                            var inspectorForEditingStatementStatus = new InspectorDAO(uow).GetById(Convert.ToInt64(inspectorOption.ValueData));

                            EPGUStatementStatusType statusTypePGU = new EPGUStatementStatusTypeDAO(uow).GetById(EPGUStatementStatusType.EPGUStatementStatusTypes.WaitForPaymentPGU);
                            EPGUStatementStatus statusPgu = new EPGUStatementStatus
                            {
                                Inspector = inspectorForEditingStatementStatus.Id,
                                Object_Id = statement.PguId,
                                StatusChangeDate = DateTime.Now,
                                StatusCode = statusTypePGU.Id
                            };
                            new EPGUStatementStatusDAO(uow).Add(statusPgu);

                            try
                            {
                                {
                                    {
                                        //вызов сервиса смены статуса в ПГУ
                                        if (statement.NotFromPortal != null && statement.NotFromPortal == false)
                                        {
                                            string zipidUrl = new RegionOptionDAO(uow).Get(RegionOption.RegionOptions.UrlZIPIDGISGMP).ValueData;
                                            if (zipidUrl != "LOCALSTATUS")
                                            {
                                                if (String.IsNullOrWhiteSpace(zipidUrl))
                                                    throw new ApplicationException("Не указан адрес сервиса смены статусов. Необходимо указать адрес в Областных опциях.");
                                                var taltatorOrderService = new TaltatorOrderServiceReference.TaltatorOrderServiceClient("BasicHttpBinding_ITaltatorOrderService", zipidUrl);

                                                long pguIdNumber;
                                                string toUidFormat;

                                                try
                                                {
                                                    // The numeric id is 0 here as well, so the PguId is
                                                    // only sent inside the identifier string.
                                                    pguIdNumber = 0;
                                                    var billsByStatement = new GISGMPChargeViewDAO(uow).GetByPguId(statement.PguId);
                                                    var uin = "";
                                                    if (billsByStatement.Count > 0)
                                                    {
                                                        uin = billsByStatement.First().BillSupplierBillID;
                                                    }
                                                    //берем  УИН
                                                    toUidFormat = statement.PguId + "#" + statement.ServiceCode + "#" + uin;
                                                }
                                                catch (Exception ex)
                                                {
                                                    throw new ApplicationException(string.Format("Не удается преобразовать идентификатор заявки в число: {0}, {1}", statement.PguId, ex.Message));
                                                }

                                                // A single status 8 call; a non-null reply discards
                                                // the pending row through the outer catch.
                                                string soapMessage = taltatorOrderService.SetStatus(toUidFormat, pguIdNumber, 8, "Ожидает оплаты", inspectorForEditingStatementStatus.FullName, false, null);
                                                if (soapMessage != null)
                                                    throw new ApplicationException(soapMessage);
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                throw new ApplicationException(string.Format(
                                                                                 "Произошла ошибка при вызове сервиса смены статуса.{0}{1}",
                                                                                 Environment.NewLine, ex.Message));
                            }
                            #endregion
                        }
                        else if (Current.RegionCode != 35/* при ручной отправке статусы не устанавливаются */
                            && Current.RegionCode != 50/* при ручной отправке статусы не устанавливаются */ )
                        {
                            // Region 48 is included only when its PguId has at least 8 characters.
                            // The regions 24, 2, 29 and 59 below are checked with separate ifs, so
                            // they are handled independently of this list.
                            if (Current.RegionCode == 54
                                || (Current.RegionCode == 48 && statement.PguId.Length >= 8)
                                || Current.RegionCode == 26
                                || Current.RegionCode == 76
                                || Current.RegionCode == 73
                                || Current.RegionCode == 62
                                || Current.RegionCode == 28
                                || Current.RegionCode == 25
                                || Current.RegionCode == 39
                                || Current.RegionCode == 46
                                || Current.RegionCode == 45
                                || Current.RegionCode == 69
                                || Current.RegionCode == 89
                                )
                            {
                                #region 8 - Ожидание поступления платы в ПГУ
                                // For the listed regions the status goes through SMEV3. The
                                // package id returned by the first call is stored on the pending
                                // status row.
                                EPGUStatementStatusType statusTypePGU =
                                    new EPGUStatementStatusTypeDAO(uow).GetById(EPGUStatementStatusType.EPGUStatementStatusTypes.WaitForPaymentPGU);
                                EPGUStatementStatus statusPgu = new EPGUStatementStatus
                                {
                                    Inspector = Current.Inspector_Id,
                                    Object_Id = statement.PguId,
                                    StatusChangeDate = DateTime.Now,
                                    StatusCode = statusTypePGU.Id
                                };
                                new EPGUStatementStatusDAO(uow).Add(statusPgu);

                                try
                                {
                                    {
                                        {
                                            //вызов сервиса смены статуса в ПГУ
                                            if (statement.NotFromPortal != null && statement.NotFromPortal == false)
                                            {
                                                // A delegate passed by the caller takes the place of
                                                // the default SMEVAgent. Both paths send the same
                                                // two calls in the same order.
                                                if (setStatusEPGUSmev3Delegate != null)
                                                {
                                                    // The third argument is the UIN of the first charge
                                                    // linked to the statement. First throws when the
                                                    // statement has none, and the outer catch turns that
                                                    // into the SMEV error message.
                                                    string packageID = setStatusEPGUSmev3Delegate.Invoke(statement.PguId
                                                        , Current.Inspector != null ? Current.Inspector.FullName : ""
                                                        , new GISGMPChargeViewDAO(uow).GetByPguId(statement.PguId).First().BillSupplierBillID
                                                        , DateTime.Now
                                                        , 8 //новый статус
                                                        , Current.InspectorateCode);

                                                    // The row is marked unsent and keeps the package id
                                                    // of the status 8 message. The id returned by the
                                                    // status 7 call that follows is not stored.
                                                    statusPgu.IsSended = false;
                                                    statusPgu.PackageId = packageID;
                                                    {
                                                        // The status 7 call passes the text "Ожидает оплаты"
                                                        // where the status 8 call passed the UIN.
                                                        setStatusEPGUSmev3Delegate.Invoke(statement.PguId
                                                            , Current.Inspector != null ? Current.Inspector.FullName : ""
                                                            , "Ожидает оплаты"
                                                            , DateTime.Now
                                                            , 7//Принято 
                                                            , Current.InspectorateCode);
                                                    }
                                                }
                                                else
                                                {
                                                    var agent = new SMEVAgent();

                                                    // The same status 8 call through a new SMEVAgent
                                                    // when the caller passed no delegate.
                                                    string packageID = agent.SetStatusEPGUSmev3(statement.PguId
                                                        , Current.Inspector != null ? Current.Inspector.FullName : ""
                                                        , new GISGMPChargeViewDAO(uow).GetByPguId(statement.PguId).First().BillSupplierBillID
                                                        , DateTime.Now
                                                        , 8 //новый статус
                                                        , Current.InspectorateCode);

                                                    statusPgu.IsSended = false;
                                                    statusPgu.PackageId = packageID;
                                                    {
                                                        agent.SetStatusEPGUSmev3(statement.PguId
                                                       , Current.Inspector != null ? Current.Inspector.FullName : ""
                                                       , "Ожидает оплаты"
                                                       , DateTime.Now
                                                       , 7//Принято 
                                                       , Current.InspectorateCode);
                                                    }
                                                }


                                            }


                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // SMEV failures get their own message text but discard the
                                    // status row the same way as the other branches.
                                    throw new ApplicationException(string.Format(
                                                                                     "Произошла ошибка при вызове сервиса СМЭВ для смены статуса.{0}{1}",
                                                                                     Environment.NewLine, ex.Message));
                                }
                                #endregion
                            }
                            // Region 24 reaches this point because CheckStatementStatus returned
                            // true early for it. Its statements may carry one or two UINs in
                            // Charges.
                            if (Current.RegionCode == 24)
                            {
                                var  gisgmpChargeDAO = new GISGMPChargeDAO(uow);
                                Boolean isSendedStatus = false;
                                // Spaces are removed before splitting, so "A, B" gives ["A", "B"].
                                // A list of three or more UINs leaves isSendedStatus false, and
                                // nothing is sent.
                                string[] receivedUINs = statement.Charges.Replace(" ", "").Split(','); // используется для отправки статусов

                                GISGMPCharge charge = null;
                                GISGMPCharge charge2 = null;

                                if (receivedUINs.Count() == 2)
                                {
                                    charge = gisgmpChargeDAO.GetByUIN(receivedUINs[0]);
                                    charge2 = gisgmpChargeDAO.GetByUIN(receivedUINs[1]); 
                                    // With two UINs, both charges must already be sent and neither
                                    // may be in change status "3". GetByUIN returns null for an
                                    // unknown UIN, and this line would then throw outside any
                                    // catch in this method.
                                    isSendedStatus = charge.IsSended && charge2.IsSended && charge.ChangeStatus != "3" &&
                                                     charge2.ChangeStatus != "3";
                                }
                                else if (receivedUINs.Count() == 1)
                                {
                                    // With one UIN, only that charge's sent flag decides whether
                                    // the status goes out.
                                    isSendedStatus = gisgmpChargeDAO.GetByUIN(receivedUINs[0]).IsSended;
                                }

                                // An unsent charge adds no status row. The method still reaches
                                // uow.SaveChanges, which saves nothing new from this branch.
                                if (isSendedStatus)
                                {
                                    // As in regions 44 and 47, the status row is signed by the
                                    // inspector named in the region option.
                                    var inspectorOption = new RegionOptionDAO(uow).Get(RegionOption.RegionOptions.InspectorForEditingStatementStatus);
                                    var inspectorForEditingStatementStatus = new InspectorDAO(uow).GetById(Convert.ToInt64(inspectorOption.ValueData));

                                    EPGUStatementStatusType statusTypePGU = new EPGUStatementStatusTypeDAO(uow).GetById(EPGUStatementStatusType.EPGUStatementStatusTypes.WaitForPaymentPGU);
                                    EPGUStatementStatus statusPgu = new EPGUStatementStatus
                                    {
                                        Inspector = inspectorForEditingStatementStatus.Id,
                                        Object_Id = statement.PguId,
                                        StatusChangeDate = DateTime.Now,
                                        StatusCode = statusTypePGU.Id
                                    };
                                    new EPGUStatementStatusDAO(uow).Add(statusPgu);

                                    try
                                    {
                                        {
                                            {
                                                //вызов сервиса смены статуса в ПГУ
                                                if (statement.NotFromPortal != null && statement.NotFromPortal == false)
                                                {
                                                    string zipidUrl = new RegionOptionDAO(uow).Get(RegionOption.RegionOptions.UrlZIPIDGISGMP).ValueData;
                                                    if (zipidUrl != "LOCALSTATUS")
                                                    {
                                                        if (String.IsNullOrWhiteSpace(zipidUrl))
                                                            throw new ApplicationException("Не указан адрес сервиса смены статусов. Необходимо указать адрес в Областных опциях.");
                                                        var taltatorOrderService = new TaltatorOrderServiceReference.TaltatorOrderServiceClient("BasicHttpBinding_ITaltatorOrderService", zipidUrl);

                                                        long pguIdNumber;
                                                        string toUidFormat;

                                                        try
                                                        {
                                                            // PguId must be numeric. The identifier sent is only
                                                            // the RequestId, with no UIN attached.
                                                            pguIdNumber = Convert.ToInt64(statement.PguId);
                                                            toUidFormat = statement.RequestId;
                                                        }
                                                        catch (Exception ex)
                                                        {
                                                            throw new ApplicationException(string.Format("Не удается преобразовать идентификатор заявки в число: {0}, {1}", statement.PguId, ex.Message));
                                                        }

                                                        string soapMessage = null;

                                                        if (receivedUINs.Count() == 1)
                                                        {
                                                            // A single charge gets plain status 8 with the fixed
                                                            // text.
                                                            soapMessage = taltatorOrderService.SetStatus(toUidFormat, pguIdNumber, 8, "Ожидает оплаты", inspectorForEditingStatementStatus.FullName, false, null);

                                                        }
                                                        else
                                                        {
                                                            // Two charges are sent with status 8888 and a text
                                                            // that lists both payments. The plain text stays
                                                            // when the statement is not a car registration with
                                                            // IsTO set, or when neither charge is for 300.
                                                            string msg = "Ожидает оплаты";
                                                            EPGUCarRegistrationStatement carRegistrationStatement = new EPGUCarRegistrationStatementDAO(uow).GetByPguId(statement.PguId);
                                                            // The charge whose amount is 300 goes into the
                                                            // second line of the text and the other charge into
                                                            // the first. Each line carries its amount and its
                                                            // UIN.
                                                            if (carRegistrationStatement != null && carRegistrationStatement.IsTO == true && charge.Money == 300)
                                                            {
                                                                msg = String.Format("Оплатите госпошлину и сбор за оказание услуги:{0}" +
                                                                                    "Госпошлина {1} руб. <a href=\"https://www.gosuslugi.ru/payment/{2}\" > Оплатить госпошлину </a> {3}" +
                                                                                    "Сбор {4} руб. <a href=\"https://www.gosuslugi.ru/payment/{5}\">Оплатить сбор</a>",
                                                                                        Environment.NewLine, charge2.Money, charge2.BillSupplierBillID, Environment.NewLine, charge.Money, charge.BillSupplierBillID);
                                                            }
                                                            else if (carRegistrationStatement != null && carRegistrationStatement.IsTO == true && charge2.Money == 300)
                                                            {
                                                                msg = String.Format("Оплатите госпошлину и сбор за оказание услуги:{0}" +
                                                                                    "Госпошлина {1} руб. <a href=\"https://www.gosuslugi.ru/payment/{2}\" > Оплатить госпошлину </a> {3}" +
                                                                                    "Сбор {4} руб. <a href=\"https://www.gosuslugi.ru/payment/{5}\">Оплатить сбор</a>",
                                                                                        Environment.NewLine, charge.Money, charge.BillSupplierBillID, Environment.NewLine, charge2.Money, charge2.BillSupplierBillID);
                                                            }
                                                            // Status 8888 is used only for two-UIN statements. A
                                                            // non-null reply is an error, as in the other
                                                            // branches.
                                                            soapMessage = taltatorOrderService.SetStatus(toUidFormat, pguIdNumber, 8888, msg, inspectorForEditingStatementStatus.FullName, false, null);
                                                        }
                                                        

                                                        if (soapMessage != null)
                                                            throw new ApplicationException(soapMessage);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        throw new ApplicationException(string.Format(
                                                                                         "Произошла ошибка при вызове сервиса смены статуса.{0}{1}",
                                                                                         Environment.NewLine, ex.Message));
                                    }
                                }
                            }
                            if (Current.RegionCode == 2)
                            {
                                #region 8 - Ожидание поступления платы в ПГУ
                                // Region 2 uses the configured inspector and sends status 8 with
                                // an empty text.
                                var inspectorOption = new RegionOptionDAO(uow).Get(RegionOption.RegionOptions.InspectorForEditingStatementStatus);
                                var inspectorForEditingStatementStatus = new InspectorDAO(uow).GetById(Convert.ToInt64(inspectorOption.ValueData));

                                EPGUStatementStatusType statusTypePGU = new EPGUStatementStatusTypeDAO(uow).GetById(EPGUStatementStatusType.EPGUStatementStatusTypes.WaitForPaymentPGU);
                                EPGUStatementStatus statusPgu = new EPGUStatementStatus
                                {
                                    Inspector = inspectorForEditingStatementStatus.Id,
                                    Object_Id = statement.PguId,
                                    StatusChangeDate = DateTime.Now,
                                    StatusCode = statusTypePGU.Id
                                };
                                new EPGUStatementStatusDAO(uow).Add(statusPgu);

                                try
                                {
                                    {
                                        {
                                            //вызов сервиса смены статуса в ПГУ
                                            if (statement.NotFromPortal != null && statement.NotFromPortal == false)
                                            {
                                                string zipidUrl = new RegionOptionDAO(uow).Get(RegionOption.RegionOptions.UrlZIPIDGISGMP).ValueData;
                                                if (zipidUrl != "LOCALSTATUS")
                                                {
                                                    if (String.IsNullOrWhiteSpace(zipidUrl))
                                                        throw new ApplicationException("Не указан адрес сервиса смены статусов. Необходимо указать адрес в Областных опциях.");
                                                    var taltatorOrderService = new TaltatorOrderServiceReference.TaltatorOrderServiceClient("BasicHttpBinding_ITaltatorOrderService", zipidUrl);

                                                    long pguIdNumber;
                                                    string toUidFormat = String.Empty;

                                                    try
                                                    {
                                                        // A non-numeric PguId ends in the conversion
                                                        // message; RequestId is the identifier sent.
                                                        pguIdNumber = Convert.ToInt64(statement.PguId);
                                                        toUidFormat = statement.RequestId;
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        throw new ApplicationException(string.Format("Не удается преобразовать идентификатор заявки в число: {0}, {1}", statement.PguId, ex.Message));
                                                    }

                                                    // Status 8 is sent with no text; a non-null reply
                                                    // throws and discards the pending row.
                                                    string soapMessage = taltatorOrderService.SetStatus(toUidFormat, pguIdNumber, 8, String.Empty, inspectorForEditingStatementStatus.FullName, false, null);
                                                    if (soapMessage != null)
                                                        throw new ApplicationException(soapMessage);
                                                }
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    throw new ApplicationException(string.Format(
                                                                                     "Произошла ошибка при вызове сервиса смены статуса.{0}{1}",
                                                                                     Environment.NewLine, ex.Message));
                                }
                                #endregion
                            }
                            if (Current.RegionCode == 29)
                            {
                                #region 8 - Ожидание поступления платы в ПГУ
                                // Region 29 also signs the status row with the configured
                                // inspector, but sends through SMEVAgent.Smev29SendStatus.
                                var inspectorOption = new RegionOptionDAO(uow).Get(RegionOption.RegionOptions.InspectorForEditingStatementStatus);
                                var inspectorForEditingStatementStatus = new InspectorDAO(uow).GetById(Convert.ToInt64(inspectorOption.ValueData));

                                EPGUStatementStatusType statusTypePGU = new EPGUStatementStatusTypeDAO(uow).GetById(EPGUStatementStatusType.EPGUStatementStatusTypes.WaitForPaymentPGU);
                                EPGUStatementStatus statusPgu = new EPGUStatementStatus
                                {
                                    Inspector = inspectorForEditingStatementStatus.Id,
                                    Object_Id = statement.PguId,
                                    StatusChangeDate = DateTime.Now,
                                    StatusCode = statusTypePGU.Id
                                };
                                new EPGUStatementStatusDAO(uow).Add(statusPgu);

                                try
                                {
                                    {
                                        {
                                            //вызов сервиса смены статуса в ПГУ
                                            if (statement.NotFromPortal != null && statement.NotFromPortal == false)
                                            {
                                                // The option value is passed to the agent without
                                                // the "LOCALSTATUS" or blank checks used by the
                                                // other regions.
                                                string ppRgnUrl = new RegionOptionDAO(uow).Get(RegionOption.RegionOptions.PpRgnMoAsyncUrl).ValueData;
                                                var agent = new SMEVAgent();
                                                // Status 12 is sent with the RequestId and the first
                                                // linked charge's UIN. Without a current inspector,
                                                // the name and post go as null. First throws when
                                                // the statement has no charge, and the catch below
                                                // wraps that.
                                                agent.Smev29SendStatus(ppRgnUrl, statement.RequestId, 12, new GISGMPChargeViewDAO(uow).GetByPguId(statement.PguId).First().BillSupplierBillID, Current.Inspector != null ? Current.Inspector.FullName : null, Current.Inspector != null ? Current.Inspector.Post : null, false, Current.InspectorateCode);
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    throw new ApplicationException(string.Format(
                                                                                     "Произошла ошибка при вызове сервиса смены статуса.{0}{1}",
                                                                                     Environment.NewLine, ex.Message));
                                }
                                #endregion
                            }
                            if (Current.RegionCode == 59)
                            {
                                #region 8 - Ожидание поступления платы в ПГУ
                                // Region 59 sends only status 8 through SMEV3, under the current
                                // inspector, with no status 7 follow-up.
                                EPGUStatementStatusType statusTypePGU = new EPGUStatementStatusTypeDAO(uow).GetById(EPGUStatementStatusType.EPGUStatementStatusTypes.WaitForPaymentPGU);
                                EPGUStatementStatus statusPgu = new EPGUStatementStatus
                                {
                                    Inspector = Current.Inspector_Id,
                                    Object_Id = statement.PguId,
                                    StatusChangeDate = DateTime.Now,
                                    StatusCode = statusTypePGU.Id
                                };
                                new EPGUStatementStatusDAO(uow).Add(statusPgu);

                                try
                                {
                                    {
                                        {
                                            //вызов сервиса смены статуса в ПГУ
                                            if (statement.NotFromPortal != null && statement.NotFromPortal == false)
                                            {
                                                // The caller's delegate is used when given;
                                                // otherwise a new SMEVAgent makes the same call.
                                                if (setStatusEPGUSmev3Delegate != null)
                                                {
                                                    string packageID = setStatusEPGUSmev3Delegate.Invoke(statement.PguId
                                                        , Current.Inspector != null ? Current.Inspector.FullName : ""
                                                        , new GISGMPChargeViewDAO(uow).GetByPguId(statement.PguId).First().BillSupplierBillID
                                                        , DateTime.Now
                                                        , 8 //новый статус
                                                        , Current.InspectorateCode);

                                                    // The row stays marked unsent and keeps the package
                                                    // id returned for status 8.
                                                    statusPgu.IsSended = false;
                                                    statusPgu.PackageId = packageID;
                                                }
                                                else
                                                {
                                                    var agent = new SMEVAgent();

                                                    string packageID = agent.SetStatusEPGUSmev3(statement.PguId
                                                        , Current.Inspector != null ? Current.Inspector.FullName : ""
                                                        , new GISGMPChargeViewDAO(uow).GetByPguId(statement.PguId).First().BillSupplierBillID
                                                        , DateTime.Now
                                                        , 8 //новый статус
                                                        , Current.InspectorateCode);

                                                    statusPgu.IsSended = false;
                                                    statusPgu.PackageId = packageID;
                                                }
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    throw new ApplicationException(string.Format(
                                                                                     "Произошла ошибка при вызове сервиса СМЭВ для смены статуса.{0}{1}",
                                                                                     Environment.NewLine, ex.Message));
                                }
                                #endregion
                            }

                        }
                        // This is the only save in the method. It commits the status row and
                        // package id only if no remote call above has thrown.
                        uow.SaveChanges();
                    }
                }
            }
        }

        /// <summary>
        /// Получить АдминистративноеНарушение из начисления
        /// </summary>
        /// <param name="charge"></param>
        /// <returns></returns>
        public Core.Data.AdministrativeViolation GetAdministrativeViolation(GISGMPCharge charge)
        {
            // A charge with no operation has no violation, and null is returned. Otherwise
            // Operation_Id is used directly as the violation's id.
            if (!charge.Operation_Id.HasValue)
            {
                return null;
            }
            return new DAL.AdministrativeViolation.AdministrativeViolationDAO(_unitOfWork).GetById(charge.Operation_Id.Value);
        }

        /// <summary>
        /// Устанавливает новый ChangeStatus для начисления до его сохранения. Согласно документу "Логика определения статуса начислени.doc"
        /// </summary>
        /// <param name="gisgmpCharge"></param>
        /// <param name="gisGmpVersion"></param>
        /// <param name="oldChangeStatus"></param>
        public void ChangeStatusBeforeSaving(GISGMPCharge gisgmpCharge, String gisGmpVersion, String oldChangeStatus)
        {
            // The gateway version decides which of the two status rules below applies. CheckChange
            // runs in both cases, though only the newer rules use its result.
            var newSchemeOfChangeStatus = GISGMPHelper.VersionCheckingForNewChangeScheme(gisGmpVersion);
            var chargeHasBeenChanged = CheckChange(gisgmpCharge);

            if (newSchemeOfChangeStatus)
            {
                //для версии шлюза от 1.16.7
                if (chargeHasBeenChanged)
                {
                    // && binds tighter than ||, so there are three separate cases here. Status "1"
                    // always becomes "2". Status "4" becomes "2" when it is unsent and the old
                    // status was "3", or when it is sent and the old status was not "3". For
                    // example, an edited charge in "4" that is sent, with old status "2", becomes
                    // "2".
                    if (gisgmpCharge.ChangeStatus == "1" ||
                        gisgmpCharge.ChangeStatus == "4" && !gisgmpCharge.IsSended && oldChangeStatus == "3" ||
                        gisgmpCharge.ChangeStatus == "4" && gisgmpCharge.IsSended && oldChangeStatus != "3")
                    {
                        gisgmpCharge.ChangeStatus = "2";
                    }
                }
                else
                {
                    // When nothing changed since the last successful send, a status other than "3"
                    // or "4" goes back to the old value. A charge still in "1" and unsent keeps
                    // "1". A sent charge in "2" with old status "1" goes back to "1".
                    if (gisgmpCharge.ChangeStatus != "1" || gisgmpCharge.IsSended)
                    {
                        if (gisgmpCharge.ChangeStatus != "4" && gisgmpCharge.ChangeStatus != "3")
                        {
                            gisgmpCharge.ChangeStatus = oldChangeStatus;
                        }
                    }
                }


                // The charge stays marked sent only if its status is unchanged, it was sent and
                // its content matches the last successful send. Any change in status or content
                // marks it for sending again.
                gisgmpCharge.IsSended = oldChangeStatus == gisgmpCharge.ChangeStatus && gisgmpCharge.IsSended && chargeHasBeenChanged == false;
                gisgmpCharge.ChangeDate = DateTime.Now;
            }
            else
            {
                //для версии шлюза от 1.0.25
                if (gisgmpCharge.IsSended)
                {
                    // With the older rules, a sent charge in status "1" or "4" becomes "2",
                    // whatever CheckChange returned.
                    if (gisgmpCharge.ChangeStatus == "1" ||
                        gisgmpCharge.ChangeStatus == "4")
                    {
                        gisgmpCharge.ChangeStatus = "2";
                    }
                }

                // With the older rules the flag ends up true only when the old status was "4", the
                // new one is "3" and the charge was unsent. Every other combination leaves it
                // false, so it will be sent again.
                gisgmpCharge.IsSended = oldChangeStatus == "4" && gisgmpCharge.ChangeStatus == "3" &&(gisgmpCharge.IsSended == false);
            }
        }

        /// <summary>
        /// Выполняет проверку, изменялось ли начисление с момента последней отправки в ГИС ГМП
        /// </summary>
        /// <returns>true - изменилось, false - не изменилось или не отправлялось</returns>
        public Boolean CheckChange(GISGMPCharge gisgmpCharge)
        {
            // The charge is compared with the last successfully sent copy that has the same UIN. A
            // charge never sent successfully counts as unchanged.
            var lastSuccessfulOutgoingCharge = new GISGMPSentChargeDAO(_unitOfWork).GetLastSuccessfulSentByUIN(gisgmpCharge.BillSupplierBillID);
            if (lastSuccessfulOutgoingCharge == null)
            {
                return false;
            }

            // The helper returns the names of the properties that differ; one or more means the
            // charge changed.
            var changedProperties = GISGMPSentHelper.GISGMPObjectEqual(gisgmpCharge, lastSuccessfulOutgoingCharge);
            return changedProperties.Count > 0;
        }

        /// <summary>
        /// Создает начисление для заявки из ЭПГУ по идентификатору вида платежа. В дальнейшем может использоваться для статусов 1, 2, 3, 4
        /// </summary>
        /// <param name="statement"></param>
        /// <param name="paidActionType_Id"></param>
        /// <param name="shortNameServiceType"></param>
        /// <param name="checkEndStatusStatement"></param>
        /// <returns></returns>
        public GISGMPCharge AutoCreateChargeForStatement(IEPGUStatement statement, long paidActionType_Id, String shortNameServiceType, Boolean checkEndStatusStatement, Boolean isSent = true)
        {
            // The payment type supplies the KBK and price, and the statement's inspectorate code
            // supplies the supplier details and the default OKTMO.
            PaidActionType paidActionType = new PaidActionTypeDAO(_unitOfWork).GetById(paidActionType_Id);

            Inspectorate inspectorate = new InspectorateDAO(_unitOfWork).GetByCode(statement.Inspectorate);

            OKATO okato = new OkatoDAO(_unitOfWork).FindDefaultForSite(null, inspectorate.Id);

            // A missing payment type or OKTMO stops creation. The message adds the requested id
            // and whichever of the two values was found.
            if (paidActionType == null || okato == null)
            {
                throw new ApplicationException(string.Format("Не удалось получить \"Вид платежа\" или \"ОКТМО\" для автоматического формирования начисления. Проверьте заполнены ли необходимые поля! {0} ", paidActionType_Id)
                    + (paidActionType != null ? paidActionType.Fullname : "")
                    + (okato != null ? okato.Code : ""));
            }

            RegionOptionDAO regionOptionDAO = new RegionOptionDAO(_unitOfWork);


            /* Формирование начисления */
            GISGMPCharge charge = new GISGMPCharge();

            charge.BillBillDate = DateTime.Now;
            charge.PguId = statement.PguId;
            // The purpose is the short service name with a "(портал)" prefix, for example
            // "(портал)Registration".
            charge.BillBillFor = string.Format("(портал){0}", shortNameServiceType);

            String sUnifiedPayerIdentifier;
            // Individuals need an identity document number and type; legal entities need an INN
            // and a KPP. The payer identifier is built from these with the configured gateway
            // version, and an empty result throws.
            if (statement.IsPhysical == true)
            {
                if (string.IsNullOrWhiteSpace(statement.PhysicalIdentityDocumentNumber))
                {
                    throw new ApplicationException("Отсутствует номер документа, удостоверяющего личность!");
                }

                if (statement.PhysicalIdentityDocumentType == null)
                {
                    throw new ApplicationException("Отсутствует тип документа, удостоверяющего личность!");
                }

                // Citizenship defaults to Russian when the statement leaves it empty.
                int citizenship = (int)EPGUPhysicalTarget.isRussianCitizenship.Yes;
                if (statement.PhysicalCitizenship != null)
                    citizenship = (int)statement.PhysicalCitizenship;

                sUnifiedPayerIdentifier = GISGMPHelper.GetPhysicalIdentifierDocument(statement.PhysicalIdentityDocumentNumber, statement.PhysicalIdentityDocumentType.Value, citizenship,
                                                                   regionOptionDAO.Get(RegionOption.RegionOptions.VERSION_APP_GISGMP).ValueData);
                if (string.IsNullOrWhiteSpace(sUnifiedPayerIdentifier))
                {
                    throw new ApplicationException("Не удалось сформировать идентификатор ФЛ по документу!");
                }
            }
            else
            {
                if (string.IsNullOrWhiteSpace(statement.JuridicalInn))
                {
                    throw new ApplicationException("Отсутствует ИНН!");
                }

                if (string.IsNullOrWhiteSpace(statement.JuridicalKpp))
                {
                    throw new ApplicationException("Отсутствует КПП!");
                }

                sUnifiedPayerIdentifier = GISGMPHelper.GetJuridicalIdentifier(statement.JuridicalInn, statement.JuridicalKpp,
                                                               regionOptionDAO.Get(RegionOption.RegionOptions.VERSION_APP_GISGMP).ValueData);
                if (string.IsNullOrWhiteSpace(sUnifiedPayerIdentifier))
                {
                    throw new ApplicationException("Не удалось сформировать идентификатор ЮЛ по ИНН и КПП!");
                }
            }

            charge.UnifiedPayerIdentifier = sUnifiedPayerIdentifier;

            // A new charge starts in change status "1" and unsent; ChangeStatusBeforeSaving later
            // moves it on from there.
            charge.ChangeStatus = "1";

            charge.TreasureBranch = regionOptionDAO.Get(RegionOption.RegionOptions.FILIAL_FIELD).ValueData;

            charge.IsSended = false;


            /* Заполнение нестандартных полей */
            if (statement.IsPhysical == true)
            {
                // Individuals in the IP group and legal entities get budget status "08"; other
                // individuals get "24".
                if (statement.PhysicalPersonGroup == PhysicalPersonTypeConsts.IP)
                {
                    charge.BudgetIndexStatus = "08";
                }
                else
                {
                    charge.BudgetIndexStatus = "24";
                }
            }
            else
            {
                charge.BudgetIndexStatus = "08";
            }

            // The payment type, purpose, tax period and tax document date indexes are all filled
            // with "0".
            charge.BudgetIndexPaymentType = "0";
            charge.BudgetIndexPurpose = "0";
            charge.BudgetIndexTaxPeriod = "0";

            charge.BudgetIndexTaxDocDate = "0";
            if (statement.IsPhysical == true)
            {
                if (!String.IsNullOrWhiteSpace(statement.PhysicalIdentityDocumentNumber))
                {
                    var numberDoc = statement.PhysicalIdentityDocumentNumber.Replace(" ", "");

                    // The statement's document type is mapped to the code used in the tax document
                    // number, and unknown types map to 0. Type 3 with number "45 01 123456" gives
                    // "02;4501123456", and an unknown type gives "00;" followed by the number.
                    int docTypeNumber = statement.PhysicalIdentityDocumentType.GetValueOrDefault() == 21 ? 1 : //тип документа 21 - водительское удостоверение
                        statement.PhysicalIdentityDocumentType.GetValueOrDefault() == 3 ? 2 : //тип документа 3 - паспорт гражданина РФ
                        statement.PhysicalIdentityDocumentType.GetValueOrDefault() == 24 ? 4 : //тип документа 24 - временное удостоверение личности
                        statement.PhysicalIdentityDocumentType.GetValueOrDefault() == 7 ? 5 : //тип документа 7 - удостоверение об освобождении из мест лишения свободы
                        statement.PhysicalIdentityDocumentType.GetValueOrDefault() == 14 ? 6 : //тип документа 14 - паспорт иностранного гражданина
                        statement.PhysicalIdentityDocumentType.GetValueOrDefault() == 5 ? 7 : //тип документа 5 - вид на жительство
                        statement.PhysicalIdentityDocumentType.GetValueOrDefault() == 10 ? 8 : //тип документа 10 - дипломатический паспорт
                        statement.PhysicalIdentityDocumentType.GetValueOrDefault() == 12 ? 9 : //тип документа 12 - разрешение на временное проживание в Российской Федерации
                        statement.PhysicalIdentityDocumentType.GetValueOrDefault() == 15 ? 10 : //тип документа 15 - справка об освобождении
                        statement.PhysicalIdentityDocumentType.GetValueOrDefault() == 13 ? 11 : //тип документа 13 - санитарный паспорт
                        statement.PhysicalIdentityDocumentType.GetValueOrDefault() == 1 ? 13 : //тип документа 1 - заграничный паспорт
                        statement.PhysicalIdentityDocumentType.GetValueOrDefault() == 18 ? 29 : //тип документа 18 - вид на жительство иностранного гражданина
                        statement.PhysicalIdentityDocumentType.GetValueOrDefault() == 11 ? 30 : //тип документа 11 - удостоверение беженца
                        statement.PhysicalIdentityDocumentType.GetValueOrDefault() == 22 ? 28 : //тип документа 22 - свидетельство о рождении
                        0;


                    // The number is written with two-digit zero padding, so a code of 1 becomes
                    // "01".
                    charge.BudgetIndexTaxDocNumber = string.Format("{0:00};{1}", docTypeNumber, numberDoc);
                }
            }
            else
            {
                charge.BudgetIndexTaxDocNumber = "0";
            }


            String sVersion = regionOptionDAO.Get(RegionOption.RegionOptions.VERSION_APP_GISGMP).ValueData;
            // A stored version of "0" is replaced by "1.16.7"; any other value is copied as it is.
            charge.BillVersion = (sVersion != "0") ? sVersion : "1.16.7";

            charge.BillSupplierOrgInfoName = inspectorate.Name;
            charge.BillSupplierOrgInfoINN = inspectorate.INN;
            charge.BillSupplierOrgInfoKPP = inspectorate.KPP;

            OptionDAO optionDAO = new OptionDAO(_unitOfWork);
            // The bank BIK, account and bank name are inspectorate options read by these numeric
            // keys. The correspondent account is a region option, shared by every inspectorate.
            String BIK = optionDAO.Get(inspectorate.Id, 4).ValueData;
            String Account = optionDAO.Get(inspectorate.Id, 16).ValueData;
            String CorrespondentAccount = new RegionOptionDAO(_unitOfWork).Get(RegionOption.RegionOptions.CorrespondentAccount).ValueData;
            String Bank = optionDAO.Get(inspectorate.Id, 30).ValueData;

            charge.BillSupplierOrgInfoAccountBankBIK = BIK;
            charge.BillSupplierOrgInfoAccountBankName = Bank;
            charge.BillSupplierOrgInfoAccountAccount = Account;
            charge.BillSupplierOrgInfoAccountBankCorrespondentBankAccount = CorrespondentAccount;

            charge.IsAutoRpgu = true;
            charge.Inspectorate_Id = inspectorate.Id;
            charge.KBK = paidActionType.KBK;
            // Price is nullable, and Value throws for a payment type with no price.
            charge.Money = paidActionType.Price.Value;

            // The multiplier 30 is set only for payment group 3, and only in regions on the portal
            // list that do not turn the discount off.
            if (AllowUseSMEV.ListAllowPortal.ContainsKey(Current.RegionCode) &&
                AllowUseSMEV.ListAllowPortal[Current.RegionCode].IsDonotUseDiscount != AllowUseSMEV.IsDonotUseDiscount.Yes)
            {
                if (paidActionType.PaymentGroup_Id == 3)
                {
                    charge.MultiplierSize = 30; // для подгруппы 2.23
                }
            }

            // For individuals the name is surname, first name and middle name joined by single
            // spaces; a missing part leaves an extra space. Legal entities use their name.
            charge.PayerName = statement.IsPhysical == true ?
                                 String.Concat(statement.PhysicalSurname, " ", statement.PhysicalFirstname, " ", statement.PhysicalMiddlename) :
                                 statement.JuridicalName;
            charge.OKATO = okato.Code;

            // The charge is added to the shared unit of work directly rather than through this
            // DAO's own add.
            _unitOfWork.DbSet<GISGMPCharge>().Add(charge);

            // The first save gives the charge its database Id, which is the input for the UIN
            // request below.
            _unitOfWork.SaveChangesWithoutCheck(); // для генерации сущностей, чтобы получить Id, записывающийся в качестве billid в сервисе ГИС ГМП

            // With isSent false the charge is saved without a UIN and is not sent.
            if (isSent)
            {
                var agent = new SMEVAgent();


                // Получение уникального идентификатора начисления (необходимо для формирования UIN)
                charge.BillSupplierBillID = agent.GetChargeBillId(charge.Id);
                _unitOfWork.SaveChangesWithoutCheck();

                // When the end status is not being checked, SetStatusWaitForPayment is passed so
                // that status 8 can follow the charge. When it is checked, no callback is passed.
                agent.AddCharge(charge, checkEndStatusStatement == false
                              ? SetStatusWaitForPayment
                             : (Platform.Common.Delegates.CreateEpguStatus8WithSend)null);
            }
            return charge;
        }

        /// <summary>
        /// Получить последние 100 начислений по Person_Id
        /// </summary>
        /// <param name="person_Id"></param>
        /// <returns></returns>
        public List<String> GetTopOneHundredByPerson(long person_Id)
        {
            // The 100 newest UINs of the payer, ordered by bill date, newest first. The value is
            // passed as an argument of ExecuteQuery rather than built into the SQL text.
            return _unitOfWork.ExecuteQuery<string>(@"SELECT TOP(100) BillSupplierBillID FROM GISGMPChargeSet WHERE Person_Id = {0} ORDER BY BillBillDate DESC", person_Id).ToList();
        }

        /// <summary>
        /// Создает только в памяти, требуется вызов SaveChanges в AbstractDAO
        /// </summary>
        /// <param name="statement"></param>
        /// <returns></returns>
        public GISGMPCharge CreateCharge(IEPGUStatement statement, String serviceCode = null, int? price = null, string operTypeName = null)
        {
            // The OKTMO comes from the current inspectorate: an active default entry first, then
            // any entry, and finally "0" when the inspectorate has none.
            var okato = new OkatoDAO(_unitOfWork).GetByInspectorateId(Current.Inspectorate_Id).Where(x => x.IsActive && x.IsDefault).FirstOrDefault();
            if (okato == null)
            {
                okato = new OkatoDAO(_unitOfWork).GetByInspectorateId(Current.Inspectorate_Id).FirstOrDefault();
            }

            String okatoCode = String.Empty;

            if (okato != null)
            {
                okatoCode = okato.Code;
            }
            else
            {
                okatoCode = "0";
            }

            GISGMPCharge charge = new GISGMPCharge();

            charge.OKATO = okatoCode;

            charge.BillBillDate = DateTime.Now;
            // The purpose is the operation name for the service code, except for technical
            // estimation, which takes operTypeName as passed, possibly null.
            if (statement.ServiceCode != "TechnicalEstimation")
            {
                string operName = EPGUHelper.GetOperationTypeName(statement.ServiceCode);
                charge.BillBillFor = operName;
            }
            else
            {
                charge.BillBillFor = operTypeName;
            }

            // In region 50 a catalog entry for serviceCode replaces that name. With a non-null
            // serviceCode, the assignment further down sets it again anyway.
            if (Current.RegionCode == 50)
            {
                //Если заполнено наименование услуги из справочника, то переопределяем
                var gisgmpServiceCatalog = new GISGMPServiceCatalogDAO(_unitOfWork).GetByCode(serviceCode);
                if (gisgmpServiceCatalog != null)
                {
                    charge.BillBillFor = gisgmpServiceCatalog.Name;
                }
            }
            charge.PguId = statement.PguId;
            charge.Inspectorate_Id = Current.Inspectorate_Id;

            // The configured gateway version is read once and used for either kind of payer
            // identifier.
            String sVersion = new RegionOptionDAO(_unitOfWork).Get(RegionOption.RegionOptions.VERSION_APP_GISGMP).ValueData;

            if (statement.IsPhysical == true)
            {
                if (string.IsNullOrWhiteSpace(statement.PhysicalIdentityDocumentNumber))
                {
                    throw new ApplicationException("Отсутствует номер документа, удостоверяющего личность!");
                }

                if (statement.PhysicalIdentityDocumentType == null)
                {
                    throw new ApplicationException("Отсутствует тип документа, удостоверяющего личность!");
                }

                int citizenship = (int)EPGUPhysicalTarget.isRussianCitizenship.Yes;
                if (statement.PhysicalCitizenship != null)
                    citizenship = (int)statement.PhysicalCitizenship;

                var physicalIdentifierDocument = GISGMPHelper.GetPhysicalIdentifierDocument(
                     statement.PhysicalIdentityDocumentNumber,
                     (int)statement.PhysicalIdentityDocumentType,
                     citizenship, sVersion);

                // The document type name is read before the check below so it can go into the
                // error message. A document type missing from that dictionary throws here instead.
                var docTypeName = new IdentityDocumentTypeDAO(_unitOfWork).GetByCode((int)statement.PhysicalIdentityDocumentType).Name;

                if (string.IsNullOrWhiteSpace(physicalIdentifierDocument))
                {
                    throw new ApplicationException("Не удалось сформировать идентификатор ФЛ по документу, удостоверяющего личность! " + docTypeName + " не найден в справочнике документов, допустимых к использованию при формировании идентификатора плательщика ФЛ в ГИС ГМП!");
                }


                charge.UnifiedPayerIdentifier = physicalIdentifierDocument;
            }
            else
            {
                if (string.IsNullOrWhiteSpace(statement.JuridicalInn))
                {
                    throw new ApplicationException("Отсутствует ИНН!");
                }

                if (string.IsNullOrWhiteSpace(statement.JuridicalKpp))
                {
                    throw new ApplicationException("Отсутствует КПП!");
                }

                var juridicalIdentifier = GISGMPHelper.GetJuridicalIdentifier(statement.JuridicalInn, statement.JuridicalKpp, sVersion);
                if (string.IsNullOrWhiteSpace(juridicalIdentifier))
                {
                    throw new ApplicationException("Не удалось сформировать идентификатор ЮЛ по ИНН и КПП!");
                }
                charge.UnifiedPayerIdentifier = juridicalIdentifier;
            }


            // A non-null serviceCode sets SrvCode and always replaces the purpose with the catalog
            // name, which becomes null when the code is not in the catalog.
            if (serviceCode != null)
            {
                charge.SrvCode = serviceCode;
                var gisgmpServiceCatalog = new GISGMPServiceCatalogDAO(_unitOfWork).GetByCode(serviceCode);
                charge.BillBillFor = gisgmpServiceCatalog?.Name;
            }
            // The price is in whole units and the total is stored in hundredths: a price of 350
            // gives 35000, and no price gives 0.
            charge.BillTotalAmount = price == null ? 0 : (price * 100);

            charge.PayerName = statement.IsPhysical == true ?
                                 String.Concat(statement.PhysicalSurname, " ", statement.PhysicalFirstname, " ", statement.PhysicalMiddlename) :
                                 statement.JuridicalName;
            // The document number is known to be present for individuals because of the check
            // above, so the tax document number and budget status ("08" for IP, "24" for others)
            // are always filled.
            if (statement.IsPhysical == true)
            {
                if (!String.IsNullOrWhiteSpace(statement.PhysicalIdentityDocumentNumber))
                {
                    var numberDoc = statement.PhysicalIdentityDocumentNumber.Replace(" ", "");

                    // The same document type mapping as in AutoCreateChargeForStatement; unknown
                    // types give the prefix "00".
                    int docTypeNumber = statement.PhysicalIdentityDocumentType.GetValueOrDefault() == 21 ? 1 : //тип документа 21 - водительское удостоверение
                                            statement.PhysicalIdentityDocumentType.GetValueOrDefault() == 3 ? 2 : //тип документа 3 - паспорт гражданина РФ
                                                statement.PhysicalIdentityDocumentType.GetValueOrDefault() == 24 ? 4 : //тип документа 24 - временное удостоверение личности
                                                    statement.PhysicalIdentityDocumentType.GetValueOrDefault() == 7 ? 5 : //тип документа 7 - удостоверение об освобождении из мест лишения свободы
                                                        statement.PhysicalIdentityDocumentType.GetValueOrDefault() == 14 ? 6 : //тип документа 14 - паспорт иностранного гражданина
                                                            statement.PhysicalIdentityDocumentType.GetValueOrDefault() == 5 ? 7 : //тип документа 5 - вид на жительство
                                                                statement.PhysicalIdentityDocumentType.GetValueOrDefault() == 10 ? 8 : //тип документа 10 - дипломатический паспорт
                                                                    statement.PhysicalIdentityDocumentType.GetValueOrDefault() == 12 ? 9 : //тип документа 12 - разрешение на временное проживание в Российской Федерации
                                                                        statement.PhysicalIdentityDocumentType.GetValueOrDefault() == 15 ? 10 : //тип документа 15 - справка об освобождении
                                                                            statement.PhysicalIdentityDocumentType.GetValueOrDefault() == 13 ? 11 : //тип документа 13 - санитарный паспорт
                                                                                statement.PhysicalIdentityDocumentType.GetValueOrDefault() == 1 ? 13 : //тип документа 1 - заграничный паспорт
                                                                                    statement.PhysicalIdentityDocumentType.GetValueOrDefault() == 18 ? 29 : //тип документа 18 - вид на жительство иностранного гражданина
                                                                                        statement.PhysicalIdentityDocumentType.GetValueOrDefault() == 11 ? 30 : //тип документа 11 - удостоверение беженца
                                                                                            statement.PhysicalIdentityDocumentType.GetValueOrDefault() == 22 ? 28 : //тип документа 22 - свидетельство о рождении
                                                                                                0;


                    charge.BudgetIndexTaxDocNumber = string.Format("{0:00};{1}", docTypeNumber, numberDoc);



                    if (statement.PhysicalPersonGroup == PhysicalPersonTypeConsts.IP)
                    {
                        charge.BudgetIndexStatus = "08";
                    }
                    else
                    {
                        charge.BudgetIndexStatus = "24";
                    }
                }
            }
            else
            {
                // Legal entities get "0" as the tax document number and "08" as the budget status.
                charge.BudgetIndexTaxDocNumber = "0";
                charge.BudgetIndexStatus = "08";
            }

            // Nothing is added to a set or saved here. The caller must add and save the charge,
            // which still has no UIN, ChangeStatus or IsSended set by this method.
            return charge;
        }

        /// <summary>
        /// Получить Id начисления по идентификатору сущности варианта получения
        /// </summary>
        /// <param name="operation_Id"></param>
        /// <returns></returns>
        public long? GetChargeId(long operation_Id)
        {
            try
            {
                // Operation id 0 is treated as no operation, and null is returned without a query.
                if (operation_Id == 0)
                {
                    return null;
                }

                // When an operation has several charges, the Id of the first one the database
                // returns is used. Null means the operation has no charge.
                return
                    DbSetView.Where(x => x.Operation_Id == operation_Id)
                        .FirstOrDefault()?.Id;
            }
            catch (Exception e)
            {
                // Any query error is rethrown with the fixed prefix message and the original as
                // inner exception.
                throw new Exception(errorMassage, e);
            }
        }

        public long? GetChargeIdByBillSupplierBillID(String billSupplierBillID)
        {
            try
            {
                // Returns null when no charge has this UIN. More than one match throws and is
                // wrapped below.
                return DbSet.Where(x => x.BillSupplierBillID == billSupplierBillID).Select(x => (long?)x.Id).SingleOrDefault();
            }
            catch (Exception e)
            {
                throw new Exception(errorMassage, e);
            }
        }

        #endregion
    }
}
