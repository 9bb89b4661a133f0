/*
 * Declares one method that turns a password string into an encrypted string.
 */
namespace Model.Abstract
{
    public interface IEncryptMethod
    {
        string encrypt(string password);
    }
}
