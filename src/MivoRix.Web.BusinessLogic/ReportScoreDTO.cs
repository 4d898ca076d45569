/*
 * One named report score: its decimal value, category, text and speedometer icon path.
 */
namespace MivoRix.Web.BusinessLogic
{
    public class ReportScoreDTO
    {
        public decimal Value { get; set; }
        public string Name { get; set; }
        public string Category { get; set; }
        public string Text { get; set; }
        public string SpeedometerIconPath { get; set; }
    }
}
