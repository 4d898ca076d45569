/*
 * Exercises the nomenclatures service on a per-class seeded database. Companies and clients, which
 * are stored as assets, are added, renamed, validated and listed in sorted order with their
 * related rows. Asset types are counted, and system parameters are read by group and edited. All
 * tests in the class share one database, so rows added by one test stay visible to the others.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxteLix.Web.Data;
using Xunit;

namespace MivoRix.Web.BusinessLogic.Tests
{
    public class NomenclaturesServiceTests : IClassFixture<DatabaseFixture>
    {
        private readonly DatabaseFixture _database;
        private readonly NomenclaturesService _service;

        public NomenclaturesServiceTests(DatabaseFixture database)
        {
            _database = database;
            _service = new NomenclaturesService(database.NewRepository());
        }

        [Fact]
        public void Companies_are_added_edited_and_listed_with_their_clients()
        {
            _service.AddCompany("Northwind Parks");
            var added = _service.GetCompanies().Single(company => company.Name == "Northwind Parks");

            _service.EditCompany(added.Id, "Northwind Retail Parks");

            var companies = _service.GetCompanies();
            // GetCompanies must already be in name order, so the list has to equal itself sorted
            // by name.
            Assert.Equal(companies.Select(company => company.Name).OrderBy(name => name), companies.Select(company => company.Name));
            Assert.Equal("Northwind Retail Parks", _service.GetCompany(added.Id).Name);
            // GetCompanies brings each company's assets with it, and GetCompany loads them when
            // given the Assets include path.
            Assert.Equal("Acme Retail Fund", companies.Single(company => company.Name == "Acme Estates").Assets.Single().AssetName);
            Assert.Equal("Acme Retail Fund", _service.GetCompany(2, "Assets").Assets.Single().AssetName);
        }

        [Fact]
        public void A_company_needs_a_name_of_its_own()
        {
            Assert.Equal("Company name cannot be empty.", Assert.Throws<Exception>(() => _service.AddCompany(" ")).Message);
            Assert.Equal("Company 'IxteLix' already exists in the system.", Assert.Throws<Exception>(() => _service.AddCompany("IxteLix")).Message);
            // Renaming company 2 to another company's name is refused, yet renaming it to its own
            // current name passes, so the duplicate check skips the company being edited.
            Assert.Throws<Exception>(() => _service.EditCompany(2, "IxteLix"));
            _service.EditCompany(2, "Acme Estates");
            Assert.Equal(1, _service.GetCompanies().Count(company => company.Name == "IxteLix"));
        }

        [Fact]
        public void Clients_are_added_edited_and_listed_with_their_company()
        {
            var id = _service.AddAsset(1, "Zeta Logistics");
            _service.EditAsset(id, "Beta Logistics");

            var asset = _service.GetAsset(id);
            Assert.Equal("Beta Logistics", asset.AssetName);
            Assert.Equal("IxteLix", asset.Company.Name);
            // The renamed client is listed under its new name, with GetAssets in name order
            // alongside the single seeded client.
            Assert.Equal(new[] { "Acme Retail Fund", "Beta Logistics" }, _service.GetAssets().Select(record => record.AssetName));
        }

        [Fact]
        public void A_client_needs_a_name_of_its_own()
        {
            Assert.Equal("Client name cannot be empty.", Assert.Throws<Exception>(() => _service.AddAsset(1, "")).Message);
            Assert.Equal("Client 'Acme Retail Fund' already exists in the system.", Assert.Throws<Exception>(() => _service.AddAsset(1, "Acme Retail Fund")).Message);
        }

        [Fact]
        public void Asset_types_are_listed()
        {
            var types = _service.GetAssetTypes();
            // The seed holds 13 asset types.
            Assert.Equal(13, types.Count);
            Assert.Contains(types, type => type.ClassWithDetail == "RETAIL (Supermarket)");
        }

        [Fact]
        public void System_parameters_are_read_by_group_and_only_changed_values_are_stored()
        {
            var group = _service.GetSysParamGroup(5, "SysParams");
            Assert.Equal("Forecast", group.Name);
            Assert.Equal(3, group.SysParams.Count);
            Assert.Equal(6, _service.GetSysParamGroups("SysParams").Count);

            var parameters = _service.GetSysParams(5).ToDictionary(record => record.ParamName);
            // The trigger writes the Id of every updated SysParam row into the changed table,
            // which shows which rows EditSysParams actually wrote. The trigger stays in the
            // class's database after this test.
            _database.Execute("CREATE TABLE changed (\"Id\" integer); " +
                              "CREATE FUNCTION log_change() RETURNS trigger LANGUAGE plpgsql AS $$ BEGIN INSERT INTO changed VALUES (NEW.\"Id\"); RETURN NEW; END $$; " +
                              "CREATE TRIGGER log_change AFTER UPDATE ON \"SysParam\" FOR EACH ROW EXECUTE FUNCTION log_change();");

            // One entry changes a value; the other repeats the stored value and must not cause an
            // update.
            _service.EditSysParams(new Dictionary<int, decimal>
            {
                { parameters["Short term forecast year"].Id, 2028 },
                { parameters["Mid term forecast year"].Id, parameters["Mid term forecast year"].ParamValue }
            });

            Assert.Equal(2028, _service.GetSysParams(5).Single(record => record.ParamName == "Short term forecast year").ParamValue);
            // string_agg joins the logged Ids with commas, and only a single logged row gives text
            // that converts to int. Writing the unchanged parameter, or writing the changed one
            // twice, therefore makes this fail.
            Assert.Equal(parameters["Short term forecast year"].Id, _database.Scalar<int>("SELECT string_agg(\"Id\"::text, ',') FROM changed"));
        }
    }
}
