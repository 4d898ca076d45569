namespace IxteLix.Web.Data
{
    /// <summary>
    /// A named decimal parameter in a group, with an IsComplex flag; EF Core finds the type only
    /// through SysParamGroup.SysParams.
    /// </summary>
    public class SysParam
    {
        public int Id { get; set; }
        public int SysParamGroupId { get; set; }
        public string ParamName { get; set; }
        public decimal ParamValue { get; set; }
        public bool IsComplex { get; set; }
    }
}
