/*
 * An asset that belongs to one company through the required CompanyId; Site refers to it by
 * AssetId.
 */
namespace IxteLix.Web.Data
{
    public class Asset
    {
        public int Id { get; set; }
        public int CompanyId { get; set; }
        public string AssetName { get; set; }
        public Company Company { get; set; }
    }
}
