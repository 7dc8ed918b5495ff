namespace WPFExcelReport
{
    /// <summary>
    /// A stock movement code, its sign and its Chinese label.
    /// </summary>
    public class TrisType
    {
        public string Code;
        public string Sign;
        public string Label;

        public TrisType(string code, string sign, string label)
        {
            Code = code;
            Sign = sign;
            Label = label;
        }
    }
}
