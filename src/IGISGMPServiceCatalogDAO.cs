/*
 * Contract for reading the service catalog: one entry by code, or all entries.
 */
using System.Collections.Generic;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Common;

namespace IS.DaldeNia.DAL.GISGMP
{
    public interface IGISGMPServiceCatalogDAO
    {
        GISGMPServiceCatalog GetByCode(string code);
        List<GISGMPServiceCatalog> GetAll();
    }
}
