/*
 * Holds one StudentModel in a public static field that any code can read or set.
 */
using DALSALIA.Models;

namespace DALSALIA.Utils
{
    public class DataContainer
    {
        public static StudentModel student;

    }
}
