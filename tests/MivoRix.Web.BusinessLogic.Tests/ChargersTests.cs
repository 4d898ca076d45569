/*
 * Integration tests for NomenclaturesService on a database fixture. They cover reloading charge
 * points from the register, the status record of the last reload, and the charger queries by
 * district and for stations.
 */
using System.Linq;
using Xunit;

namespace MivoRix.Web.BusinessLogic.Tests
{
    public class ChargersTests : IClassFixture<DatabaseFixture>
    {
        private readonly DatabaseFixture _database;
        private readonly NomenclaturesService _service;

        public ChargersTests(DatabaseFixture database)
        {
            _database = database;
            // IClassFixture shares one fixture across this class's tests, so a test may see rows
            // written by another.
            _service = new NomenclaturesService(database.NewRepository());
        }

        [Fact]
        public void ReloadChargersFromAPI_replaces_the_charge_points_with_the_registers_gb_points()
        {
            // Two reloads by different users still leave one register's worth of rows below, so a
            // reload replaces rows rather than adding to them.
            _service.ReloadChargersFromAPI("user-admin");
            _service.ReloadChargersFromAPI("user-jane");

            // 13 GB points with 17 connections in the register's stand-in; its Irish point is left out.
            Assert.Equal(13, _database.Scalar<int>("SELECT count(*) FROM \"ChargersApi\""));
            // The 17 connections belong to the 13 stored points.
            Assert.Equal(17, _database.Scalar<int>("SELECT count(*) FROM \"ChargerConnection\""));
            Assert.Equal(0, _database.Scalar<int>("SELECT count(*) FROM \"ChargersApi\" WHERE \"PostCode\" LIKE 'D01%' OR \"Uuid\" = 'uuid-101'"));
            // The connection of point 2003 keeps the register's power, quantity and speed label,
            // is tied to its charger by uuid, and links to district SL2.
            Assert.Equal("150 6 RAPID CHARGER SL2", _database.Scalar<string>(
                "SELECT c.\"ConnectionPowerkW\" || ' ' || c.\"Quantity\" || ' ' || c.\"ConnectionSpeed\" || ' ' || d.\"District\" FROM \"ChargerConnection\" c " +
                "JOIN \"ChargersApi\" a ON a.\"Uuid\" = c.\"ChargerUuId\" JOIN \"PostalDistrict\" d ON d.\"Id\" = a.\"PostalDistrictId\" WHERE a.\"Id\" = 2003"));
            // Every stored point resolved to a postal district.
            Assert.Equal(0, _database.Scalar<int>("SELECT count(*) FROM \"ChargersApi\" WHERE \"PostalDistrictId\" IS NULL"));

            // The status belongs to the last reload, made by the second user, and count gives the
            // number of stored points.
            var status = _service.GetChargersStatus(out var count);
            Assert.Equal(13, count);
            Assert.Equal("Jane.Doe@acme.example", status.AspNetUser.Email);

            // Only the points in district SL1.
            Assert.Equal(new[] { 2001, 2002 }, _service.GetChargers("SL1").Select(charger => charger.Id).OrderBy(id => id));
            // Stations hold 12 of the 13 points: 2005 is among them and 2006 is not.
            var stations = _service.GetChargerStations().Select(charger => charger.Id).ToList();
            Assert.Contains(2005, stations);
            Assert.DoesNotContain(2006, stations);
            Assert.Equal(12, stations.Count);
        }
    }
}
