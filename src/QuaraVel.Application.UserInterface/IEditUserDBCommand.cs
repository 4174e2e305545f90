/*
 * Declares a single parameterless Run action for an implementer to carry out.
 */
namespace QuaraVel.Application.UserInterface
{
    public interface IEditUserDBCommand
    {
        void Run();
    }
}
