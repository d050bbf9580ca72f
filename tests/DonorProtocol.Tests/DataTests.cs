/*
 * Tests the plug-in's install step, its unit-of-work scopes and a registration's round trip
 * through its scope. Each install test runs in a new AppDomain, so static data from earlier runs
 * does not carry over, and reads the result back through new host scopes. The scope tests subclass
 * the plug-in's scope to supply a mock context that records disposal. They then check sharing,
 * ownership and the Current scope across nesting. The last test saves, rereads and updates one
 * registration through three separate scopes.
 */
using System;
using System.Linq;
using DonorProtocol;
using SecondOpinion;
using Xunit;
using PluginScope = DonorProtocol.UnitOfWorkScope;

namespace DonorProtocolTests
{
    public class InstallTests
    {
        [Fact]
        public void InstallRunTwiceRegistersThePluginOnce()
        {
            InOwnDomain(InstallTwice);
        }

        [Fact]
        public void InstallOverAnExistingAssemblyLinksTheNewDocumentTypesToIt()
        {
            InOwnDomain(InstallOverAnExistingAssembly);
        }

        /// <summary>
        /// Runs the install in its own AppDomain: under Mono, once a Page is made,
        /// ConfigurationManager reads the web configuration instead of this test project's config.
        /// </summary>
        private static void InOwnDomain(CrossAppDomainDelegate run)
        {
            var domain = AppDomain.CreateDomain("Install", null, AppDomain.CurrentDomain.SetupInformation);
            // Unloading in finally discards the domain and its statics even when an assertion
            // throws.
            try { domain.DoCallBack(run); }
            finally { AppDomain.Unload(domain); }
        }

        private static void InstallOverAnExistingAssembly()
        {
            // Seeds an assembly with the plug-in's namespace so the install has one to find.
            var scope = new SecondOpinion.UnitOfWorkScope();
            scope.DbContext.Add(new PAssembly { Namespece = "DonorProtocol" });
            scope.SaveChanges();

            new Install().installPlugin();

            var context = new SecondOpinion.UnitOfWorkScope().DbContext;
            var plugin = Assert.Single(context.PAssemblys);
            // The install must reuse the seeded record rather than add a second one, and must link
            // four document types to that same record.
            Assert.Equal(4, context.DocumentTypes.Count(t => t.PAssembly == plugin));
        }

        private static void InstallTwice()
        {
            // A second run must add nothing: one assembly, one relationship, four document types
            // for the GUID and one Neurology specialty.
            new Install().installPlugin();
            new Install().installPlugin();

            var context = new SecondOpinion.UnitOfWorkScope().DbContext;
            var plugin = Assert.Single(context.PAssemblys.Where(p => p.Namespece == "DonorProtocol"));
            var relationship = Assert.Single(plugin.Relationships);
            Assert.Equal(new[] { "Registration", "PatientID", "Patient", "PatientID" },
                new[] { relationship.Table2, relationship.Table2Field, relationship.Table1, relationship.Table1Field });
            Assert.Equal(new[] { "Root", "Site", "Patient", "Referral" },
                context.DocumentTypes.Where(t => t.GUID == "78603722-90e0-4117-b5e8-805d0d3f4b67").Select(t => t.ParentIDType).ToArray());
            Assert.Single(context.Specialties.Where(s => s.Name == "Neurology"));
        }
    }

    public class UnitOfWorkScopeTests
    {
        private class DisposableMockDbContext : MockDbContext, IDisposable
        {
            /// <summary>
            /// Set by Dispose so the tests can see which scope disposed the context.
            /// </summary>
            public bool Disposed;
            public void Dispose() { Disposed = true; }
        }

        private class MockScope : PluginScope
        {
            public MockScope(UnitOfWorkScopeOption option) : base(option) { }

            /// <summary>
            /// Gives each mock scope that creates a context a fresh mock and marks the context as
            /// owned by that scope.
            /// </summary>
            protected override void CreateNewDbContext()
            {
                _DbContext = new DisposableMockDbContext();
                _DbContextOwned = true;
            }
        }

