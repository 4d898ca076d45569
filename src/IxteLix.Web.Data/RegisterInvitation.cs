/*
 * An invitation to register: the invited email, company and user role, a registration key,
 * creation time, an Expired flag and the inviting user's id. Expired is stored, not worked out
 * from CreatedOn.
 */
using System;

namespace IxteLix.Web.Data
{
    public class RegisterInvitation
    {
        public int Id { get; set; }
        public string Email { get; set; }
        public int CompanyId { get; set; }
        public string RegistrationKey { get; set; }
        public DateTime CreatedOn { get; set; }
        public bool Expired { get; set; }
        public string UserRole { get; set; }
        public string InvitedByUserId { get; set; }
    }
}
