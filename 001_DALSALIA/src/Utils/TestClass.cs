/*
 * Holds an empty class whose constructor does nothing.
 */
namespace DALSALIA.Utils
{
    public class TestClass
    {
        public TestClass()
        {
        }
    }
}
