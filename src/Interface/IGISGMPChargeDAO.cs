/*
 * Contract for charge lookups by UIN or supplier bill ID, and for setting the change status before
 * a save.
 */
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Common;

namespace IS.DaldeNia.DAL.GISGMP.Interface
{
    public interface IGISGMPChargeDAO
    {
        GISGMPCharge GetByUIN(string uin);
        long? GetChargeIdByBillSupplierBillID(string billSupplierBillID);

        void ChangeStatusBeforeSaving(GISGMPCharge gisgmpCharge, string gisGmpVersion, string oldChangeStatus);
    }
}
