/*
 * Contract for listing and finding users, blocking or unblocking their access, and creating,
 * reading and updating registration invitations tied to a company.
 */
using IxteLix.Web.Data;
using System.Collections.Generic;

namespace MivoRix.Web.BusinessLogic
{
    public interface IUsersService
    {
        List<AspNetUser> GetUsers();
        AspNetUser GetUser(string email);
        void ManageUserAccess(string id, bool isBlocked);
        RegisterInvitation GetRegisterInvitation(string email);
        void Invite(string userId, string email, int companyId);
        void UpdateRegisterInvitation(RegisterInvitation invitation);
    }
}
