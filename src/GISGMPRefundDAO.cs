/*
 * Reads and prepares refund entities before they are saved. ChangeStatusBeforeSaving sets
 * ChangeStatus, ChangeDate and IsSended by one of two rule sets, chosen by the GIS GMP version
 * string. CheckChange compares the refund with its last successfully sent snapshot from
 * GISGMPSentRefundDAO.
 */
using System;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.GISGMP
{
    public class GISGMPRefundDAO : AbstractDAO<GISGMPRefund>
    {
        public GISGMPRefundDAO(UnitOfWorkBase unitOfWork)
            : base(unitOfWork)
        {

        }

        public GISGMPRefund GetByUIV(string uiv)
        {
            return DbSet.FirstOrDefault(x => x.RefundId == uiv);
        }

        /// <summary>
        /// Метод, делающий изменения полей в зависимости от версии ГИС ГМП
        /// </summary>
        public void ChangeStatusBeforeSaving(GISGMPRefund gisgmpRefund, string gisGmpVersion, string oldChangeStatus)
        {
            // Picks the rule set; both branches end by recomputing IsSended.
            var newVersion = IS.Core.Data.GISGMPHelper.VersionCheckingForNewChangeScheme(gisGmpVersion);
            var isChanged = CheckChange(gisgmpRefund);
            if (newVersion)
            {
                if (isChanged)
                {
                    // Example: a changed refund with status "4", not yet sent, whose previous
                    // status was "3" moves to "2"; a changed refund with status "4" that was
                    // already sent also moves to "2".
                    if (gisgmpRefund.ChangeStatus == "1" ||
                        ((gisgmpRefund.ChangeStatus == "4")
                        && (gisgmpRefund.IsSended == false) 
                        && (oldChangeStatus == "3"))
                        ||
                        ((gisgmpRefund.ChangeStatus == "4")
                        && gisgmpRefund.IsSended == true))
                    {
                        gisgmpRefund.ChangeStatus = "2";
                    }
                    gisgmpRefund.ChangeDate = DateTime.Now;
                }

                // IsSended stays true only if the status did not move during this call, the refund
                // was already sent and no field differs from the last sent snapshot; any detected
                // change clears it.
                gisgmpRefund.IsSended = (oldChangeStatus == gisgmpRefund.ChangeStatus) && gisgmpRefund.IsSended && !isChanged;
            }
            else
			{
                if (gisgmpRefund.IsSended)
				{
                    if (gisgmpRefund.ChangeStatus == "1" || 
                        gisgmpRefund.ChangeStatus == "4")
                    {
                        gisgmpRefund.ChangeStatus = "2";
                    }
                }
                // In this branch IsSended becomes true only when the status went from "4" to "3"
                // on an unsent refund. A status rewritten to "2" above always yields false.
                gisgmpRefund.IsSended = (oldChangeStatus == "4" 
                                        && gisgmpRefund.ChangeStatus == "3"
                                        && !gisgmpRefund.IsSended);
            }
        }

        /// <summary>
        /// Метод проверки изменения полей
        /// </summary>
        public bool CheckChange(GISGMPRefund gisgmpRefund)
        {
            // No unit of work is passed to the helper below, so it creates its own to load the
            // list of compared fields.
            var lastSuccessfulSentRefund = new GISGMPSentRefundDAO(_unitOfWork).GetLastSuccessfulSentByUIV(gisgmpRefund.RefundId);
            // A refund that has never been sent successfully counts as unchanged, because the null
            // check stops the comparison before it starts.
            return (lastSuccessfulSentRefund != null && GISGMPSentHelper.GISGMPObjectEqual(gisgmpRefund, lastSuccessfulSentRefund, true).Count > 0);
        }
    }
}
