using System.Linq;
using SecondOpinion;

namespace DonorProtocol
{
    /// <summary>
    /// The plug-in's own data: one set per table, and the unit-of-work calls that
    /// UnitOfWorkScope and the forms make on it.
    /// </summary>
    public interface IfpDonorProtocolDbContext
    {
        IQueryable<DonorProtocol> DonorProtocols { get; }
        IQueryable<Examination> Examinations { get; }
        IQueryable<MedicalHisotry> MedicalHisotries { get; }
        IQueryable<LabsAndInvestigation> LabsAndInvestigations { get; }
        IQueryable<Contraindication> Contraindications { get; }
        IQueryable<NIHSScale> NIHSScales { get; }
        IQueryable<Registration> Registrations { get; }
        IQueryable<Thrombolysis> Thrombolyses { get; }

        T Create<T>() where T : class, new();
        void Add(object entity);
        int SaveChanges();
    }
}
