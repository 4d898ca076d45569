/*
 * A user row with an optional company: Company stays null while CompanyId is null or until it is
 * loaded.
 */
namespace IxteLix.Web.Data
{
    public class AspNetUser
    {
        public string Id { get; set; }
        public string Email { get; set; }
        public bool IsActive { get; set; }
        public int? CompanyId { get; set; }
        public Company Company { get; set; }
    }
}
