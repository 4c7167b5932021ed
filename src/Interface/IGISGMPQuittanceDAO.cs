/*
 * Contract for creating a quittance in a given unit of work, optionally with an SMEV question.
 */
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Common;

namespace IS.DaldeNia.DAL.GISGMP.Interface
{
    public interface IGISGMPQuittanceDAO
    {
        GISGMPQuittance CreateGISGMPQuittance(UnitOfWork uow, GISGMPQuittance q, SMEVQuestion item = null);
        
    }
}
