/*
 * A named group of parameters; SysParams starts empty and holds rows only when loaded.
 */
using System.Collections.Generic;

namespace IxteLix.Web.Data
{
    public class SysParamGroup
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public ICollection<SysParam> SysParams { get; set; } = new List<SysParam>();
    }
}
