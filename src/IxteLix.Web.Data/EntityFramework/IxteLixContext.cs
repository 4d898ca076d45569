/*
 * Maps the application's entities to PostgreSQL through Npgsql, using the connection string given
 * to the constructor. OnModelCreating registers the entity types and spells out the relationships
 * whose foreign keys don't follow EF Core's naming convention: DistrictId, SegmentMinuteId,
 * UserId, and connections keyed on Uuid. Types reached only through navigations, such as
 * PostalDistrict, Asset, SysParam and ChargerConnection, are found through those navigations.
 */
using System;
using Microsoft.EntityFrameworkCore;

namespace IxteLix.Web.Data.EntityFramework
{
    public class IxteLixContext : DbContext
    {
        private readonly string _connectionString;

        static IxteLixContext()
        {
            // Set in the static constructor so that it takes effect before Npgsql is first used.
            // It restores Npgsql's older DateTime mapping, under which values of any DateTimeKind
            // can be written to timestamp columns.
            AppContext.SetSwitch("Npgsql.EnableLegacyTimestampBehavior", true);
        }

        public IxteLixContext(string connectionString)
        {
            _connectionString = connectionString;
        }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            // OnConfiguring runs when the context is first used, not in the constructor, so a bad
            // connection string shows up only at the first query.
            optionsBuilder.UseNpgsql(_connectionString);
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<Vehicle>();
            modelBuilder.Entity<Site>();
            // Without these two mappings, convention would add shadow keys named after the
            // navigations instead of using DistrictId and SegmentMinuteId.
            modelBuilder.Entity<SiteDriveTimeDistrict>().HasOne(x => x.PostalDistrict).WithMany().HasForeignKey(x => x.DistrictId);
            modelBuilder.Entity<SiteDriveTimeDistrict>().HasOne(x => x.SegmentMinuteItem).WithMany().HasForeignKey(x => x.SegmentMinuteId);
            modelBuilder.Entity<PostalCode>();
            modelBuilder.Entity<Region>();
            modelBuilder.Entity<Company>();
            modelBuilder.Entity<AssetType>();
            modelBuilder.Entity<AspNetUser>();
            modelBuilder.Entity<RegisterInvitation>();
            // HasPrincipalKey makes Uuid an alternate key: EF Core treats it as unique and
            // required, and it cannot be changed once the point is saved.
            modelBuilder.Entity<ChargersApi>().HasMany(x => x.ChargerConnections).WithOne().HasForeignKey(x => x.ChargerUuId).HasPrincipalKey(x => x.Uuid);
            // WithMany() has no argument, so AspNetUser gets no collection of import statuses.
            modelBuilder.Entity<ImportStatu>().HasOne(x => x.AspNetUser).WithMany().HasForeignKey(x => x.UserId);
            modelBuilder.Entity<SysParamGroup>();
            modelBuilder.Entity<SysParamsRanx>();
            modelBuilder.Entity<EVMarketProjection>();
            modelBuilder.Entity<SocioHousehold>();
            modelBuilder.Entity<SocioHouseholdsParking>();
            modelBuilder.Entity<SocioPopulation>();
            modelBuilder.Entity<CarStatistic>();
            modelBuilder.Entity<QuarterlySessionsPerCharger>();
            modelBuilder.Entity<BaysWeight>();
            modelBuilder.Entity<NewsFeed>();
            modelBuilder.Entity<Report>();
            modelBuilder.Entity<ReportFixedContent>();
        }
    }
}