        [Fact]
        public void RequiredSharesRequiresNewOwnsAndOnlyTheOwnerDisposes()
        {
            using (var root = new MockScope(PluginScope.UnitOfWorkScopeOption.Required))
            {
                var rootContext = (DisposableMockDbContext)root.DbContext;
                using (var child = new MockScope(PluginScope.UnitOfWorkScopeOption.Required))
                {
                    // A Required scope inside another reuses the outer context, and Current is the
                    // innermost scope.
                    Assert.Same(rootContext, child.DbContext);
                    Assert.Same(child, PluginScope.Current);
                    child.DbContext.Add(new Registration { Age = 40 });
                    Assert.Equal(1, child.SaveChanges());
                    // The row saved through the child shows through the root, since both hold one
                    // context.
                    Assert.Equal(40, rootContext.Registrations.Single().Age);
                }
                Assert.False(rootContext.Disposed);
                Assert.Same(root, PluginScope.Current);

                DisposableMockDbContext ownContext;
                using (var separate = new MockScope(PluginScope.UnitOfWorkScopeOption.RequiresNew))
                {
                    ownContext = (DisposableMockDbContext)separate.DbContext;
                    Assert.NotSame(rootContext, ownContext);
                }
                // A RequiresNew scope owns its context and disposes it on closing, leaving the
                // root's context alone.
                Assert.True(ownContext.Disposed);
                Assert.False(rootContext.Disposed);
                // Root is disposed here and again at the end of its using block, so a repeated
                // Dispose must not throw.
                root.Dispose();
                Assert.True(rootContext.Disposed);
            }
            Assert.Null(PluginScope.Current);
        }

        [Fact]
        public void SuppressedScopeHasNoContextAndCannotSave()
        {
            using (new MockScope(PluginScope.UnitOfWorkScopeOption.Required))
            using (var suppressed = new MockScope(PluginScope.UnitOfWorkScopeOption.Suppress))
            {
                // Suppress gives no context even inside a Required scope, and saving through it
                // throws InvalidOperationException.
                Assert.Null(suppressed.DbContext);
                Assert.Throws<InvalidOperationException>(() => suppressed.SaveChanges());
            }
        }
    }

    public class fpDonorProtocolDbContextTests
    {
        [Fact]
        public void AddedRegistrationGetsItsKeyReadsBackAndIsWrittenBackWhenChanged()
        {
            var lastSeenWell = new DateTime(2026, 3, 4, 5, 6, 0);
            int id;
            // Three separate scopes are used, so the later checks read through new scopes rather
            // than the one that saved.
            using (var scope = new PluginScope())
            {
                var registration = scope.DbContext.Create<Registration>();
                registration.DocumentID = 987654;
                registration.HandednessLeft = true;
                registration.OnsetWitnessed = true;
                registration.Age = 71;
                registration.LastSeenWell = lastSeenWell;
                scope.DbContext.Add(registration);
                // Expects exactly one row, because the insert counts and the new entity is not
                // also updated.
                Assert.Equal(1, scope.SaveChanges());
                id = registration.RegistrationID;
                Assert.True(id > 0);
            }

            using (var scope = new PluginScope())
            {
                var registration = scope.DbContext.Registrations.Single(r => r.RegistrationID == id);
                // Flags never set read back as false, and the unset CTHead reads back as the
                // default DateTime.
                Assert.Equal(new object[] { 987654, true, false, true, false, 71, lastSeenWell, new DateTime() },
                    new object[] { registration.DocumentID, registration.HandednessLeft, registration.HandednessRight, registration.OnsetWitnessed,
                        registration.WokeWithSymptoms, registration.Age, registration.LastSeenWell, registration.CTHead });
                registration.Age = 72;
                // Changing Age gives exactly one update, and saving again with no change writes
                // nothing.
                Assert.Equal(1, scope.SaveChanges());
                Assert.Equal(0, scope.SaveChanges());
            }

            using (var scope = new PluginScope())
                Assert.Equal(72, scope.DbContext.Registrations.Single(r => r.RegistrationID == id).Age);
        }
    }
}
