/*
 * Declares an Encrypt class with only an empty constructor and no other members.
 */
using System.Security.Cryptography;

namespace DALSALIA.Utils
{ 
    public class Encrypt
    {
        public Encrypt()
        {
        }
    }
}
