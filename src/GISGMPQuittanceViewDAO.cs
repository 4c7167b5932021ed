/*
 * Reads rows of the vwGISGMPQuitance view with raw SQL run through the unit of work. Date and
 * inspectorate filters, an optional search suffix, aggregate totals and paging all come from one
 * base query string, so the totals and the page always use the same filter. GetAll merges two
 * lookups, by person number and by payer identifiers, into one list without duplicate Ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.Core.Data.Domain.GISGMP;
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.DAL.Common;
using System.Data.Entity;

namespace IS.DaldeNia.DAL.GISGMP
{
    public class GISGMPQuittanceViewDAO : AbstractDAO<GISGMPQuittanceView>
    {
        public GISGMPQuittanceViewDAO(UnitOfWork unitOfWork)
            : base(unitOfWork)
        {

        }

        public List<GISGMPQuittanceView> GetWithPaging(int start, int limit, long? inspectorateId, DateTime beginDate, DateTime endDate,
            string sort, string search, out ITotalCounter count)
        {
            // {2} is used twice, so a null inspectorateId turns the second condition into a true
            // check and the query keeps every inspectorate.
            var q = @"SELECT * FROM vwGISGMPQuitance WHERE CreationDate BETWEEN {0} AND {1} AND ({2} IS NULL OR Inspectorate_Id={2})";

            // Widening to the start and end of day makes a single-day range such as
            // 2020-01-10..2020-01-10 cover the whole day and not just midnight.
            beginDate = beginDate.StartOfDay();
            endDate = endDate.EndOfDay();
            if (!string.IsNullOrWhiteSpace(search))
            {
                // The search text is appended as-is after the base WHERE clause, so it must begin
                // with its own connective, such as " AND ...".
                q += search;
            }
            
            // The filtered query becomes a subquery, so the row count and the two sums cover every
            // matching row and not just the requested page.
            count = _unitOfWork.ExecuteQuery<GISGMPQuittanceTotalCounter>(
                @"SELECT COUNT(*) as Count, SUM(BalanceText) as BalanceText, SUM(RefundAmount) as RefundAmount FROM (" + q + ") t",
                beginDate, endDate, inspectorateId)
                .First();

            return _unitOfWork.ExecuteQuery<GISGMPQuittanceView>(GetPaging(q, start, limit, sort),
                beginDate, endDate, inspectorateId)
                .ToList();
        }

        public List<GISGMPQuittanceView> GetAll(List<string> payersIdentifiers, long? personNumber)
        {
            List<GISGMPQuittanceView> result = new List<GISGMPQuittanceView>();

            if (personNumber.HasValue)
            {
                result.AddRange(_unitOfWork.ExecuteQuery<GISGMPQuittanceView>(@"SELECT * FROM vwGISGMPQuitance WHERE PersonNumber = {0}", personNumber));
            }

            // Builds one positional placeholder per identifier; for example two identifiers give
            // "{0}, {1}", matching the array passed below.
            var placeholders = String.Join(", ", payersIdentifiers.Select((x, i) => "{" + i + "}"));

            foreach (var q in _unitOfWork.ExecuteQuery<GISGMPQuittanceView>(@"SELECT * FROM vwGISGMPQuitance WHERE PayerIdentifier IN (" + placeholders + ")", payersIdentifiers.ToArray()).ToList())
            {
                // Rows already added by the person-number query are skipped, so each Id appears at
                // most once.
                if (result.FirstOrDefault(x => x.Id == q.Id) == null)
                {
                    result.Add(q);
                }
            }
            return result;
        }

        public override GISGMPQuittanceView GetById(long id)
        {
            // SingleOrDefault returns null when no row matches and throws if the view returns more
            // than one row for the Id.
            return _unitOfWork.ExecuteQuery<GISGMPQuittanceView>(@"SELECT * FROM vwGISGMPQuitance WHERE Id = {0}", id).SingleOrDefault();
        }
    }
}
