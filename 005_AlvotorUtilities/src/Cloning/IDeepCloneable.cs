/*
 * Contract for types whose DeepClone returns a copy typed as T.
 */
namespace Alvotor.Utilities.Cloning
{
    public interface IDeepCloneable<T>
    {
        T DeepClone();
    }
}
