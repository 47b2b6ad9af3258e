// Stand-in for the UI extensions library's circle control: a graphic filled to fillPercent.
namespace UnityEngine.UI.Extensions
{
    public class UICircle : Graphic
    {
        public int fillPercent = 100;
    }
}
