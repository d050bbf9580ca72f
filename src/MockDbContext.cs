using System.Linq;
using System.Data.Entity;
using DonorProtocol;
using MySql.Data.Entity;
using SecondOpinion;

namespace DonorProtocol
{
    public class MockDbContext : IfpDonorProtocolDbContext
    {
        public MockDbContext()
        {
        }

        public DonorProtocol[] TestDonorProtocols;
        public Examination[] TestExaminations;
        public MedicalHisotry[] TestMedicalHistories;
        public LabsAndInvestigation[] TestLabsAndInvestigations;
        public Contraindication[] TestContraindications;
        public NIHSScale[] TestNIHSScales;
        public Registration[] TestRegistrations;
        public Thrombolysis[] TestThrombolyses;


        /// <summary>
        /// Queries run in memory through LINQ to Objects, so behaviour that depends on the database
        /// provider is not reproduced.
        /// </summary>
        public IQueryable<DonorProtocol> DonorProtocols
        {
            // AsQueryable on a null array throws, so each Test array a test reaches must be
            // assigned first, even if only to an empty array.
            get { return TestDonorProtocols.AsQueryable(); }
        }
        public IQueryable<Examination> Examinations
        {
            get { return TestExaminations.AsQueryable(); }
        }
        public IQueryable<MedicalHisotry> MedicalHisotries
        {
            get { return TestMedicalHistories.AsQueryable(); }
        }
        public IQueryable<LabsAndInvestigation> LabsAndInvestigations
        {
            get { return TestLabsAndInvestigations.AsQueryable(); }
        }
        public IQueryable<Contraindication> Contraindications
        {
            get { return TestContraindications.AsQueryable(); }
        }
        public IQueryable<NIHSScale> NIHSScales
        {
            get { return TestNIHSScales.AsQueryable(); }
        }
        public IQueryable<Registration> Registrations
        {
            get { return TestRegistrations.AsQueryable(); }
        }
        public IQueryable<Thrombolysis> Thrombolyses
        {
            get { return TestThrombolyses.AsQueryable(); }
        } 
    }

}
