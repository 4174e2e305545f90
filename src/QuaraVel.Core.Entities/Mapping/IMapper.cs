/*
 * Contract for converting an object into a requested destination type.
 */
namespace QuaraVel.Core.Entities.Mapping
{
    public interface IMapper
    {
        TDestination Map<TDestination>(object source);

        TDestination Map<TSource, TDestination>(TSource source);
    }
}
