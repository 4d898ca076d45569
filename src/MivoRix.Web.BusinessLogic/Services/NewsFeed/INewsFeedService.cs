/*
 * Contract with a single method that returns the news feed search result.
 */
using MivoRix.Web.BusinessLogic.Services.NewsFeed.DTOs;

namespace MivoRix.Web.BusinessLogic.Services.NewsFeed
{
    public interface INewsFeedService
    {
        NewsFeedSearchDto Get();
    }
}
