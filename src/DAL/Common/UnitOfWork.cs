/*
 * Sets up the program's EF6 context on top of UnitOfWorkBase: it opens on the static
 * ConnectionString and registers the entity types and relations that the DAOs query.
 * ConnectionString must be set before the first instance is built, because each constructor passes
 * it to the base at that moment.
 */
using System.Data.Entity;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.Common
{
    /// <summary>
    /// The unit of work over the program's database.
    /// </summary>
    public class UnitOfWork : UnitOfWorkBase
    {
        /// <summary>
        /// Set by the program at start.
        /// </summary>
        public static string ConnectionString { get; set; }

        static UnitOfWork()
        {
            // A null initializer keeps EF from creating, migrating or checking the database schema
            // for this context.
            Database.SetInitializer<UnitOfWork>(null);
        }

        public UnitOfWork(bool lazyLoadingEnabled)
            : base(ConnectionString)
        {
            // Callers choose lazy loading per instance; EPGUHelper, for example, opens one with
            // false.
            Configuration.LazyLoadingEnabled = lazyLoadingEnabled;
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Keeps the base's rules (no pluralising, "<Type>Set" table names) for all types
            // registered below.
            base.OnModelCreating(modelBuilder);
            // These links are optional because Person_Id may be null, and WithMany() with no
            // argument adds no collection property to Person.
            modelBuilder.Entity<GISGMPCharge>().HasOptional(x => x.Person).WithMany().HasForeignKey(x => x.Person_Id);
            modelBuilder.Entity<GISGMPPayment>().HasOptional(x => x.Person).WithMany().HasForeignKey(x => x.Person_Id);
            // GISGMPPaymentForPerson is left out of the model, so it gets no table and cannot be
            // queried through a DbSet.
            modelBuilder.Ignore<GISGMPPaymentForPerson>();
            modelBuilder.Entity<Person>().HasOptional(x => x.Inspectorate).WithMany().HasForeignKey(x => x.Inspectorate_Id);
            // Overrides the name KnownPaymentSet that the base convention would give this type.
            modelBuilder.Entity<KnownPayment>().ToTable("PaymentDocumentSet");
            // Registering these types puts them in the model even where no navigation property
            // reaches them.
            modelBuilder.Entity<GISGMPSentCharge>();
            modelBuilder.Entity<GISGMPQuittance>();
            modelBuilder.Entity<GISGMPRefund>();
            modelBuilder.Entity<GISGMPSentRefund>();
            modelBuilder.Entity<GISGMPFieldNumber>();
            modelBuilder.Entity<GISGMPServiceCatalog>();
            modelBuilder.Entity<EcisIdentityDocumentType>();
            modelBuilder.Entity<Inspector>();
            modelBuilder.Entity<OKATO>();
            modelBuilder.Entity<KBK>();
            modelBuilder.Entity<PaidActionType>();
            modelBuilder.Entity<RegionOption>();
            modelBuilder.Entity<Option>();
            modelBuilder.Entity<EPGUStatementStatus>();
            modelBuilder.Entity<EPGUStatementStatusType>();
            modelBuilder.Entity<EPGUCarRegistrationStatement>();
            modelBuilder.Entity<Notification>();
            modelBuilder.Entity<Core.Data.AdministrativeViolation>();
            modelBuilder.Entity<ExamineeExam>();
        }
    }
}
