/*
 * Plain record of a region: an integer Id and a Name.
 */
namespace IxteLix.Web.Data
{
    public class Region
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
