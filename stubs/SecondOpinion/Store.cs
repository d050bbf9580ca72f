// Stand-in for the host application's data layer: its data lives in memory for the life of the
// web application, starting with one user and two sites.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SecondOpinion
{
    public class SODbContext
    {
        private static readonly Dictionary<Type, IList> Sets = new Dictionary<Type, IList>
        {
            { typeof(Patient), new List<Patient>() },
            { typeof(Referral), new List<Referral>() },
            { typeof(Document), new List<Document>() },
            { typeof(DocumentType), new List<DocumentType>() },
            { typeof(PAssembly), new List<PAssembly>() },
            { typeof(Specialty), new List<Specialty>() },
            { typeof(Site), new List<Site>
                {
                    new Site { SiteID = 1, Name = "General Hospital", DateFormat = "MM/dd/yyyy" },
                    new Site { SiteID = 2, Name = "City Clinic", DateFormat = "dd/MM/yyyy" }
                } },
            { typeof(User), new List<User> { new User { UserID = 1, UserName = "admin" } } }
        };

        /// <summary>The audit entries, contacts and EMR updates, one line each.</summary>
        private static readonly List<string> Log = new List<string>();

        private readonly List<object> _Added = new List<object>();

        public IQueryable<Patient> Patients { get { return Set<Patient>(); } }
        public IQueryable<Referral> Referrals { get { return Set<Referral>(); } }
        public IQueryable<Document> Documents { get { return Set<Document>(); } }
        public IQueryable<DocumentType> DocumentTypes { get { return Set<DocumentType>(); } }
        public IQueryable<PAssembly> PAssemblys { get { return Set<PAssembly>(); } }
        public IQueryable<Specialty> Specialties { get { return Set<Specialty>(); } }
        public IQueryable<Site> Sites { get { return Set<Site>(); } }
        public IQueryable<User> Users { get { return Set<User>(); } }

        public T Create<T>() where T : new()
        {
            return new T();
        }

        public void Add(object entity)
        {
            _Added.Add(entity);
        }

        /// <summary>Stores the added entities, giving each the next id in its [Type]ID property.</summary>
        public int SaveChanges()
        {
            lock (Sets)
            {
                foreach (var entity in _Added)
                {
                    var set = Sets[entity.GetType()];
                    entity.GetType().GetProperty(entity.GetType().Name + "ID").SetValue(entity, set.Count + 1);
                    set.Add(entity);
                }
            }
            var saved = _Added.Count;
            _Added.Clear();
            return saved;
        }

        /// <summary>Keeps an audit entry, contact or EMR update and writes it as one line to the server's output.</summary>
        internal static void Keep(string line)
        {
            lock (Sets)
                Log.Add(line);
            Console.WriteLine(line);
            Console.Out.Flush();
        }

        private static IQueryable<T> Set<T>()
        {
            lock (Sets)
                return ((List<T>)Sets[typeof(T)]).ToList().AsQueryable();
        }
    }

    /// <summary>The host's unit of work: one context over the shared store. It keeps no ambient scope.</summary>
    public class UnitOfWorkScope : IDisposable
    {
        public UnitOfWorkScope()
        {
            DbContext = new SODbContext();
        }

        public SODbContext DbContext { get; private set; }

        public int SaveChanges()
        {
            return DbContext.SaveChanges();
        }

        public void Dispose()
        {
            DbContext = null;
        }
    }
}
