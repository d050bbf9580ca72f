using System;
using System.Data.Entity;
using System.Data.Objects;
using DonorProtocol;
using MySql.Data.MySqlClient;


namespace DonorProtocol
{
    /// <summary>
    /// Nested units of work that share one DbContext; the innermost live scope is tracked per
    /// request when an HttpContext exists, and per thread otherwise.
    /// </summary>
    public class UnitOfWorkScope : IDisposable
    {
        #region Enums

        public enum UnitOfWorkScopeOption
        {
            /// <summary>
            /// Default option: Uses the existing associated DbContext of the existing
            /// ambient transaction parent scope. If there is no ambient scope or the scope
            /// has no DbContext, a DbContext will be instantiated in this scope.
            /// </summary>
            Required = 0,

            /// <summary>
            /// Always instantiates a new DbContext for this scope, even if there is an
            /// ambient scope.
            /// </summary>
            RequiresNew,

            /// <summary>
            /// Suppresses the ambient scope (if any exists) and runs without a DbContext. <br />
            /// CreateRepository and SaveChanges CANNOT be called within a suppressed scope.
            /// </summary>
            Suppress
        }

        #endregion // Enums

        #region Fields

        /// <summary>
        /// ThreadStatic gives each thread its own root slot; it is only used when there is no
        /// HttpContext.
        /// </summary>
        [ThreadStatic]
        protected static UnitOfWorkScope _CurrentScope;

        protected UnitOfWorkScope _ParentScope;
        protected IfpDonorProtocolDbContext _DbContext; 
        /// <summary>
        /// Only the scope that created the context disposes it, so a child that borrowed its
        /// parent's context leaves it open.
        /// </summary>
        protected bool _DbContextOwned = false; // Whether this scope owns the DbContext. Owners are responsible to dispose the DbContext.
        protected bool _Disposed = false;

        #endregion // Fields

        #region Properties
        
        /// <summary>Gets the DbContext.</summary>
        public IfpDonorProtocolDbContext DbContext
        {
            get { return _DbContext; }
            set { _DbContext = value; }
        }

        /// <summary>The parent unit of work scope or null if current scope is root.</summary>
        public UnitOfWorkScope ParentScope
        {
            get { return _ParentScope; }
        }

        /// <summary>Get the curret UnitOfWorkScope (can be null).</summary>
        public static UnitOfWorkScope Current
        {
            get {
                // Under ASP.NET a request can move between threads, so the scope is kept in
                // HttpContext.Items instead of thread storage.
                if (System.Web.HttpContext.Current == null)
                    return _CurrentScope;
                else
                    if (System.Web.HttpContext.Current.Items["UnitOfWorkScope"] != null)
                        return (UnitOfWorkScope)System.Web.HttpContext.Current.Items["UnitOfWorkScope"];
                    else
                        return null;
            }
            set
            {
                if (System.Web.HttpContext.Current == null)
                    _CurrentScope = value;
                else
                    System.Web.HttpContext.Current.Items["UnitOfWorkScope"] = value;
                
            }
        }

        #endregion // Properties

        #region Constructor, SaveChanges & Init

        public UnitOfWorkScope() 
            : this(UnitOfWorkScopeOption.Required)
        {
        }

        public UnitOfWorkScope(UnitOfWorkScopeOption scopeOption)
        {
            Init(scopeOption);
        }

        /// <summary>Pass through to DbContext.SaveChanges. Added for convinience and readability.</summary>
        public int SaveChanges()
        {
           
            if (_DbContext == null)
                throw new InvalidOperationException("UnitOfWorkScope.SaveChanges cannot be used when DbContext is null.");
            return _DbContext.SaveChanges();
        }

        protected void Init(UnitOfWorkScopeOption scopeOption)
        {          
            // Establish parent scope
            _ParentScope = UnitOfWorkScope.Current;
            // This makes the scope current at once, so scopes must be disposed in reverse order of
            // creation or Current points at the wrong scope.
            UnitOfWorkScope.Current = this;

            // Handle scope configuration options
            switch(scopeOption)
            {
                case UnitOfWorkScopeOption.RequiresNew:
                    CreateNewDbContext(); // Force creation of new DbContext, regardless whether a parent scope exists. The parent scopes DbContext will be hidden by this scopes DbContext until this scope is disposed and the relationship is re-established.
                    break;
                case UnitOfWorkScopeOption.Suppress:
                    // A suppressed scope leaves its DbContext null, so SaveChanges in this scope
                    // throws.
                    _DbContext = null; // Suppress parents connection with null (this will also forbid creation of repositories in this scope).
                    break;
                // Required, and any value outside the enum, reuse the nearest parent's context, or
                // create and own a new one at the root.
                default:
                    // Use parent DbContext if they have one (default behaviour), or create a new one if this is the root scope.
                    if (_ParentScope != null && _ParentScope._DbContext != null)
                        _DbContext = _ParentScope._DbContext;
                    else
                        CreateNewDbContext();
                    break;
            }
        }
        /// <summary>
        /// Virtual so a subclass can supply a different context, for example for tests.
        /// </summary>
        protected virtual void CreateNewDbContext()
        {
            _DbContext = new fpDonorProtocolDbContext();
            _DbContextOwned = true;
        }

        #endregion // Constructor, SaveChanges & Init

        #region Dispose

        public void Dispose()
        {
            if (!_Disposed)
            {
                // Set before disposal so a second or re-entrant Dispose call does nothing.
                _Disposed = true; // Just in case of re-entrance
                try
                {
                    // Dispose DbContext if this scope owns it
                    if (_DbContext != null 
                      && _DbContextOwned 
                      && _DbContext is IDisposable)
                        ((IDisposable)_DbContext).Dispose();
                    // Cleared even when borrowed so this scope cannot use the context after
                    // disposal.
                    _DbContext = null;
                }
                finally
                {
                    // Release this UnitOfWorkScope and re-establish trail with the parent scope
                    UnitOfWorkScope.Current = _ParentScope;
                }
            }
        }

        #endregion // Dispose
    }

}
