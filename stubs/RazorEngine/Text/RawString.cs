// Replaces RazorEngine.Text.RawString: a string written out as it is, without HTML encoding.
using System.Web;

namespace RazorEngine.Text
{
    public class RawString : IHtmlString
    {
        private readonly string value;

        public RawString(string value)
        {
            this.value = value;
        }

        public string ToHtmlString()
        {
            return value;
        }

        public override string ToString()
        {
            return value;
        }
    }
}
