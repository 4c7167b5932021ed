/*
 * Quittance DAO that adds one helper for filtering and sorting a list of quittances that is
 * already loaded.
 */
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;

namespace IS.DaldeNia.DAL.GISGMP
{
    public class GISGMPQuittanceWebDAO : GISGMPQuittanceDAO
    {
        public GISGMPQuittanceWebDAO(UnitOfWorkBase context)
            : base(context)
        { }

        /// <summary>
        /// Filters the given list by searchBy and searchByType, orders it by sort, with defaultSort
        /// also passed to the ordering step, and returns a new list.
        /// </summary>
        public List<GISGMPQuittance> GetFilteredAndOrderData(List<GISGMPQuittance> inputList, IDictionary<string, SearchItem> searchBy, IDictionary<string, string> searchByType, string sort, string defaultSort)
        {
            return inputList.WhereDynamic(searchBy, searchByType).OrderDynamic(sort, defaultSort).ToList();
        }

    }
}
