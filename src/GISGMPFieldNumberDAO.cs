/*
 * Reads GISGMPFieldNumber rows through raw SQL, split by whether a charge or refund name is set.
 */
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
namespace IS.DaldeNia.DAL.GISGMP
{
    public class GISGMPFieldNumberDAO : AbstractDAO<GISGMPFieldNumber>
    {
        public GISGMPFieldNumberDAO(UnitOfWorkBase context) : base(context) { }

        /// <summary>
        /// Runs parameterless SQL, and ToList materializes the results at once.
        /// </summary>
        public List<GISGMPFieldNumber> GetAllChangeCharge() => _unitOfWork.ExecuteQuery<GISGMPFieldNumber>("SELECT * FROM GISGMPFieldNumberSet WHERE NameCharge IS NOT NULL", new object[0]).ToList();

        /// <summary>
        /// This is the same pattern as the charge query, filtering on NameRefund instead.
        /// </summary>
        public List<GISGMPFieldNumber> GetAllChangeRefund() => _unitOfWork.ExecuteQuery<GISGMPFieldNumber>("SELECT * FROM GISGMPFieldNumberSet WHERE NameRefund IS NOT NULL", new object[0]).ToList();
    }
}
