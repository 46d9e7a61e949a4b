/*
 * Lets a caller delete one property, chosen by its PropertyKey.
 */
namespace IXDEFEN.Devices
{
    public interface IMutableProperties
    {
        void Delete(PropertyKey key);
    }
}
