/*
 * Tests UsersService against a database fixture xUnit shares across the class, checking user
 * listing with companies, lookup by email, and blocking.
 */
using System;
using System.Linq;
using Xunit;

namespace MivoRix.Web.BusinessLogic.Tests
{
    public class UsersServiceTests : IClassFixture<DatabaseFixture>
    {
        private readonly DatabaseFixture _database;
        private readonly UsersService _service;

        /// <summary>
        /// xUnit runs this per test, so each test gets its own service and repository while the
        /// fixture stays shared.
        /// </summary>
        public UsersServiceTests(DatabaseFixture database)
        {
            _database = database;
            _service = new UsersService(database.NewRepository());
        }

        [Fact]
        public void Users_are_listed_with_their_company_and_found_by_email()
        {
            var users = _service.GetUsers();
            Assert.Equal("Acme Estates", users.Single(user => user.Id == "user-jane").Company.Name);
            Assert.Equal("user-admin", _service.GetUser("admin@ixtelix.example").Id);
            Assert.Null(_service.GetUser("nobody@ixtelix.example"));
        }

        [Fact]
        public void ManageUserAccess_blocks_and_unblocks_a_user()
        {
            // Passing true blocks the user, making IsActive false; passing false re-activates
            // them, so Jane ends active.
            _service.ManageUserAccess("user-jane", true);
            Assert.False(_service.GetUser("Jane.Doe@acme.example").IsActive);

            _service.ManageUserAccess("user-jane", false);
            Assert.True(_service.GetUser("Jane.Doe@acme.example").IsActive);
        }
    }
}
