/*
 * Maps the plug-in's entities to MySQL by reflection: [Table] names the table, the single [Key]
 * property is the id, and every writable property is a column. One connection, opened in the
 * constructor, serves every command until Dispose. Each set access runs SELECT * over the whole
 * table and returns an in-memory list, so LINQ filters on it run in memory. SaveChanges inserts
 * the queued entities and tracks them first, then compares each tracked entity with its snapshot
 * and updates those that differ.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Configuration;
using System.Linq;
using System.Reflection;
using MySql.Data.MySqlClient;
using SecondOpinion;

namespace DonorProtocol
{
    /// <summary>
    /// The plug-in's MySQL database, over the "fpDonorProtocolDbContext" connection string. Each
    /// set reads its [Table] into entities whose properties match its columns by name; the
    /// entities read or added are tracked, so SaveChanges inserts the added ones and writes back
    /// the changed ones.
    /// </summary>
    public class fpDonorProtocolDbContext : IfpDonorProtocolDbContext, IDisposable
    {
        private readonly MySqlConnection _Connection;
        /// <summary>
        /// Holds the entities queued by Add, which stay untracked until SaveChanges inserts them;
        /// adding one object twice inserts it twice.
        /// </summary>
        private readonly List<object> _Added = new List<object>();
        // Each tracked entity by its type and key, so a row read twice is the same object.
        private readonly Dictionary<Tuple<Type, object>, object> _Tracked = new Dictionary<Tuple<Type, object>, object>();
        // The column values of each tracked entity as last read or written.
        private readonly Dictionary<object, object[]> _Stored = new Dictionary<object, object[]>();

        public fpDonorProtocolDbContext()
        {
            // A missing "fpDonorProtocolDbContext" entry makes the indexer return null, so this
            // line throws NullReferenceException.
            _Connection = new MySqlConnection(ConfigurationManager.ConnectionStrings["fpDonorProtocolDbContext"].ConnectionString);
            _Connection.Open();
        }

        public IQueryable<DonorProtocol> DonorProtocols { get { return Set<DonorProtocol>(); } }
        public IQueryable<Examination> Examinations { get { return Set<Examination>(); } }
        public IQueryable<MedicalHisotry> MedicalHisotries { get { return Set<MedicalHisotry>(); } }
        public IQueryable<LabsAndInvestigation> LabsAndInvestigations { get { return Set<LabsAndInvestigation>(); } }
        public IQueryable<Contraindication> Contraindications { get { return Set<Contraindication>(); } }
        public IQueryable<NIHSScale> NIHSScales { get { return Set<NIHSScale>(); } }
        public IQueryable<Registration> Registrations { get { return Set<Registration>(); } }
        public IQueryable<Thrombolysis> Thrombolyses { get { return Set<Thrombolysis>(); } }

        public T Create<T>() where T : class, new()
        {
            return new T();
        }

        public void Add(object entity)
        {
            _Added.Add(entity);
        }

        /// <summary>Inserts the added entities, setting their keys, then updates the changed ones; returns the rows written.</summary>
        public int SaveChanges()
        {
            int written = 0;
            foreach (var entity in _Added)
            {
                var type = entity.GetType();
                // The key is left out for the database to assign. For an entity whose only
                // property is its key, the list is empty, giving INSERT INTO `table` () VALUES ().
                var columns = Columns(type).Where(c => c != Key(type)).ToList();
                var sql = "INSERT INTO `" + Table(type) + "` (" + string.Join(", ", columns.Select(c => "`" + c.Name + "`"))
                        + ") VALUES (" + string.Join(", ", columns.Select((c, i) => "@p" + i)) + ")";
                using (var command = Command(sql, columns.Select(c => c.GetValue(entity))))
                {
                    written += command.ExecuteNonQuery();
                    // LastInsertedId is a long, and the int cast requires an int key property.
                    Key(type).SetValue(entity, (int)command.LastInsertedId);
                }
                // Tracking after the key is set files the entity under its new id and snapshots
                // it, so the update loop below skips it.
                Track(entity);
            }
            _Added.Clear();

            foreach (var entity in _Stored.Keys.ToList())
            {
                var values = Values(entity);
                if (values.SequenceEqual(_Stored[entity]))
                    continue;
                var type = entity.GetType();
                var columns = Columns(type).ToList();
                // Every column, key included, is set: for Registration's 12 columns that is @p0 to
                // @p11 in SET, with the key again as @p12 in WHERE.
                var sql = "UPDATE `" + Table(type) + "` SET " + string.Join(", ", columns.Select((c, i) => "`" + c.Name + "` = @p" + i))
                        + " WHERE `" + Key(type).Name + "` = @p" + columns.Count;
                using (var command = Command(sql, values.Concat(new[] { Key(type).GetValue(entity) })))
                    written += command.ExecuteNonQuery();
                // With the snapshot refreshed, a second SaveChanges without new edits returns 0.
                _Stored[entity] = values;
            }
            return written;
        }

        public void Dispose()
        {
            _Connection.Dispose();
        }

        private IQueryable<T> Set<T>() where T : new()
        {
            var type = typeof(T);
            var key = Key(type).Name;
            var columns = Columns(type).ToList();
            var entities = new List<T>();
            using (var command = Command("SELECT * FROM `" + Table(type) + "`", new object[0]))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    object entity;
                    // A row already tracked keeps its existing object, so unsaved edits survive a
                    // reread and newer database values are not applied. The lookup hits only when
                    // the key column reads back as the same type as the key property.
                    if (!_Tracked.TryGetValue(Tuple.Create(type, reader[key]), out entity))
                    {
                        entity = new T();
                        foreach (var column in columns)
                            column.SetValue(entity, reader[column.Name] is DBNull ? null : Convert.ChangeType(reader[column.Name], column.PropertyType));
                        Track(entity);
                    }
                    entities.Add((T)entity);
                }
            }
            return entities.AsQueryable();
        }

        private void Track(object entity)
        {
            _Tracked[Tuple.Create(entity.GetType(), Key(entity.GetType()).GetValue(entity))] = entity;
            _Stored[entity] = Values(entity);
        }

        private MySqlCommand Command(string sql, IEnumerable<object> values)
        {
            var command = new MySqlCommand(sql, _Connection);
            foreach (var value in values)
                command.Parameters.AddWithValue("@p" + command.Parameters.Count, value);
            return command;
        }

        private static string Table(Type type)
        {
            // Without [Table], GetCustomAttribute returns null and this line throws
            // NullReferenceException.
            return type.GetCustomAttribute<TableAttribute>().Name;
        }

        private static PropertyInfo Key(Type type)
        {
            // This throws InvalidOperationException when the type has no [Key] property or more
            // than one.
            return type.GetProperties().Single(p => p.IsDefined(typeof(KeyAttribute)));
        }

        private static IEnumerable<PropertyInfo> Columns(Type type)
        {
            // Inserts, updates and snapshots all rely on this returning the properties in the same
            // order on every call.
            return type.GetProperties().Where(p => p.CanWrite);
        }

        private static object[] Values(object entity)
        {
            return Columns(entity.GetType()).Select(c => c.GetValue(entity)).ToArray();
        }
    }
}
