/*
 * Finds which configured fields differ between a charge and its sent snapshot, or between a refund
 * and its sent snapshot. It checks that the argument types match the isRefund flag. It then loads
 * the field-name list from GISGMPFieldNumberDAO, reads each named property from both objects by
 * reflection, and returns the properties whose values differ.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Common;

namespace IS.DaldeNia.DAL.GISGMP
{
    public static class GISGMPSentHelper
    {
        public static List<PropertyInfo> GISGMPObjectEqual(object one, object two, bool isRefund = false, UnitOfWork uow = null)
        {
            if (one == null)
            {
                throw new ApplicationException(string.Format("Объект №1 = null"));
            }

            if (two == null)
            {
                // A missing second object means no successful send exists to compare against, so
                // the comparison is refused.
                throw new ApplicationException(string.Format("Нельзя отправить изменения в ГИС ГМП, т.к. нет информации об успешно переданном документе!"));
            }

            // One must be a GISGMPCharge and two a GISGMPSentCharge, or a GISGMPRefund and a
            // GISGMPSentRefund when isRefund is true; any other pairing throws.
            if ((!isRefund && (!(one is GISGMPCharge) || !(two is GISGMPSentCharge))) || (isRefund && (!(one is GISGMPRefund) || !(two is GISGMPSentRefund))))
            {
                throw new ApplicationException(string.Format("Переданы неправильные типы объектов!"));
            }

            var objectOne = one.GetType().GetProperties().ToList();
            var objectTwo = two.GetType().GetProperties().ToList();

            if (uow == null)
            {
                // Without a unit of work from the caller, a new one is created just to read the
                // field list.
                uow = new UnitOfWork(false);
            }

            List<GISGMPFieldNumber> gisgmpStategyFields;
            if (!isRefund)
            {
                gisgmpStategyFields = new GISGMPFieldNumberDAO(uow).GetAllChangeCharge();
            }
            else
            {
                gisgmpStategyFields = new GISGMPFieldNumberDAO(uow).GetAllChangeRefund();
            }

            List<PropertyInfo> listResult = new List<PropertyInfo>();
            // Fields are matched by property name, taken from NameCharge or NameRefund depending
            // on the object kind.
            foreach (var stategyField in gisgmpStategyFields)
            {
                string nameField = null;
                if (!isRefund)
                {
                    nameField = stategyField.NameCharge;
                }
                else
                {
                    nameField = stategyField.NameRefund;
                }

                PropertyInfo propertyCh = objectOne.Where(x => x.Name == nameField).FirstOrDefault();
                PropertyInfo propertyFGU = objectTwo.Where(x => x.Name == nameField).FirstOrDefault();

                var valueCh = propertyCh.GetValue(one, null);
                var valueFGU = propertyFGU.GetValue(two, null);

                // Fields that are null on both objects are treated as equal and skipped.
                if (valueCh != null || valueFGU != null)
                {
                    // Example: "A" against null, or 5 against 6, is added. Two boxed 5s compare
                    // equal through Equals and are skipped.
                    if ((valueCh == null && !(valueFGU == null)) || (valueFGU == null && !(valueCh == null)) || (!(valueCh.Equals(valueFGU))))
                    {
                        // The PropertyInfo added belongs to the first object's type.
                        listResult.Add(propertyCh);
                    }
                }
            }
            return listResult;
        }
    }
}
