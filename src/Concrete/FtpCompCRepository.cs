/*
 * Declares an empty public repository class with no members.
 */
namespace Model.Concrete
{
    public class FtpCompCRepository
    {
    }
}
