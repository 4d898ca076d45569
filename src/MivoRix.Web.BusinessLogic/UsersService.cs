/*
 * Manages user accounts and registration invitations through the repository. Invite builds an
 * invitation with a random key, rejects emails that already belong to a user, saves it and then
 * emails a registration link containing the email and key. A failed email is reported by a second
 * email rather than thrown, so the saved invitation remains either way.
 */
using System;
using System.Collections.Generic;
using IxteLix.Web.Data;
using System.Linq;
using IxteLix.Web.Common;

namespace MivoRix.Web.BusinessLogic
{
    public class UsersService : IUsersService
    {
        private readonly IRepository _repository;

        public UsersService(IRepository repository)
        {
            _repository = repository;
        }

        public List<AspNetUser> GetUsers()
        {
            return _repository
                .SetNoTracking<AspNetUser>()
                .Include(x => x.Company)
                .ToList();
        }

        public AspNetUser GetUser(string email)
        {
            return _repository
                .SetNoTracking<AspNetUser>()
                .FirstOrDefault(x => x.Email == email);
        }

        /// <summary>
        /// IsActive is stored as the opposite of isBlocked: blocking sets it to false and
        /// unblocking sets it to true.
        /// </summary>
        public void ManageUserAccess(string id, bool isBlocked)
        {
            var user = _repository
                .Set<AspNetUser>()
                .FirstOrDefault(x => x.Id == id);

            user.IsActive = !isBlocked;

            _repository.Update(user);
        }

        /// <summary>
        /// With several invitations for one email, the most recent by CreatedOn wins.
        /// </summary>
        public RegisterInvitation GetRegisterInvitation(string email)
        {
            return _repository
                .SetNoTracking<RegisterInvitation>()
                .Where(x => x.Email == email)
                .OrderByDescending(x => x.CreatedOn)
                .FirstOrDefault();
        }

        /// <summary>
        /// The key is a GUID with its dashes removed, leaving 32 hex characters. Company id 1 gets
        /// the ADMINISTRATOR role and any other company gets USER.
        /// </summary>
        public void Invite(string userId, string email, int companyId)
        {
            var invitation = new RegisterInvitation
            {
                Email = email,
                CompanyId = companyId,
                RegistrationKey = Guid.NewGuid().ToString().Replace("-" , string.Empty),
                CreatedOn = DateTime.UtcNow,
                Expired = false,
                UserRole = companyId == 1 ? UserRolesEnum.ADMINISTRATOR : UserRolesEnum.USER,
                InvitedByUserId = userId
            };

            ValidateInvitation(invitation);

            _repository.Add(invitation);

            SendInvitation(invitation);
        }

        /// <summary>
        /// The email match ignores case. Only registered users are checked, so an earlier
        /// invitation to the same email does not block a new one.
        /// </summary>
        private void ValidateInvitation(RegisterInvitation invitation)
        {
            if (string.IsNullOrWhiteSpace(invitation.Email))
            {
                throw new Exception("Invitation email cannot be empty.");
            }

            if (_repository
                .SetNoTracking<AspNetUser>()
                .Any(
                    x => x.Email.ToLower() == invitation.Email.ToLower()))
            {
                throw new Exception($"{invitation.Email} is an existing user already.");
            }

        }

        /// <summary>
        /// Exceptions from building or sending the invitation are caught and reported in a plain
        /// notice to a fixed support mailbox, and they never reach the caller.
        /// </summary>
        private void SendInvitation(RegisterInvitation invitation)
        {
            var mailManager = new MailManager();
            try
            {
                // Only the email is escaped, because the key contains nothing but hex digits.
                var link =
                    $"{EvConstants.SiteUrl}/account/register?email={Uri.EscapeDataString(invitation.Email)}&key={invitation.RegistrationKey}";

                var content = $@"
                Dear User,<br/>
                <br/>
                You are invited to register to IxteLix Web. Please follow this link to complete your registration: <a href='{link}'>Register</a>
                <br/><br/>
                Many Thanks!
                <br/><br/>
                Your IxteLix Team";

                mailManager.SendEmail(invitation.Email, content, "IxteLix Web Registration");
            }
            catch (Exception exception)
            {
                mailManager.SendEmail("support@example.com",
                    $"Register invitation send failed. Message: {exception.Message}");
            }
        }

        public void UpdateRegisterInvitation(RegisterInvitation invitation)
        {
            _repository.Update(invitation);
        }
    }
}
