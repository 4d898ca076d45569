/*
 * Checks the users service's invitation flow against the class's own seeded database. Inviting
 * stores a RegisterInvitation row and writes a mail file, and blank or existing-user addresses are
 * refused. When an address has several invitations, the newest is the one read and updated. Each
 * test makes fresh addresses, so rows and mail files from other invitations do not match.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace MivoRix.Web.BusinessLogic.Tests
{
    public class InvitationsTests : IClassFixture<DatabaseFixture>
    {
        private readonly DatabaseFixture _database;
        private readonly UsersService _service;

        public InvitationsTests(DatabaseFixture database)
        {
            _database = database;
            _service = new UsersService(database.NewRepository());
        }

        private static string NewAddress()
        {
            // A GUID in N format makes every address unique, which keeps the lookups below from
            // seeing other invitations.
            return $"invitee-{Guid.NewGuid():N}@example.com";
        }

        // The mail the SMTP stand-in kept for an address (stubs/mail).
        private static string ReceivedMail(string address)
        {
            // Single throws unless exactly one mail file in the folder begins with the To header
            // of the address, so reading the mail of an address invited twice would fail.
            return Directory.GetFiles(Path.Combine(DatabaseFixture.RootFolder, "stubs", "mail"))
                .Select(File.ReadAllText)
                .Single(text => text.StartsWith($"To: {address}\n"));
        }

        [Fact]
        public void Invite_stores_the_invitation_and_mails_the_registration_link()
        {
            var address = NewAddress();

            _service.Invite("user-admin", address, 1);

            var invitation = _service.GetRegisterInvitation(address);
            Assert.Matches("^[0-9a-f]{32}$", invitation.RegistrationKey);
            Assert.Equal(new object[] { "Administrator", "user-admin", false, 1 }, new object[] { invitation.UserRole, invitation.InvitedByUserId, invitation.Expired, invitation.CompanyId });
            var mail = ReceivedMail(address);
            Assert.Contains("Subject: IxteLix Web Registration", mail);
            // EscapeDataString turns the @ of the address into %40, so the link must hold the
            // escaped address followed by the key as stored.
            Assert.Contains($"http://127.0.0.1:5000/account/register?email={Uri.EscapeDataString(address)}&key={invitation.RegistrationKey}", mail);

            var userAddress = NewAddress();
            // A second invitation, from another inviter for company 2, stores the role User rather
            // than Administrator.
            _service.Invite("user-jane", userAddress, 2);
            Assert.Equal("User", _service.GetRegisterInvitation(userAddress).UserRole);
        }

        [Fact]
        public void An_invitation_needs_an_address_that_no_user_has()
        {
            Assert.Equal("Invitation email cannot be empty.", Assert.Throws<Exception>(() => _service.Invite("user-admin", " ", 1)).Message);
            Assert.Equal("JANE.DOE@ACME.EXAMPLE is an existing user already.", Assert.Throws<Exception>(() => _service.Invite("user-admin", "JANE.DOE@ACME.EXAMPLE", 2)).Message);
            // Neither refused call may leave a row, which is checked directly in the table.
            Assert.Equal(0, _database.Scalar<int>("SELECT count(*) FROM \"RegisterInvitation\" WHERE \"Email\" IN (' ', 'JANE.DOE@ACME.EXAMPLE')"));
        }

        [Fact]
        public void The_latest_invitation_of_an_address_is_read_and_can_be_changed()
        {
            var address = NewAddress();
            _service.Invite("user-admin", address, 2);
            _service.Invite("user-admin", address, 2);
            // Two invitations to one address give two rows; the higher Id is the newer, and
            // GetRegisterInvitation must return its key.
            var newest = _database.Scalar<string>($"SELECT \"RegistrationKey\" FROM \"RegisterInvitation\" WHERE \"Email\" = '{address}' ORDER BY \"Id\" DESC LIMIT 1");

            var invitation = _service.GetRegisterInvitation(address);
            Assert.Equal(newest, invitation.RegistrationKey);

            invitation.Expired = true;
            _service.UpdateRegisterInvitation(invitation);
            Assert.True(_service.GetRegisterInvitation(address).Expired);
        }
    }
}
