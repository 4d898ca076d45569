/*
 * A company and its assets; Assets is not null on a new instance, but it holds rows only when
 * loaded.
 */
using System.Collections.Generic;

namespace IxteLix.Web.Data
{
    public class Company
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public ICollection<Asset> Assets { get; set; } = new List<Asset>();
    }
}
