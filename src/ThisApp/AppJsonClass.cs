/*
 * Declares an empty class with only a parameterless constructor.
 */
namespace LanvoRo.ThisApp
{
    public class AppJsonClass
    {
        public AppJsonClass()
        {
        }
    }
}
