/*
 * Pairs data of any type T with an image path.
 */
namespace MivoRix.Web.BusinessLogic
{
    public class ReportVisualDTO<T>
    {
        public T Data { get; set; }
        public string ImagePath { get; set; }
    }
}
