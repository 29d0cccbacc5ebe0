/*
 * Holds a pair of strings, a name and a value, that cannot be changed after construction. The copy
 * constructor takes both fields from another pair, and the getters return them as stored.
 */
namespace Progress.Common.Util
{
    public class NVPair
    {
        private string name;
        private string value;

        public NVPair(string name, string value)
        {
            this.name = name;
            this.value = value;
        }

        public NVPair(NVPair p)
        {
            name = p.name;
            value = p.value;
        }

        public string getName()
        {
            return name;
        }

        public string getValue()
        {
            return value;
        }
    }
}
