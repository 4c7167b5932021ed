// Stand-in for the exchange with GIS GMP and the state portal over SMEV.
using System;
using System.Collections.Generic;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.Common.Delegates;

namespace IS.DaldeNia.DAL.SMEV
{
    public class SMEVAgent
    {
        public SMEVAgent()
        {
        }

        public SMEVAgent(bool isSmev3)
        {
        }

        public string GetChargeBillId(long id) { throw new NotImplementedException(); }

        public void AddCharge(GISGMPCharge charge, CreateEpguStatus8WithSend createEpguStatus8WithSend) { throw new NotImplementedException(); }

        public List<GISGMPPayment> RequestPayments(DateTime? beginDate, DateTime? endDate, long inspectorId, ref SMEVQuestion question) { throw new NotImplementedException(); }

        public List<GISGMPQuittance> RequestQuittances(DateTime? beginDate, DateTime? endDate) { throw new NotImplementedException(); }

        public List<GISGMPQuittance> RequestQuittances(List<string> payerIdentifiers, long personId) { throw new NotImplementedException(); }

        public List<GISGMPQuittance> RequestQuittancesByCharge(string uin, string kind) { throw new NotImplementedException(); }

        public void SendQuittance(string uin, string[] paymentIds, out long? smevId) { throw new NotImplementedException(); }

        public int RequestChargeStatus(List<string> uins) { throw new NotImplementedException(); }

        public string SetStatusEPGUSmev3(string pguId, string author, string text, DateTime statusDate, int statusCode, string inspectorateCode) { throw new NotImplementedException(); }

        public void Smev29SendStatus(string url, string requestId, int statusCode, string uin, string author, string post, bool isTest, string inspectorateCode) { throw new NotImplementedException(); }
    }
}
