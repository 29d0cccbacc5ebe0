/*
 * Empty class with only a parameterless constructor and no stored state.
 */
namespace Progress.Java.Text
{
    public class FieldPosition
    {
        public FieldPosition()
        {
        }
    }
}
