/*
 * A named rule with optional GreaterThan and LessThan bounds or an EqualsValue text, each giving a
 * Category and Description; inclusiveness is left to the code that reads it.
 */
namespace IxteLix.Web.Data
{
    public class SysParamsRanx
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public decimal? GreaterThan { get; set; }
        public decimal? LessThan { get; set; }
        public string EqualsValue { get; set; }
        public string Category { get; set; }
        public string Description { get; set; }
    }
}
