using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.Exam
{
    public class ExamineeExamDAO : AbstractDAO<ExamineeExam>
    {
        public ExamineeExamDAO(UnitOfWorkBase unitOfWork) : base(unitOfWork) { }

        /// <summary>
        /// Takes the UIN of a deleted charge off the exam records that hold it.
        /// </summary>
        public void UpdateGISGMPCharges(string uin)
        {
            _unitOfWork.ExecuteCommand("UPDATE ExamineeExamSet SET GISGMPChargeUIN = NULL WHERE GISGMPChargeUIN = {0}", uin);
        }
    }
}
