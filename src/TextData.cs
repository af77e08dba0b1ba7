/*
 * One entry of the text table: a key and its text.
 */
namespace SLGSanGuo.DataClass
{
    public class TextData
    {
        public string key;
        public string text;
    }
}
