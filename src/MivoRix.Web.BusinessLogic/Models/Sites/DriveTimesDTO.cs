/*
 * String lists for the 15, 30, 45 and 60 minute drive-time segments, each starting empty.
 */
using System.Collections.Generic;
using System.Linq;

namespace MivoRix.Web.BusinessLogic.Models.Sites
{
    public class DriveTimesDTO
    {
        public List<string> Segment15 { get; set; } = new List<string>();
        public List<string> Segment30 { get; set; } = new List<string>();
        public List<string> Segment45 { get; set; } = new List<string>();
        public List<string> Segment60 { get; set; } = new List<string>();

        /// <summary>
        /// True when any segment has an entry. A segment set to null makes Enumerable.Any throw
        /// here.
        /// </summary>
        public bool Any()
        {
            return Segment15.Any() || Segment30.Any() || Segment45.Any() || Segment60.Any();
        }
    }
}
