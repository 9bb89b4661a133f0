/*
 * Implements IEncryptMethod, and encrypt returns the password argument exactly as received.
 */
using Model.Abstract;

namespace Model.Concrete
{
    public class SqlEncryptMethod : IEncryptMethod
    {
        public string encrypt(string password)
        {
            return password;
        }
    }
}
