/*
 * Checks in-memory filtering and sorting of quittances through GetFilteredAndOrderData, reducing
 * each result to its Id so expected orders compare directly. Searches are keyed by property name,
 * a type map marks "numeric" or "date" fields, and the sort string is a property name with an
 * optional DESC.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
using Xunit;

namespace IS.DaldeNia.DAL.GISGMP.Tests
{
    public class QuittanceWebTests
    {
        /// <summary>
        /// Ids 1 and 2 differ only in the letter case of the "abc" prefix, while ids 1 and 3 share
        /// Balance 0 and one calendar day, at 10:00 and 23:00.
        /// </summary>
        private static readonly List<GISGMPQuittance> Quittances = new List<GISGMPQuittance>
        {
            new GISGMPQuittance { Id = 1, SupplierBillID = "ABC-1", Balance = 0, CreationDate = new DateTime(2026, 5, 1, 10, 0, 0) },
            new GISGMPQuittance { Id = 2, SupplierBillID = "abc-2", Balance = 500, CreationDate = new DateTime(2026, 5, 2, 11, 0, 0) },
            new GISGMPQuittance { Id = 3, SupplierBillID = "XYZ-3", Balance = 0, CreationDate = new DateTime(2026, 5, 1, 23, 0, 0) },
        };

        private static List<long> Filter(Dictionary<string, SearchItem> searchBy, Dictionary<string, string> types, string sort)
        {
            // The last argument "Id" is the order the first and last assertions expect when sort
            // is null or empty.
            return new GISGMPQuittanceWebDAO(null).GetFilteredAndOrderData(Quittances, searchBy, types, sort, "Id").Select(x => x.Id).ToList();
        }

        [Fact]
        public void FiltersByTextNumberAndDay_SortsEachWay_DefaultSort()
        {
            Assert.Equal(new long[] { 1, 2 }, Filter(new Dictionary<string, SearchItem> { { "SupplierBillID", new SearchItem { Value = "abc" } } }, new Dictionary<string, string>(), null));
            Assert.Equal(new long[] { 3, 1 }, Filter(new Dictionary<string, SearchItem> { { "Balance", new SearchItem { Value = "0" } } }, new Dictionary<string, string> { { "Balance", "numeric" } }, "Id DESC"));
            Assert.Equal(new long[] { 1, 3 }, Filter(new Dictionary<string, SearchItem> { { "CreationDate", new SearchItem { Value = "2026-05-01" } } }, new Dictionary<string, string> { { "CreationDate", "date" } }, "CreationDate"));
            // XYZ-3 ahead of abc-2 means case is ignored here; an ordinal comparison would rank
            // lowercase a above X.
            Assert.Equal(new long[] { 3, 2, 1 }, Filter(new Dictionary<string, SearchItem>(), null, "SupplierBillID DESC"));
            Assert.Equal(new long[] { 1, 2, 3 }, Filter(new Dictionary<string, SearchItem>(), null, ""));
        }
    }
}
