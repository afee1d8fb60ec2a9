/*
 * Declares a static Initialize method whose body is empty.
 */
namespace MELRALOR
{
    public static class Core
    {
        public static void Initialize()
        {

        }
    }
}
