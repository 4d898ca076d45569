/*
 * An asset class with a detail and a decimal Factor. ClassWithDetail is built on each read; for
 * example, "Office" and "Large" give "Office (Large)".
 */
namespace IxteLix.Web.Data
{
    public class AssetType
    {
        public int Id { get; set; }
        public string AssetClass { get; set; }
        public string Detail { get; set; }
        public decimal Factor { get; set; }
        public string ClassWithDetail
        {
            get
            {
                return $"{AssetClass} ({Detail})";
            }
        }
    }
}
