/*
 * Keeps entities in public arrays, one per entity type, and exposes each array as an IQueryable so
 * code written against the db context interface runs without a database. Add grows the matching
 * array through reflection. SaveChanges only reports how many entities were added since its last
 * call.
 */
using System.Linq;
using System.Data.Entity;
using DonorProtocol;
using SecondOpinion;

namespace DonorProtocol
{
    public class MockDbContext : IfpDonorProtocolDbContext
    {
        public MockDbContext()
        {
        }

        /// <summary>
        /// The Test arrays start null. Reading a queryable property before its array is assigned or
        /// given an entity makes AsQueryable throw.
        /// </summary>
        public DonorProtocol[] TestDonorProtocols;
        public Examination[] TestExaminations;
        public MedicalHisotry[] TestMedicalHistories;
        public LabsAndInvestigation[] TestLabsAndInvestigations;
        public Contraindication[] TestContraindications;
        public NIHSScale[] TestNIHSScales;
        public Registration[] TestRegistrations;
        public Thrombolysis[] TestThrombolyses;


        public IQueryable<DonorProtocol> DonorProtocols
        {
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

        private int _AddedSinceSave;

        /// <summary>
        /// Returns a new instance without adding it to any array.
        /// </summary>
        public T Create<T>() where T : class, new()
        {
            return new T();
        }

        /// <summary>
        /// Appends the entity to the Test array of its type, creating the array if needed.
        /// </summary>
        public void Add(object entity)
        {
            // Picks the one public field whose type is exactly the entity's array type, so an
            // Examination selects TestExaminations. Single throws when no field or several fields
            // match, so an entity of a subclass fails here. A null entity fails earlier, at
            // GetType.
            var field = GetType().GetFields().Single(f => f.FieldType == entity.GetType().MakeArrayType());
            // A null array counts as empty. Example: with two Examinations stored, grown has
            // length 3, the old items are copied to indexes 0 and 1, and the new one lands at
            // index 2.
            var items = (System.Array)field.GetValue(this) ?? System.Array.CreateInstance(entity.GetType(), 0);
            var grown = System.Array.CreateInstance(entity.GetType(), items.Length + 1);
            items.CopyTo(grown, 0);
            grown.SetValue(entity, items.Length);
            field.SetValue(this, grown);
            _AddedSinceSave++;
        }

        /// <summary>
        /// Returns the number of Add calls since the last save and resets the counter. Three Adds
        /// then SaveChanges gives 3, and a second call gives 0.
        /// </summary>
        public int SaveChanges()
        {
            var saved = _AddedSinceSave;
            _AddedSinceSave = 0;
            return saved;
        }
    }

}
