/*
 * Carries one news item's link, title and description as strings.
 */
namespace MivoRix.Web.BusinessLogic.Calculations
{
    public class NewsFeedDTO
    {
        public string Url { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
    }
}
