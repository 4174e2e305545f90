/*
 * Contract for copying one part, by id, into the user's parts.
 */
namespace QuaraVel.Application.Services
{
    public interface ICopyToMyPartsService
    {
        void Copy(string partId);
    }
}
